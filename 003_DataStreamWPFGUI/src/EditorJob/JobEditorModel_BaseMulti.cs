/*
 * View model for editing several rules of one rule type at once. For each shared field it shows
 * the common value when every rule agrees and null when they differ. Writing Name pushes the new
 * value to every rule inside one undo batch. ClassName and TypeName are read-only and set once at
 * construction.
 */
using DataStream.Engine.Job;
using DataStream.Engine.Job.Rules;
using DataStream.WPFGUI.EditorJob.Interface;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core.Extensions;
using System.Collections.Generic;
using System.Linq;

namespace DataStream.WPFGUI.EditorJob
{
    public class JobEditorModel_BaseMulti<TRule> : BaseComponentViewModel, IEditorPanelJobMulti where TRule : JobRule_Base
    {
        private readonly IJobContainer _jobContainer;

        private TRule[] _rulesEdit;

        private string _className, _typeName;

        private string _name;
        private readonly int _targetCount;

        /// <summary>
        /// rulesEdit must not be null; an empty array leaves every field null and TargetCount at
        /// zero.
        /// </summary>
        public JobEditorModel_BaseMulti(IJobContainer jobContainer, TRule[] rulesEdit)
        {
            _jobContainer = jobContainer;

            _rulesEdit = rulesEdit;

            // From multi source
            UpdateMultiField(this, nameof(_className), _rulesEdit.Select(r => r.ClassName), null);
            UpdateMultiField(this, nameof(_typeName), _rulesEdit.Select(r => r.TypeName), null);

            // Populate fields with targets
            UpdateMultiField(this, nameof(_name),  _rulesEdit.Select(r => r.Name), null);
            // Taken from the constructor argument, so TargetCount keeps its value after disposal
            // clears the rule array.
            _targetCount = rulesEdit.Length;
        }

        protected override void DisposeObject()
        {
            if (_rulesEdit != null)
            {
                _rulesEdit = null;
            }

            base.DisposeObject();
        }

        public TRule[] Rules => _rulesEdit;

        JobRule_Base[] IEditorPanelJobMulti.Rules => _rulesEdit;
        
        public JobRules JobRules => _jobContainer?.JobRules;

        // Like class and object type
        public string ClassName => _className;
        public string TypeName => _typeName;

        public string Name
        {
            get => _name;
            set
            {
                // Only a real change is written back, so assigning the same text does not touch
                // the rules.
                if (SetAndNotify(ref _name, value))
                {
                    UpdateMultiFieldSource(_rulesEdit, "Name", value);
                }
            }
        }

        public int TargetCount => _targetCount;

        protected void UpdateMultiField<T, TProperty>(T container, string propertyName, IEnumerable<TProperty> values, TProperty multiValue)
        {
            // Duplicates collapse in the set, so the number of distinct values picks the case:
            // names {"A","A"} give "A", names {"A","B"} give multiValue, and no rules leave the
            // field untouched.
            var set = new HashSet<TProperty>(values);
            if (set.Count == 0)
                return;           // No rules to work from

            // propertyName names a field of T, not a property, which is why the constructor passes
            // nameof of the private fields.
            var setUI = LamdaExtensions.GetFieldSetter<T, TProperty>(propertyName);

            if (set.Count == 1)
                setUI(container, set.First());     // All the same - go with first value
            else if (set.Count > 1)
                setUI(container, multiValue);     // Not all the same - go with empty value  
        }

        protected void UpdateMultiFieldSource<T, TProperty>(IEnumerable<T> containers, string propertyName, TProperty value)
        {
            var setSource = LamdaExtensions.GetPropertySetter<T, TProperty>(propertyName);
            // The finally block pairs every EnterUndoBatch with an ExitUndoBatch even when one of
            // the setters throws.
            try
            {
                JobRules.EnterUndoBatch();

                foreach (var container in containers)
                    setSource(container, value);
            }
            finally
            {
                JobRules.ExitUndoBatch();
            }
        }
    }
}
