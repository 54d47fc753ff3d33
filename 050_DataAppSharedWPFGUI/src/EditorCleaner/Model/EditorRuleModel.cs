using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using DataApp.Shared.Engine.DataClean.Rules;
using DataApp.Shared.WPFGUI.EditorCleaner.Interface;
using DataApp.Shared.WPFGUI.EditorDataCleaner;
using WelmeLio.Core.Common;

namespace DataApp.Shared.WPFGUI.EditorCleaner.Model
{
    /// <summary>
    /// Edits the properties of a clean rule; for a replace rule the replacement can be hidden so
    /// the rule only finds.
    /// </summary>
    public class EditorRuleModel : NotificationObject, IEditorPanelReplace
    {
        private readonly CleanRule_Base _rule;
        private readonly List<EditorRuleSection> _sections = new List<EditorRuleSection>();
        private bool _showReplace = true;

        public EditorRuleModel(CleanRule_Base rule)
        {
            _rule = rule;
            AddSections(rule);
        }

        public CleanRule_Base Rule => _rule;

        /// <summary>
        /// The rule as a one-row list, so a grid shows each of its properties as a column.
        /// </summary>
        public object[] RuleItems => new object[] { _rule };

        /// <summary>
        /// The settings that are objects of their own (a text rule's settings, where its text
        /// goes) or lists, each shown as a grid of its own.
        /// </summary>
        public IEnumerable<EditorRuleSection> Sections => _sections;

        /// <summary>
        /// A setting of the rule was edited: the lists take the rows as they are now, the cleaner
        /// holding it counts a change, so closing asks to save, and a rule host hears of it.
        /// </summary>
        public void RuleEdited()
        {
            foreach (EditorRuleSection section in _sections)
                section.WriteBack();
            _rule.Owner?.OnRuleEdited();
            DataCleanCellRuleHost.HostOf(_rule)?.NotifyChanged();
            Edited?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raised after a setting of the rule was edited, for the cleaner's editor to pass on.
        /// </summary>
        public event EventHandler Edited;

        public bool ShowReplace
        {
            get => _showReplace;
            set => SetAndNotify(ref _showReplace, value);
        }

        /// <summary>
        /// A value a grid cell can take as typed text (text, number, date, choice, tick).
        /// </summary>
        public static bool IsPlain(Type type) => type == typeof(string) || !(type.IsClass || type.IsInterface);

        /// <summary>
        /// A setting the rule saves (the saving skips XmlIgnore) and the user sets: not read-only,
        /// and not an ID that links rules.
        /// </summary>
        public static bool IsSetting(PropertyInfo property) => property.PropertyType != typeof(Guid) && property.GetSetMethod() != null && !property.IsDefined(typeof(XmlIgnoreAttribute), true);

        /// <summary>
        /// The saved settings of an object that are objects or lists, with the objects' own.
        /// </summary>
        private void AddSections(object settings)
        {
            foreach (PropertyInfo property in settings.GetType().GetProperties().Where(property => !IsPlain(property.PropertyType) && IsSetting(property)))
            {
                object value = property.GetValue(settings);
                if (value is IList list)
                {
                    _sections.Add(new EditorRuleSection(property.Name, list, RuleEdited));
                }
                else if (value != null)
                {
                    _sections.Add(new EditorRuleSection(property.Name, value));
                    AddSections(value);
                }
            }
        }
    }
}
