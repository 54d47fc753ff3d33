using System;

namespace DataApp.Shared.Engine.DataClean.Rules
{
    /// <summary>
    /// Base of every rule a cleaner holds. Operations find their selectors by ID.
    /// </summary>
    public abstract class CleanRule_Base
    {
        public Guid ID { get; set; } = Guid.NewGuid();

        public string Name { get; set; } = string.Empty;

        public abstract object CreateProcessor();
    }
}
