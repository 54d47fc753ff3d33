/*
 * Holds a keyboard shortcut as a key plus modifier flags and turns it into a WPF KeyGesture when
 * asked. Key and Modifiers are the only stored state. The four Modifier flags, KeyName,
 * DisplayName and IsEmpty are computed from those two fields and marked XmlIgnore, so XML
 * serialization keeps only Key and Modifiers. Each setter that changes state goes through
 * FireChanged, which also raises notifications for every property derived from the changed part,
 * so bound checkboxes and display text refresh together. Equality and hashing use only the key and
 * the modifiers.
 */
using System;
using System.Globalization;
using System.Windows.Input;
using System.Xml.Serialization;
using WelmeLio.Core.Common;
using WelmeLio.Core.Text.Extensions;

namespace WelmeLio.Core.WPFGUI.Command.GestureStorage
{
    /// <summary>
    ///     Represents storage for a keyboard KeyGesture. Usefull for when storing keygestures.
    /// </summary>
    /// <remarks>
    ///     Will fire PropertyChanged when changes are made, with the correct name of the property
    ///     that changed.
    /// </remarks>
    public class GestureItem : NotificationObject
    {
        /// <summary>
        /// Bit flags: the four Modifier properties each set or clear a single bit of this field.
        /// </summary>
        private ModifierKeys _modifiers;
        private Key _key;

        /// <summary>
        /// Leaves Key.None and ModifierKeys.None, so a new item is IsEmpty; XmlSerializer also
        /// needs a public parameterless constructor to rebuild items.
        /// </summary>
        public GestureItem()
        {
        }

        public GestureItem(Key key)
        {
            _key = key;
        }

        public GestureItem(Key key, ModifierKeys modifiers)
        {
            _modifiers = modifiers;
            _key = key;
        }

        public GestureItem(KeyGesture keyGesture)
        {
            _modifiers = keyGesture.Modifiers;
            _key = keyGesture.Key;
        }

        /// <summary>
        /// Copy ctor
        /// </summary>
        public GestureItem(GestureItem gestureItem)
        {
            _modifiers = gestureItem.Modifiers;
            _key = gestureItem.Key;
        }

        public ModifierKeys Modifiers
        {
            get { return _modifiers; }
            set
            {
                // SetAndNotify reports whether the value changed, and only then are the dependent
                // flag and display properties raised.
                if (SetAndNotify(ref _modifiers, value, nameof(Modifiers)))
                {
                    FireChanged(false, true);
                }
            }
        }

        public Key Key
        {
            get { return _key; }
            set
            {
                if (SetAndNotify(ref _key, value, nameof(Key)))
                {
                    FireChanged(true, false);
                }
            }
        }

        [XmlIgnore]
        public bool ModifierAlt
        {
            get { return (_modifiers & ModifierKeys.Alt) != 0; }
            set
            {
                // Writes the field directly rather than through Modifiers, so FireChanged is what
                // raises Modifiers and the other flags. For example, setting this on a
                // Control-only item gives Control|Alt, and clearing it gives Control again.
                if (ModifierAlt != value)
                {
                    if (value)
                    {
                        _modifiers |= ModifierKeys.Alt;
                    }
                    else
                    {
                        _modifiers &= ~ModifierKeys.Alt;
                    }
                    FireChanged(false, true);
                }
            }
        }

        [XmlIgnore]
        public bool ModifierControl
        {
            get { return (_modifiers & ModifierKeys.Control) != 0; }
            set
            {
                if (ModifierControl != value)
                {
                    if (value)
                    {
                        _modifiers |= ModifierKeys.Control;
                    }
                    else
                    {
                        _modifiers &= ~ModifierKeys.Control;
                    }
                    FireChanged(false, true);
                }
            }
        }

        [XmlIgnore]
        public bool ModifierShift
        {
            get { return (_modifiers & ModifierKeys.Shift) != 0; }
            set
            {
                if (ModifierShift != value)
                {
                    if (value)
                    {
                        _modifiers |= ModifierKeys.Shift;
                    }
                    else
                    {
                        _modifiers &= ~ModifierKeys.Shift;
                    }
                    FireChanged(false, true);
                }
            }
        }

        [XmlIgnore]
        public bool ModifierWindows
        {
            get { return (_modifiers & ModifierKeys.Windows) != 0; }
            set
            {
                if (ModifierWindows != value)
                {
                    if (value)
                    {
                        _modifiers |= ModifierKeys.Windows;
                    }
                    else
                    {
                        _modifiers &= ~ModifierKeys.Windows;
                    }
                    FireChanged(false, true);
                }
            }
        }

        [XmlIgnore]
        public string KeyName
        {
            // Text of the key's enum name after the AddSpace extension; display only, not
            // serialized.
            get { return _key.ToString().AddSpace(); }
        }

        [XmlIgnore]
        public string DisplayName
        {
            // Null when ToGesture cannot build a KeyGesture from the current key and modifiers.
            get { return ToGesture()?.GetDisplayStringForCulture(CultureInfo.CurrentCulture); }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is empty.
        /// </summary>
        [XmlIgnore]
        public bool IsEmpty
        {
            get { return _key == Key.None && _modifiers == ModifierKeys.None; }
        }

        public void Reset()
        {
            // Goes through the setters so that each cleared part raises its notifications; a part
            // already at None raises nothing.
            Key = Key.None;
            Modifiers = ModifierKeys.None;
        }

        /// <summary>
        /// Converts the GestureItem into a KeyGesture
        /// </summary>
        public KeyGesture ToGesture()
        {
            // The KeyGesture constructor throws NotSupportedException for combinations it does not
            // accept, such as a letter key without a modifier; those give null, which DisplayName
            // and ToCommands allow for.
            try
            {
                return new KeyGesture(_key, _modifiers);
            }
            catch (NotSupportedException)
            {
                return null;
            }
        }

        public override bool Equals(object obj)
        {
            // Any object that is not a GestureItem, null included, becomes null here and so
            // compares unequal.
            return Equals(obj as GestureItem);
        }

        public bool Equals(GestureItem other)
        {
            if (other == null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            return _key == other._key && _modifiers == other._modifiers;
        }

        public override int GetHashCode()
        {
            // Built from the same two fields that Equals compares, so equal items always get equal
            // hashes.
            return ((int) _key*397) ^ ((int) _modifiers);
        }

        /// <summary>
        /// A modifier change raises all four flag properties because one bit change can alter what
        /// any of them reads. DisplayName depends on both parts, so it is raised for either.
        /// </summary>
        private void FireChanged(bool key, bool modifier)
        {
            if (key)
            {
                RaisePropertyChanged("Key");
                RaisePropertyChanged("KeyName");
            }
            if (modifier)
            {
                RaisePropertyChanged("Modifiers");
                RaisePropertyChanged("ModifierAlt");
                RaisePropertyChanged("ModifierControl");
                RaisePropertyChanged("ModifierShift");
                RaisePropertyChanged("ModifierWindows");
            }
            if (key || modifier)
            {
                RaisePropertyChanged("DisplayName");
            }
        }
    }
}
