/*
 * Keeps at most one wizard page per page type, creates each page on its first lookup through the
 * indexer, and raises CollectionChanged as pages are added and removed. A page must be a Control
 * that implements IWizardPage. Each page gets its tab order set and a Disposed handler, so a page
 * disposed elsewhere drops out of the cache. PurgePages removes matching pages in a fixed order:
 * Removing is raised, the entry is removed and the page disposed, then Removed is raised.
 * PurgeInactive and PurgeAll are two predicates passed to it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using WelmeLio.Core.Events;

namespace WelmeLio.Core.Forms.Dialogs.Wizard
{
    public class WizardPageCache : Core.Collections.Interfaces.IObservableCollection<IWizardPage>
    {
        #region Constructor

        /// <summary>
        /// Internal, so only code in this assembly can create a cache.
        /// </summary>
        internal WizardPageCache()
        {
        }

        #endregion

        #region Implementation

        /// <summary>
        /// Activator.CreateInstance needs a public parameterless constructor on the page type. The
        /// two checks run first, so a wrong type fails with a message that names it.
        /// </summary>
        private IWizardPage CreatePage(Type typePage)
        {
            if (!typeof(IWizardPage).IsAssignableFrom(typePage))
            {
                throw new InvalidCastException(typePage.Name + " does not impliment " + typeof(IWizardPage).Name);
            }
            if (!typeof(Control).IsAssignableFrom(typePage))
            {
                throw new InvalidCastException(typePage.Name + " is not a control");
            }

            IWizardPage page = (IWizardPage)Activator.CreateInstance(typePage);
            Control controlPage = page as Control;

            Windows.TabOrderManager tom = new Windows.TabOrderManager(controlPage);
            tom.AddControlAction(Extensions.ControlExtensions.EnableDoubleBuffering);
            tom.AddControlAction(Extensions.ControlExtensions.ReplaceDefaultFont);
            tom.SetTabOrder(Windows.TabOrderManager.TabScheme.AcrossFirst);

            // Lets a page disposed outside PurgePages be removed from the dictionary and
            // announced.
            controlPage.Disposed += control_Disposed;

            return page;
        }

        internal void PurgeInactive(IWizardPage pageCurrent)
        {
            if (pageCurrent == null) { return; }
            // Pages of the current page's type and pages with Persist set survive; a null current
            // page purges nothing.
            PurgePages(item => !Equals(pageCurrent.GetType(), item.GetType()) && !item.Persist);
        }

        internal void PurgeAll()
        {
            PurgePages(item => true);
        }

        internal void PurgePages(Predicate<IWizardPage> predicateTest)
        {
            Stack<KeyValuePair<Type, IWizardPage>> stackDelete = new Stack<KeyValuePair<Type, IWizardPage>>();

            // Matches are collected first because removing entries while enumerating the
            // dictionary would throw; the stack then processes them in reverse of the order found.
            foreach(KeyValuePair<Type,IWizardPage> pair in _dictPages)
            {
                if(predicateTest(pair.Value))
                {
                    stackDelete.Push(pair);
                }
            }

            while(stackDelete.Count > 0)
            {
                KeyValuePair<Type, IWizardPage> pair = stackDelete.Pop();
                EventExtensions.Raise(CollectionChanged, this, Core.Collections.Constant.CollectionChangeAction.Removing, pair.Value);
                // The entry is removed before Dispose, so the control_Disposed handler that
                // disposal triggers finds no entry and does not raise Removing and Removed a
                // second time.
                _dictPages.Remove(pair.Key);

                IDisposable disposable = pair.Value as IDisposable;
                if(disposable != null)
                {
                    disposable.Dispose();
                }

                EventExtensions.Raise(CollectionChanged, this, Core.Collections.Constant.CollectionChangeAction.Removed, pair.Value);
            }
        }

        #endregion

        #region Event Handlers

        void control_Disposed(object sender, EventArgs e)
        {
            Control control = sender as Control;
            if(control != null)
            {
                IWizardPage page;
                Type typeControl = control.GetType();

                // The lookup uses the control's runtime type, which matches the key because
                // CreatePage instantiates exactly the requested type.
                control.Disposed -= control_Disposed;

                if(_dictPages.TryGetValue(typeControl, out page))
                {
                    EventExtensions.Raise(CollectionChanged, this, Core.Collections.Constant.CollectionChangeAction.Removing, page);
                    _dictPages.Remove(typeControl);

                    EventExtensions.Raise(CollectionChanged, this, Core.Collections.Constant.CollectionChangeAction.Removed, page);
                }
            }
        }

        #endregion

        #region Properties

        public IWizardPage this[Type typePage]
        {
            get
            {
                IWizardPage page;
                // The first request for a type creates the page, stores it and raises Added; later
                // requests return the same instance until it is purged or disposed.
                if (!_dictPages.TryGetValue(typePage, out page))
                {
                    page = CreatePage(typePage);
                    _dictPages.Add(typePage, page);

                    EventExtensions.Raise(CollectionChanged, this, Core.Collections.Constant.CollectionChangeAction.Added, page);
                }

                return page;
            }
        }

        #endregion

        #region Events

        public event Core.Collections.Events.CollectionChangeEventDelegate<IWizardPage> CollectionChanged;

        #endregion

        #region IObservableCollection<IWizardPage> Members

        #region IEnumerable<IWizardPage> Members

        public IEnumerator<IWizardPage> GetEnumerator()
        {
            return _dictPages.Values.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _dictPages.Values.GetEnumerator();
        }

        #endregion

        #endregion

        #region Variables

        /// <summary>
        /// Keyed by exact page type; the enumerators return these values, so the cache must not
        /// change while it is being enumerated.
        /// </summary>
        private readonly Dictionary<Type, IWizardPage> _dictPages = new Dictionary<Type, IWizardPage>();

        #endregion
    }
}
