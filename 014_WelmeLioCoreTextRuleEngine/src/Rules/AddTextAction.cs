/*
 * Places an inserted piece of text in an existing string: Process puts it a clamped number of
 * characters from the front or end, or replaces the whole string. IsAtStart and IsAtEnd report
 * whether that placement touches an edge of the result, and the two CompileDescription methods
 * write the matching words of a rule description. Changing TextAction or Offset goes through
 * NotifyOwner to the owning rule; Owner is not serialised, so the rule sets it again, as
 * Rule_DateTimeAdd does in Position.
 */
using System;
using System.Text;
using System.Xml.Serialization;

namespace WelmeLio.Core.Text.RuleEngine.Rules
{
    /// <summary>
    /// AddTextAction. Holds logic for where to add text / text transformation in Rules.
    /// </summary>
    public class AddTextAction
    {
        public enum Action
        {
            AddFront,
            AddEnd,
            Replace
        }

        private Rule_Base _rcOwner;
        private Action _actTextAction;
        private int _nOffset;

        public AddTextAction()
        {
        }

        /// <summary>
        /// Copies only TextAction and Offset, straight into the fields, so the copy has no Owner
        /// and no change notification is raised until one is assigned.
        /// </summary>
        public AddTextAction(AddTextAction ataClone)
        {
            _actTextAction = ataClone.TextAction;
            _nOffset = ataClone.Offset;
        }

        #region Properties ***************************** PROPERTIES *******************************************************

        /// <summary>
        /// Gets the rule that contains this object.
        /// </summary>
        [XmlIgnore]
        public Rule_Base Owner
        {
            get
            {
                return _rcOwner;
            }
            internal set
            {
                _rcOwner = value;
            }
        }

        /// <summary>
        /// Specifies the text transformation to apply to the file name.
        /// </summary>
        public Action TextAction
        {
            get
            {
                return _actTextAction;
            }
            set
            {
                // Only a real change notifies the owner, so setting the same value again neither
                // clears the rule's cached processor nor raises change events.
                if (!Equals(_actTextAction, value))
                {
                    _actTextAction = value;
                    NotifyOwner();
                }
            }
        }

        /// <summary>
        /// A whole number (0, 1, 2, 3, ...) specifying how far from the front or end
        /// of the existing text the new text is added.
        /// </summary>
        public int Offset
        {
            get
            {
                return _nOffset;
            }
            // Any int is stored; Process clamps it to 0 up to the source length, and the
            // description treats 0 or less as adding at the edge.
            set
            {
                if (!Equals(_nOffset, value))
                {
                    _nOffset = value;
                    NotifyOwner();
                }
            }
        }
        #endregion

        #region Public Methods ***************************** PUBLIC METHODS *******************************************************

        /// <summary>
        /// Compiles the start of the rule description into a string builder
        /// </summary>
        /// <param name="sbTarget">The string builder to compile into.</param>
        public void CompileDescriptionPrefix(StringBuilder sbTarget)
        {
            switch (_actTextAction)
            {
                case Action.AddFront:
                case Action.AddEnd:
                    // An offset of 0 or less reads as adding at the edge ("Add"), a positive
                    // offset as inserting inside the text ("Insert").
                    if (_nOffset > 0)
                    {
                        sbTarget.Append("Insert ");
                        break;
                    }

                    sbTarget.Append("Add ");
                    break;
                case Action.Replace:
                    sbTarget.Append("Replace all text with ");
                    break;
            }
        }

        /// <summary>
        /// Compiles the end of the rule description into a string builder
        /// </summary>
        /// <param name="sbTarget">The string builder to compile into.</param>
        public void CompileDescriptionSufix(StringBuilder sbTarget)
        {
            // Replace has no position, so nothing is appended.
            if (_actTextAction == Action.Replace)
                return;

            sbTarget.Append(", ");

            // For example, AddEnd with offset 3 gives ", 3 letters from End", offset 1 drops the
            // "s", and offset 0 gives ", to End".
            if (_nOffset > 0)
            {
                sbTarget.Append(_nOffset);
                sbTarget.Append(" letter");
                sbTarget.Append(_nOffset > 1 ? "s" : string.Empty);
                sbTarget.Append(" from ");
            }
            else
            {
                sbTarget.Append("to ");
            }

            switch (_actTextAction)
            {
                case Action.AddFront:
                    sbTarget.Append("Front");
                    break;
                case Action.AddEnd:
                    sbTarget.Append("End");
                    break;
            }
        }

        public bool IsAtStart(string strSource, int nInsLength)
        {
            // Replace leaves int.MinValue, so it always counts as at the start; the offset is not
            // clamped here, so for "abc" AddEnd with offset 3 or more gives 0 or less, which is
            // true.
            int nInsStart = int.MinValue;
            switch (_actTextAction)
            {
                case Action.AddFront:
                    nInsStart = _nOffset;
                    break;
                case Action.AddEnd:
                    nInsStart = strSource.Length - _nOffset;
                    break;
            }

            return nInsStart <= 0;
        }

        public bool IsAtEnd(string strSource, int nInsLength)
        {
            // Replace leaves int.MaxValue and always counts as at the end. For "abc" and a
            // 2-letter insert the result ends at 5: AddFront offset 3 gives 3+2=5, true; AddEnd
            // offset 0 gives 5, true; AddEnd offset 1 gives 4, false.
            int nInsEnd = int.MaxValue;
            switch (_actTextAction)
            {
                case Action.AddFront:
                    nInsEnd = _nOffset + nInsLength;
                    break;
                case Action.AddEnd:
                    nInsEnd = strSource.Length + nInsLength - _nOffset;
                    break;
            }

            return nInsEnd >= (strSource.Length + nInsLength);
        }

        public string Process(string strSource, string strInsert)
        {
            string strResult = string.Empty;

            int nTextActionInsertPos = _nOffset;

            // ensure insert position is within string bounds
            nTextActionInsertPos = Math.Min(nTextActionInsertPos, strSource.Length);
            // Clamping keeps both Substring calls in range, e.g. "photo" with offset 9 is treated
            // as offset 5.
            nTextActionInsertPos = Math.Max(nTextActionInsertPos, 0);

            switch (_actTextAction)
            {
                case Action.AddFront:
                    strResult = strSource.Substring(0, nTextActionInsertPos) +
                                 strInsert +
                                 strSource.Substring(nTextActionInsertPos, strSource.Length - nTextActionInsertPos);
                    break;
                // The position counts back from the end: "photo", "_1" and offset 2 give "pho" +
                // "_1" + "to" = "pho_1to".
                case Action.AddEnd:
                    strResult = strSource.Substring(0, strSource.Length - nTextActionInsertPos) +
                                 strInsert +
                                 strSource.Substring(strSource.Length - nTextActionInsertPos, nTextActionInsertPos);
                    break;
                case Action.Replace:
                    strResult = strInsert;
                    break;
            }

            return strResult;
        }

        private void NotifyOwner()
        {
            // A new or copied action has no owner yet, so its changes are kept without any
            // notification.
            if (_rcOwner != null)
                _rcOwner.NotifyRuleChanged();
        }
        #endregion
    }
}
