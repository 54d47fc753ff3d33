/*
 * Marks a property with a short name under which ScriptPropertyExecutor can set it from name=value
 * text.
 */
using System;

namespace WelmeLio.Core.Rendering.Shapes.Script
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Property)]
    public class ScriptPropertyAttribute : Attribute
    {
        public ScriptPropertyAttribute(string strShortName)
        {
            this.m_strShortName = strShortName;
        }

        public string ShortName
        {
            get
            {
                return m_strShortName;
            }
        }

        string m_strShortName;
    }
}
