namespace HTMLCleaner.Engine.RuleEngine
{
    /// <summary>
    /// Keep leaves the element (less any removed attributes), RemoveTag drops the tags but keeps
    /// what they enclose, RemoveElement drops the tags with everything inside them.
    /// </summary>
    public enum ElementAction
    {
        Keep,
        RemoveTag,
        RemoveElement
    }

    /// <summary>
    /// One rule of a cleaner. Tags and RemoveAttributes are names separated by spaces or commas;
    /// "*" in Tags matches every tag, "*" in RemoveAttributes removes every attribute.
    /// </summary>
    public class ElementRule
    {
        public string Name { get; set; }

        public bool Enabled { get; set; } = true;

        public string Tags { get; set; }

        public ElementAction Action { get; set; }

        public string RemoveAttributes { get; set; }
    }
}
