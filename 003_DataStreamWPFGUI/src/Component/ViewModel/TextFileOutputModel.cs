namespace DataStream.WPFGUI.Component.ViewModel
{
	using System.ComponentModel;
	using System.Linq;

	using WelmeLio.Core.WPFGUI.Services.Contract;
	using WelmeLio.Core.MVVM.ViewModel;

	using DataStream.Engine.Job.Rules.Model;

	using static WelmeLio.Core.Text.TextFile.TextFileEncoding;
	using static WelmeLio.Core.Text.Extensions.LineBreak;
	using DataApp.Shared.WPFGUI.Helper;
	using WelmeLio.Core.Text.Helper;
	using WelmeLio.Core.MVVM.EntityRelationship.Service;

	/// <summary>
	/// View model for the file output.
	/// </summary>
	public class TextFileOutputModel : BaseViewModel
	{
		/// <summary>
		/// Stores the output for the data.
		/// </summary>
		private TextFileOutput _textFile;

		/// <summary>
		/// Stores the list of supported encodings.
		/// </summary>
		private readonly ListEntryCollection<EncodingSupported> _listEndodings;

		/// <summary>
		/// Stores the list of supported encodings.
		/// </summary>
		private readonly ListEntryCollection<string> _listEndodingsSpecific;

		/// <summary>
		/// Stores the list of supported line seperators.
		/// </summary>
		private readonly ListEntryCollection<Format> _listLineSeperators;

		/// <summary>
		/// Defines the amanger for the views.
		/// </summary>
		private IViewManagerService _viewManagerService = null;

		/// <summary>
		/// Initializes a new instance of the <see cref="TextFileOutputModel"/> class.
		/// </summary>
		/// <param name="textFile">The output for the data.</param>
		public TextFileOutputModel(TextFileOutput textFile)
		{
			//setup
			this._textFile = textFile;
			// The output object is observed so that any change to it refreshes the encoding flags;
			// the handler is removed in DisposeObject.
			this._textFile.PropertyChanged += this._textFile_PropertyChanged;

			// encodings
			this._listEndodings = new ListEntryCollection<EncodingSupported>(
				() => DropDownLists.GetTextFileEncoding(true)
			);

			// encodings
			this._listEndodingsSpecific = new ListEntryCollection<string>(GetEncodings);

			// line breaks
			_listLineSeperators = new ListEntryCollection<Format>(GetLineSeperators);
		}

		/// <summary>
		/// Release memory assoicated with this instance.
		/// </summary>
		protected override void DisposeObject()
		{
			// cleanup
			if (this._textFile != null)
			{
				this._textFile.PropertyChanged -= this._textFile_PropertyChanged;
				// Dropping the reference makes later reads of TextFile return null, so bindings
				// must not run after disposal.
				this._textFile = null;
			}

			// call base
			base.DisposeObject();
		}

		/// <summary>
		/// Gets or sets the value indicating that the encoding is derived from the source.
		/// </summary>
		public bool UseSourceEncoding
		{
			get { return this.TextFile.UseSourceEncoding; }
			set { this.TextFile.UseSourceEncoding = value; }
		}

		/// <summary>
		/// Gets or sets the value indicating that a specific encoding is used.
		/// </summary>
		public bool UseSpecificEncoding
		{
			// Always the inverse of UseSourceEncoding, so two radio buttons can bind to one stored
			// flag.
			get { return this.TextFile.UseSourceEncoding == false; }
			set { this.TextFile.UseSourceEncoding = !value; }
		}

		/// <summary>
		/// Gets the output for the data.
		/// </summary>
		public TextFileOutput TextFile
		{
			get { return this._textFile; }
		}

		/// <summary>
		/// Gets the list of supported encodings.
		/// </summary>
		public ListEntryCollection<EncodingSupported> EncodingsSupported
		{
			get { return this._listEndodings; }
		}

		/// <summary>
		/// Gets the value indicating that the encodings can be selected.
		/// </summary>
		public bool EnableEncodings
		{
			get { return (this._textFile.UseSourceEncoding == false); }
		}

		/// <summary>
		/// Gets the list of supported encodings.
		/// </summary>
		public ListEntryCollection<string> EncodingsSpecific
		{
			get { return this._listEndodingsSpecific; }
		}

		/// <summary>
		/// Gets the value indicating that a specific encoding can be selected.
		/// </summary>
		public bool EnableEncodingsSpecific
		{
			// The specific list is only usable when the source encoding is off and the chosen
			// encoding is Specific.
			get { return (this._textFile.UseSourceEncoding == false && this._textFile.Encoding == EncodingSupported.Specific); }
		}

		/// <summary>
		/// Gets the list of supported line seperators.
		/// </summary>
		public ListEntryCollection<Format> LineSeperators
		{
			get { return this._listLineSeperators; }
		}

		/// <summary>
		/// Event for when the property changes.
		/// </summary>
		/// <param name="sender">Originator of the event.</param>
		/// <param name="e">Information about how the property changed.</param>
		private void _textFile_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Every change on the output raises all four flags, whichever property changed,
			// because each of them depends on the stored encoding values.
			this.RaisePropertyChanged(nameof(this.UseSourceEncoding));
			this.RaisePropertyChanged(nameof(this.UseSpecificEncoding));
			this.RaisePropertyChanged(nameof(this.EnableEncodings));
			this.RaisePropertyChanged(nameof(this.EnableEncodingsSpecific));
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
					// Looked up on first use only, so building the model does not need the
					// application services to be ready.
					_viewManagerService = WelmeLio.Core.Architecture.ZoneManager.ZoneApplication.Current.Services.Locate<IViewManagerService>();
				}
				return _viewManagerService;
			}
		}

		/// <summary>
		/// Gets a list of all the standard encodings.
		/// </summary>
		/// <returns></returns>
		private System.Collections.Generic.IEnumerable<ListEntry<string>> GetEncodings()
		{
			// get encodings from the .NET framework.
			System.Text.EncodingInfo[] encodings = System.Text.Encoding.GetEncodings();

			// iterate
			foreach (System.Text.EncodingInfo encoding in encodings.OrderBy(ei => ei.Name))
			{
				// return the item
				yield return new ListEntry<string>(encoding.Name.ToUpper() + " - " + encoding.DisplayName, encoding.Name);
			}
		}

		/// <summary>
		/// Gets a list of Line Seperators supported.
		/// </summary>
		/// <returns></returns>
		private System.Collections.Generic.IEnumerable<ListEntry<Format>> GetLineSeperators()
		{
			// return the items
			yield return new ListEntry<Format>("Carriage Return/New Line", Format.CRNL);
			// The order here is the order shown in the drop-down, with CRLF first.
			yield return new ListEntry<Format>("New Line", Format.NL);
			yield return new ListEntry<Format>("Carriage Return", Format.CR);
		}
	}
}
