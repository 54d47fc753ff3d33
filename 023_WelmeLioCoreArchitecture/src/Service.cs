using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using WelmeLio.Core.Architecture.Interface;

namespace WelmeLio.Core.Architecture
{
	/// <summary>
	/// Allows you to access services required for your entire application without using singletons.
	/// </summary>
	public class Service
	{
		#region Fields

		/// <summary>
		/// One registered service: the concrete type, the live instance if any, and the constructor
		/// used to create it on demand.
		/// </summary>
		private class Entry
		{
			public Type ServiceType { get; set; }

			public object Server { get; set; }

			public ConstructorInfo Constructor { get; set; }
		}

		#region Object Fields

		private readonly Dictionary<Type, Entry> _dictServers;

		private readonly object _objLock = new object();

		private static Service s_serviceInstance;

		#endregion

		#endregion

		#region Constructors

		/// <summary>
		/// Constructor.
		/// </summary>
		private Service()
		{
			_dictServers = new Dictionary<Type, Entry>();
		}

		#endregion

		#region Methods

		/// <summary>
		/// Register a service provider. The service interface and provider must conform.
		/// </summary>
		/// <typeparam name="TService"></typeparam>
		/// <typeparam name="TInstance"></typeparam>
		/// <param name="provider"></param>
		public void Register<TService, TInstance>(TInstance provider) where TInstance : TService where TService : class, IService
		{
			lock (_objLock)
			{
				Type typeService = typeof (TService);

				Entry entry;
				// Registration is first-wins: a second registration for the same interface is
				// silently ignored, as is a provider that fails validation.
				if (ValidateServer(typeService, provider) && !_dictServers.TryGetValue(typeService, out entry))
				{
					entry = new Entry();
					// The runtime type is stored, so FindFirst and Iterate match on what the
					// object really is, not just TInstance.
					entry.ServiceType = provider.GetType();
					entry.Server = provider;
					// A null constructor marks a supplied instance, which UnRegister disposes only
					// when asked to.
					entry.Constructor = null;

					_dictServers.Add(typeService, entry);
				}
			}
		}

		/// <summary>
		/// Register a non-static service provider, created lazily with a default constructor.
		/// </summary>
		/// <typeparam name="TService"></typeparam>
		/// <typeparam name="TInstance"></typeparam>
		public void Register<TService, TInstance>() where TInstance : TService where TService : class, IService
		{
			Register<TService, TInstance>(false);
		}

		/// <summary>
		/// Register a service provider, created lazily with a default constructor if not static.
		/// </summary>
		/// <typeparam name="TService"></typeparam>
		/// <typeparam name="TInstance"></typeparam>
		/// <param name="bStatic"></param>
		public void Register<TService, TInstance>(bool bStatic) where TInstance : TService where TService : class, IService
		{
			lock (_objLock)
			{
				Type typeInstance = typeof(TInstance);
				Type typeService = typeof(TService);

				Entry entry;
				if (ValidateServer(typeService, typeInstance) && !_dictServers.TryGetValue(typeService, out entry))
				{
					entry = new Entry();
					entry.ServiceType = typeInstance;
					entry.Server = null;

					if (bStatic)
					{
						// Static entries have no stored constructor; Locate still builds one on
						// first use through its last-resort path, but UnRegister then treats it
						// like a supplied instance.
						entry.Constructor = null;
					}
					else
					{
						// Includes non-public constructors; null when the type has no
						// parameterless one, and then Locate tries again each call.
						entry.Constructor = typeInstance.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
					}

					_dictServers.Add(typeService, entry);
				}
			}
		}

		/// <summary>
		/// Unregister a service provider.
		/// </summary>
		/// <typeparam name="TService"></typeparam>
		public void UnRegister<TService>(bool bDispose) where TService : class, IService
		{
			lock (_objLock)
			{
				Type typeService = typeof (TService);

				Entry entry;
				if (_dictServers.TryGetValue(typeService, out entry))
				{
					IDisposable pDispose;

					if ((pDispose = entry.Server as IDisposable) != null)
					{
						// Instances created from the stored constructor are always disposed;
						// others only when bDispose is true.
						if (bDispose ||
						    entry.Constructor != null)
						{
							pDispose.Dispose();
						}
					}
				}

				// Removes the entry even if it was never found, which is a no-op.
				_dictServers.Remove(typeService);
			}
		}

		/// <summary>
		/// Locate the service matching the service type. NULL if not found.
		/// Non-Services are ignored.
		/// </summary>
		/// <typeparam name="TService"></typeparam>
		/// <returns></returns>
		public TService Locate<TService>() where TService : class, IService
		{
			TService instance = null;

			lock (_objLock)
			{
				Type typeService = typeof (TService);

				Entry entry;
				if (_dictServers.TryGetValue(typeService, out entry))
				{
					if (entry.Server != null)
					{
						instance = (TService) entry.Server;
					}
					else if (entry.Constructor != null)
					{
						// The created instance is cached, so later calls return the same object.
						entry.Server = entry.Constructor.Invoke(null);
						instance = (TService) entry.Server;
					}
					else
					{
						// Last-resort.
						var constructor = entry.ServiceType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);

						if (constructor != null)
						{
							entry.Server = constructor.Invoke(null);
							instance = (TService) entry.Server;
						}
					}
				}
			}

			return instance;
		}

		/// <summary>
		/// Finds the first service matching the service type.
		/// Non-Services are ignored.
		/// </summary>
		/// <typeparam name="TService"></typeparam>
		/// <returns></returns>
		public TService FindFirst<TService>() where TService : class
		{
			lock (_objLock)
			{
				Type typeService = typeof(TService);

				foreach (var server in _dictServers)
				{
					// Unlike Locate, this matches by the concrete type, so any service
					// implementing TService qualifies, not just the one keyed by it.
					if (typeService.IsAssignableFrom(server.Value.ServiceType))
					{
						// Entries not yet created are skipped rather than constructed here;
						// dictionary order decides which match comes first.
						if (server.Value.Server as TService != null)
						{
							return server.Value.Server as TService;
						}
					}
				}
			}

			return default(TService);
		}

		/// <summary>
		/// Iterates over all services matching the service type.
		/// Non-Services are ignored.
		/// </summary>
		/// <typeparam name="TService"></typeparam>
		public IEnumerable<TService> Iterate<TService>() where TService : class
		{
			// Results are copied under the lock and yielded afterwards, so callers can enumerate
			// without holding the lock. The lock is only taken once enumeration starts.
			List<TService> list = new List<TService>();

			lock (_objLock)
			{
				Type typeService = typeof (TService);

				foreach (var server in _dictServers)
				{
					if (typeService.IsAssignableFrom(server.Value.ServiceType))
					{
						var instance = server.Value.Server as TService;

						if (instance != null)
						{
							list.Add(instance);
						}
					}
				}
			}

			foreach (var item in list)
			{
				yield return item;
			}
		}

		/// <summary>
		/// Validate the server provider, ensuring the typeProvider can cast to the service type.
		/// </summary>
		/// <param name="typeService"></param>
		/// <param name="typeProvider"></param>
		private bool ValidateServer(Type typeService, Type typeProvider)
		{
			// Only interface keys are accepted; a class used as TService always fails validation.
			return typeService.IsInterface && typeService.IsAssignableFrom(typeProvider);
		}

		/// <summary>
		/// Validate the object implements the service type.
		/// </summary>
		/// <param name="typeService"></param>
		/// <param name="provider"></param>
		private bool ValidateServer(Type typeService, object provider)
		{
			// Returns false for a null provider, so null instances are never registered.
			return typeService.IsInterface && typeService.IsInstanceOfType(provider);
		}

		#endregion

		#region Properties

		/// <summary>
		/// Singleton instance.
		/// </summary>
		public static Service Locator
		{
			get
			{
				// Lazy creation without a lock; concurrent first calls can create separate
				// locators with separate registrations.
				if (s_serviceInstance == null)
				{
					s_serviceInstance = new Service();
				}

				return s_serviceInstance;
			}
		}

		#endregion
	}
}
