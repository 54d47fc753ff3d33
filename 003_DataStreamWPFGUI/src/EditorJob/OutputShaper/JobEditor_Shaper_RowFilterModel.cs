/*
 * Supplies the row-filter shaper editor with the row selectors it can choose from, gathered from
 * the data cleaners the job references. The constructor fills RowSelectors once from
 * ListRowSelectors. That method starts at the rule's root JobRules, opens each referenced cleaner
 * through the shared open-cleaner cache, and wraps every row selector that FilterRowSelector
 * accepts in a RowSelectorItem.
 */
using System.Collections.Generic;
using System.Linq;
using DataApp.Shared.Engine.DataClean.Rules.Selection.Row.Selectors;
using DataApp.Shared.Engine.DataClean.Rules.Selection.Row.Shared;
using DataApp.Shared.WPFGUI.Model;
using DataStream.Engine.Job;
using DataStream.Engine.Job.CleanerManagement;
using DataStream.Engine.Job.Helper;
using DataStream.Engine.Job.Rules.OutputShaper.Shapers;
using DataStream.WPFGUI.Component.ViewModel;
using DataStream.WPFGUI.Contract;
using DataStream.WPFGUI.EditorJob.Interface;
using WelmeLio.Core.MVVM.ViewModel;

namespace DataStream.WPFGUI.EditorJob.OutputShaper
{
    /// <summary>
    /// Rule Editor Model for Filtering Rows 
    /// </summary>
    public class JobEditor_Shaper_RowFilterModel : JobEditorModel_Base<RuleShaper_RowFilter>
    {
        #region Fields
        private readonly BoundCollection<RowSelectorItem> _listRowSelectors = new BoundCollection<RowSelectorItem>();
        #endregion

        #region Startup

        /// <summary>
        /// Constructor 
        /// </summary>
        public JobEditor_Shaper_RowFilterModel(IJobContainer jobContainer, RuleShaper_RowFilter ruleEdit) : base(jobContainer, ruleEdit)
        {
            // The list is filled here, after the base constructor has set Rule, and nothing in
            // this class reloads it when the rule changes later.
            _listRowSelectors.Load(ListRowSelectors());
        }

        /// <summary>
        /// Dispose Managed Objects 
        /// </summary>
        protected override void DisposeObject()
        {
            base.DisposeObject();
        }

        #endregion

        #region Properties
        /// <summary>
        /// Row Selectors 
        /// </summary>
        public BoundCollection<RowSelectorItem> RowSelectors => _listRowSelectors;
        #endregion

        protected override void OnRuleChanged(string propertyName)
        {
            base.OnRuleChanged(propertyName);
        }


        /// <summary>
        /// List Row Selectors 
        /// </summary>
        private IEnumerable<RowSelectorItem> ListRowSelectors()
        {
            // ListRowSelectors is an iterator, so this service lookup and the cleaner opening
            // below run only when the sequence is enumerated, not when the method is called.
            IDataStreamResourceService sharedResource = WelmeLio.Core.Architecture.ZoneManager.ZoneApplication.Current.Services.Locate<IDataStreamResourceService>();

            //Build list of Row Selectors 
            if (Rule.GetRootElement() is JobRules r)
            {
                // Each referenced cleaner is opened in turn. When the rule's root is not a
                // JobRules, this loop is never reached and RowSelectors stays empty.
                foreach (var cleanerRefer in r.CleanerReferences)
                {
                    // The using block wraps the inner yield loop, so each handle stays open until
                    // every selector of its cleaner has been yielded, and is disposed before the
                    // next reference is opened.
                    using (OpenCleanerHandle cleanerHandle = sharedResource.OpenCleanerCache.Open(cleanerRefer))
                    {
                        // A reference whose cleaner comes back null adds nothing and is skipped,
                        // rather than stopping the rest of the list.
                        if (cleanerHandle.DataCleaner != null)
                        {
                            foreach (var selectorRow in cleanerHandle.DataCleaner.RowSelectors.Where(FilterRowSelector))
                            {
                                yield return new RowSelectorItem(selectorRow);
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Filter Row Selector
        /// </summary>
        /// <param name="ruleSelector"></param>
        /// <returns></returns>
        private bool FilterRowSelector(RuleSelectionRow_Base ruleSelector)
        {
            //Do not return a Header selector 
            if (ruleSelector is RuleSelectionRow_Header)
            {
                return false;
            }

            //Do not return a ALL selector - Does not make sense
            if (ruleSelector is RuleSelectionRow_All)
            {
                return false;
            }

            // Any selector that is neither a header nor an all-rows selector is offered as a
            // choice.
            return true;
        }
    }
}
