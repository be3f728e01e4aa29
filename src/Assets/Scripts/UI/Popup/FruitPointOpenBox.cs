/*
 * Runs a five-box pick: the player taps one box, the server opens it and also reveals what the
 * other four held. The chosen reward appears under the tapped box, and the remaining rewards fill
 * the other boxes in response order. The player's fruit point, pet-egg result and any extra reward
 * are updated from the same response. m_bOpened allows one request per opening, and
 * m_waitShowReward blocks ClosePopup until the delayed reward hand-off has run. OnEnable resets
 * the boxes and destroys leftover icons each time the popup is shown.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// Inspector-visible set of widgets for one box. The closed box and its revealed result are
/// separate objects, toggled by the open flow.
/// </summary>
[System.Serializable]
public class FruitPointOpenSelect
{
	public GameObject m_uiBox;
	public TweenController m_uiBoxTween;
	
	public GameObject m_uiResult;
	public GameObject m_uiResultIcon;
	public UILabel m_uiResultItemName;
	public GameObject m_uiResultLight;
	public GameObject m_uiResultSelected;
}

public class FruitPointOpenBox : Popup
{
	/// <summary>
	/// Expected to hold kMaxSelectOpenBox entries, because every loop here indexes it from 0 to 4.
	/// </summary>
	public FruitPointOpenSelect[] m_uiSelect;
	
	const int kMaxSelectOpenBox = 5;
	/// <summary>
	/// Icons loaded into each result slot. They are kept so they can be destroyed before a
	/// replacement icon is loaded or when the popup is shown again.
	/// </summary>
	GameObject[] m_icon = new GameObject[kMaxSelectOpenBox];
	
	int m_selectIndex = 0;
	bool m_bOpened = false;
	/// <summary>
	/// True from the moment the selected reward is scheduled until PushRewardItem hands it over.
	/// While it is true, ClosePopup does nothing.
	/// </summary>
	bool m_waitShowReward = false;
	
	protected override void OnEnable()
	{
		base.OnEnable();
		
		// Allows a new selection each time the popup is shown.
		m_bOpened = false;
		
		for (int i=0; i<kMaxSelectOpenBox; ++i)
		{
			m_uiSelect[i].m_uiBox.SetActive(true);
			m_uiSelect[i].m_uiBoxTween.PlayTweenOpenAnim();
			
			m_uiSelect[i].m_uiResult.SetActive(false);

			if (m_icon[i] != null)
			{
				NGUITools.DestroyImmediate(m_icon[i]);
				m_icon[i] = null;
			}
		}
		
	}
	
	void OnBtMessage(GameObject go)
	{
		switch (go.name)
		{
		case "btn_close":
		case "Bt_Close":
			ClosePopup();
			break;
		case "Bt_Select01":
			m_selectIndex = 0;
			OnBtSelectBox();
			break;
		case "Bt_Select02":
			m_selectIndex = 1;
			OnBtSelectBox();
			break;
		case "Bt_Select03":
			m_selectIndex = 2;
			OnBtSelectBox();
			break;
		case "Bt_Select04":
			m_selectIndex = 3;
			OnBtSelectBox();
			break;
		case "Bt_Select05":
			m_selectIndex = 4;
			OnBtSelectBox();
			break;	
		default:
			break;
		}
	}

	void Update()
	{
		for (int i=0; i<kMaxSelectOpenBox; ++i)
		{
			// Spins each selection marker at 90 degrees per second, so one full turn takes 4
			// seconds.
			m_uiSelect[i].m_uiResultSelected.transform.Rotate(0f, 0f, 90f*Time.deltaTime);
		}
	}


	void OnBtSelectBox()
	{
		// Ignores taps after the first, so a second box cannot send another request while or after
		// the first one runs.
		if (m_bOpened)
		{
			return;
		}

		StartCoroutine("OpenFruitPointBox");
		m_bOpened = true;
	}

	IEnumerator OpenFruitPointBox()
	{
		Post message = new Post("open_fruitpointbox.php");
		message.AddField("strId", NetworkManager.Instance.Userkey);
		message.AddField("boxId", m_selectIndex);
		// The server is told guide step 2 while the open-box guide is active, and -1 otherwise.
		if (GuideManager.Instance.GuideOpenFruitPointBox)
		{
			message.AddField("guidestep", 2);
		}
		else
		{
			message.AddField("guidestep", -1);
		}

		bool success = false;
		PopupManager.Instance.AddLoading();
		yield return StartCoroutine(NetworkManager.Instance.Send(message));
		if (NetworkManager.Instance.Success())
		{
			XmlDocument xml = NetworkManager.Instance.GetResponseXml();
			
			int code = xml.GetInnerValue("response/code").ToInt();
			if (code == 0)
			{
				success = true;

				// On success, every box closes and every result is shown. Highlights are switched
				// off here and turned back on below only for the chosen box.
				for (int i=0; i<kMaxSelectOpenBox; ++i)
				{
					m_uiSelect[i].m_uiBoxTween.PlayTweenCloseAnim();
					m_uiSelect[i].m_uiResult.SetActive(true);
					
					m_uiSelect[i].m_uiResultLight.SetActive(false);
					m_uiSelect[i].m_uiResultSelected.SetActive(false);
				}
				
				int petEggGrade = 0;
				XmlNode node = xml.SelectSingleNode("response/item");
				if (node != null)
				{
					int category = node.GetAttrValue("category").ToInt();
					int itemId = node.GetAttrValue("id").ToInt();
					int amount = node.GetAttrValue("amount").ToInt();
					int level = node.GetAttrValue("level").ToInt();

					bool invenFull = node.GetAttrValue("inven_full").ToBool();		//가방이 찼니 ?

					// Only the box the player tapped gets the light and the rotating marker.
					m_uiSelect[m_selectIndex].m_uiResultLight.SetActive(true);
					m_uiSelect[m_selectIndex].m_uiResultSelected.SetActive(true);

					SetResultUI(m_selectIndex, m_uiSelect[m_selectIndex], (Const.ItemCategory)category, itemId, amount, level);

					if (invenFull)
					{
						string msg = ResourceManager.Instance.GetString("ui_inven_full_mailbox");
						PopupManager.Instance.AddNoticeSimple(msg, false);
						// The reward went to the mailbox instead, so the local mailbox count is
						// raised by one. The popup can then be closed normally because
						// m_waitShowReward stays false.
						PlayerInfo.Instance.MailBoxCount = PlayerInfo.Instance.MailBoxCount + 1;
					}
					else
					{
						// Set before the coroutine starts, so ClosePopup stays blocked during the
						// 1.7 second delay.
						m_waitShowReward = true;
						string msg = ResourceManager.Instance.GetString("ui_reward_fruitpoint_openbox");
						StartCoroutine(PushRewardItem((Const.ItemCategory)category, itemId, level, amount, msg, true));
					}
					
					// For category 4, the shop item's grade is read and passed to
					// SetPetEggOpenResult below. For any other category, the grade stays 0.
					if (category == 4)
					{
						ShopItem item = ShopItemInfo.Instance.GetItem((Const.ItemCategory)category, itemId);
						petEggGrade = item.Grade;
					}
				}
			
				int index = 0;
				XmlNodeList nodeList = xml.SelectNodes("response/remain/item");
				foreach (XmlNode child in nodeList)
				{		
					int category = child.GetAttrValue("category").ToInt();
					int itemId = child.GetAttrValue("id").ToInt();
					int amount = child.GetAttrValue("amount").ToInt();					
					int level = child.GetAttrValue("level").ToInt();

					string name = ItemCategoryInfo.Instance.GetItemName((Const.ItemCategory)category, itemId, amount);
					
					// Skips over the selected box so remaining items fill the others in order. For
					// example, if box 2 was picked, the remaining items go to boxes 0, 1, 3 and 4.
					if (index == m_selectIndex)
					{
						++index;
					}

					SetResultUI(index, m_uiSelect[index], (Const.ItemCategory)category, itemId, amount, level);
					++index;
				}

				// The response carries the fruit point total, which is set as the player's fruit
				// point rather than added to it.
				int fruitPoint = xml.GetInnerValue("response/point").ToInt();
				PlayerInfo.Instance.SetFruitPoint(fruitPoint);

				XmlNode nodePet = xml.SelectSingleNode("response/pet");		// 못주워도 Response에 전달되니 결과를 알려줘야한다.
				if (nodePet != null)
				{
					int itemId = nodePet.GetAttrValue("id").ToInt();
					int level = nodePet.GetAttrValue("level").ToInt();

					PlayerInfo.Instance.SetPetEggOpenResult(petEggGrade, itemId, level);
				}
				
				XmlNode rewardItem = xml.SelectSingleNode("response/rewarditem");		//캐릭터의 Max칸수를 늘리는 아이템 Response가 옴
				if (rewardItem != null)
				{
					int rewardCategory = rewardItem.GetAttrValue("category").ToInt();
					int rewardItemId = rewardItem.GetAttrValue("itemid").ToInt();
					int rewardLevel = rewardItem.GetAttrValue("level").ToInt();
					int rewardAmount = rewardItem.GetAttrValue("amount").ToInt();
					bool rewardInvenFull = rewardItem.GetAttrValue("inven_full").ToBool();
					
					// The extra reward is announced after a 1.5 second delay, either as a mailbox
					// notice or as a pushed reward item.
					if (rewardInvenFull)
					{
						StartCoroutine("ShowInvenFull");
					}
					else
					{
						string msg = ResourceManager.Instance.GetString("ui_reward_levelmax");
						StartCoroutine(ShowRewardItem((Const.ItemCategory)rewardCategory, rewardItemId, rewardLevel, rewardAmount, msg));
					}
				}
				
				// This runs only on a success code. On failure m_bOpened stays true, so no other
				// box can be picked until the popup is shown again.
				GuideManager.Instance.AddGuideEvent(GuideManager.GuideEvent.kOpenFruitBoxSuccess);
			}
			else
			{
				NetworkManager.Instance.ResponseFail(code);
			}
		}
		PopupManager.Instance.CloseLoading();

		if (success)
		{
			MissionManager.Instance.CheckInEtc(Const.MissionType.kOpenFruitBox, 1);		//과일박스를 열어 보는 미션 체크
		}
	}

	IEnumerator ShowInvenFull()
	{
		yield return new WaitForSeconds(1.5f);
		
		string msg = ResourceManager.Instance.GetString("ui_inven_full_mailbox");
		PopupManager.Instance.AddNoticeSimple(msg, false);
		PlayerInfo.Instance.MailBoxCount = PlayerInfo.Instance.MailBoxCount + 1;
	}
	
	IEnumerator ShowRewardItem(Const.ItemCategory category, int itemId, int level, int amount, string msg)
	{
		yield return new WaitForSeconds(1.5f);

		PlayerInfo.Instance.PushRewardItem(category, itemId, level, amount, msg, true);
	}
	
	IEnumerator PushRewardItem(Const.ItemCategory category, int itemId, int level, int amount, string msg, bool showPopup)
	{
		// The 1.7 second delay is longer than the 1.5 seconds used for the extra reward, so that
		// reward is pushed first.
		yield return new WaitForSeconds(1.7f);
		
		PlayerInfo.Instance.PushRewardItem(category, itemId, level, amount, msg, showPopup);
		
		// Cleared before ClosePopup below, so the close is no longer blocked.
		m_waitShowReward = false;

		GuideManager.Instance.AddGuideEvent(GuideManager.GuideEvent.kBtOpenFruitBoxClose);

		ClosePopup();
	}

	/// <summary>
	/// Categories listed in the first group get a name label and a freshly loaded icon in slot
	/// index. Game items, deco inventory extensions and set items leave the slot untouched.
	/// </summary>
	void SetResultUI(int index, FruitPointOpenSelect uiSelect, Const.ItemCategory category, int itemId, int amount, int level)
	{
		switch (category)
		{
		case Const.ItemCategory.kGold:
		case Const.ItemCategory.kCash:
		case Const.ItemCategory.kHeart:
		case Const.ItemCategory.kCharacter:
		case Const.ItemCategory.kPetEgg:
		case Const.ItemCategory.kPet:
		case Const.ItemCategory.kCape:
		case Const.ItemCategory.kDeco:
		case Const.ItemCategory.kBoostItem:
		case Const.ItemCategory.kFruit :
		case Const.ItemCategory.kFruitPoint :
			{// 라벨 UI
				uiSelect.m_uiResultItemName.text = ItemCategoryInfo.Instance.GetItemName(category, itemId, amount);
				// Destroys the icon from an earlier result in this slot, so the slot never holds
				// two icons.
				if (m_icon[index] != null)
				{
					NGUITools.DestroyImmediate(m_icon[index]);
				}
				m_icon[index] = ItemCategoryInfo.Instance.LoadIcon(category, itemId, uiSelect.m_uiResultIcon);
			}
			break;
			
		case Const.ItemCategory.kGameItem:
		case Const.ItemCategory.kDecoInvenExtend:
		case Const.ItemCategory.kSetItem:
			break;
		}
	}

	public override void ClosePopup()
	{
		// While a reward hand-off is pending, close requests from buttons are ignored. The popup
		// closes itself once PushRewardItem finishes.
		if (!m_waitShowReward)
		{
			base.ClosePopup();
			GuideManager.Instance.AddGuideEvent(GuideManager.GuideEvent.kBtOpenFruitBoxClose);
		}
	}

}
