using WelmeLio.Core.Text.SerialObject.Shared.Output;
using WelmeLio.Core.Text.SerialObject.SerialJSON;
using WelmeLio.Core.WPFGUI.Command.Helper;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Input;

namespace WelmeLio.Core.WPFGUI.Command.GestureStorage
{
    /// <summary>
    /// Storage structure for gestures for commands
    /// </summary>
    public class GestureItemSet
    {
        #region Constants

        /// <summary>
        /// Optional predicate over key and modifiers. When it is null every gesture passes the
        /// filter.
        /// </summary>
        private readonly Func<Key, ModifierKeys, bool> _applicationFilter;

        /// <summary>
        /// Buffer size in bytes used for both the file stream and the text reader or writer.
        /// </summary>
        private const int BUFFER_SIZE = 16384;

        #endregion Constants

        #region Fields

        /// <summary>
        /// Keyed by the command ID from CommandHelper.GetID. A key is only added with a non-empty
        /// list, though UpdateFrom can later empty an existing list.
        /// </summary>
        private readonly Dictionary<string, List<GestureItem>> _gestureMap = new Dictionary<string, List<GestureItem>>();

        #endregion Fields

        #region Constructors

        public GestureItemSet()
        {
        }

        public GestureItemSet(Func<Key, ModifierKeys, bool> applicationFilter)
        {
            _applicationFilter = applicationFilter;
        }

        /// <summary>
        /// Takes ownership of the decoded dictionary as is, without copying it. The filter stays
        /// null, so every gesture passes.
        /// </summary>
        private GestureItemSet(Dictionary<string, List<GestureItem>> gestureList)
        {
            _gestureMap = gestureList;
        }

        /// <summary>
        /// Copies each list so that edits to this set do not change the source set's lists. The
        /// filter is not copied.
        /// </summary>
        private GestureItemSet(GestureItemSet setCopy)
        {
            foreach (KeyValuePair<string, List<GestureItem>> pair in setCopy._gestureMap)
            {
                _gestureMap[pair.Key] = new List<GestureItem>(pair.Value);
            }
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Return the number of commands with gestures the set is holding.
        /// </summary>
        public int Count
        {
            get { return _gestureMap.Count; }
        }

        #endregion Properties

        #region Public Methods

        /// <summary>
        /// Retrieve all gestures that match a specific command.
        /// </summary>
        /// <param name="command">Command to check for gestures that match in the set.</param>
        /// <returns>List of gestures that are in the set, or null if the command wasn't found.</returns>
        public List<GestureItem> GetGestures(RoutedCommand command)
        {
            List<GestureItem> lstGestures;
            return _gestureMap.TryGetValue(CommandHelper.GetID(command), out lstGestures) ? lstGestures : null;
        }

        /// <summary>
        /// Set (add or replace) the gestures of a command.
        /// </summary>
        /// <param name="command">Command to set gestures on</param>
        /// <param name="gestures">List of gestures to set</param>
        /// <param name="filterUsable">
        /// If true, each gesture will be checked for the following rules:
        /// <list type="bullet">
        /// <item>Is the gesture 'really usable'.</item>
        /// <item>If there is a filter set, does it match the filter criteria.</item>
        /// </list>
        /// <br/>If either check produces a false then that gesture will not be added to the set.
        /// </param>
        /// <returns>True if the gestures were able to be added (different than existing) otherwise false.</returns>
        public bool SetGestures(RoutedCommand command, IEnumerable<GestureItem> gestures, bool filterUsable = false)
        {
            // Stays null until a gesture passes, so null means "no surviving gestures" and removes
            // the command's entry.
            List<GestureItem> lstUpdated = null;

            foreach (GestureItem gesture in gestures)
            {
                // With filterUsable false, every gesture is kept, including ones the filter or
                // IsUsable would reject.
                if ((filterUsable == false) || (_FilterGesture(gesture) && gesture.Key.IsUsable()))
                {
                    lstUpdated = lstUpdated ?? new List<GestureItem>();
                    lstUpdated.Add(gesture);
                }
            }

            string strID = CommandHelper.GetID(command);
            List<GestureItem> lstExisting;

            if (_gestureMap.TryGetValue(strID, out lstExisting))
            {
                // Every gesture was filtered out or none were given, so the command loses its
                // entry. This still counts as a change.
                if (lstUpdated == null)
                {
                    _gestureMap.Remove(strID);
                    return true;
                }
                else if (lstUpdated.SequenceEqual(lstExisting) == false)
                {
                    _gestureMap[strID] = lstUpdated;
                    return true;
                }
            }
            else if (lstUpdated != null)
            {
                _gestureMap[strID] = lstUpdated;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Set (add or replace) the gesture for a specific command.
        /// </summary>
        /// <param name="command">Command to add gesture to.</param>
        /// <param name="key">Key to add as the gesture.</param>
        /// <returns>
        /// <br/>True if the gestures was able to be added AND
        /// <br/>The 'Usable' and filter (if provided) conditions were met AND
        /// <br/>Was different then existing.
        /// </returns>
        public bool SetGesture(RoutedCommand command, Key key)
        {
            return SetGesture(command, key, ModifierKeys.None);
        }

        /// <summary>
        /// Set (add or replace) the gesture for a specific command.
        /// </summary>
        /// <param name="command">Command to add gesture to.</param>
        /// <param name="key">Key to add as the gesture.</param>
        /// <param name="modifiers">Modifiers for the gesture.</param>
        /// <returns>
        /// <br/>True if the gestures was able to be added AND
        /// <br/>The 'Usable' and filter (if provided) conditions were met AND
        /// <br/>Was different then existing.
        /// </returns>
        public bool SetGesture(RoutedCommand command, Key key, ModifierKeys modifiers)
        {
            // Unlike SetGestures, this always applies the filter and usability check. It replaces
            // all of the command's existing gestures with this one gesture.
            if (_FilterGesture(key, modifiers) && key.IsUsable())
            {
                List<GestureItem> lstGesture = new List<GestureItem>(){ new GestureItem(key, modifiers) };

                // Returns true even when the same single gesture was already stored.
                _gestureMap[CommandHelper.GetID(command)] = lstGesture;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Update this gesture set with gestures from the provided set.
        /// </summary>
        /// <param name="sourceGestures">The set to take the gestures from</param>
        /// <param name="filterUsable">
        /// If true, each gesture will be checked for the following rules:
        /// <list type="bullet">
        /// <item>Is the gesture 'really usable'.</item>
        /// <item>If there is a filter set, does it match the filter criteria.</item>
        /// </list>
        /// <br/>If either check produces a false then that gesture will not be added to the set.
        /// </param>
        /// <returns>Number of gestures that were updated (replaced or added) on this set.</returns>
        public int UpdateFrom(GestureItemSet sourceGestures, bool filterUsable = false)
        {
            // Only commands already present in this set are updated. Commands found only in the
            // source are ignored.
            if (sourceGestures == null)
                return 0;

            int iUpdateCount = 0;

            List<GestureItem> lstDestination;

            foreach (KeyValuePair<string, List<GestureItem>> pair in sourceGestures._gestureMap)
            {
                if (_gestureMap.TryGetValue(pair.Key, out lstDestination))
                {
                    // The destination list is cleared before filtering. If every source gesture is
                    // rejected, the command keeps an empty list rather than losing its entry.
                    lstDestination.Clear();

                    foreach (GestureItem gesture in pair.Value)
                    {
                        if ((filterUsable == false) || (_FilterGesture(gesture) && gesture.Key.IsUsable()))
                        {
                            lstDestination.Add(gesture);
                            // Counts individual gestures added, not commands. Two commands with 3
                            // gestures each give 6.
                            ++iUpdateCount;
                        }
                    }
                }
            }

            return iUpdateCount;
        }

        /// <summary>
        /// Clear all the stored gestures
        /// </summary>
        public void Clear()
        {
            _gestureMap.Clear();
        }

        /// <summary>
        /// Check if the provided gesture is useable.
        /// </summary>
        /// <param name="gesture">The gesture to check for usable.</param>
        /// <returns></returns>
        public bool IsUsable(GestureItem gesture)
        {
            return (_FilterGesture(gesture) && gesture.Key.IsUsable()) ? true : false;
        }

        /// <summary>
        /// Check if the provided key and modifiers describe a usable gesture.
        /// </summary>
        /// <param name="key">Key to check</param>
        /// <param name="modifiers">Modifiers to check</param>
        /// <returns>True if the gesture is useable else false.</returns>
        public bool IsUsable(Key key, ModifierKeys modifiers)
        {
            return (_FilterGesture(key, modifiers) && key.IsUsable()) ? true : false;
        }

        #endregion Public Methods

        #region Public Static Methods

        /// <summary>
        /// Create a gesture set using commands as the source
        /// </summary>
        /// <param name="commands"></param>
        /// <returns></returns>
        public static GestureItemSet FromCommands(IEnumerable<RoutedCommand> commands)
        {
            // Built with no filter. Commands whose gestures include no KeyGesture get no entry.
            GestureItemSet set = new GestureItemSet();

            foreach (RoutedCommand command in commands)
            {
                set._SetGestures(command, command.InputGestures);
            }

            return set;
        }

        /// <summary>
        /// Apply gestures to a collection of commands
        /// </summary>
        /// <param name="gestureItemSet"></param>
        /// <param name="commands"></param>
        /// <returns></returns>
        public static int ToCommands(GestureItemSet gestureItemSet, IEnumerable<RoutedCommand> commands)
        {
            if (gestureItemSet == null)
                return 0;

            int iExtractCount = 0;

            List<GestureItem> lstGestures;

            foreach (RoutedCommand command in commands)
            {
                if (gestureItemSet._gestureMap.TryGetValue(CommandHelper.GetID(command), out lstGestures))
                {
                    // Only commands present in the set are touched. Their existing InputGestures,
                    // including non-key gestures, are replaced.
                    command.InputGestures.Clear();

                    foreach (GestureItem gestureItem in lstGestures)
                    {
                        KeyGesture gesture = gestureItem.ToGesture();

                        // Gestures that ToGesture cannot turn into a KeyGesture are skipped and
                        // not counted.
                        if (gesture != null)
                        {
                            command.InputGestures.Add(gesture);
                            ++iExtractCount;
                        }
                    }
                }
            }

            return iExtractCount;
        }

        public static GestureItemSet FromFile(string fileName)
        {
            // Throws if the file does not exist. The resulting set has no application filter.
            using (Stream fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read, BUFFER_SIZE, FileOptions.SequentialScan))
            using (TextReader textReader = new StreamReader(fileStream, Encoding.UTF8, false, BUFFER_SIZE, true))
            {
                return new GestureItemSet(JSON.DecodeFrom<Dictionary<string, List<GestureItem>>>(textReader));
            }
        }

        public static void ToFile(GestureItemSet gestureItemSet, string fileName, bool formatted)
        {
            // FileMode.Create truncates any existing file.
            using (Stream fileStream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None, BUFFER_SIZE, FileOptions.SequentialScan))
            using (TextWriter textWriter = new StreamWriter(fileStream, Encoding.UTF8, BUFFER_SIZE, true))
            {
                // Writes the raw command-ID-to-gesture-list map. FromFile expects exactly this
                // shape.
                OutputOptions options = new OutputOptions() { UseExtensions = false, FormatOutput = formatted };

                JSON.EncodeTo(gestureItemSet._gestureMap, textWriter, options);
            }
        }

        #endregion Public Static Methods

        #region Private Methods

        private bool _FilterGesture(GestureItem gesture)
        {
            return (_applicationFilter == null) ? true : _applicationFilter(gesture.Key, gesture.Modifiers);
        }

        private bool _FilterGesture(Key key, ModifierKeys modifiers)
        {
            return (_applicationFilter == null) ? true : _applicationFilter(key, modifiers);
        }

        /// <summary>
        /// Non-generic IEnumerable because InputGestureCollection is not typed. Only KeyGesture
        /// entries are kept, and other gesture types are dropped.
        /// </summary>
        private void _SetGestures(RoutedCommand command, IEnumerable gestures)
        {
            List<GestureItem> lstNewGestures = null;

            foreach (var gesture in gestures)
            {
                KeyGesture keyGesture = gesture as KeyGesture;

                if(keyGesture != null)
                {
                    lstNewGestures = lstNewGestures ?? new List<GestureItem>();
                    lstNewGestures.Add(new GestureItem(keyGesture));
                }
            }

            // Leaves any existing entry untouched when the command has no key gestures.
            if (lstNewGestures != null)
            {
                _gestureMap[CommandHelper.GetID(command)] = lstNewGestures;
            }
        }

        #endregion Private Methods
    }
}
