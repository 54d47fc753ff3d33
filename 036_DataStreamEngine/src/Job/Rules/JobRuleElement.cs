using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using DataStream.Engine.Job.Interface;

namespace DataStream.Engine.Job.Rules
{
    /// <summary>
    /// Base of everything a Job holds: raises PropertyChanged and tells the Job (for undo and
    /// JobChanged) when a value changes.
    /// </summary>
    public abstract class JobRuleElement : IJobRuleElement
    {
        private IJobRuleContainer _container;

        public event PropertyChangedEventHandler PropertyChanged;

        public IJobRuleContainer GetContainer() => _container;

        /// <summary>
        /// The Job (JobRules) at the top of the containers, or null while the element is loose.
        /// </summary>
        public object GetRootElement() => _container?.GetRootElement();

        void IJobRuleElement.SetContainer(IJobRuleContainer container)
        {
            _container = container;
        }

        /// <summary>
        /// A copy without container or subscribers.
        /// </summary>
        public virtual object Clone()
        {
            JobRuleElement clone = (JobRuleElement)MemberwiseClone();
            clone._container = null;
            clone.PropertyChanged = null;
            return clone;
        }

        protected bool SetAndNotify<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;

            T oldValue = field;
            field = value;
            RaisePropertyChanged(propertyName);
            (GetRootElement() as JobRules)?.OnElementChanged(this, propertyName, oldValue, value);
            return true;
        }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
