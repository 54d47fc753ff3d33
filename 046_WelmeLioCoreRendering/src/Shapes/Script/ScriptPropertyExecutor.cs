/*
 * Sets public properties of one target object from text, using the short names given by
 * ScriptPropertyAttribute. The constructor builds a name-to-property map once by reflection.
 * ExecuteQueryString splits name=value pairs joined by & and hands each pair to ExecuteSet, which
 * converts the text to the property's type.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;

namespace WelmeLio.Core.Rendering.Shapes.Script
{
    /// <summary>
    /// Implements a class that implements the logic for the Script property tag.
    /// </summary>
    internal class ScriptPropertyExecutor
    {
        #region Constructors
        public ScriptPropertyExecutor(object objTarget)
        {
            this.m_objTarget = objTarget;
            this.m_typTarget = m_objTarget.GetType();
            this.BuildExecutionMap();
        }
        #endregion

        #region Action
        public int ExecuteQueryString(string strSource)
        {
            int intResult = 0;
            // For "Text=Hi&Bold=True" this yields the pairs (Text, Hi) and (Bold, True). No URL
            // decoding is done, and a key without = is skipped.
            Regex regEx = new Regex("(?<name>[^=&]*)=(?<value>[^&]*)(&|$)", RegexOptions.Compiled);

            string strName = null;
            string strValue = null;

            foreach (Match mMatch in regEx.Matches(strSource))
            {
                strName = mMatch.Groups["name"].Value;
                strValue = mMatch.Groups["value"].Value;
                if (this.ExecuteSet(strName, strValue))
                {
                    // Counts only pairs that were actually applied; unknown names and failed
                    // conversions are not counted.
                    intResult++;
                }
            }
            return intResult;

        }
        public bool ExecuteSet(string strName, string strValue)
        {
            PropertyInfo piMatch;
            // Lookup is by exact, case-sensitive short name.
            if (m_dictMappings.TryGetValue(strName, out piMatch))
            {   //Make sure we can convert the input value and set it
                try
                {   //See if we can set it
                    object objValue = System.Convert.ChangeType(strValue, piMatch.PropertyType);
                    piMatch.SetValue(m_objTarget, objValue, null);
                    return true;
                }
                catch (System.Exception)
                {
                }
            }
            return false;
        }
        #endregion

        #region Utility
        private void BuildExecutionMap()
        {
            foreach (PropertyInfo piMember in m_typTarget.GetProperties())
            {
                foreach (ScriptPropertyAttribute spAttr in piMember.GetCustomAttributes(typeof(ScriptPropertyAttribute), true))
                {   //Map the name for this instance
                    // Add throws if two properties share a short name, so the constructor fails
                    // for such a type.
                    m_dictMappings.Add(spAttr.ShortName, piMember);
                }
            }
        }
        #endregion

        #region Data Model
        object m_objTarget;
        System.Type m_typTarget;
        Dictionary<string, PropertyInfo> m_dictMappings = new Dictionary<string, PropertyInfo>();
        #endregion

    }
}
