/*
 * Edits the container choice of several profile rules at once. The constructor fills Containers
 * from JobRules.SourceContainers. It then sets the private _containerID field through
 * UpdateMultiField from every rule's ContainerID, with Guid.Empty as the fallback. Assigning
 * ContainerID afterwards writes the new value back to all rules through UpdateMultiFieldSource.
 */
using DataStream.Engine.Job.Rules;
using DataStream.Engine.Job.Rules.SourceProfile.Shared;
using DataStream.WPFGUI.EditorJob.Interface;
using System;
using System.Linq;
using WelmeLio.Core.MVVM.ViewModel;
using WelmeLio.Core.Text.Serialisation;

namespace DataStream.WPFGUI.EditorJob.SourceProfile
{
    public class JobEditor_Profile_MultiModel : JobEditorModel_BaseMulti<RuleProfile_Base>
    {
        #region Fields

        #region Private

        private Guid _containerID;

        #endregion

        #region Bound

        private readonly BoundCollection<JobRule_Base> _listContainers = new BoundCollection<JobRule_Base>();

        #endregion


        #endregion

        public JobEditor_Profile_MultiModel(IJobContainer jobContainer ,RuleProfile_Base[] rulesEdit) : base(jobContainer, rulesEdit)
        {
            _listContainers.Load(JobRules.SourceContainers);

            // The field is named as a string, so renaming _containerID without updating this call
            // breaks the initial load.
            this.UpdateMultiField<JobEditor_Profile_MultiModel, Guid>(this, nameof(_containerID),
                Rules.Select(r => r.ContainerID), Guid.Empty);
        }

        protected override void DisposeObject()
        {
            base.DisposeObject();
        }

        #region Public Properties

        public Guid ContainerID
        {
            get { return _containerID; }
            set
            {
                // The rules are written only when SetAndNotify returns true, so assigning the
                // current Guid again leaves them untouched.
                if (SetAndNotify(ref _containerID, value, nameof(ContainerID)))
                {
                    UpdateMultiFieldSource(Rules, nameof(ContainerID), value);
                }
            }
        }

        public BoundCollection<JobRule_Base> Containers
        {
            get { return _listContainers; }
        }

        #endregion

    }
}
