/*
 * Carries what a command needs to know about the two documents under comparison: a context per
 * side, the comparison between them, and which side is active. Its methods turn a command's side
 * setting into a concrete answer, where Left and Right are fixed and Selected or any other value
 * falls back to the active side. Commands and action captures call it to find the document, view
 * or direction to act on.
 */
using DataCompare.Engine.Actions.Constant;
using System.Diagnostics.CodeAnalysis;

using DataCompare.Engine.Document.Compare;

using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Views;

namespace DataCompare.Engine.Actions.Shared.Model
{
    public class ActionContext
    {
        [SuppressMessage("Sonar", "S1104", Justification = "Members are private, used privately with structured properties")]
        private readonly DocumentContext _documentLeft;
        [SuppressMessage("Sonar", "S1104", Justification = "Members are private, used privately with structured properties")]
        private readonly DocumentContext _documentRight;
        [SuppressMessage("Sonar", "S1104", Justification = "Members are private, used privately with structured properties")]
        private readonly DocumentCompare _documentCompare;
        [SuppressMessage("Sonar", "S1104", Justification = "Members are private, used privately with structured properties")]
        private DocumentSide _documentSide;

        /// <summary>
        /// The second parameter is stored as the right-side context despite its name.
        /// </summary>
        public ActionContext(DocumentContext documentLeft, DocumentContext presenter, DocumentCompare documentCompare)
        {
            _documentLeft = documentLeft;
            _documentRight = presenter;
            _documentCompare = documentCompare;
        }


        public DocumentContext SideLeft => _documentLeft;
        public DocumentContext SideRight => _documentRight;
        public DocumentCompare CompareDocument => _documentCompare;

        /// <summary>
        /// Set by the caller before a command runs; every Selected or default lookup below reads
        /// it.
        /// </summary>
        public DocumentSide Orientation
        {
            get { return _documentSide; }
            set { _documentSide = value; }
        }

        /// <summary>
        /// Both are false if the side is neither Left nor Right, while the resolving methods below
        /// still pick the right side in that case.
        /// </summary>
        public bool LeftActive => _documentSide == DocumentSide.Left;
        public bool RightActive => _documentSide == DocumentSide.Right;


        public bool LeftDirected(CommandSide commandSide)
        {
            switch (commandSide)
            {
                case CommandSide.Left:
                    return true;
                case CommandSide.Right:
                    return false;

                case CommandSide.Selected:
                default:
                    return _documentSide == DocumentSide.Left;
            }
        }

        /// <summary>
        /// Always the opposite of LeftDirected for the same input, so exactly one direction holds;
        /// a DocumentSide that is neither Left nor Right counts as right.
        /// </summary>
        public bool RightDirected(CommandSide commandSide)
        {
            switch (commandSide)
            {
                case CommandSide.Left:
                    return false;
                case CommandSide.Right:
                    return true;

                case CommandSide.Selected:
                default:
                    return _documentSide != DocumentSide.Left;
            }
        }

        /// <summary>
        /// Returns the comparison's view for the chosen side; for example Selected with the right
        /// side active gives ViewRight.
        /// </summary>
        public View ResolveViewUpdate(CommandSide commandSide)
        {
            switch (commandSide)
            {
                case CommandSide.Left:
                    return _documentCompare.ViewLeft;
                case CommandSide.Right:
                    return _documentCompare.ViewRight;

                case CommandSide.Selected:
                default:
                    if (_documentSide == DocumentSide.Left)
                        return _documentCompare.ViewLeft;
                    else
                        return _documentCompare.ViewRight;
            }
        }


        /// <summary>
        /// Same fallback as the Selected case: any side other than Left yields the right context.
        /// </summary>
        public DocumentContext ResolveSide()
        {
            if (_documentSide == DocumentSide.Left)
                return _documentLeft;
            else
                return _documentRight;
        }

        public DocumentContext ResolveSide(CommandSide commandSide)
        {
            switch (commandSide)
            {
                case CommandSide.Left:
                    return _documentLeft;
                case CommandSide.Right:
                    return _documentRight;

                case CommandSide.Selected:
                default:
                    if (_documentSide == DocumentSide.Left)
                        return _documentLeft;
                    else
                        return _documentRight;
            }
        }
    }
}
