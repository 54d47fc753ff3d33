/*
 * Records the objects met during deserialisation and gives each a numeric ID, so that a later $id
 * can be resolved back to its object. Two dictionaries are kept in step: one maps object to ID and
 * the other maps ID to object.
 */
using WelmeLio.Core.Text.Serialisation.Helper;
using WelmeLio.Core.Text.Serialisation.JSON.Interface;
using System;
using System.Collections.Generic;

namespace WelmeLio.Core.Text.Serialisation.JSON.Common
{
    public class InputState
    {
        //Deserializer
        private readonly Dictionary<object, int> _dictObjectID = new Dictionary<object, int>(ReferenceComparer<object>.Default); //For checking if we already have an object
        private readonly Dictionary<int, Object> _dictIDObject = new Dictionary<int, object>(); //For resolving $id's
        
        /// <summary>
        /// Null is ignored, and an object already present keeps its first ID; since nothing is ever
        /// removed, IDs run 1, 2, 3 in order of first addition.
        /// </summary>
        public void AddObject(Object objAdd, IJSONIterator writer)
        {
            if (objAdd == null)
                return;

            int intID;

            if(_dictObjectID.TryGetValue(objAdd, out intID) == false)
            {
                intID = _dictObjectID.Count + 1;
                _dictObjectID.Add(objAdd, intID);
                _dictIDObject.Add(intID, objAdd);
            }
        }

        /// <summary>
        /// Returns null for any ID that was never assigned, including 0.
        /// </summary>
        public Object FindObject(int intID)
        {
            Object ret;
            if (_dictIDObject.TryGetValue(intID, out ret))
                return ret;

            return null;
        }
    }
}
