using System;
using System.Diagnostics.CodeAnalysis;
using WelmeLio.Core.Text.Extensions;

namespace WelmeLio.Core.Forms.CommandStructure.Interfaces
{
	/// <summary>
	/// Used by CommandBroker. Provides a communication channel to the command broker on how to handle Commands in the target container.
	/// </summary>
	internal interface ISourceEntry
	{
		object Source
		{
			get;
		}
		Type CommandType
		{
			get;
		}
		bool Enabled
		{
			get;
			set;
		}
		bool Checked
		{
			get;
			set;
		}
		object[] Params
		{
			get;
			set;
		}
		void Bind();
		void UnBind();
		void InitializeCommand(ICommand cmdInit);
	}

	/// <summary>
	/// Lets a source entry reach its broker and remove itself from the collection that holds it.
	/// </summary>
	internal interface ISourceEntryCollection
	{
		CommandBroker Broker
		{
			get;
		}

		void Remove(ISourceEntry isRemove);
	}
}
