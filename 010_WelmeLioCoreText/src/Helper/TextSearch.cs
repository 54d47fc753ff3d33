using System.Text.RegularExpressions;
using System.Text;
using System;
using WelmeLio.Core.Text.Extensions;

namespace WelmeLio.Core.Text.Helper
{
    public class TextSearch
    {

        #region Enums

        /// <summary>
        /// The Direction enum is used to define how doc will be searched.
        /// Up searches from the end towards the start.
        /// Down searches from the start towards the end.
        /// </summary>
        public enum Direction
        {
            Up, 
            Down, 
        }


        public enum Scope
        {
            Document,
            Selection,
        }


        public enum Meathod
        {
            Normal, 
            WildCard, 
            RegEx, 
        }

        #endregion Enums


        #region Fields

        private bool _bWholeWordOnly;
        private bool _bMatchCase;
        private Direction _directionSearch = Direction.Down;
        private Meathod _meathodSearch;

        #endregion Fields


        #region Constructors

        public TextSearch()
        { }

        #endregion Constructors


        #region Properties

        public bool WholeWordOnly
        {
            get { return this._bWholeWordOnly; }
            set { this._bWholeWordOnly = value; }
        }

        public bool MatchCase
        {
            get { return this._bMatchCase; }
            set { this._bMatchCase = value; }
        }

        public Meathod SearchMeathod
        {
            get { return this._meathodSearch; }
            set { this._meathodSearch = value; }
        }

        public Direction SearchDirection
        {
            get { return this._directionSearch; }
            set { this._directionSearch = value; }
        }

        #endregion Properties


        #region Methods

        /// <summary>
        /// Returns compiled and optimized Regular Expression that can be used in most operations by the control.
        /// Important: compiled Regular Expressions are about 10 times faster on matching, but take much more time
        /// and continuous sessions of compiling could kill run-time code optimization.
        /// </summary>
        /// <exception cref="FindExpressionException">Exception is thrown if find expression is invalid.</exception>
        public Regex GetSearchRegex(string strFindWhat)
        {

#if DEBUG
            if (strFindWhat == null)
                throw new ArgumentNullException(nameof(strFindWhat), "Text to search for was not provided.");
#endif

            Regex regFind;
            var expString = new StringBuilder();
            RegexOptions reoSearchOptions = RegexOptions.Multiline | RegexOptions.Compiled | RegexOptions.Singleline;

            // Check to see if Match Case is enabled.
            if (!this._bMatchCase)
                reoSearchOptions |= RegexOptions.IgnoreCase;

            // Seach up or down.
            if (this._directionSearch == Direction.Up)
                reoSearchOptions |= RegexOptions.RightToLeft;

            // Match Whole Word Only
            if (this._bWholeWordOnly)
                expString.Append(@"(^|\b)");

            switch (this._meathodSearch)
            {

                case Meathod.Normal:
                    expString.Append(strFindWhat.EscapeRegex());
                    break;

                case Meathod.RegEx:
                    expString.Append(strFindWhat);
                    break;

                case Meathod.WildCard:
                    string expSearch = strFindWhat.WildCardToRegexString();
#pragma warning disable 162
                    expString.Append(expSearch);
#pragma warning restore 162
                    break;
            }

            // Match Whole Word Only
            if (this._bWholeWordOnly)
                expString.Append(@"(\b|$)");

            try
            {
                regFind = new Regex(expString.ToString(), reoSearchOptions);
            }
            catch (ArgumentException ex)
            {
                throw new FindExpressionException("There is an error in the find expression.", ex);
            }

            return regFind;
        }


        /// <summary>
        /// Gets substitue string for find regex.
        /// </summary>
        public string GetReplaceWithExp(string strReplaceWith)
        {

#if DEBUG
            if (strReplaceWith == null)
                throw new ArgumentNullException(nameof(strReplaceWith), "Text to replace is null.");
#endif

            if (this._meathodSearch != Meathod.RegEx)
                return strReplaceWith;
            else
            {
                var exp = new Regex(LineBreak.ExpressionString.Replace(@"\", @"\\"));
                try
                {
                    return Regex.Unescape(exp.Replace(strReplaceWith, Environment.NewLine));
                }
                catch (ArgumentException ex)
                {
                    throw new FindExpressionException("There is an error in the replace expression.", ex);
                }
            }
        }

        #endregion Methods

        #region Inner Classes

        public class FindExpressionException : ApplicationException
        {

            #region Constructors

            /// <summary>
            /// Thrown whenever the find expression is not a valid regular expression, or the
            /// replace expression holds an invalid escape.
            /// </summary>
            public FindExpressionException(string strMessage, ArgumentException expRegex)
                : base(strMessage, expRegex)
            { }


            #endregion Constructors

        }

        #endregion Inner Classes
    }
}
