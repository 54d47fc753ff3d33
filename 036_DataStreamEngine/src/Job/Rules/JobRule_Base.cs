using System;
using System.Xml.Serialization;
using DataStream.Engine.Job.Constant;
using DataStream.Engine.Job.Interface;

namespace DataStream.Engine.Job.Rules
{
    public abstract class JobRule_Base : JobRuleElement, IJobRule
    {
        private Guid _id = Guid.NewGuid();
        private string _externalID = string.Empty;
        private string _name = string.Empty;

        public Guid ID { get => _id; set => SetAndNotify(ref _id, value); }

        public string ExternalID { get => _externalID; set => SetAndNotify(ref _externalID, value); }

        public string Name { get => _name; set => SetAndNotify(ref _name, value); }

        /// <summary>
        /// The step of the Job the rule belongs to ("Source", "Profile", "Output" ...).
        /// </summary>
        [XmlIgnore]
        public string ClassName => JobClass.ToString();

        /// <summary>
        /// The kind of rule within its step ("Directory", "CSV" ...), from the class name.
        /// </summary>
        [XmlIgnore]
        public string TypeName
        {
            get
            {
                string name = GetType().Name;
                int split = name.IndexOf('_');
                return split < 0 ? name : name.Substring(split + 1);
            }
        }

        [XmlIgnore]
        public abstract JobClass JobClass { get; }

        /// <summary>
        /// A copy with a new ID.
        /// </summary>
        public override object Clone()
        {
            JobRule_Base clone = (JobRule_Base)base.Clone();
            clone._id = Guid.NewGuid();
            return clone;
        }
    }
}
