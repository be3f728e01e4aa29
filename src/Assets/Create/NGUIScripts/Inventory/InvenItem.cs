/*
 * Keeps a player's owned items keyed by item id. InvenItem carries an id, a level and an amount,
 * and InvenItemContainer stores one entry per id in a dictionary. Looking up an unknown id returns
 * null, and adding an id that is already present keeps the first item. Setting a level on, or
 * deleting, an unknown id does nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class InvenItem
{
    public InvenItem() { }
    
    public int ItemId = -1;
    public int Level = 1;
	public int Amount = 1;
}

public class InvenItemContainer
{
	private Dictionary<int, InvenItem> m_container = new Dictionary<int, InvenItem>();
	
	public InvenItemContainer() { }

	/// <summary>
	/// Returns the live dictionary, not a copy, so changes made by callers alter the container
	/// directly.
	/// </summary>
	public Dictionary<int, InvenItem> GetList() { return m_container; }

	// 아이템을 가져온다.
    public InvenItem GetItem(int itemId)
    {
		if (m_container.ContainsKey(itemId))
		{
			return m_container[itemId];
		}
		return null;
	}
	
	// 아이템을 추가한다.
	public void AddItem(InvenItem item)
	{
		if (m_container.ContainsKey(item.ItemId) == false)
		{
			m_container.Add(item.ItemId, item);
		}
	}

    // 아이템이 있는지 체크한다.
    public bool HasItem(int itemId)
    {
        if (m_container.ContainsKey(itemId) == false)
        {
            return false;
        }
        return true;
    }

	// 아이템을 레벨 설정한다.
	public void SetLevel(int itemId, int level)
	{
		if (m_container.ContainsKey(itemId))
		{
			m_container[itemId].Level = level;
		}
	}

    //아이템을 삭제한다.
    public void DeleteItem(int itemId)
    {
        if (m_container.ContainsKey(itemId) == false)
        {
            return;
        }
        m_container.Remove(itemId);
    }
}
