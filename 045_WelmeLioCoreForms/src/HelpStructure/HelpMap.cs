using System;
using System.Collections.Generic;
using System.Windows.Forms;

// This class provides a generic structure for mapping controls and control types to
// help IDs.  The help ID type is generic, so any type can be chosen that is appropriate for the
// help system being used.

// Potential uses for this module are:
// 1) Building a compiled CHM file using help IDs embedded in applications, which can be accessed from
//    the standard help file viewer without needing to open the help file directly and search for the
//    right help topic.
// 
// 2) Providing online help, where a greater level of hierarchy and ease of browsing can
//    be provided.

// To use this module:
// 1) First instantiate a HelpMap object tied to a specific help file as determined by the application.
//    An example of a goood choice for the help file is an embedded resource within the application.
//    This allows the file to be unziped into a temporary directory and made available to the help
//    system for CHM files.
// 2) For each control we want to show help for map the control instance to a help context.  Map control
//    types to help context where we want every instance of a control type to have a specific context.
// 

namespace WelmeLio.Core.Forms.HelpStructure
{
    /// <summary>
    /// Maps control instances and control types to help IDs. A lookup checks the control, then each
    /// parent in turn. At each level an instance mapping wins over a type mapping, and the default
    /// is used when nothing matches.
    /// </summary>
    public class HelpMap<T> : IDisposable
    {
        //
        // Private Members
        //
        private bool _bDisposed;
        private readonly T _tDefaultHelpID;
        private readonly string _strHelpFile = string.Empty;
        private readonly Dictionary<Control, T> _dictControlMap = new Dictionary<Control, T>();
        private readonly Dictionary<Type, T> _dictTypeMap = new Dictionary<Type, T>();
        /// <summary>
        /// A form that is never shown, used as the parent for Help.ShowHelp. This map owns it and
        /// disposes it.
        /// </summary>
        private Form _frmHelpHost = new Form();



        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="tdefault">Default help context for this application.</param>
        /// <param name="strHelpFile">Help file to use.</param>
        public HelpMap(T tdefault, string strHelpFile)
        {
            // Returned whenever no control in the parent chain is mapped.
            _tDefaultHelpID = tdefault;
            _strHelpFile = strHelpFile;
        }


        /// <summary>
        /// Called when object is being closed out.
        /// </summary>
        public void Dispose()
        {
            DisposeObject(true);
            GC.SuppressFinalize(this);
        }


        /// <summary>
        /// Disposes all objects held by the map.
        /// </summary>
        /// <param name="bDisposing">True when called from Dispose.</param>
        protected virtual void DisposeObject(bool bDisposing)
        {
            // Guards against running the cleanup twice. On the finalizer path nothing managed is
            // touched, since those objects may already be finalized.
            if (false == _bDisposed)
            {
                if (bDisposing)
                {
                    // The clears must run before _bDisposed is set below, because each one calls
                    // _CheckDisposed and would throw afterwards. Clearing also unhooks the
                    // Disposed handlers, so controls stop calling back into this map.
                    ClearControls();
                    ClearTypes();

                    if (null != _frmHelpHost)
                    {
                        _frmHelpHost.Dispose();
                        _frmHelpHost = null;
                    }
                }
            }

            // Set on both paths, so later calls throw even after finalization.
            _bDisposed = true;
        }


        /// <summary>
        /// Gets if this object has been disposed.
        /// </summary>
        protected bool Disposed { get { return _bDisposed; } }


        /// <summary>
        /// Raises an exception if this object has been disposed.
        /// </summary>
        protected void _CheckDisposed()
        {
            if (_bDisposed)
            {
                // Every public member except Dispose throws once the map is disposed.
                throw new ObjectDisposedException(GetType().FullName);
            }
        }


        /// <summary>
        /// Destructor.
        /// </summary>
        ~HelpMap()
        {
            DisposeObject(false);
        }


        /// <summary>
        /// Add a control to the map.
        /// </summary>
        /// <param name="cntrNew">Control to add, will raise an exception if a null reference is passed in.
        /// Will not change existing control to help ID mapping if control already exists, you need
        /// to explicitly remove it before adding it.</param>
        /// <param name="tID">Help context ID to map the control to.</param>
        public void AddControl(Control cntrNew, T tID)
        {
            _CheckDisposed();

            // The first mapping for a control wins; adding it again with a new ID is ignored. A
            // null control throws from ContainsKey.
            if (false == _dictControlMap.ContainsKey(cntrNew))
            {
                // Hooking Disposed lets a disposed control drop out of the map. Otherwise the
                // dictionary would keep it referenced.
                cntrNew.Disposed += cntrNew_Disposed;
                _dictControlMap.Add(cntrNew, tID);
            }
        }


        /// <summary>
        /// Remove a control from the map and stop listening to its dispose event.
        /// </summary>
        /// <param name="cntrRemove">Control to remove.</param>
        public void RemoveControl(Control cntrRemove)
        {
            _CheckDisposed();

            if (_dictControlMap.ContainsKey(cntrRemove))
            {
                cntrRemove.Disposed -= cntrNew_Disposed;
                _dictControlMap.Remove(cntrRemove);
            }
        }


        /// <summary>
        /// Remove all controls in the map and stop listening for events on each.
        /// </summary>
        public void ClearControls()
        {
            _CheckDisposed();

            // Handlers are only unhooked inside the loop; the dictionary is cleared after it,
            // since removing entries during foreach throws.
            foreach (var dictEntry in _dictControlMap)
            {
                dictEntry.Key.Disposed -= cntrNew_Disposed;
            }

            _dictControlMap.Clear();
        }


        /// <summary>
        /// Add an object type to the control type ID map.
        /// </summary>
        /// <param name="typeNew">Type of object to add.  This is a generic WFC type, for example: Button or Label.</param>
        /// <param name="tID">Help context ID to map to this control type.</param>
        public void AddType(Type typeNew, T tID)
        {
            _CheckDisposed();
            // Assigning through the indexer replaces an existing type mapping, unlike AddControl.
            // Lookup uses the exact runtime type, so subclasses of a mapped type do not match.
            _dictTypeMap[typeNew] = tID;
        }


        /// <summary>
        /// Remove an object type from the control type ID map.
        /// </summary>
        /// <param name="typeRemove">Type of object, from the framework.</param>
        public void RemoveType(Type typeRemove)
        {
            _CheckDisposed();
            _dictTypeMap.Remove(typeRemove);
        }


        /// <summary>
        /// Removes all type mappings.
        /// </summary>
        public void ClearTypes()
        {
            _CheckDisposed();
            _dictTypeMap.Clear();
        }


        /// <summary>
        /// Shows the help for a specific control using the provided help file. 
        /// </summary>
        /// <param name="cntrHelp">Control to show the help for.</param>
        public void ShowHelp(Control cntrHelp)
        {
            _CheckDisposed();
            Help.ShowHelp(_frmHelpHost, _strHelpFile, HelpNavigator.TopicId, GetHelpID(cntrHelp));
        }


        /// <summary>
        /// Gets a help context id for a control(the mapping that controls the context ID in iteself then walks the
        /// tree of all parent controls looking for a help context ID.  The first id encountered is used.
        /// </summary>
        /// <param name="cntrHelp">Control to get the help context id for.</param>
        /// <returns>The first mapped help context ID found.  If a mapped help context ID doesn't exist, the
        ///  default is returned.</returns>
        public T GetHelpID(Control cntrHelp)
        {
            _CheckDisposed();

            T tValue;
            tValue = default(T);

            // The nearest mapping up the parent chain wins. Example: a button in a panel mapped to
            // 5, on a form mapped to 1, gives 5. A null control gives the default.
            for (Control cntrCandidate = cntrHelp;
                cntrCandidate != null;
                cntrCandidate = cntrCandidate.Parent)
            {
                if (LookupHelpID(cntrCandidate, out tValue) == true)
                    return tValue;
            }

            return _tDefaultHelpID;
        }


        /// <summary>
        /// Gets one single help context id mapped to either the control instance or its type.
        /// </summary>
        /// <param name="cntrLookup">Control to retreive the help context id for.</param>
        /// <param name="tResult">Resulant help context id.</param>
        /// <returns>True if ID retrieved.</returns>
        private bool LookupHelpID(Control cntrLookup, out T tResult)
        {
            if (_dictControlMap.TryGetValue(cntrLookup, out tResult))
            {
                return true;
            }
            else
            {
                Type typeControl = cntrLookup.GetType();

                if (_dictTypeMap.TryGetValue(typeControl, out tResult))
                {
                    return true;
                }
            }

            return false;
        }


        /// <summary>
        /// Called when a control dies.
        /// </summary>
        /// <param name="sender">Control that died.</param>
        /// <param name="e">Event Args.</param>
        void cntrNew_Disposed(object sender, EventArgs e)
        {
            // Also unhooks the handler, so each control is removed only once.
            RemoveControl((Control)sender);
        }
    }
}
