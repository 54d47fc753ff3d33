/*
 * Detects whether another process already uses the same instance name by creating a named system
 * mutex. The name comes from the entry assembly or from a given string. The static Mutex keeps its
 * handle open, so the name stays registered for as long as this process runs.
 */
using System;
using System.Reflection;
using System.Threading;

namespace WelmeLio.ApplicationCore.WPF.Instance
{
    public class SingleInstance
    {
        //--------------------------------------------------------------------------------
        private readonly bool _bIsRunning;
        private readonly string _instanceName;

        private static Mutex _mutInstance;

        //--------------------------------------------------------------------------------
        public SingleInstance()
        {
            _instanceName = GetAppName();

            _bIsRunning = CheckInstance(this);
        }

        //--------------------------------------------------------------------------------
        public SingleInstance(string instanceName)
        {
            _instanceName = instanceName;

            _bIsRunning = CheckInstance(this);
        }

        //--------------------------------------------------------------------------------
        public bool IsOriginalRunning => _bIsRunning;

        //--------------------------------------------------------------------------------
        public string UniqueIdentifier => @"-WelmeLio-InstID-" + _instanceName + @"-";

        //--------------------------------------------------------------------------------
        static bool CheckInstance(SingleInstance singleInstance)
        {
            var bNewSpawn = false;

            // createdNew is true only in the first process to create the name, e.g.
            // "-WelmeLio-InstID-MyApp-" for entry assembly MyApp.
            _mutInstance = new Mutex(true, singleInstance.UniqueIdentifier, out bNewSpawn);


            // The first creator owns the mutex and releases it at once; the name persists because
            // the handle stays open. When the name already exists, the caller is not granted
            // ownership, so there is nothing to release.
            if (bNewSpawn)
                _mutInstance.ReleaseMutex();


            // True means another process created the name first.
            return !bNewSpawn;
        }

        //--------------------------------------------------------------------------------
        static string GetAppName()
        {
            // Stays empty when there is no entry assembly, which gives the identifier
            // "-WelmeLio-InstID--".
            string strName = String.Empty;

            Assembly entry = Assembly.GetEntryAssembly();

            if (entry != null)
            {
                AssemblyName curName = entry.GetName();

                strName = curName.Name;
            }

            return strName;
        }
    }
}
