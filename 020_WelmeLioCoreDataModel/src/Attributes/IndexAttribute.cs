using System;

namespace WelmeLio.Core.Data.Model.Attributes
{
	//Give this attribute one or more names and propert(y|ies) and
	//this'll make a composite index across all the named attributes.

	//Each string name is the name of the index, and should be the same for all
	//columns related to it.

	[AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
	public class IndexAttribute : Attribute
	{
		/// <summary>
		/// Defaults to a non-unique index.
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

		/// <summary>
		/// Properties that share this name form one composite index.
		/// </summary>
		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		public bool Unique
		{
			get { return _unique; }
			set { _unique = value; }
		}

		private string _name;
		private bool _unique;
	}
}
