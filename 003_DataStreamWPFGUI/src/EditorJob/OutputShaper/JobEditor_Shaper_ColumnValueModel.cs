/*
 * View model for the column-value shaper editor: it builds a bound list of column selectors taken
 * from the cleaners the job references, and tells the view when the length inputs are usable. The
 * constructor climbs from the rule to its root JobRules and opens each referenced cleaner through
 * a shared cache found with the application's service locator. Every selector except the
 * select-all kind is wrapped in a ColumnSelectorItem. A change to the rule's FieldPart raises a
 * change notice for EnableLengths before the base handling runs.
 */
using DataApp.Shared.Engine.DataClean;
using DataApp.Shared.Engine.DataClean.Rules.Selection.Column.Selectors;
using DataApp.Shared.Engine.DataClean.Rules.Selection.Column.Shared;
using DataApp.Shared.WPFGUI.Model;
using DataStream.Engine.Job;
using DataStream.Engine.Job.CleanerManagement;
using DataStream.Engine.Job.Helper;
using DataStream.Engine.Job.Rules.OutputShaper.Shapers;
using DataStream.WPFGUI.Component.ViewModel;
using DataStream.WPFGUI.EditorJob.Interface;
using DataStream.WPFGUI.Contract;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.Collections.List.Indexed;
using WelmeLio.Core.MVVM.ViewModel;
using System.Collections.Generic;
using System.Linq;

namespace DataStream.WPFGUI.EditorJob.OutputShaper
{
	public class JobEditor_Shaper_ColumnValueModel : JobEditorModel_Base<RuleShaper_ColumnValue>
	{
		#region Fields

		/// <summary>
		/// Filled once by the constructor; nothing in this class reloads it afterwards.
		/// </summary>
		private readonly BoundCollection<ColumnSelectorItem> _listColumnSelectors = new BoundCollection<ColumnSelectorItem>();

		#endregion // Fields

		#region Constructor

		public JobEditor_Shaper_ColumnValueModel(IJobContainer jobContainer, RuleShaper_ColumnValue ruleEdit) : base(jobContainer, ruleEdit)
		{
			// ListColumnSelectors is a lazy iterator, so cleaner handles are opened and closed
			// only while this sequence is enumerated.
			_listColumnSelectors.Load(ListColumnSelectors());
		}

		protected override void DisposeObject()
		{
			base.DisposeObject();
		}
		#endregion // Constructor

		#region Properties

		public bool EnableLengths
		{
			// Lengths are editable for every field part except Full.
			get { return Rule.FieldPart != Engine.Types.SecondaryFieldTypes.Full; }
		}

		public BoundCollection<ColumnSelectorItem> ColumnSelectors
		{
			get { return _listColumnSelectors; }
		}

		#endregion // Properties

		#region Events

		protected override void OnRuleChanged(string propertyName)
		{
			// EnableLengths is derived from FieldPart, so the view must re-read it whenever
			// FieldPart changes.
			if (propertyName == nameof(Rule.FieldPart))
			{
				RaisePropertyChanged(nameof(EnableLengths));
			}

			base.OnRuleChanged(propertyName);
		}

		#endregion // Events

		#region Support Methods

		private IEnumerable<ColumnSelectorItem> ListColumnSelectors()
		{
			IDataStreamResourceService sharedResource = ZoneApplication.Current.Services.Locate<IDataStreamResourceService>();
			// If the rule's root is not a JobRules, the sequence is empty.
			if (Rule.GetRootElement() is JobRules rules)
			{
				foreach (CleanerReference reference in rules.CleanerReferences)
				{
					// The using block keeps the handle open while its selectors are yielded and
					// disposes it before the next reference is opened, even if enumeration stops
					// early.
					using (OpenCleanerHandle handle = sharedResource.OpenCleanerCache.Open(reference))
					{
						if (handle.DataCleaner is DataCleanRules cleaner)
						{
							foreach (RuleSelectionColumn_Base selector in cleaner.ColumnSelectors.Where(FilterColumnSelector))
							{
								yield return new ColumnSelectorItem(selector);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Rejects RuleSelectionColumn_All and accepts every other selector type.
		/// </summary>
		private bool FilterColumnSelector(RuleSelectionColumn_Base ruleSelector)
		{
			if (ruleSelector is RuleSelectionColumn_All)
			{
				return false;
			}
			return true;
		}
		#endregion // Support Methods
	}
}
