namespace DataStream.WPFGUI.Component.ViewModel
{
	using WelmeLio.Core.WPFGUI.Services.Contract;
	using WelmeLio.Core.MVVM.ViewModel;
	using WelmeLio.Core.Text.Common;
	using static WelmeLio.Core.Text.TextFile.TextFileEncoding;
	using DataStream.Engine.Job.Rules.Model;
	using WelmeLio.Core.Text.Helper;
	using WelmeLio.Core.MVVM.EntityRelationship.Service;

	/// <summary>
	/// View model for the text file source.
	/// </summary>
	public class TextFileSourceModel : BaseViewModel
	{
		/// <summary>
		/// Stores the source of the data.
		/// </summary>
		private readonly TextFileSource _textFile;

		/// <summary>
		/// Stores the list of supported encodings.
		/// </summary>
		private readonly ListEntryCollection<EncodingSupported?> _listEndodings;

		/// <summary>
		/// Defines the amanger for the views.
		/// </summary>
		private IViewManagerService _viewManagerService = null;

		/// <summary>
		/// Initializes a new instance of the <see cref="TextFileSourceModel"/> class.
		/// </summary>
		/// <param name="textFile">The source of the data.</param>
		public TextFileSourceModel(TextFileSource textFile)
		{
			//setup
			this._textFile = textFile;

			// encodings
			this._listEndodings = new ListEntryCollection<EncodingSupported?>(this.GetEnums, "Auto Detect");
		}

		/// <summary>
		/// Gets the source of the data.
		/// </summary>
		public TextFileSource TextFile
		{
			get { return this._textFile; }
		}

		/// <summary>
		/// Gets the list of supported encodings.
		/// </summary>
		public ListEntryCollection<EncodingSupported?> EncodingsSupported
		{
			get { return this._listEndodings; }
		}
		


		/// <summary>
		/// Get the implmentation of the interface for the visual layer.
		/// </summary>
		private IViewManagerService ViewManager
		{
			get
			{
				if (_viewManagerService == null)
				{
					_viewManagerService = WelmeLio.Core.Architecture.ZoneManager.ZoneApplication.Current.Services.Locate<IViewManagerService>();
				}
				return _viewManagerService;
			}
		}

		/// <summary>
		/// Get the enums to select.
		/// </summary>
		/// <returns></returns>
		private System.Collections.Generic.IEnumerable<ListEntry<EncodingSupported?>> GetEnums()
		{
			// get the supported encodings
			foreach(EncodingSupported supported in Enum<EncodingSupported>.GetValues())
			{
				// don't show specific
				if(supported == EncodingSupported.Specific)
				{
					// Specific is left out because a source offers no way to name one particular
					// encoding.
					continue;
				}

				// Only the value is given, so the label comes from the list entry's own naming of
				// the enum.
				yield return new ListEntry<EncodingSupported?>(supported);
			}
		}
	}
}
