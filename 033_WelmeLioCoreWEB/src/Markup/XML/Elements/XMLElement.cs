/*
 * Base for the XML element types, giving each new element a sequential ID from a static counter
 * under a lock. The markup comes from the subclass's AppendMarkUp, and ToString returns that same
 * markup.
 */
using System;
using System.Text;
using WelmeLio.Core.WEB.Markup.HTML.Document.Interface;
using WelmeLio.Core.WEB.Markup.ML.Elements;

namespace WelmeLio.Core.WEB.Markup.XML.Elements
{
	public abstract class XMLElement : MarkUpElement, IIdentifiable
	{
		readonly UInt64
			_ulngID;

		static UInt64
			s_ulngIDNext;


		protected XMLElement(StructureType structTag, String strContent) :
			base(structTag, strContent)
		{
			_ulngID = NextID();
		}

		protected XMLElement(StructureType structTag, String strName, String strContent) :
			base(structTag, strName, strContent)
		{
			_ulngID = NextID();
		}

		protected XMLElement(XMLElement elementCopy) : base(elementCopy)
		{
			// A copy keeps the source's ID, so a clone and its original compare equal by ID.
			_ulngID = elementCopy._ulngID;
		}

		public UInt64 ID
		{
			get
			{
				return _ulngID;
			}
		}

		public override String ToString()
		{
			return ToMarkUp();
		}

		public String ToMarkUp()
		{
			var stmBuilder = new StringBuilder();
			AppendMarkUp(stmBuilder);
			return stmBuilder.ToString();
		}

		internal static UInt64 NextID()
		{
			lock (typeof(XMLElement))
			{
				// Post-increment, so the first element created in the process gets ID 0.
				return s_ulngIDNext++;
			}
		}

		public abstract XMLElement Clone();
		
		protected abstract void AppendMarkUp(StringBuilder stringBuilder);
	}
}
