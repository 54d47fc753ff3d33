/*
 * Keeps an in-memory catalogue of external products, filled by a background locate task and read
 * through product-code lookups. StartInitialise launches the task through Messenger, and its
 * completion callback is re-posted to the WPF dispatcher, where the map and list are rebuilt. Both
 * collections are therefore changed only on the UI thread. Until a load completes, lookups return
 * false or null.
 */
using WelmeLio.ApplicationCore.Boot.Action;
using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.ApplicationCore.Boot.Model;
using WelmeLio.ApplicationCore.WPF.Interfaces;
using IAppExternalProductService = WelmeLio.ApplicationCore.WPF.Interfaces.IAppExternalProductService;
using static WelmeLio.Core.Architecture.Background;
using WelmeLio.Core.WEB.Action;
using WelmeLio.Core.Architecture.EntityRelationship;
using WelmeLio.Core.Architecture.Interface;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.ApplicationCore.Boot.Services;

namespace WelmeLio.ApplicationCore.WPF.Services {
	public class AppExternalProductService : IAppExternalProductService, IService {

		#region Fileds

		/// <summary>
		/// Keyed by product code with the default case-sensitive comparer. It is cleared and filled
		/// together with _externalProducts, and the list keeps arrival order.
		/// </summary>
		private readonly Dictionary<string, ExternalProductInfo> _externalProductMap = new Dictionary<string, ExternalProductInfo>();
		private readonly List<ExternalProductInfo> _externalProducts = new List<ExternalProductInfo>();
		/// <summary>
		/// A read-only view over _externalProducts, so callers see the refilled list without being
		/// able to change it.
		/// </summary>
		private readonly IReadOnlyList<ExternalProductInfo> _externalProductsRO;
		private HashSet<string> _setCodesExclude;
		/// <summary>
		/// Set when a load starts and cleared when its completion runs; StartInitialise checks it
		/// to avoid a second load.
		/// </summary>
		private ITracker<AsyncLocateExternalProductsResult> _trackersLoad;

		#endregion

		#region Constructors

		public AppExternalProductService() {
			_externalProductsRO = new ReadOnlyCollection<ExternalProductInfo>(_externalProducts);
		}

		#endregion

		#region IAppExternalProductService

		public IReadOnlyList<ExternalProductInfo> ExternalProducts => _externalProductsRO;

		public bool IsProductVisible(string productCode) {
			// Built on the first call and reused afterwards, so later changes to the license codes
			// are not picked up. Matching ignores case.
			if (_setCodesExclude == null) {
				var licenseService = ApplicationInstance.Current.Services.Locate<IAppLicenseService>();

				_setCodesExclude = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
				if (!string.IsNullOrEmpty(licenseService.ProductCode)) {
					_setCodesExclude.Add(licenseService.ProductCode);
				}
				if (!string.IsNullOrEmpty(licenseService.PrimaryLicense?.ProductCode)) {
					_setCodesExclude.Add(licenseService.PrimaryLicense?.ProductCode);
				}
				_setCodesExclude.Add("UTIL-LIC");
				_setCodesExclude.Add("DATA-PLUS");
			}
			return !_setCodesExclude.Contains(productCode);
		}

		public bool IsInitialised() {
			// An empty locate result leaves this false, so StartInitialise may start another load.
			return _externalProducts.Count > 0;
		}

		public bool StartInitialise() {
			if (_trackersLoad == null && _externalProducts.Count == 0) {
				StartLocateProducts();
				return true;
			}
			return false;
		}

		public bool IsInstalled(string productCode) {
			if (_externalProductMap.TryGetValue(productCode, out var extProduct)) {
				return extProduct.IsInstalled;
			}
			return false;
		}

		public ExternalProductInfo GetProduct(string productCode) {
			if (_externalProductMap.TryGetValue(productCode, out var extProduct)) {
				return extProduct;
			}
			return null;
		}

		#endregion

		#region Helper Functions

		private void StartLocateProducts() {
			// If a task of this type is already running, nothing starts and _trackersLoad stays
			// null.
			if (!Messenger.IsTaskRunning(typeof(AsyncOnlineAction<AsyncLocateExternalProductsParams, AsyncLocateExternalProductsResult>))) {
				var productParams = new AsyncLocateExternalProductsParams {
				};

				_trackersLoad = Messenger.Start<AsyncLocateExternalProductsParams, AsyncLocateExternalProductsResult>(productParams, () => { return new AsyncLocateExternalProducts(); }, StartLocateProductsCompleteAsync);
			}
		}

		private void StartLocateProductsCompleteAsync(ITracker<AsyncLocateExternalProductsResult> tracker) {
			Application.Current.Dispatcher.BeginInvoke(new Action<ITracker<AsyncLocateExternalProductsResult>>(StartLocateProductsCompleteSync), tracker);
		}

		private void StartLocateProductsCompleteSync(ITracker<AsyncLocateExternalProductsResult> tracker) {
			_trackersLoad = null;
			try {
				// The result is read before the collections are cleared, so if reading it throws,
				// the previous products stay. Any exception is swallowed.
				var externalProducts = tracker.Result.ExternalProducts;

				_externalProductMap.Clear();
				_externalProducts.Clear();
				foreach (var extProduct in externalProducts) {
					// A duplicate code keeps the first product seen, e.g. two entries coded X give
					// one map entry and one list item.
					if (!_externalProductMap.ContainsKey(extProduct.Code)) {
						_externalProductMap[extProduct.Code] = extProduct;
						_externalProducts.Add(extProduct);
					}
				}
			} catch { }
		}

		#endregion
	}
}
