using WelmeLio.Core.WEBEngine.InternetFetch.Interfaces;

namespace WelmeLio.Core.WEBEngine.InternetFetch.Result
{
	/// <summary>
	/// Represents the result of a detect operation
	/// </summary>
	public class ResultDetectResource : ResultFetch, IResourceDetect
	{
		/// <summary>
		/// Indicates if the resource exists
		/// </summary>
		private bool _bExists;

		/// <summary>
		/// Create a result object
		/// </summary>
		/// <param name="strURL"></param>
		public ResultDetectResource(string strURL) : base(strURL) { }
		/// <summary>
		/// Indicates if the resource exists
		/// </summary>
		public bool Exists
		{
			get { return _bExists; }
			protected set { _bExists = value; }
		}
		/// <summary>
		/// The result has been retrieved
		/// </summary>
		/// <param name="bExists"></param>
		protected virtual void OnResource(bool bExists)
		{
			// Subclasses overriding this must call the base or set Exists themselves, otherwise
			// Exists stays false.
			_bExists = bExists;
		}
		/// <summary>
		/// Accept the resource
		/// </summary>
		/// <param name="taskMonitor"></param>
		/// <param name="bExists"></param>
		void IResourceDetect.OnResource(ISiteFetchTaskMonitor taskMonitor, bool bExists)
		{
			// The task monitor is dropped; only the existence flag reaches the overridable hook.
			OnResource(bExists);
		}
	}
}
