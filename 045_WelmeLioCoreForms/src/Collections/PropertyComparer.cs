using System;
using System.Collections;
using System.Reflection;


namespace WelmeLio.Core.Forms.Collections
{
    /// <summary>
    /// Class used to compare any two objects using a reflected base property.
    /// </summary>
    public class PropertyComparer : IComparer
    {
        //
        // Private variables
        //
        private MethodInfo miGetValue;          // Get value method
        private MethodInfo miCompareValue;      // Compare to method for two property of the same type
        private bool bInvert;




        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="typeObject">Type to sort.</param>
        /// <param name="strMeathod">Property method of the object.</param>
        public PropertyComparer(Type typeObject, string strMeathod)
        {
            // Throws ArgumentException when the type has no public property by that name.
            PropertyInfo piCompare = typeObject.GetProperty(strMeathod);

            if (null == piCompare)
            {
                throw(new ArgumentException("The compare property is unknown.", strMeathod));
            }

            Type[] arrTypes = {typeof(object)};

            miGetValue = piCompare.GetGetMethod();
            // Finds CompareTo(object) on the property type. Types without it fall back to a
            // case-insensitive comparison of their ToString text.
            miCompareValue = piCompare.PropertyType.GetMethod("CompareTo", arrTypes);
        }


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="typeObject">Type to sort.</param>
        /// <param name="strMeathod">Property method of the object.</param>
        /// <param name="bInvert">Inverts the sort results.</param>
        public PropertyComparer(Type typeObject, string strMeathod, bool bInvert)
            : this(typeObject, strMeathod)
        {
            this.bInvert = bInvert;
        }

        
        /// <summary>
        /// Compare two objects.
        /// </summary>
        /// <param name="objX">Left object.</param>
        /// <param name="objY">Right object.</param>
        /// <returns>A number describing the relative sort.</returns>
        public int Compare(object objX, object objY)
        {
            int nCompValue;

            // Both objects must be of a type the getter belongs to. A null property value makes
            // either branch below throw.
            object objValueX = miGetValue.Invoke(objX, null);
            object objValueY = miGetValue.Invoke(objY, null);

            if (miCompareValue != null)
            {
                object[] arrParams = {objValueY};

                // Y's value is passed as object and must be one CompareTo accepts; e.g.
                // int.CompareTo(object) throws for a non-int.
                nCompValue = (int)miCompareValue.Invoke(objValueX, arrParams);
            }
            else
            {
                nCompValue = string.Compare(objValueX.ToString(), objValueY.ToString(), true);
            }

            return CheckInvert(nCompValue);
        }


        /// <summary>
        /// Checks if the sort should be inverted.
        /// </summary>
        /// <param name="nCompValue">Unchanged comparison value.</param>
        /// <returns>The possibly inverted value.</returns>
        private int CheckInvert(int nCompValue)
        {
            if (false == bInvert)
                return nCompValue;

            // Negating the result flips the order.
            return nCompValue * -1;
        }
    }
}
