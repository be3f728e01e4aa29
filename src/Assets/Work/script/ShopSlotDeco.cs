/*
 * Draws a decoration item in the shop and lets the player select it or clear it. InitUI stores the
 * item and loads its icon. Each frame, Update asks PlayerInfo whether the item is selected and
 * shows either the select button or the clear button with a selected icon. The select and clear
 * buttons start coroutines that post to the server and, on code 0, update PlayerInfo; the next
 * Update then shows the change.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

public class ShopSlotDeco : ShopSlot
{
	public GameObject	m_uiIconParent;
	private GameObject m_icon;
	public GameObject	m_uiSelect;
	public GameObject	m_uiClear;
	public GameObject	m_uiSelectIcon;
	
	private void Awake()
	{
	}
	
	public override void InitUI(ShopItem shopItem)
	{
		base.InitUI(shopItem);
		InitIconUI(shopItem);
	}
	
	private void InitIconUI(ShopItem shopItem)
	{
		// Destroys any earlier icon, so initialising the slot again does not leave two icons.
		if(m_icon)
		{
			NGUITools.DestroyImmediate(m_icon);
		}
		m_icon = ItemCategoryInfo.Instance.LoadIconShop(shopItem.Category, shopItem.ItemId, m_uiIconParent);
	}
	
	private void Update()
	{
		if(PlayerInfo.Instance.IsSelectedDeco(m_shopItem.ItemId))
		{
			m_uiSelect.SetActive(false);
			m_uiClear.SetActive(true);
			m_uiSelectIcon.SetActive(true);
		}
		else
		{
			m_uiSelect.SetActive(true);
			m_uiClear.SetActive(false);
			m_uiSelectIcon.SetActive(false);
		}
	}
	
	private void OnBtMessage(GameObject go)
	{
		switch(go.name)
		{
		case "btn_info":
			{
				GameObject obj = PopupManager.Instance.AddPopup("iteminfodeco");
				if(obj != null)
				{
					ItemInfoDecoPopup popup = obj.GetComponent<ItemInfoDecoPopup>();
					popup.Init(m_shopItem);
				}
			}
			break;
		case "btn_select":
			// Selection is refused with a notice when IsEnableSelectDeco reports that no more
			// decorations can be selected.
			if(PlayerInfo.Instance.IsEnableSelectDeco(m_shopItem.ItemId))
			{
				StartCoroutine("SelectDeco", m_shopItem.ItemId);
			}
			else
			{
				string title = ResourceManager.Instance.GetString("ui_notice_title");
				string message = ResourceManager.Instance.GetString("ui_decoselect_full");
				PopupManager.Instance.AddNotice(Notice.Type.kOk, title, message, false);
			}
			break;
		case "btn_clear":
			// Clear sends a request only when the item is currently selected.
			if(PlayerInfo.Instance.IsSelectedDeco(m_shopItem.ItemId))
			{
				StartCoroutine("UnselectDeco", m_shopItem.ItemId);
			}
			break;
		}
	}
	
	private IEnumerator SelectDeco(int itemId)
	{
		Post message = new Post("select_deco.php");
		message.AddField("strId", NetworkManager.Instance.Userkey);
		message.AddField("decoId", itemId);
		
		PopupManager.Instance.AddLoading();
		yield return StartCoroutine(NetworkManager.Instance.Send(message));
		if(NetworkManager.Instance.Success())
		{
			XmlDocument xml = NetworkManager.Instance.GetResponseXml();
			int code = xml.GetInnerValue("response/code").ToInt();
			if (code == 0)
			{
				// The inventory item's level is passed to SelectDeco; if the item is not found in
				// the inventory, no local selection is made.
				InvenItem invenItem = PlayerInfo.Instance.GetInvenItem(Const.ItemCategory.kDeco, itemId);
				if(invenItem != null)
				{
					PlayerInfo.Instance.SelectDeco(itemId, invenItem.Level);
				}
			}
			else
			{
				NetworkManager.Instance.ResponseFail(code);
			}
		}
		// Loading closes whether or not the request succeeded.
		PopupManager.Instance.CloseLoading();
	}
	
	private IEnumerator UnselectDeco(int itemId)
	{
		Post message = new Post("unselect_deco.php");
		message.AddField("strId", NetworkManager.Instance.Userkey);
		message.AddField("decoId", itemId);
		
		PopupManager.Instance.AddLoading();
		yield return StartCoroutine(NetworkManager.Instance.Send(message));
		if(NetworkManager.Instance.Success())
		{
			XmlDocument xml = NetworkManager.Instance.GetResponseXml();
			int code = xml.GetInnerValue("response/code").ToInt();
			if (code == 0)
			{
				PlayerInfo.Instance.UnselectDeco(m_shopItem.ItemId);
			}
			else
			{
				NetworkManager.Instance.ResponseFail(code);
			}
		}
		// Same close-on-any-result rule as SelectDeco, so the loading popup never stays open after
		// a failed send.
		PopupManager.Instance.CloseLoading();
	}
}
