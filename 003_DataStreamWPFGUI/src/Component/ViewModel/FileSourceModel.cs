namespace DataStream.WPFGUI.Component.ViewModel
{
	using DataStream.Engine.Job.Rules.Model;
	using WelmeLio.Core.WPFGUI.Services.Contract;

	using WelmeLio.Core.MVVM.ViewModel;
	using WelmeLio.Core.MVVM.EntityRelationship.Service;

	/// <summary>
	/// View model for the file source.
	/// </summary>
	public class FileSourceModel : BaseViewModel
	{
		/// <summary>
		/// Stores the source of the data.
		/// </summary>
		private readonly FileSource _textFile;

		/// <summary>
		/// Defines the amanger for the views.
		/// </summary>
		private IViewManagerService _viewManagerService = null;

		/// <summary>
		/// Initializes a new instance of the <see cref="FileSourceModel"/> class.
		/// </summary>
		/// <param name="textFile">The source of the data.</param>
		public FileSourceModel(FileSource textFile)
		{
			//setup
			this._textFile = textFile;
		}

		/// <summary>
		/// Gets the source of the data.
		/// </summary>
		public FileSource TextFile
		{
			// The same source object is handed out, so edits through bindings go straight into the
			// job rule.
			get { return this._textFile; }
		}		

		/// <summary>
		/// Get the implmentation of the interface for the visual layer.
		/// </summary>
		private IViewManagerService ViewManager
		{
			get
			{
				// The service is looked up on first use only, so creating the model does not need
				// the application services to be ready.
				if (_viewManagerService == null)
				{
					_viewManagerService = WelmeLio.Core.Architecture.ZoneManager.ZoneApplication.Current.Services.Locate<IViewManagerService>();
				}
				return _viewManagerService;
			}
		}
	}
}
