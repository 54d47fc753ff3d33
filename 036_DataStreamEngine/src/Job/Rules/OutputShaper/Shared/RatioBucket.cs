namespace DataStream.Engine.Job.Rules.OutputShaper.Shared
{
    /// <summary>
    /// One target of a row ratio split: its name suffix and its share of the rows.
    /// </summary>
    public class RatioBucket : JobRuleElement
    {
        private string _name = string.Empty;
        private int _ratio = 1;

        public string Name { get => _name; set => SetAndNotify(ref _name, value); }

        public int Ratio { get => _ratio; set => SetAndNotify(ref _ratio, value); }
    }
}
