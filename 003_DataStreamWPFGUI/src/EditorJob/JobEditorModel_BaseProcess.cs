/*
 * Adds to the single-rule editor base a Containers list of rules. The list starts empty and is
 * filled only when a subclass calls UpdateContainers.
 */
using DataStream.Engine.Job.Rules;
using DataStream.WPFGUI.EditorJob.Interface;
using WelmeLio.Core.MVVM.ViewModel;
using System.Collections.Generic;

namespace DataStream.WPFGUI.EditorJob
{
    public class JobEditorModel_BaseProcess<TRule> : JobEditorModel_Base<TRule> where TRule : JobRule_Base
    {
        private readonly BoundCollection<JobRule_Base> _listContainers = new BoundCollection<JobRule_Base>();

        protected JobEditorModel_BaseProcess(IJobContainer jobContainer, TRule ruleEdit) : base(jobContainer, ruleEdit)
        {
        }

        protected override void DisposeObject()
        {
            base.DisposeObject();
        }

        public BoundCollection<JobRule_Base> Containers => _listContainers;

        /// <summary>
        /// The list object itself never changes, since the field is readonly, so bindings to
        /// Containers stay attached while their contents are reloaded.
        /// </summary>
        protected void UpdateContainers(IEnumerable<JobRule_Base> enumSource)
        {
            _listContainers.Load(enumSource);
        }
    }
}
