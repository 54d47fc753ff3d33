/*
 * Decodes short string or boolean command parameters into a side, an edit scope or a lock flag,
 * and swaps a side for the other one. Each decoder reads one fixed character: the side comes from
 * the first character, while scope and lock come from the second character of a two-character
 * string.
 */
using System.Linq;
using DataCompare.Engine.Actions.Constant;

namespace DataCompare.Engine.Actions.Helper
{
    public static class ParameterHelper
    {
        /// <summary>
        /// Extracts a CommandSide from an object
        /// </summary>
        public static CommandSide ExtractSide(this object objParam)
        {
            // Only the first character is read, so "L" and "LS" both give Left. Null, non-string
            // values and any other leading character give Selected.
            string side = objParam as string;
            if (!string.IsNullOrEmpty(side) && side.Length > 0)
            {
                if (side[0] == 'L') return CommandSide.Left;
                if (side[0] == 'R') return CommandSide.Right;
            }
            return CommandSide.Selected;
        }

        /// <summary>
        /// Extracts a EditScope from an object
        /// </summary>
        public static EditScope? ExtractScope(this object objParam)
        {
            string scope = objParam as string;
            // The string must be exactly two characters long; for example, "LS" gives Selection
            // and "RD" gives Document, so one string can carry both a side and a scope.
            if (!string.IsNullOrEmpty(scope) && scope.Length == 2)
            {
                if (scope[1] == 'S') return EditScope.Selection;
                if (scope[1] == 'D') return EditScope.Document;
            }
            return null;
        }

        /// <summary>
        /// Extracts a boolean from an object
        /// </summary>
        public static bool? ExtractLock(this object objParam)
        {
            string lockText = objParam as string;
            // A two-character string is checked first, then a boxed bool is returned as it is, and
            // anything else gives null.
            if (!string.IsNullOrEmpty(lockText) && lockText.Length == 2)
            {
                if (lockText[1] == 'L') return true;
                if (lockText[1] == 'U') return false;
            }
            if (objParam is bool) return (bool)objParam;
            return null;
        }

        public static CommandSide Invert(this CommandSide commandSide)
        {
            switch (commandSide)
            {
                case CommandSide.Left:
                    return CommandSide.Right;
                case CommandSide.Right:
                    return CommandSide.Left;
                // Selected, and any value that is neither Left nor Right, maps to Selected.
                default:
                    return CommandSide.Selected;
            }
        }

    }

}
