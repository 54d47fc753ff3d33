/*
 * Tracks the objects already met during one JSON output pass, keyed by reference identity. Each
 * object gets a number from 1 in first-seen order, so a writer can detect an object it reaches
 * again.
 */
using System.Collections.Generic;
using WelmeLio.Core.Text.Serialisation.Helper;
using WelmeLio.Core.Text.Serialisation.JSON.Interface;

namespace WelmeLio.Core.Text.Serialisation.JSON.Common
{
    public class OutputState
    {
        private readonly Dictionary<object, int> _dictObjectID = new Dictionary<object, int>(ReferenceComparer<object>.Default);

        public bool CheckCircular(object objAdd, IJSONWriter writer, out int intID)
        {
            intID = -1;
            //NULL is an exception - always tagged as new to avoid problems.
            if (objAdd == null)
                return false;

            // On a miss, TryGetValue sets intID to 0, so a newly added object reports 0 rather
            // than its new number; a repeat reports its stored number.
            if (!_dictObjectID.TryGetValue(objAdd, out intID))
                _dictObjectID.Add(objAdd, _dictObjectID.Count + 1);    //added
            else
            {
                // A repeat counts as circular only when writer.Depth is above 0; at depth 0 it
                // returns false.
                if (writer.Depth > 0)
                    return true;
            }
            return false;   //not circular
        }
    }
}
