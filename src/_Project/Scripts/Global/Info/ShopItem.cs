/*
 * Shop product data plus read-only properties that query other singletons on every read:
 * PlayerInfo for ownership, level and amount, ItemCategoryInfo for name, selection and validity,
 * and ShopUnlockManager for the lock state. When an item has an unlock mission that is no longer
 * locked, ShopPrice, ShopPriceBefore and ShopPriceType switch to the unlocked price fields.
 * LeftTime stores the remaining sale time together with the moment it was set. The static
 * comparers are meant for List.Sort.
 */
using UnityEngine;

public class ShopItem
{
	private Const.ItemCategory m_category = Const.ItemCategory.kInvalid;
	private int m_itemId = -1;
	private int m_grade;
	private int m_rewardItem;
	private float m_price;
	private float m_priceBefore;
	private int m_priceType;
	private int m_unlockMission;
	private int m_unlockedPrice;
	private int m_unlockedPriceType;
	private int m_leftTime;
	private int m_leftTimeSetTime;
	private int m_status;
	private int m_order;
	private int m_amount;
	private string m_productId = string.Empty;

	public Const.ItemCategory Category
	{
		get { return m_category; }
		set { m_category = value; }
	}

	public int ItemId
	{
		get { return m_itemId; }
		set { m_itemId = value; }
	}

	public int Grade
	{
		get { return m_grade; }
		set { m_grade = value; }
	}

	// 최대 레벨 달성시 받는 장식 아이디
	public int RewardItem
	{
		get { return m_rewardItem; }
		set { m_rewardItem = value; }
	}

	public float Price
	{
		get { return m_price; }
		set { m_price = value; }
	}

	public float PriceBefore
	{
		get { return m_priceBefore; }
		set { m_priceBefore = value; }
	}

	// 0 : gold, 1 : cash, 2 : won, 3 : dollar
	public int PriceType
	{
		get { return m_priceType; }
		set { m_priceType = value; }
	}

	public int UnlockMission
	{
		get { return m_unlockMission; }
		set { m_unlockMission = value; }
	}

	public int UnlockedPrice
	{
		get { return m_unlockedPrice; }
		set { m_unlockedPrice = value; }
	}

	public int UnlockedPriceType
	{
		get { return m_unlockedPriceType; }
		set { m_unlockedPriceType = value; }
	}

	public int LeftTime
	{
		get { return Help.GetRemainUnixTime(m_leftTime, m_leftTimeSetTime); }
		set
		{
			// The setting moment is kept so the getter can pass both values to
			// Help.GetRemainUnixTime.
			m_leftTimeSetTime = Help.GetUnixTimeNow();
			m_leftTime = value;
		}
	}

	// bit 1 : 상점 목록에서 숨김, bit 2 : 기간 한정 판매
	public int Status
	{
		get { return m_status; }
		set { m_status = value; }
	}

	public int Order
	{
		get { return m_order; }
		set { m_order = value; }
	}

	public int Amount
	{
		get { return m_amount; }
		set { m_amount = value; }
	}

	public string ProductId
	{
		get { return m_productId; }
		set { m_productId = value; }
	}

	public string Name
	{
		get { return ItemCategoryInfo.Instance.GetShopItemName(m_category, m_itemId); }
	}

	public bool Owned
	{
		get { return PlayerInfo.Instance.GetInvenItem(m_category, m_itemId) != null; }
	}

	public int Level
	{
		get
		{
			InvenItem item = PlayerInfo.Instance.GetInvenItem(m_category, m_itemId);
			// An item that is not owned reports level 1.
			if (item == null)
				return 1;
			return item.Level;
		}
	}

	public int AmountInven
	{
		get
		{
			InvenItem item = PlayerInfo.Instance.GetInvenItem(m_category, m_itemId);
			// An item that is not owned reports an amount of 0.
			if (item == null)
				return 0;
			return item.Amount;
		}
	}

	public bool Selected
	{
		get { return ItemCategoryInfo.Instance.IsSelected(m_category, m_itemId); }
	}

	// 잠금 미션을 아직 달성하지 못함
	public bool Locked
	{
		get { return ShopUnlockManager.Instance.IsLockedItem(m_category, m_itemId); }
	}

	// 잠금 미션을 달성해서 해제 가격으로 살 수 있음
	public bool Unlocked
	{
		// Items with UnlockMission 0 are never Unlocked, whatever Locked returns.
		get { return m_unlockMission > 0 && Locked == false; }
	}

	public float ShopPrice
	{
		get { return Unlocked ? m_unlockedPrice : m_price; }
	}

	public float ShopPriceBefore
	{
		// Both unlocked prices are the same value, so SalePercent is 0 for an unlocked item.
		get { return Unlocked ? m_unlockedPrice : m_priceBefore; }
	}

	public int ShopPriceType
	{
		get { return Unlocked ? m_unlockedPriceType : m_priceType; }
	}

	public int SalePercent
	{
		get
		{
			if (ShopPriceBefore <= 0)
				return 0;
			// A before-price of 1000 and a price of 700 give 300*100/1000 = 30, with the fraction
			// dropped by the cast.
			return (int)((ShopPriceBefore - ShopPrice) * 100 / ShopPriceBefore);
		}
	}

	public bool IsShopSlot
	{
		get
		{
			// Bit 1 always hides the item. Bit 2 keeps it only while LeftTime is positive, so
			// status 3 is always hidden.
			if ((m_status & 1) > 0)
				return false;
			if ((m_status & 2) > 0 && LeftTime <= 0)
				return false;
			return true;
		}
	}

	public bool IsValid()
	{
		// Valid when ItemCategoryInfo has info for this category and id.
		return ItemCategoryInfo.Instance.GetItemInfo(m_category, m_itemId) != null;
	}

	public static int SortByOrder(ShopItem item1, ShopItem item2)
	{
		// Ascending Order, with ties broken by ascending ItemId.
		if (item1.Order != item2.Order)
			return item1.Order.CompareTo(item2.Order);
		return item1.ItemId.CompareTo(item2.ItemId);
	}

	public static int SortByOrderDesc(ShopItem item1, ShopItem item2)
	{
		// Swapping the arguments reverses both keys: higher Order comes first, and higher ItemId
		// on ties.
		return SortByOrder(item2, item1);
	}

	public static int SortByGrade(ShopItem item1, ShopItem item2)
	{
		if (item1.Grade != item2.Grade)
			return item1.Grade.CompareTo(item2.Grade);
		return SortByOrder(item1, item2);
	}

	public static int SortByGradeDesc(ShopItem item1, ShopItem item2)
	{
		// Only the grade is reversed; ties still use ascending Order and then ItemId.
		if (item1.Grade != item2.Grade)
			return item2.Grade.CompareTo(item1.Grade);
		return SortByOrder(item1, item2);
	}

	// 펫 상점 : 보유한 펫 먼저
	public static int SortInPet(ShopItem item1, ShopItem item2)
	{
		// Owned items come first. Owned queries the inventory on every comparison.
		if (item1.Owned != item2.Owned)
			return item1.Owned ? -1 : 1;
		return SortByGrade(item1, item2);
	}
}
