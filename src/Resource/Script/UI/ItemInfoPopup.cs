/*
 * Shows a shop item's details in a popup and lets the player buy, upgrade or delete it. Init fills
 * the fixed parts once through InitUI: name, texts, icon, grade mark, and the reward and
 * combination slots. SetLevelAndButtonInfoUI then picks which price, upgrade, max-level or lock
 * widgets to show, and Update calls it again whenever the item's owned, locked or level values
 * change. Button presses arrive in OnBtMessage. Purchase and delete go through a yes/no notice
 * whose reply comes back to a method named by a string. Upgrades are posted to the server in the
 * UpgradeItem coroutine, which then updates the player's data.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

public class ItemInfoPopup : Popup 
{
	public UILabel m_uiTitle;
	public UISprite	m_uiGradeIcon;
	public UILabel m_uiName;

	public UIDraggablePanel m_uiDescriptionDragPannel;
	/// <summary>
	/// Offset captured in Awake and used by InitUI to scroll the description panel back to its
	/// starting position each time the popup is reused.
	/// </summary>
	private	Vector3 m_descriptionDragPannelPosition;
	public UILabel m_uiDescription;
	public UILabel m_uiSkillDescription;
	
	public AbilityCharacter m_abilityCharacter;
	public Ability m_ability;

	public UIDraggablePanel m_uiDecoPetPannel;
	private Vector3 m_decoPetDragPannelPosition;
	public GameObject m_uiDecoPet;
	/// <summary>
	/// Slots that InitUI creates under m_uiDecoPetGrid, kept so the next InitUI can destroy them
	/// before building new ones.
	/// </summary>
	private List<GameObject> m_uiDecoPetSlotList = new List<GameObject>();
	public UIGrid m_uiDecoPetGrid;
	private GameObject m_prefabSlotDeco;
	private GameObject m_prefabSlotCombination;

	public GameObject m_uiIconParent;
	public GameObject m_uiIconCharacterParent;
	/// <summary>
	/// Icon instance loaded by InitUI; the previous one is destroyed before a new one is loaded.
	/// </summary>
	private GameObject m_icon;

	public GameObject m_uiMaxLevel;
	public GameObject m_uiLock;
	public UILabel m_uiLockMission;
	public GameObject m_uiCash;
	public UILabel m_uiCashPrice;
	public GameObject m_uiGold;
	public UILabel m_uiGoldPrice;
	public GameObject m_uiUpgrade;
	public UILabel m_uiUpgradePrice;
	public UILabel m_uiUpgradeLevel;
	public GameObject m_uiCashMission;
	public UILabel m_uiCashMissionPrice;
	public GameObject m_uiDiscount;
	public UILabel m_uiDiscountPriceOrig;


	private	ShopItem m_shopItem;
	private int m_maxLevel;
	/// <summary>
	/// Copies of the shop item's state taken by SetLevelAndButtonInfoUI; Update compares them with
	/// the live item to know when to redraw.
	/// </summary>
	private bool m_locked;
	private bool m_owned;
	private int m_level;
	/// <summary>
	/// Cost shown on the upgrade button, reused by OnBtUpgrade for the gold check and the server
	/// request.
	/// </summary>
	private int m_upgradeCost;

	/// <summary>
	/// Only valid after Init; before that m_shopItem is null and reading this throws.
	/// </summary>
	public int ItemId
	{
		get { return m_shopItem.ItemId; }
	}

	/// <summary>
	/// Captures both drag panels' starting offsets and hides both ability widgets until
	/// SetLevelAndButtonInfoUI shows the one for the category. The two slot prefabs are fetched
	/// once here and reused by every InitUI.
	/// </summary>
	private void Awake()
	{
		m_descriptionDragPannelPosition = m_uiDescriptionDragPannel.transform.localPosition;
		m_decoPetDragPannelPosition = m_uiDecoPetPannel.transform.localPosition;

		m_ability.m_uiParent.SetActive(false);
		m_abilityCharacter.m_uiParent.SetActive(false);
		m_prefabSlotDeco = ResourceManager.Instance.GetSlotPrefab("iteminfo_deco");
		m_prefabSlotCombination = ResourceManager.Instance.GetSlotPrefab("iteminfo_combination");
	}

	private void Update()
	{
		// Polls every frame so that a purchase, unlock or upgrade made elsewhere redraws the
		// buttons; no refresh happens while all three values match.
		if(m_owned != m_shopItem.Owned ||  m_locked != m_shopItem.Locked ||  m_level != m_shopItem.Level)
		{
			SetLevelAndButtonInfoUI();
		}
	}
	
	/// <summary>
	/// Entry point for callers; it also raises the guide event for the popup opening, which is
	/// paired with the close event in ClosePopup.
	/// </summary>
	public void Init(ShopItem shopItem)
	{
		InitUI(shopItem);

		GuideManager.Instance.AddGuideEvent(GuideManager.GuideEvent.kItemInfoPopupOpen);
	}

	private void InitUI(ShopItem shopItem)
	{
		m_shopItem = shopItem;

		m_maxLevel = Const.GetMaxLevel(shopItem.Category);
		
		m_uiName.text = shopItem.Name;
		
		m_uiDescription.text = ItemCategoryInfo.Instance.GetItemDescription(shopItem.Category, shopItem.ItemId);
		m_uiSkillDescription.text = ItemCategoryInfo.Instance.GetSkillDescription(shopItem.Category, shopItem.ItemId);
		// MoveRelative takes a delta, so the difference scrolls the panel back to the offset saved
		// in Awake; for example, a start of (0,0,0) and a current offset of (0,120,0) gives a move
		// of (0,-120,0).
		m_uiDescriptionDragPannel.MoveRelative(m_descriptionDragPannelPosition - m_uiDescriptionDragPannel.transform.localPosition);
		
		InitTitle(shopItem.Category);

		// Removes the slots left from the previous item; DestroyImmediate gets rid of them before
		// Reposition lays out the grid.
		for(int i = 0; i < m_uiDecoPetSlotList.Count; ++i)
		{
			m_uiDecoPetSlotList[i].SetActive(false);
			NGUITools.DestroyImmediate(m_uiDecoPetSlotList[i]);
		}
		m_uiDecoPetSlotList.Clear();
		m_uiDecoPetGrid.Reposition();
		m_uiDecoPetPannel.MoveRelative(m_decoPetDragPannelPosition - m_uiDecoPetPannel.transform.localPosition);
		// The reward and combination section appears only when the item has a reward item;
		// otherwise it is hidden and no slots are built, even if combinations exist.
		if (shopItem.RewardItem > 0)
		{
			m_uiDecoPet.SetActive(true);
			DecoInfo decoInfo = ResourceManager.Instance.GetDecoInfo(shopItem.RewardItem);
			// With no DecoInfo for the reward id, no deco slot is added, but combinations are
			// still listed.
			if (decoInfo != null)
			{
				GameObject slot = NGUITools.AddChild(m_uiDecoPetGrid.gameObject, m_prefabSlotDeco);
				slot.transform.ChangeLayersRecursively(m_uiDecoPetGrid.gameObject.layer);
				m_uiDecoPetSlotList.Add(slot);

				ItemInfoDecoSlot infoSlot = slot.GetComponent<ItemInfoDecoSlot>();
				if (infoSlot)
				{
					infoSlot.Init(shopItem.RewardItem);
				}
			}

			List<CombinationInfo> combinationList = ItemCategoryInfo.Instance.GetCombinationItem(shopItem.Category, shopItem.ItemId);
			if (combinationList != null)
			{
				for (int i = 0; i < combinationList.Count; ++i)
				{
					ShopItem combineShopItem = ShopItemInfo.Instance.GetItem(combinationList[i].Category, combinationList[i].ItemId);
					// Combination partners unknown to the shop are skipped, so no slot is created
					// for them.
					if (combineShopItem == null)
					{
						continue;
					}

					GameObject slot = NGUITools.AddChild(m_uiDecoPetGrid.gameObject, m_prefabSlotCombination);
					slot.transform.ChangeLayersRecursively(m_uiDecoPetGrid.gameObject.layer);
					m_uiDecoPetSlotList.Add(slot);

					ItemInfoCombinationSlot infoSlot = slot.GetComponent<ItemInfoCombinationSlot>();
					if (infoSlot && combineShopItem != null)
					{
						// The combination string takes the ids in a different order per category:
						// a character passes its own id first, while a pet passes the partner's id
						// first. For other categories the slot is added without calling Init.
						if (shopItem.Category == Const.ItemCategory.kCharacter)
						{
							string str = ItemCategoryInfo.Instance.GetCombinationString(shopItem.ItemId, combinationList[i].ItemId);
							infoSlot.Init(combineShopItem, str);
						}
						else if (shopItem.Category == Const.ItemCategory.kPet)
						{
							string str = ItemCategoryInfo.Instance.GetCombinationString(combinationList[i].ItemId, shopItem.ItemId);
							infoSlot.Init(combineShopItem, str);
						}
					}
				}
			}

			// Lays out the grid once, after all slots have been added.
			m_uiDecoPetGrid.Reposition();
		}
		else
		{
			m_uiDecoPet.SetActive(false);
		}

		if (m_icon)
		{
			NGUITools.DestroyImmediate(m_icon);
		}
		// Characters use a separate icon parent from all other categories.
		if (shopItem.Category == Const.ItemCategory.kCharacter)
		{
			m_icon = ItemCategoryInfo.Instance.LoadIconShop(shopItem.Category, shopItem.ItemId, m_uiIconCharacterParent);
		}
		else
		{
			m_icon = ItemCategoryInfo.Instance.LoadIconShop(shopItem.Category, shopItem.ItemId, m_uiIconParent);
		}

		m_uiGradeIcon.gameObject.SetActive(true);
		// Grades outside S to C leave the sprite name from the previous item unchanged, although
		// the grade icon is still shown.
		switch((Const.GradeType)shopItem.Grade)
		{
		case Const.GradeType.kGradeS:
			m_uiGradeIcon.spriteName = "classMark_001";
			break;
		case Const.GradeType.kGradeA:
			m_uiGradeIcon.spriteName = "classMark_002";
			break;
		case Const.GradeType.kGradeB:
			m_uiGradeIcon.spriteName = "classMark_003";
			break;
		case Const.GradeType.kGradeC:
			m_uiGradeIcon.spriteName = "classMark_004";
			break;
		default:
			break;
		}
	
		// Fills the price and upgrade widgets, which also refreshes the cached state that Update
		// compares against.
		SetLevelAndButtonInfoUI();
	}

	/// <summary>
	/// Categories without their own title string fall back to the generic title key.
	/// </summary>
	private void InitTitle(Const.ItemCategory category)
	{
		switch(category)
		{
		case Const.ItemCategory.kCharacter:
			m_uiTitle.text = ResourceManager.Instance.GetString("ui_iteminfopopup_title_character");
			break;
		case Const.ItemCategory.kPet:
			m_uiTitle.text = ResourceManager.Instance.GetString("ui_iteminfopopup_title_pet");
			break;
		case Const.ItemCategory.kCape:
			m_uiTitle.text = ResourceManager.Instance.GetString("ui_iteminfopopup_title_cape");
			break;
		case Const.ItemCategory.kDeco:
			m_uiTitle.text = ResourceManager.Instance.GetString("ui_iteminfopopup_title_deco");
			break;
		default:
			m_uiTitle.text = ResourceManager.Instance.GetString("ui_iteminfopopup_title");
			break;
		}
	}

	/// <summary>
	/// Caches the item state first, so Update stops calling this method even when the early return
	/// below is taken. Every price and status widget is hidden, then one branch turns its own
	/// widgets on: not owned shows a price, owned below max level shows an upgrade, and anything
	/// else shows the max-level mark.
	/// </summary>
	private void SetLevelAndButtonInfoUI()
	{
		m_locked = m_shopItem.Locked;
		m_owned = m_shopItem.Owned;
		m_level = m_shopItem.Level;

		ItemInfo itemInfo = ItemCategoryInfo.Instance.GetItemInfo(m_shopItem.Category, m_shopItem.ItemId);
		if (itemInfo == null)
		{
			return;
		}

		m_uiCash.SetActive(false);
		m_uiGold.SetActive(false);
		m_uiUpgrade.SetActive(false);
		m_uiCashMission.SetActive(false);
		m_uiDiscount.SetActive(false);
		m_uiMaxLevel.SetActive(false);
		m_uiLock.SetActive(false);

		//능력치
		int originAbilityValue;
		string strAbilityName;
		string strAbilityValue;
		ShopItemInfo.GetItemAbillity(m_shopItem.Category, m_shopItem.ItemId, m_level, out originAbilityValue, out strAbilityName, out strAbilityValue);
		// Characters use the separate character ability widget; every other category uses the
		// common one.
		if (m_shopItem.Category == Const.ItemCategory.kCharacter)
		{
			m_ability.m_uiParent.SetActive(false);
			m_abilityCharacter.m_uiParent.SetActive(true);
			m_abilityCharacter.Init(m_shopItem, itemInfo);
		}
		else
		{
			m_ability.m_uiParent.SetActive(true);
			m_abilityCharacter.m_uiParent.SetActive(false);
			m_ability.Init(m_shopItem, itemInfo);
		}
		

		if (m_owned == false)
		{
			// Unowned decos and pets whose Status value has the 2 bit clear show no price buttons
			// at all.
			if ((m_shopItem.Category == Const.ItemCategory.kDeco || m_shopItem.Category == Const.ItemCategory.kPet) && (m_shopItem.Status & 2) == 0)
			{
				m_uiUpgrade.SetActive(false);
				m_uiMaxLevel.SetActive(false);
			}
			else
			{
				int shopPrice = (int)m_shopItem.ShopPrice;
				int shopPriceType = (int)m_shopItem.ShopPriceType;
				int shopPriceBefore = (int)m_shopItem.ShopPriceBefore;
				// Type 1 uses the cash widgets and type 0 the gold widgets; any other type shows
				// no price button but can still show a discount.
				if (shopPriceType == 1)
				{
					// Locked cash items show the price together with the lock mark. Only
					// characters fill in the unlock mission text, so for other categories the
					// label keeps its previous text.
					if (m_locked == true)
					{
						m_uiCashMission.SetActive(true);
						// The "#,###" pattern groups thousands, so 12500 becomes "12,500"; a price
						// of 0 formats as an empty string.
						m_uiCashMissionPrice.text = string.Format("{0:#,###}", shopPrice);
						m_uiLock.SetActive(true);
						if(m_shopItem.Category == Const.ItemCategory.kCharacter)
						{
							m_uiLockMission.text = ItemCategoryInfo.Instance.GetUnlockMissionString(m_shopItem.ItemId);
						}
					}
					else
					{
						m_uiCash.SetActive(true);
						m_uiCashPrice.text = string.Format("{0:#,###}", shopPrice);
					}
				}
				else if (shopPriceType == 0)
				{
					m_uiGold.SetActive(true);
					m_uiGoldPrice.text = string.Format("{0:#,###}", shopPrice);
				}

				// The original price is shown only when it is higher than the current one, for
				// example 1000 before and 800 now.
				if (shopPriceBefore > shopPrice)
				{
					m_uiDiscount.SetActive(true);
					m_uiDiscountPriceOrig.text = string.Format("{0:#,###}", shopPriceBefore);
				}
			}
		}
		else if (m_level < m_maxLevel)
		{
			m_uiUpgrade.SetActive(true);
			// The cost is for moving from the current level to the next one; for example, at level
			// 3 the label names level 4 and the cost is GetLevelUpCost(3).
			int newLevel = m_level + 1;
			int upgradeCost = itemInfo.GetLevelUpCost(m_level);
			// A negative cost returns with the upgrade widget shown, but leaves its labels and
			// m_upgradeCost as they were.
			if (upgradeCost < 0)
			{
				return;
			}
			m_upgradeCost = upgradeCost;
			string strName = ResourceManager.Instance.GetString("lb_iteminfopopup_upgrade");
			// The localized string is a format pattern that receives the next level as its {0}
			// argument.
			string strUpgradeLevel = string.Format(strName, newLevel);
			m_uiUpgradeLevel.text = strUpgradeLevel;
			m_uiUpgradePrice.text = string.Format("{0:#,###}", upgradeCost);
		}
		else
		{
			m_uiMaxLevel.SetActive(true);
		}
	}

	/// <summary>
	/// Dispatches on the pressed button's GameObject name, so renaming a button in the scene stops
	/// it from responding here. The four purchase buttons share one confirmation, and its reply is
	/// routed to OnReturnPurchase, which is passed as a string together with this GameObject.
	/// </summary>
	public void OnBtMessage(GameObject go)
	{
		switch(go.name)
		{
		case "btn_cash":
		case "btn_gold":
		case "btn_cash_addText":
		case "btn_cash_sale":
			{
				string title = ResourceManager.Instance.GetString("ui_purchase_title");
				string text = ResourceManager.Instance.GetString("ui_purchase_msg");
				PopupManager.Instance.AddNotice(Notice.Type.kYesNo, title, text, gameObject, "OnReturnPurchase", false);
			}
			break;
		case "btn_upgrade":
			{
				OnBtUpgrade();
			}
			break;
		case "btn_close":
			{
				ClosePopup();
			}
			break;
		case "btn_delete":
			{
				// Only deco items can be deleted; for any other category the button does nothing.
				if(m_shopItem.Category == Const.ItemCategory.kDeco)
				{
					string title = ResourceManager.Instance.GetString("ui_notice_title");
					string text = ResourceManager.Instance.GetString("ui_delete_item");
					string popupText = string.Format(text, m_shopItem.Name);
					PopupManager.Instance.AddNotice(Notice.Type.kYesNo, title, popupText, gameObject, "OnReturnDeleteItem", false);
				}
			}
			break;
		}
	}

	/// <summary>
	/// Closes the popup first and then asks the lobby to delete the item; m_shopItem is still held
	/// after closing, so its ids remain readable.
	/// </summary>
	private void OnReturnDeleteItem(Notice.Return ret)
	{
		switch (ret)
		{
		case Notice.Return.kYes:
			ClosePopup();

			LobbyScene lobby = SceneManager.Instance.GetLobbyScene();
			lobby.DeleteItem(m_shopItem.Category, m_shopItem.ItemId);
			break;
		case Notice.Return.kNo:
			break;
		}
	}

	/// <summary>
	/// Confirming only forwards the request to the lobby. This popup stays open, and Update redraws
	/// it if the item's state changes.
	/// </summary>
	private void OnReturnPurchase(Notice.Return ret)
	{
		switch(ret)
		{
		case Notice.Return.kYes:
			LobbyScene lobby = SceneManager.Instance.GetLobbyScene();
			lobby.RequestPurchase(m_shopItem.Category, m_shopItem.ItemId);
			break;
		case Notice.Return.kNo:
			break;
		}
	}

	/// <summary>
	/// Reads the current level from the shop data rather than the cached m_level, and stops once
	/// the category's max level is reached.
	/// </summary>
	private void OnBtUpgrade()
	{
		ShopItem shopItem = ShopItemInfo.Instance.GetItem(m_shopItem.Category, m_shopItem.ItemId);
		if (shopItem.Level >= Const.GetMaxLevel(m_shopItem.Category))
		{
			return;
		}

		LobbyScene lobby = SceneManager.Instance.GetLobbyScene();
		// During the character level-up guide in the ready sub-scene, the gold check is skipped
		// and upgrades stop at level 4: level 3 sends a request, while level 4 does nothing.
		// Elsewhere, too little gold shows the lobby's not-enough-gold notice instead.
		if(lobby != null && lobby.IsSubScene(LobbyScene.LobbySubScene.kReady) && GuideManager.Instance.GuideCategory == Const.GuideCategory.kGuide04_LevelUpCharacter)
		{
			if(shopItem.Level >= 4)
			{
				return;
			}
			StartCoroutine(UpgradeItem(m_shopItem.Category, m_shopItem.ItemId, m_upgradeCost));
		}
		else
		{
			if (PlayerInfo.Instance.Gold < m_upgradeCost)
			{
				if (lobby)
				{
					lobby.AddPopupNotEnoughGold();
				}
			}
			else
			{
				StartCoroutine(UpgradeItem(m_shopItem.Category, m_shopItem.ItemId, m_upgradeCost));
			}
		}
	}

	/// <summary>
	/// Builds the upgrade request for the category, and characters also send the current guide
	/// step. A category outside these four builds no message, so nothing is sent and no loading
	/// indicator appears.
	/// </summary>
	private IEnumerator UpgradeItem(Const.ItemCategory category, int itemId, int cost)
	{
		Post message = null;
		switch(category)
		{
		case Const.ItemCategory.kCharacter:
			message = new Post("upgrade_character.php");
			message.AddField("strId", NetworkManager.Instance.Userkey);
			message.AddField("characterId", itemId);
			message.AddField("cost", cost);
			message.AddField("guidestep", (int)GuideManager.Instance.GuideCategory);
			break;
		case Const.ItemCategory.kPet:
			message = new Post("upgrade_pet.php");
			message.AddField("strId", NetworkManager.Instance.Userkey);
			message.AddField("petId", itemId);
			message.AddField("cost", cost);
			break;
		case Const.ItemCategory.kCape:
			message = new Post("upgrade_cape.php");
			message.AddField("strId", NetworkManager.Instance.Userkey);
			message.AddField("capeId", itemId);
			message.AddField("cost", cost);
			break;
		case Const.ItemCategory.kDeco:
			message = new Post("upgrade_deco.php");
			message.AddField("strId", NetworkManager.Instance.Userkey);
			message.AddField("decoId", itemId);
			message.AddField("cost", cost);
			break;
		}

		if(message != null)
		{
			// The loading indicator shown here is closed at the end, whether or not the request
			// succeeded.
			PopupManager.Instance.AddLoading();
			yield return StartCoroutine(NetworkManager.Instance.Send(message));

			if(NetworkManager.Instance.Success())
			{
				XmlDocument xml = NetworkManager.Instance.GetResponseXml();
				int code = Extension.ToInt(xml.GetInnerValue("response/code"));
				// Codes 0 and 33 both apply the result. Code 33 passes kInvalid instead of
				// kUpgradeItem to SetMyInfo and skips the upgrade notice. Any other code goes to
				// ResponseFail.
				if(code == 0 || code == 33)
				{
					LobbyScene lobby = SceneManager.Instance.GetLobbyScene();
					ShopItem shopItem = ShopItemInfo.Instance.GetItem(m_shopItem.Category, m_shopItem.ItemId);
					int level = Extension.ToInt(xml.GetInnerValue("response/level"));

					XmlNode node = xml.SelectSingleNode("response/myinfo");
					if(code == 33)
					{
						lobby.SetMyInfo(node, Const.FruitPointAddType.kInvalid);
					}
					else
					{
						lobby.SetMyInfo(node, Const.FruitPointAddType.kUpgradeItem);
					}

					// Handles an optional reward item. When the inventory is full, a mailbox
					// notice is shown instead of the reward. Either one appears after a 1.5 second
					// delay.
					node = xml.SelectSingleNode("response/rewarditem");
					if(node != null)
					{
						int rewardCategory = Extension.ToInt(node.GetAttrValue("category"));
						int rewardItemId = Extension.ToInt(node.GetAttrValue("itemid"));
						int rewardLevel = Extension.ToInt(node.GetAttrValue("level"));
						int rewardAmount = Extension.ToInt(node.GetAttrValue("amount"));
						bool rewardInvenFull = Extension.ToBool(node.GetAttrValue("inven_full"));
						if(rewardInvenFull == true)
						{
							// Started by name, unlike ShowRewardItem.
							StartCoroutine("ShowInvenFull");
						}
						else
						{
							string msg = ResourceManager.Instance.GetString("ui_reward_levelmax");
							StartCoroutine(ShowRewardItem((Const.ItemCategory)rewardCategory, rewardItemId, rewardLevel, rewardAmount, msg));
						}
					}

					// Updates the player's stored level only when the upgraded item is the one the
					// player currently has set; a deco is instead reselected if the player is able
					// to select it.
					switch(category)
					{
					case Const.ItemCategory.kCharacter:
						if(PlayerInfo.Instance.CharacterId == shopItem.ItemId)
						{
							PlayerInfo.Instance.CharacterLevel = level;
						}

						GuideManager.Instance.AddGuideEvent(GuideManager.GuideEvent.kLevelUpCharacterSuccess);
						break;
					case Const.ItemCategory.kPet:
						if(PlayerInfo.Instance.PetId == shopItem.ItemId)
						{
							PlayerInfo.Instance.PetLevel = level;
						}
						break;
					case Const.ItemCategory.kCape:
						if(PlayerInfo.Instance.CapeId == shopItem.ItemId)
						{
							PlayerInfo.Instance.CapeLevel = level;
						}
						break;
					case Const.ItemCategory.kDeco:
						if(PlayerInfo.Instance.IsEnableSelectDeco(shopItem.ItemId))
						{
							lobby.SelectItem(Const.ItemCategory.kDeco, shopItem.ItemId);
						}
						break;
					}

					// The level from the server is capped at the category's maximum before it is
					// stored; for example, 11 with a max of 10 stores 10.
					InvenItem invenItem = PlayerInfo.Instance.GetInvenItem(m_shopItem.Category, m_shopItem.ItemId);
					if(invenItem != null)
					{
						invenItem.Level = level;
						if(invenItem.Level > m_maxLevel)
						{
							invenItem.Level = m_maxLevel;
						}

						if(code == 0)
						{
							string msg = ResourceManager.Instance.GetString("ui_upgrade");
							PopupManager.Instance.AddNoticeSimple(msg, false);
						}
					}
				}
				else
				{
					NetworkManager.Instance.ResponseFail(code);
				}
			}

			PopupManager.Instance.CloseLoading();
		}
	}

	/// <summary>
	/// Waits 1.5 seconds, shows the mailbox notice, and raises the local mailbox count by one.
	/// </summary>
	private IEnumerator ShowInvenFull()
	{
		yield return new WaitForSeconds(1.5f);
		string msg = ResourceManager.Instance.GetString("ui_inven_full_mailbox");
		PopupManager.Instance.AddNoticeSimple(msg, false);
		PlayerInfo.Instance.MailBoxCount = PlayerInfo.Instance.MailBoxCount + 1;
	}

	/// <summary>
	/// Delays the reward by 1.5 seconds before queuing it on PlayerInfo.
	/// </summary>
	private IEnumerator ShowRewardItem(Const.ItemCategory category, int itemId, int level, int amount, string msg)
	{
		yield return new WaitForSeconds(1.5f);
		PlayerInfo.Instance.PushRewardItem(category, itemId, level, amount, msg, true);
	}

	/// <summary>
	/// Raises the close guide event after the base close runs.
	/// </summary>
	public override void ClosePopup()
	{
		base.ClosePopup();
		GuideManager.Instance.AddGuideEvent(GuideManager.GuideEvent.kItemInfoPopupClose);
	}
}
