using System;
using System.Collections.Generic;
using WelmeLio.Core.Collections.Interfaces;

namespace WelmeLio.Core.Collections.Tree.Record.Interface;

/// <summary>
/// Interface for Saving and Loading ITreeItem from storage
/// </summary>
/// <typeparam name="TID">Type used as a supporting identifier</typeparam>
/// <typeparam name="TItem">ITreeItem that can be stored within the flat Table</typeparam>
public interface ITreeStorage<TID, TItem> where TItem : ITreeItem<TID>, INamedItem
{
	/// <summary>
	/// Enter Large Update Reducing the Number of Updates made to the underlying storage
	/// <para>When implemented this method will ensure nesting of calls do not apply save changes until after the method disposes once</para>
	/// </summary>
	/// <returns>Disposable Object used to indicate end of scope</returns>
	IDisposable EnterLargeUpdate();


	/// <summary>
	/// Request every item within the storage
	/// </summary>
	/// <returns></returns>
	IEnumerable<TItem> FetchAll();

	/// <summary>
	/// Get record within storage using item ID
	/// </summary>
	/// <param name="itemID"></param>
	/// <returns></returns>
	TItem? GetItem(TID itemID);

	
	/// <summary>
	/// Get parent of item from within storage using item ID
	/// </summary>
	/// <param name="itemID"></param>
	/// <returns>Parent of item or NULL if No Parent is Found</returns>
	TItem? GetParent(TID itemID);

	/// <summary>
	/// Get child of item from within storage using child name
	/// </summary>
	/// <param name="itemID"></param>
	/// <param name="strChildName"></param>
	/// <returns>Matching Child or NULL if No Child with the Name Exist</returns>
	TItem? GetChild(TID itemID, string strChildName);

	/// <summary>
	/// Get child nodes below a particular item within the storage
	/// </summary>
	/// <param name="parentID"></param>
	/// <returns></returns>
	IEnumerable<TItem> FetchChildren(TID parentID);


	/// <summary>
	/// Get parents up until the root for the current item using item ID
	/// </summary>
	/// <param name="itemID"></param>
	/// <returns></returns>
	IEnumerable<TItem> FetchPath(TID itemID);


	/// <summary>
	/// Create a new item within the storage
	/// </summary>
	/// <param name="parentID"></param>
	/// <param name="item"></param>
	/// <returns>Item from storage including its ID</returns>
	TItem AddItem(TID parentID, TItem item);

	/// <summary>
	/// Update Existing record within the storage
	/// </summary>
	/// <param name="item"></param>
	/// <returns></returns>
	TItem UpdateItem(TItem item);

	/// <summary>
	/// Delete item from within the storage using its ID
	/// </summary>
	/// <param name="item"></param>
	void DeleteItem(TItem item);
}
