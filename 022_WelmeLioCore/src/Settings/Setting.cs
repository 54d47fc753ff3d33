/*
 * Models one node of a settings tree whose value is either a plain object or a SettingCollection
 * of children. Paths split on backslash or slash. Path helpers walk the tree through Children,
 * which turns an empty node into a branch on demand. Each real value change stamps the time and
 * climbs Parent links to the root SettingStore to call ValueChanged. The typed path getters write
 * their default back when the stored value is missing, empty or of another type, so reading also
 * fills the tree.
 */
using System;

namespace WelmeLio.Core.Settings
    {
    public class Setting
        {
        readonly SettingCollection _scOwner;
        /// <summary>
        /// Holds either a leaf value or the SettingCollection of children; the stored type decides
        /// whether the node is a leaf or a branch.
        /// </summary>
        object _objValue;
        DateTime _dtLastChange;

        internal Setting(SettingCollection scOwner) :
            this(scOwner, null)
            {
            }

        internal Setting(SettingCollection scOwner, object objValue)
            {
            _scOwner = scOwner;
            _objValue = objValue;
            _dtLastChange = DateTime.Now;

            // Creating any setting notifies the root, so the tree must be topped by a
            // SettingStore, or GetRoot yields null.
            GetRoot().ValueChanged();
            }

        public object Value
            {
            get
                {
                return _objValue;
                }

            set
                {
                this.SetValue(value, null);
                }
            }

        public DateTime LastChange
            {
            get
                {
                return _dtLastChange;
                }

            internal set
                {
                _dtLastChange = value;
                }
            }

        public Setting Parent
            {
            get
                {
                return _scOwner == null ? null : _scOwner.Owner;
                }
            }

        public object this[string strPath]
            {
            get
                {
                // Reading through the indexer also creates any missing nodes along the path.
                Setting setValue = this.AddPath(strPath);

                return setValue.Value;
                }

            set
                {
                Setting setValue = this.AddPath(strPath);

                setValue.SetValue(value, null);
                }
            }

        public SettingCollection Owner
            {
            get
                {
                return _scOwner;
                }
            }

        public SettingCollection Children
            {
            get
                {
                // An empty node becomes a branch the first time its children are read, while a
                // node holding a plain value fails the cast.
                if (_objValue == null)
                    _objValue = new SettingCollection(this);

                return (SettingCollection)_objValue;
                }
            }

        ////

        public object GetValue(object objDefault)
            {
            this.SetValueIfAbsent(objDefault);
            return this.Value;
            }

        /// <summary>
        /// Unlike the path overloads, a type mismatch here returns the default without storing it.
        /// </summary>
        public T GetValue<T>(T objDefault)
            {
            this.SetValueIfAbsent(objDefault);
            try
                {
                object objValue = this.Value;

                if (objValue is T)
                    return (T)objValue;
                }
            catch (Exception) { }

            return objDefault;
            }

        public object GetValue(string strPath, object objDefault)
            {
            Setting setValue = this.AddPath(strPath);

            setValue.SetValueIfAbsent(objDefault);
            return setValue.Value;
            }

        /// <summary>
        /// Creates the nodes along the path but stores nothing, returning default(T) when the value
        /// is missing or of another type.
        /// </summary>
        public T GetValue<T>(string strPath)
            {
            Setting setValue = this.AddPath(strPath);

            if (setValue.HasValue())
                {
                try
                    {
                    object objValue = setValue.Value;

                    if (objValue is T)
                        return (T)objValue;
                    }
                catch (Exception) { }
                }

            return default(T);
            }

        public T GetValue<T>(string strPath, T objDefault)
            {
            Setting setValue = this.AddPath(strPath);

            if (setValue.HasValue())
                {
                try
                    {
                    object objValue = setValue.Value;

                    if (objValue is T)
                        return (T)objValue;
                    }
                catch (Exception) { }
                }

            // A value of the wrong type is overwritten: with "a/b" holding the string "7",
            // GetValue<int>("a/b", 5) stores and returns 5.
            setValue.SetValue(objDefault, null);
            return objDefault;
            }

        public T GetValue<T>(string strPath, T objDefault, Predicate<T> predValidate)
            {
            Setting setValue = this.AddPath(strPath);

            if (setValue.HasValue())
                {
                try
                    {
                    object objValue = setValue.Value;

                    if (objValue is T)
                        {
                        T t = (T)objValue;

                        // A stored value that fails validation is replaced by the default as well.
                        if (predValidate(t))
                            return t;
                        }
                    }
                catch (Exception) { }
                }

            setValue.SetValue(objDefault, null);
            return objDefault;
            }

        public Setting SetValue(string strPath, object objValue)
            {
            // Returns the leaf node so the caller can keep working with it.
            Setting setValue = this.AddPath(strPath);

            setValue.SetValue(objValue, null);

            return setValue;
            }

        public Setting SetValue(string strPath, object objValue, System.Action actionChange)
            {
            Setting setValue = this.AddPath(strPath);

            setValue.SetValue(objValue, actionChange);

            return setValue;
            }

        public void SetValueIfAbsent(object objValue)
            {
            if (!this.HasValue())
                {
                this.SetValue(objValue, null);
                }
            }

        ////

        public bool IsEmpty()
            {
            return (!this.HasValue() && !this.HasChildren());
            }

        public bool HasValue()
            {
            // An empty string counts as no value, so the getters replace it with their default.
            if (_objValue == null)
                return false;

            if (_objValue is SettingCollection)
                return false;

            return (!(_objValue is string) || !string.IsNullOrEmpty((string)_objValue));
            }

        public bool IsBranch()
            {
            return (_objValue is SettingCollection);
            }

        public bool HasChildren()
            {
            return (_objValue is SettingCollection && ((SettingCollection)_objValue).Count > 0);
            }

        /// <summary>
        /// True when this node is a branch and the other is a branch or still empty.
        /// </summary>
        public bool IsSameTypeAndPossibleBranch(Setting setComp)
            {
            return (
                _objValue is SettingCollection &&
                (setComp._objValue == null || setComp._objValue is SettingCollection));
            }

        public bool IsSameTypeAndBranch(Setting setComp)
            {
            return (_objValue is SettingCollection && setComp._objValue is SettingCollection);
            }

        public bool IsSameTypeAndValue(Setting setComp)
            {
            // True when neither node is a branch; empty nodes count as values here.
            return !(_objValue is SettingCollection || setComp._objValue is SettingCollection);
            }

        public Setting GotoPath(string strPath)
            {
            Setting setPos = this;

            string[] astrPath = strPath.Split(s_acSplit);

            for (int iCnt = 0; iCnt < astrPath.Length; iCnt++)
                {
                setPos = setPos.Children.Find(astrPath[iCnt]);
                // Stops at the first missing segment and returns null instead of creating it.
                if (setPos == null)
                    break;
                }

            return setPos;
            }

        public Setting AddPath(string strPath)
            {
            Setting setPos = this;

            string[] astrPath = strPath.Split(s_acSplit);

            // Each segment goes through Children, so a segment that already holds a plain value
            // throws on the cast.
            for (int iCnt = 0; iCnt < astrPath.Length; iCnt++)
                setPos = setPos.Children.Add(astrPath[iCnt]);

            return setPos;
            }

        ////

        internal void Load(object objValue, DateTime dtStamp)
            {
            // Restores a value and stamp directly, skipping the equality check, the branch check
            // and root notification.
            _objValue = objValue;
            _dtLastChange = dtStamp;
            }

        internal void Load(Setting setValue)
            {
            _objValue = setValue._objValue;
            _dtLastChange = setValue._dtLastChange;
            }

        internal void ChildrenChanged()
            {
            this.GetRoot().ValueChanged();
            }

        internal SettingCollection GetChildren()
            {
            return _objValue as SettingCollection;
            }

        ////

        void SetValue(object value, System.Action actionChange)
            {
            // Only a branch with at least one child is rejected; an empty branch can be
            // overwritten by a value.
            if (this.HasChildren())
                throw new ArgumentException("A setting branch cannot have a Value.");

            // Assigning an equal value leaves the timestamp unchanged and triggers neither the
            // root notification nor the callback.
            if (!object.Equals(_objValue, value))
                {
                _objValue = value;
                _dtLastChange = DateTime.Now;

                this.GetRoot().ValueChanged();

                if (actionChange != null)
                    actionChange();
                }
            }

        SettingStore GetRoot()
            {
            Setting setPos = this;

            while (setPos.Parent != null)
                setPos = setPos.Parent;

            // The top node is returned only if it is a SettingStore; otherwise the result is null.
            return setPos as SettingStore;
            }

        static readonly char[] s_acSplit = { '\\', '/' };
        }
    }
