using System;
using System.Text;

namespace WelmeLio.Core.Text.RuleEngine.Rules
{
    ///<summary>Defines the behaviour or the Add Text rule</summary>
    public class AddTextAction
    {
        ///<summary>The behaviour for the rule when processing text</summary>
        public enum Action
        {
            ///<summary>The text shall be added to the front</summary>
            AddFront,
            ///<summary>The text shall be added to the end</summary>
            AddEnd,
            ///<summary>The text shall be replaced with the new text</summary>
            Replace,
        }

        /// <summary>
        /// Set by the owning rule; while null, changes notify nobody.
        /// </summary>
        private Rule_Base _rcOwner;
        private Action _actTextAction;
        private int _nOffset;

        ///<summary>Default constructor</summary>
        public AddTextAction() { }

        ///<summary>Copy constructor</summary>
        public AddTextAction(AddTextAction ataClone)
        {
            // The owner is not copied; the clone is detached until a rule takes it.
            _actTextAction = ataClone.TextAction;
            _nOffset = ataClone.Offset;
        }

        ///<summary>The rule that owns this action</summary>
        [System.Runtime.Serialization.IgnoreDataMember]
        public Rule_Base Owner
        {
            get { return _rcOwner; }
            internal set { _rcOwner = value; }
        }

        ///<summary>The type of action</summary>
        public Action TextAction
        {
            get { return _actTextAction; }
            set
            {
                // Only a real change notifies the owner, so re-setting a value does not count as
                // an edit.
                if (!Object.Equals(_actTextAction, value))
                {
                    _actTextAction = value;
                    NotifyOwner();
                }
            }
        }

        ///<summary>The offset for the text change</summary>
        public int Offset
        {
            get { return _nOffset; }
            set
            {
                if (!Object.Equals(_nOffset, value))
                {
                    _nOffset = value;
                    NotifyOwner();
                }
            }
        }

        ///<summary>Prepends the description of hte action to the StringBuilder</summary>
        public void CompileDescriptionPrefix(StringBuilder sbTarget)
        {
            switch (_actTextAction)
            {
                case Action.Replace:
                    sbTarget.Append("Replace all text with ");
                    break;
                case Action.AddFront:
                case Action.AddEnd:

                    // A zero or negative offset reads as "Add", a positive one as "Insert".
                    if ( _nOffset > 0 )
                        sbTarget.Append("Insert ");
                    else
                        sbTarget.Append("Add ");

                    break;
            }
        }

        ///<summary>Appends the description of hte action to the StringBuilder</summary>
        public void CompileDescriptionSufix(StringBuilder sbTarget)
        {
            if (_actTextAction == Action.Replace)
            {
                return;
            }

            sbTarget.Append(", ");

            // Example: offset 3 with AddEnd gives ", 3 letters from End"; offset 0 gives ", to
            // End".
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

        ///<summary>Returns true if the insert point is at the start of the string</summary>
        public bool IsAtStart(string strSource, int nInsLength)
        {
            // Replace leaves the start value unchanged, so it is never at the start.
            int nTest = int.MinValue;

            switch (_actTextAction)
            {
                case Action.AddFront:
                    nTest = _nOffset;
                    break;
                case Action.AddEnd:
                    // Counted from the end, so the insert reaches the start once the offset is at
                    // least the length: "abc" with offset 3 gives 0.
                    nTest = strSource.Length - _nOffset;
                    break;
            }

            return nTest <= 0;
        }

        ///<summary>Returns true if the insert point is at the end of the string</summary>
        public bool IsAtEnd(string strSource, int nInsLength)
        {
            // Replace leaves the maximum value, so it always counts as at the end.
            int nTest = int.MaxValue;

            switch (_actTextAction)
            {
                case Action.AddFront:
                    nTest = _nOffset + nInsLength;
                    break;
                case Action.AddEnd:
                    nTest = strSource.Length + nInsLength - _nOffset;
                    break;
            }

            // Positions are measured in the result, which is longer by the inserted text.
            return nTest >= strSource.Length + nInsLength;
        }

        ///<summary>Called to do the actual modification of the filename using the rule</summary>
        public string Process(string strSource, string strInsert)
        {
            string strResult = string.Empty;
            int nPos = _nOffset;

            // The offset is clamped to 0..length so Substring cannot throw; "abc" with offset 10
            // acts as offset 3.
            nPos = Math.Min(nPos, strSource.Length);
            nPos = Math.Max(nPos, 0);

            switch (_actTextAction)
            {
                case Action.AddFront:
                    // Example: "abcde", offset 2, insert "X" gives "abXcde".
                    strResult = strSource.Substring(0, nPos) + strInsert + strSource.Substring(nPos, strSource.Length - nPos);
                    break;
                case Action.AddEnd:
                    // Offset counts back from the end: "abcde", offset 2, insert "X" gives
                    // "abcXde".
                    strResult = strSource.Substring(0, strSource.Length - nPos) + strInsert + strSource.Substring(strSource.Length - nPos, nPos);
                    break;
                case Action.Replace:
                    strResult = strInsert;
                    break;
            }

            return strResult;
        }

        private void NotifyOwner()
        {
            if (_rcOwner != null)
                _rcOwner.NotifyRuleChanged();
        }
    }
}
