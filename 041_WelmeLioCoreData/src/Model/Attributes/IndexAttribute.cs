/*
 * Marks a property as part of a named index; one property may carry several of these, one per
 * index, each flagged unique or not.
 */
using System;

namespace WelmeLio.Core.Data.Model.Attributes
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public class IndexAttribute : Attribute
    {
        private string _name;
        private bool _unique;

        /// <summary>
        /// Unique defaults to false with this constructor.
        /// </summary>
        public IndexAttribute(string name)
        {
            _name = name;
            _unique = false;
        }

        public IndexAttribute(string name, bool unique)
        {
            _name = name;
            _unique = unique;
        }

        public string Name { get { return _name; } set { _name = value; } }
        public bool Unique { get { return _unique; } set { _unique = value; } }
    }
}
