/*
 * Keeps the shop catalogue as one dictionary per item category, keyed by item id, inside a lazily
 * created singleton; Release drops it, so the next Instance access builds a new empty one. AddItem
 * fills a category and marks it loaded, while Clear empties it and marks it unloaded, so
 * IsInitList is true only once an item has been added since the last clear. A category loaded with
 * no items therefore still reads as not loaded. The owned-count methods combine PlayerInfo's
 * inventory with this catalogue. Boost ids are queued by AddBoostItem until ApplyBoostItem
 * switches each one on, uses up one of each and empties the queue.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShopItemInfo
{
	static ShopItemInfo m_Instance = null;

	public static ShopItemInfo Instance
	{
		get
		{
			if (m_Instance == null)
				m_Instance = new ShopItemInfo();
			return m_Instance;
		}
	}

	public static void Release()
	{
		m_Instance = null;
	}

	/// <summary>
	/// Both arrays are indexed by the category's int value and sized by kMax, so each category
	/// below kMax has a slot; the constructor fills every dictionary slot.
	/// </summary>
	private Dictionary<int, ShopItem>[] m_shopItemList = new Dictionary<int, ShopItem>[(int)Const.ItemCategory.kMax];
	private bool[] m_initList = new bool[(int)Const.ItemCategory.kMax];

	// 게임 시작시 적용할 부스트 아이템
	private List<int> m_boostItemList = new List<int>();

	private ShopItemInfo()
	{
		for (int i = 0; i < (int)Const.ItemCategory.kMax; i++)
		{
			m_shopItemList[i] = new Dictionary<int, ShopItem>();
		}
	}

	public void Clear(Const.ItemCategory category)
	{
		// Categories that are negative, or kMax and above, are ignored here and in the other
		// category methods, rather than indexing past the arrays.
		if (category < 0 || category >= Const.ItemCategory.kMax)
			return;

		m_shopItemList[(int)category].Clear();
		m_initList[(int)category] = false;
	}

	public void AddItem(Const.ItemCategory category, ShopItem item)
	{
		if (category < 0 || category >= Const.ItemCategory.kMax)
			return;

		// An id that is already present replaces the earlier item instead of throwing.
		m_shopItemList[(int)category][item.ItemId] = item;
		m_initList[(int)category] = true;
	}

	public bool IsInitList(Const.ItemCategory category)
	{
		if (category < 0 || category >= Const.ItemCategory.kMax)
			return false;

		return m_initList[(int)category];
	}

	public Dictionary<int, ShopItem> GetShopItemList(Const.ItemCategory category)
	{
		if (category < 0 || category >= Const.ItemCategory.kMax)
			return null;

		return m_shopItemList[(int)category];
	}

	public ShopItem GetItem(Const.ItemCategory category, int itemId)
	{
		Dictionary<int, ShopItem> list = GetShopItemList(category);
		if (list == null)
			return null;

		ShopItem item = null;
		// A missing id leaves item null, which is what the caller gets.
		list.TryGetValue(itemId, out item);
		return item;
	}

	// 최대 레벨 보상으로 이 장식을 주는 아이템
	public ShopItem GetItemFromUpgradeReward(int decoId)
	{
		// Only characters, pets and capes are searched, in that order, and the first item whose
		// RewardItem matches is returned. Within one category the dictionary's enumeration order
		// decides which match wins.
		Const.ItemCategory[] categories = { Const.ItemCategory.kCharacter, Const.ItemCategory.kPet, Const.ItemCategory.kCape };
		for (int i = 0; i < categories.Length; i++)
		{
			foreach (KeyValuePair<int, ShopItem> pair in m_shopItemList[(int)categories[i]])
			{
				if (pair.Value.RewardItem == decoId)
					return pair.Value;
			}
		}
		return null;
	}

	public int GetHasItemCount(Const.ItemCategory category)
	{
		Dictionary<int, InvenItem> invenList = PlayerInfo.Instance.GetInvenList(category);
		if (invenList == null)
			return 0;

		// Counts inventory entries whether or not the catalogue knows them.
		return invenList.Count;
	}

	public int GetHasItemCount(Const.ItemCategory category, Const.GradeType grade)
	{
		Dictionary<int, InvenItem> invenList = PlayerInfo.Instance.GetInvenList(category);
		if (invenList == null)
			return 0;

		int count = 0;
		foreach (KeyValuePair<int, InvenItem> pair in invenList)
		{
			// Inventory keys are taken as item ids, so owned items missing from the catalogue are
			// not counted for any grade.
			ShopItem item = GetItem(category, pair.Key);
			if (item != null && item.Grade == (int)grade)
				count++;
		}
		return count;
	}

	public void AddBoostItem(int itemId)
	{
		// Duplicates are kept, so an id added twice is applied and used up twice.
		m_boostItemList.Add(itemId);
	}

	// 서버가 적용한 부스트 아이템을 게임 데이터에 걸고, 보유 수량을 줄인다
	public void ApplyBoostItem()
	{
		for (int i = 0; i < m_boostItemList.Count; i++)
		{
			int itemId = m_boostItemList[i];
			// The item id is used directly as the BoostItemType value.
			PlayerInfo.Instance.SetBoost((Const.BoostItemType)itemId, true);

			InvenItem invenItem = PlayerInfo.Instance.GetInvenItem(Const.ItemCategory.kBoostItem, itemId);
			// The boost is set even when there is no inventory entry, and Amount never goes below
			// zero.
			if (invenItem != null && invenItem.Amount > 0)
				invenItem.Amount--;
		}
		m_boostItemList.Clear();
	}

	public static void GetItemAbillity(Const.ItemCategory category, int itemId, int level, out int abilityValue, out string abilityName, out string abilityText)
	{
		// The outputs are set first so an unknown item returns 0 and two empty strings.
		abilityValue = 0;
		abilityName = string.Empty;
		abilityText = string.Empty;

		ItemInfo info = ItemCategoryInfo.Instance.GetItemInfo(category, itemId);
		if (info == null)
			return;

		CharInfo charInfo = info as CharInfo;
		if (charInfo != null)
		{
			abilityValue = charInfo.GetAttack(level);
			abilityText = ItemCategoryInfo.Instance.GetUnlockMissionString(itemId);
		}
		else
		{
			// For items other than characters, the skill parameter is truncated, so 2.7 gives 2.
			abilityValue = (int)info.GetSkillParam(level);
			abilityText = ItemCategoryInfo.Instance.GetSkillDescription(category, itemId);
		}
		abilityName = info.GetSkillName(level);
	}
}
