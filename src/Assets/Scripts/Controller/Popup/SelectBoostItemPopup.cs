using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

public class SelectBoostItemPopup : Popup
{
	const int kLobbyBoostItemCount = 4;
	const int kRandomBoxItemId = 99;

	public BoostItemSlot[] m_boostItemSlot;

	public RandomBoxSlot m_uiRandomBoxSlot;

	public GameObject[] m_uiDescription;
	public GameObject m_uiDescriptionDefault;

	private bool m_gameStartSuccess;

	void Awake()
	{
		if(m_uiDescription.Length != kLobbyBoostItemCount)
		{
#if LOAD_LOG
			Debug.LogError("SelectBoostItemPopup Desc Length is not 4");
#endif
		}
	}

	void Start()
	{
		audio.volume = OptionInfo.Instance.EventVolume;
	}

	protected override void OnEnable()
	{
		base.OnEnable();

		m_gameStartSuccess = false;
		SetBoostItemListUI();
	}

	void OnBtMessage(GameObject go)
	{
		switch(go.name)
		{
		case "Bt_Close":
			ClosePopup();
			break;
		case "Bt_Start":
			LobbyScene lobby = SceneManager.Instance.GetLobbyScene();
			if(lobby)
			{
				if(PlayerInfo.Instance.Heart <= 0)
				{
					lobby.AddPopupNotEnoughHeart();
				}
				else
				{
					GuideManager.Instance.AddGuideEvent(GuideManager.GuideEvent.kBtGameStart);

					audio.Play();
					StartCoroutine("StartGame");
				}
			}
			break;
		}
	}

	private void SetBoostItemListUI()
	{
		Dictionary<int, ShopItem> boostItemShopList = ShopItemInfo.Instance.GetShopItemList(Const.ItemCategory.kBoostItem);

		int index = 0;
		foreach(KeyValuePair<int, ShopItem> boostItemShop in boostItemShopList)
		{
			ShopItem boostItem = boostItemShop.Value;
			if(boostItem.IsShopSlot == false)
			{
				continue;
			}

			// 보스트 아이템 목록에 랜덤박스가 있으면 별도 처리한다
			if(boostItem.ItemId == kRandomBoxItemId)
			{
				SetRandomBoxUI(boostItem);
				continue;
			}

			if(index == kLobbyBoostItemCount)
			{
				break;
			}

			m_boostItemSlot[index].InitUI(boostItem);

			// guide exception - 보유중일 경우 선택 상태로 둔다.
			if(boostItem.AmountInven > 0)
			{
				for(int i = 0; i < m_boostItemSlot.Length; ++i)
				{
					if(m_boostItemSlot[i].ItemId == boostItem.ItemId)
					{
						m_boostItemSlot[i].SetSelect(true);
						break;
					}
				}
			}

			++index;
		}
	}

	private void SetRandomBoxUI(ShopItem shopItem)
	{
		if(PlayerInfo.Instance.BoostRandomItemId == Const.BoostItemType.kInvalid)
		{
			m_uiRandomBoxSlot.InitUI(shopItem, Const.BoostItemType.kRandomBox);
		}
		else
		{
			m_uiRandomBoxSlot.InitUI(shopItem, PlayerInfo.Instance.BoostRandomItemId);
		}
	}
	
	IEnumerator PurchaseBoostItem(int itemId)
	{
		ShopItem shopItem = ShopItemInfo.Instance.GetItem(Const.ItemCategory.kBoostItem, itemId);

		Post message = new Post("purchase_boostitem.php");
		message.AddField("strId", NetworkManager.Instance.Userkey);
		message.AddField("itemId", shopItem.ItemId);
		message.AddField("price", (int)shopItem.ShopPrice);
		message.AddField("possession", (int)PlayerInfo.Instance.BoostRandomItemId);
		
		PopupManager.Instance.AddLoading();
		yield return StartCoroutine(NetworkManager.Instance.Send(message));
		
		if(NetworkManager.Instance.Success())
		{
			XmlDocument xml = NetworkManager.Instance.GetResponseXml();
			int code = HelpXml.GetInnerValue(xml, "response/code").ToInt();
			if(code == 0)
			{
				int boostitemId = HelpXml.GetInnerValue(xml, "response/itemid").ToInt();
				int amount = HelpXml.GetInnerValue(xml, "response/amount").ToInt();
				
				XmlNode node = xml.SelectSingleNode("response/myinfo");
				
				LobbyScene lobby = SceneManager.Instance.GetLobbyScene();
				lobby.SetMyInfo(node, Const.FruitPointAddType.kPurchaseItem);
				lobby.SetPrepaidGold(SumPrice());
				
				if(boostitemId == kRandomBoxItemId)
				{
					PlayerInfo.Instance.BoostRandomItemId = (Const.BoostItemType)HelpXml.GetInnerValue(xml, "response/random").ToInt();

					SetRandomBoxUI(shopItem);
				}
				else
				{
					PlayerInfo.Instance.AddItem(Const.ItemCategory.kBoostItem, boostitemId, 1, amount);
				}
			}
			else
			{
				NetworkManager.Instance.ResponseFail(code);
			}
		}
		
		PopupManager.Instance.CloseLoading();
	}

	// 선택한 아이템의 가격 합
	public int SumPrice()
	{
		int price = 0;
		for(int i = 0; i < m_boostItemSlot.Length; ++i)
		{
			price += m_boostItemSlot[i].Bill();
		}

		return price;
	}

	public void SelectBoostItem(Const.BoostItemType type)
	{
		StopCoroutine("ShowDescription");
		StartCoroutine("ShowDescription", type);
	}

	IEnumerator ShowDescription(Const.BoostItemType type)
	{
		switch(type)
		{
		case Const.BoostItemType.kExpUp:
		case Const.BoostItemType.kHPUp:
		case Const.BoostItemType.kStartBooster:
		case Const.BoostItemType.kRevive:
			for(int i = 0; i < kLobbyBoostItemCount; ++i)
			{
				int selectIndex = (int)type - 1;
				m_uiDescription[i].SetActive(i == selectIndex);
			}
			m_uiDescriptionDefault.SetActive(false);
			break;
		}
		
		yield return new WaitForSeconds(1.5f);
		
		for(int i = 0; i < kLobbyBoostItemCount; ++i)
		{
			m_uiDescription[i].SetActive(false);
		}
		
		m_uiDescriptionDefault.SetActive(true);
	}

	IEnumerator StartGame()
	{
		PopupManager.Instance.AddLoading();

		yield return new WaitForSeconds(2.0f);

		// 튜토리얼 확인
		GuideManager.Instance.CloseGuidePopup();
		
		PopupManager.Instance.CloseLoading();

		yield return StartCoroutine("RequestStartGame");

		if(m_gameStartSuccess == true)
		{
			// 하트 차감
			PlayerInfo.Instance.UseHeart();

			SceneManager.Instance.SetNextScene(Const.SceneType.kGameScene);
		}
	}
	
	IEnumerator RequestStartGame()
	{
		PopupManager.Instance.AddLoading();
		
		Post message = new Post("req_gamestart.php");
		message.AddField("strId", NetworkManager.Instance.Userkey);
		
		if(GuideManager.Instance.LockedBoostItem == false)
		{
			List<int> boostItemId = new List<int>();
	
			int countUse = 0;
			int countPurchase = 0;
			for(int i = 0; i < m_boostItemSlot.Length; ++i)
			{
				if(m_boostItemSlot[i].IsSelected() == true)
				{
					if(m_boostItemSlot[i].Amount > 0)
					{
						string field = "use[" + countUse + "]";
						message.AddField(field, m_boostItemSlot[i].ItemId);
						++countUse;
					}
					else
					{
						string field = "purchase[" + countPurchase + "]";
						message.AddField(field, m_boostItemSlot[i].ItemId);
						++countPurchase;
					}
					boostItemId.Add(m_boostItemSlot[i].ItemId);
				}
			}
			
			if(PlayerInfo.Instance.BoostRandomItemId != Const.BoostItemType.kInvalid)
			{
				boostItemId.Add((int)PlayerInfo.Instance.BoostRandomItemId);
				boostItemId.Add(kRandomBoxItemId);
			}
			
			MissionManager.Instance.CheckInGameStart(PlayerInfo.Instance.CharacterId, PlayerInfo.Instance.PetId, boostItemId);
			for(int i = 0; i < MissionManager.Instance.RequestInGameStart.Count; ++i)
			{
				MissionUserData data = MissionManager.Instance.RequestInGameStart[i];
				
				string field_id = "mission_id[" + i + "]";
				message.AddField(field_id, data.Id);
				
				string field_index = "mission_index[" + i + "]";
				message.AddField(field_index, data.Index);
				
				string field_param = "mission_param[" + i + "]";
				message.AddField(field_param, data.Param);
			}
			MissionManager.Instance.RequestInGameStart.Clear();
		}
		
		yield return StartCoroutine(NetworkManager.Instance.Send(message));
		
		if(NetworkManager.Instance.Success())
		{
			XmlDocument xml = NetworkManager.Instance.GetResponseXml();
			int code = HelpXml.GetInnerValue(xml, "response/code").ToInt();
			if(code == 0)
			{
				int hp = HelpXml.GetAttrValue(xml, "response/info", "hp").ToInt();
				int damage = HelpXml.GetAttrValue(xml, "response/info", "damage").ToInt();
				int characterId = HelpXml.GetAttrValue(xml, "response/info", "character").ToInt();
				int characterLevel = HelpXml.GetAttrValue(xml, "response/info", "level").ToInt();
				Const.CharacterSkillType characterSkillType = (Const.CharacterSkillType)HelpXml.GetAttrValue(xml, "response/info", "skill").ToInt();
				int petId = HelpXml.GetAttrValue(xml, "response/info", "pet").ToInt();
				int petLevel = HelpXml.GetAttrValue(xml, "response/info", "petlevel").ToInt();
				int capeId = HelpXml.GetAttrValue(xml, "response/info", "cape").ToInt();
				int capeLevel = HelpXml.GetAttrValue(xml, "response/info", "capelevel").ToInt();

				// rush mode
				if(RushModeInfo.Instance.RushMode == true)
				{
					PlayerInfo.Instance.SetRushModeGameData(hp);
				}
				else
				{
					PlayerInfo.Instance.Experience = false;
					PlayerInfo.Instance.RushMode = false;
					PlayerInfo.Instance.SetGameData(hp, damage, characterId, characterLevel, characterSkillType, petId, petLevel, capeId, capeLevel);
				}

				PlayerInfo.Instance.BoostRandomItemId = Const.BoostItemType.kInvalid;

				XmlNodeList nodeList = xml.SelectNodes("response/boostitem/item");
				foreach(XmlNode node in nodeList)
				{
					int itemId = HelpXml.GetAttrValue(node, "id").ToInt();

					ShopItemInfo.Instance.AddBoostItem(itemId);
				}
				
				nodeList = xml.SelectNodes("response/mission_userdata");
				foreach(XmlNode node in nodeList)
				{
					int id = HelpXml.GetAttrValue(node, "id").ToInt();
					int index = HelpXml.GetAttrValue(node, "index").ToInt();
					int param = HelpXml.GetAttrValue(node, "param").ToInt();
					bool complete = HelpXml.GetAttrValue(node, "complete").ToBool();
					
					MissionManager.Instance.SetData(id, index, param, complete);
				}
				
				XmlNode myinfoNode = xml.SelectSingleNode("response/myinfo");
				
				LobbyScene lobby = SceneManager.Instance.GetLobbyScene();
				lobby.SetMyInfo(myinfoNode, Const.FruitPointAddType.kPurchaseItem);
				
				ShopItemInfo.Instance.ApplyBoostItem();

				m_gameStartSuccess = true;
			}
			else
			{
				NetworkManager.Instance.ResponseFail(code);
			}
		}
		
		PopupManager.Instance.CloseLoading();

		if(m_gameStartSuccess == false)
		{
#if LOAD_LOG
			Debug.LogError("Request Game Start Error");
#endif
		}
	}
}
