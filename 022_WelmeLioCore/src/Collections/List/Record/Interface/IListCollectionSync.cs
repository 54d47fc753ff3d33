using System;
using System.Collections.Generic;
using WelmeLio.Core.Collections.Interfaces;

namespace WelmeLio.Core.Collections.List.Record.Interface;

/// <summary>
/// Interface for Saving and Loading IListItem from storage
/// </summary>
/// <typeparam name="TID">Type used as a supporting identifier</typeparam>
/// <typeparam name="TItem">IListItem that can be stored within the flat table</typeparam>
public interface IListCollectionSync<TID, TItem>
    where TItem : IListItem<TID>
{
    /// <summary>
    /// Find record from list item match by ID
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    TItem? Find(TID id);
	
    /// <summary>
    /// Add or Update an Item with the list
    /// </summary>
    /// <param name="item">Item to be Added or Updated</param>
    /// <returns>New Index of Item</returns>
    int Add(TItem item);

    /// <summary>
    /// Remove an Item from the List
    /// </summary>
    /// <param name="id">Id of Item to be removed</param>
    /// <returns>True : If items was removed</returns>
    bool Remove(TID id);

    /// <summary>
    /// Clear all items from List
    /// </summary>
    bool Clear();


    /// <summary>
    /// Update items within the collection only inserting items that are not currently within the list that can no longer be checked
    /// </summary>
    /// <param name="enumItems">Items that are to be added / Updated</param>
    /// <returns>True :If Items Have Been Inserted</returns>
    bool Load(IEnumerable<TItem> enumItems);

	/// <summary>
	/// Update items within the collection 
	/// <para>Following Occurs if no match is found within the collection</para>
	/// <para>1) New items can still be added to the collection</para>
	/// <para>2) New items are only added if actionUpdate is not null </para>
	/// </summary>
	/// <param name="enumItems">Items that are to be added / Updated</param>
	/// <param name="actionUpdate">Action used to combine the found item (existing) and the new item</param>
	/// <returns>True : If Items Have Been Inserted or Updated</returns>
	bool Update(IEnumerable<TItem> enumItems, Action<TItem, TItem> actionUpdate);
    
    /// <summary>
    ///  Found any items within the collection that match any id within the set then remove it.
    /// </summary>
    /// <param name="setIDs">List of IDs that exist within the destination collection that need to be Removed</param>
    /// <returns>Number of items that have been removed</returns>
    int Remove(HashSet<TID> setIDs);

	/// <summary>
	/// Remove any items within the collection that do not match any id within the set then remove it.
	/// </summary>
	/// <param name="setIDs">List of IDs that are not to be Removed</param>
	/// <returns>Number of items that have been removed</returns>
	int RemoveNot(HashSet<TID> setIDs);

    /// <summary>
    /// Get all item Ids within Collection
    /// </summary>
    /// <returns></returns>
    IEnumerable<TID> AllIDs();
}
