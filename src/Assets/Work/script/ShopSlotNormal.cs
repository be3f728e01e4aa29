/*
 * Draws a general shop item slot with owned, locked, selected and experience states, and forwards
 * its select button to the lobby. InitUI stores the item, loads an icon that depends on the
 * category, and draws once. Update then compares four cached flags against the ShopItem and the
 * experience flag, and redraws only when one of them has changed. UpdateUI refreshes those caches
 * first, so each change causes a single redraw.
 */
using UnityEngine;
using System;

public class ShopSlotNormal : ShopSlot
{
	public GameObject	m_uiIconParent;
	public GameObject	m_uiIconCharacterParent;
	private GameObject m_icon;

	public GameObject	m_uiSelected;
	public GameObject m_uiMission;
	public UILabel m_uiMissionText;
	public GameObject m_uiLimetedSale;
	public GameObject m_uiExperience;

	/// <summary>
	/// Copies of the last drawn state, used by Update to detect changes.
	/// </summary>
	private bool m_experienced;
	private bool m_owned;
	private bool m_locked;
	private bool m_selected;

	private void Awake()
	{
	}

	public override void InitUI(ShopItem shopItem)
	{
		base.InitUI(shopItem);
		InitIconUI(shopItem);
		UpdateUI();
	}

	private void InitIconUI(ShopItem shopItem)
	{
		if(m_icon)
		{
			NGUITools.DestroyImmediate(m_icon);
		}
		
		// Characters use their own icon parent. Characters, pets and capes get their owned look
		// set, while other categories only load the icon.
		if(shopItem.Category == Const.ItemCategory.kCharacter)
		{
			m_icon = ItemCategoryInfo.Instance.LoadIconShop(shopItem.Category, shopItem.ItemId, m_uiIconCharacterParent);
			if(m_icon == null) return;
			
			IconCharacter ic = m_icon.GetComponent<IconCharacter>();
			if(ic)
			{
				ic.SetOwned(shopItem.Owned);
			}
		}
		else if(shopItem.Category == Const.ItemCategory.kPet)
		{
			m_icon = ItemCategoryInfo.Instance.LoadIconShop(shopItem.Category, shopItem.ItemId, m_uiIconParent);
			IconPet icon = m_icon.GetComponent<IconPet>();
			if(icon)
			{
				icon.SetOwned(shopItem.Owned);
			}
		}
		else if(shopItem.Category == Const.ItemCategory.kCape)
		{
			m_icon = ItemCategoryInfo.Instance.LoadIconShop(shopItem.Category, shopItem.ItemId, m_uiIconParent);
			IconCape icon = m_icon.GetComponent<IconCape>();
			if(icon)
			{
				icon.SetOwned(shopItem.Owned);
			}
		}
		else
		{
			m_icon = ItemCategoryInfo.Instance.LoadIconShop(shopItem.Category, shopItem.ItemId, m_uiIconParent);
		}
	}
	
	private void Update()
	{
		// Example: after a purchase sets Owned to true, the next frame no longer matches m_owned
		// and redraws once.
		if(m_owned != m_shopItem.Owned ||
		   m_locked != m_shopItem.Locked ||
		   m_selected != m_shopItem.Selected ||
		   m_experienced != m_experience)
		{
			UpdateUI();
		}
	}

	private void UpdateUI()
	{
		m_selected = m_shopItem.Selected;
		m_owned = m_shopItem.Owned;
		m_locked = m_shopItem.Locked;
		m_experienced = m_experience;

		// Reapplies the owned look to the existing icon for the same three categories instead of
		// reloading it.
		if(m_icon)
		{
			if(m_shopItem.Category == Const.ItemCategory.kCharacter)
			{			
				IconCharacter ic = m_icon.GetComponent<IconCharacter>();
				if(ic)
				{
					ic.SetOwned(m_shopItem.Owned);
				}
			}
			else if(m_shopItem.Category == Const.ItemCategory.kPet)
			{
				IconPet icon = m_icon.GetComponent<IconPet>();
				if(icon)
				{
					icon.SetOwned(m_shopItem.Owned);
				}

			}
			else if(m_shopItem.Category == Const.ItemCategory.kCape)
			{
				IconCape icon = m_icon.GetComponent<IconCape>();
				if(icon)
				{
					icon.SetOwned(m_shopItem.Owned);
				}
				
			}
		}

		// Experience mode hides the limited-sale, selected and mission markers and shows only the
		// experience marker.
		if(m_experienced)
		{
			m_uiLimetedSale.SetActive(false);
			m_uiExperience.SetActive(true);

			m_uiSelected.SetActive(false);
			m_uiMission.SetActive(false);
		}
		else
		{
			m_uiExperience.SetActive(false);
			
			// A locked item shows the mission text that GetItemAbillity returns for its category,
			// id and level; level and missionValue are not used here.
			if(m_shopItem.Locked)
			{
				m_uiMission.SetActive(true);
				int level = 0;
				string missionValue = string.Empty;
				string missionText = string.Empty;
				ShopItemInfo.GetItemAbillity(m_shopItem.Category, m_shopItem.ItemId, m_shopItem.Level, out level, out missionValue, out missionText);
				m_uiMissionText.text = missionText;
			}
			else
			{
				m_uiMission.SetActive(false);
			}

			// Bit 2 of Status turns on the limited-sale marker, but only for items not owned. It
			// also empties the mission text, so a locked limited-sale item keeps the mission
			// object active but blank.
			if((m_shopItem.Status & 2) > 0 && m_shopItem.Owned == false)
			{
				m_uiLimetedSale.SetActive(true);
				m_uiMissionText.text = string.Empty;
			}
			else
			{
				m_uiLimetedSale.SetActive(false);
			}

			m_uiSelected.SetActive(m_shopItem.Selected);
		}
	}

	private void OnBtMessage(GameObject go)
	{
		switch(go.name)
		{
		case "btn_select":
			// 장식은 장식한계 개수 체크
			if(m_shopItem.Category == Const.ItemCategory.kDeco &&
			   PlayerInfo.Instance.IsEnableSelectDeco(m_shopItem.ItemId) == false)
			{
				// A decoration at the selection limit gets a notice instead of being shown in the
				// lobby.
				string title = ResourceManager.Instance.GetString("ui_notice_title");
				string message = ResourceManager.Instance.GetString("ui_decoselect_full");
				PopupManager.Instance.AddNotice(Notice.Type.kOk, title, message, false);
			}
			else
			{
				// Passes the last drawn experience state along with the category and id.
				LobbyScene scene = SceneManager.Instance.GetLobbyScene();
				scene.ShowItem(m_shopItem.Category, m_shopItem.ItemId, m_experienced);
			}
			break;
		}
	}
}
