using System;
using System.Data;

using WelmeLio.Core.Data.CRM.Interface;
using WelmeLio.Core.Data.Dialect.Interface;

namespace WelmeLio.Core.Data.Dialect.DataConnection
{
	/// <summary>
	/// The class tracks the connection for a given connection and updates as necessary
	/// for multi-threaded environments, be sure to take out a lock using the 'EnterLock'
	/// method since the object itself is not thread-safe after being cast to 'IScopeConnection'
	/// </summary>
	/// <typeparam name="T">The associated factory object</typeparam>
	public class ScopeConnection<T> : IScopeControl_Int, IScopeConnection, ICloneable, IDisposable
		where T : IDataObjectFactory, new()
	{
		#region Constructors & Destructors
		private ScopeConnection( ScopeConnection<T> scCopy )
		{
			// The clone shares the factory instance and the connection string. Its connection,
			// transaction, depth and rollback flag all start fresh.
			_strConnection = scCopy._strConnection;
			_dataObjectFactory = scCopy._dataObjectFactory;
		}

		protected ScopeConnection( string strConnection )
		{
			_strConnection = strConnection;
			
			// pass jobs to interface
			_dataObjectFactory = new T();
		}

		public void Dispose()
		{
			// Only take action if we weren't finalized
			Dispose(true);
			// Don't take care of this on  our own.
			// This object will be cleaned up by the Dispose method.
			// Therefore, you should call GC.SupressFinalize to
			// take this object off the finalization queue
			// and prevent finalization code for this object
			// from executing a second time.
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose( bool bUserCalled )
		{
			// Don't do anything if we are already disposed
			if(_bDisposed == false)
			{
				// Release managed resources if called by the user
				if(bUserCalled == true)
				{
					// clean up the connection
					KillConnection();
				}
			}
			_bDisposed = true;
		}

		protected bool IsDisposed
		{
			get { return _bDisposed; }
		}

		protected void _CheckDisposed()
		{
			if (_bDisposed == true)
			{
				throw new System.ObjectDisposedException(this.GetType().FullName);
			}
		}

		~ScopeConnection()
		{
			// The finalizer does not touch the connection or the transaction.
			Dispose(false);
		}
		#endregion
		
		#region Properties

		bool _bDisposed = false;

		readonly T _dataObjectFactory;
		readonly String _strConnection;
		
		IDbConnection _dbconnCurrent = null;
		IDbTransaction _tranCurrent = null;
		int _intScopeDepth = 0;
		bool _bRollback = false;
		readonly object _syncLock = new Object();

		/// <summary>
		/// Ctor Parameters to a FactoryObject
		/// </summary>
		public string ConnectString => _strConnection;

		/// <summary>
		/// Access to current FactoryObject
		/// </summary>
		public IDataObjectFactory Factory
		{
			get
			{
				_CheckDisposed();

				return _dataObjectFactory;
			}
		}

		public T FactoryObject
		{
			get
			{
				_CheckDisposed();

				return _dataObjectFactory;
			}
		}

		#endregion
		
		#region Methods

		public virtual void ExecuteCleanup()
		{
		}

		public virtual void CheckIntegrity()
		{
		}

		public IScopeConnection Clone()
		{
			return new ScopeConnection<T>(this);
		}
		
		object System.ICloneable.Clone()
		{
			return Clone();
		}

		public IScopeInstance EnterUpdate()
		{
			// Make sure the object is valid
			_CheckDisposed();

			return new ScopeInstance(this);
		}

		public IDisposable EnterLock()
		{
			// Make sure the object is valid
			_CheckDisposed();

			return new ScopeLock(this);
		}
		#endregion

		#region IScopeControl_Int Interface
		void IScopeControl_Int.ScopeEnter()
		{
			lock (_syncLock)
			{
				// keep track of our rollback information
				if (_intScopeDepth == 0)
				{
					// The flag is cleared only on the outermost entry. Inner scopes never reset a
					// rollback asked for by a sibling scope.
					_bRollback = false;
				}
				_intScopeDepth++;
			}
		}

		IDbConnection IScopeControl_Int.Connection
		{
			get
			{
				lock (_syncLock)
				{
					// make sure we're good
					CheckConnection();

					return _dbconnCurrent;
				}
			}
		}

		IDbTransaction IScopeControl_Int.Transaction
		{
			get
			{
				lock (_syncLock)
				{
					// make sure we're good
					CheckConnection();

					return _tranCurrent;
				}
			}
		}

		void IScopeControl_Int.ScopeExit(bool bRollback)
		{
			lock (_syncLock)
			{
				// record the rollback
				if (bRollback == true && _intScopeDepth > 0)
				{
					// Once set, the flag stays set until the outermost exit, so one failing inner
					// scope rolls back the whole transaction.
					_bRollback = true;
				}

				// decrement our counter
				_intScopeDepth--;

				// operation by reference
				if (_intScopeDepth <= 0)
				{
					// close the transaction
					if (_tranCurrent != null)
					{
						// The outermost scope has exited. An unmatched extra exit also lands here,
						// and the depth is then forced back to 0.
						if (_bRollback == true)
						{
							_tranCurrent.Rollback();
						}
						else
						{
							_tranCurrent.Commit();
						}
						_tranCurrent.Dispose();
						_tranCurrent = null;
					}

					// close our connection
					if (_dbconnCurrent != null)
					{
						_dbconnCurrent.Dispose();
						_dbconnCurrent = null;
					}

					// Reset out scope parameters
					_intScopeDepth = 0;
					_bRollback = false;
				}
			}
		}
		#endregion
		#region Helper Methods

		void CheckConnection()
		{
			// make sure we're open
			if (_dbconnCurrent == null && _intScopeDepth > 0)
			{
				// Outside any scope the depth is 0, so nothing is opened and Connection and
				// Transaction return null.
				_dbconnCurrent = _dataObjectFactory.CreateConnection(_strConnection);
				_dbconnCurrent.Open();
				_tranCurrent = _dbconnCurrent.BeginTransaction();
			}
		}

		void KillConnection()
		{
			lock (_syncLock)
			{
				// cleanup our transaction
				if (_tranCurrent != null)
				{
					// Disposing always rolls back a pending transaction. With scopes still open,
					// this rollback happens before the exception below, leaving the connection
					// open but without its transaction.
					_tranCurrent.Rollback();
					_tranCurrent.Dispose();
					_tranCurrent = null;
				}

				// cleanup our connection
				if (_dbconnCurrent != null)
				{
					if (_intScopeDepth > 0)
					{
						throw new ApplicationException("A '" + this.GetType().Name + "' is being disposed with an open instance.");
					}

					_dbconnCurrent.Dispose();
					_dbconnCurrent = null;
				}
			}
		}
		#endregion
	}
}
