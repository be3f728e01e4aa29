/*
 * Base for shop slots. It holds the ShopItem given to InitUI, plus an experience flag and level
 * set by SetExperienceItem, and exposes them read-only. Subclasses override InitUI and call the
 * base first, so the item is stored before their own drawing.
 */
using UnityEngine;

public class ShopSlot : MonoBehaviour
{
	protected ShopItem m_shopItem;
	protected bool m_experience;
	protected int m_experienceLevel = 1;

	/// <summary>
	/// Category, ItemId and ToString read m_shopItem, so InitUI must have run before they are used.
	/// </summary>
	public Const.ItemCategory Category
	{
		get
		{
			return m_shopItem.Category;
		}
	}

	public int ItemId
	{
		get
		{
			return m_shopItem.ItemId;
		}
	}

	public ShopItem ShopItem
	{
		get
		{
			return m_shopItem;
		}
	}

	public bool Experience
	{
		get
		{
			return m_experience;
		}
	}

	public int ExperienceLevel
	{
		get
		{
			return m_experienceLevel;
		}
	}

	public override string ToString()
	{
		return string.Format("[ShopSlot: Category={0}, ItemId={1}, ShopItem={2}, Experience={3}, ExperienceLevel={4}]", Category, ItemId, ShopItem, Experience, ExperienceLevel);
	}

	private void Awake()
	{		
	}

	public virtual void InitUI(ShopItem shopItem)
	{
		m_shopItem = shopItem;
	}

	public virtual void SetExperienceItem(int level)
	{
		m_experience = true;
		m_experienceLevel = level;
	}

	protected void ShowDetailPopup()
	{
		GameObject obj = PopupManager.Instance.AddPopup("iteminfo");
		if(obj != null)
		{
			ItemInfoPopup popup = obj.GetComponent<ItemInfoPopup>();
			popup.Init(m_shopItem);
		}
	}
}
