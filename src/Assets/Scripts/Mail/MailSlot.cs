/*
 * Displays one mailbox entry and claims it from the server. Init lays out the row: image notices
 * get a show button and news icon, while other mail gets a receive button, item icon and amount;
 * friend-fruit mail also shows time left. Tapping receive runs OpenMailBox, which posts the user
 * key and mail id, then applies the returned items, pet and reward item to PlayerInfo. A
 * successful claim and SetReceiveDisable switch the row among the receive, delete and
 * disabled-receive states.
 */
using UnityEngine;
using System.Collections;
using System.Xml;

public class MailSlot : MonoBehaviour
{
	public GameObject m_uiReceive;
	public GameObject m_uiDelete;
	public GameObject m_uiReceiveDisable;
	public GameObject m_uiShow;
	public UILabel m_uiMessage;
	public UILabel m_uiAmount;
	public UILabel m_uiTime;
	public GameObject m_uiIconParent;
	private GameObject m_icon;
	public GameObject m_uiIconItem;
	public GameObject m_uiIconNews;
	public GameObject m_uiBgOdd;
	public GameObject m_uiBgEven;
	private UserMail m_userMail;

	/// <summary>
	/// Default layout before Init: receive button and item icon visible, and every other state
	/// object hidden.
	/// </summary>
	private void
	Awake()
	{
		m_uiReceive.SetActive(true);
		m_uiDelete.SetActive(false);
		m_uiReceiveDisable.SetActive(false);
		m_uiShow.SetActive(false);
		m_uiIconItem.SetActive(true);
		m_uiIconNews.SetActive(false);
	}

	public void
	Init(UserMail userMail, int index)
	{
		m_userMail = userMail;

		m_uiMessage.text = userMail.Message;

		if (userMail.MailType == Const.MailType.kImageNotice) {
			m_uiShow.SetActive(true);
			m_uiReceive.SetActive(false);

			m_uiIconNews.SetActive(true);
			m_uiIconItem.SetActive(false);
		}
		else {
			m_uiShow.SetActive(false);
			m_uiReceive.SetActive(true);

			m_uiIconNews.SetActive(false);
			m_uiIconItem.SetActive(true);
			
			string amountText = ItemCategoryInfo.Instance.GetItemName(userMail.Category, userMail.ItemId, userMail.Amount);
			m_uiAmount.text = amountText;
			
			if (m_icon != null) {
				m_icon.SetActive(false);
				NGUITools.DestroyImmediate(m_icon);
			}
			
			m_icon = ItemCategoryInfo.Instance.LoadIcon(userMail.Category, userMail.ItemId, m_uiIconParent);
		}

		if (userMail.MailType == Const.MailType.kFriendFruit) {
			m_uiTime.gameObject.SetActive(true);
			float leftTime = userMail.LeftTime;
			
			int day;
			int hour;
			int min;
			// Only the largest nonzero of day and hour is shown, else minutes; for example, day 0
			// and hour 3 formats the hour text with 3.
			Help.GetLeftTime(leftTime, out day, out hour, out min);
			
			if (day > 0) {
				string text = ResourceManager.Instance.GetString("ui_shopslot_lefttime_day");
				m_uiTime.text = string.Format(text, day);
			}
			else if (hour > 0) {
				string text = ResourceManager.Instance.GetString("ui_shopslot_lefttime_hour");
				m_uiTime.text = string.Format(text, hour);
			}
			else {
				string text = ResourceManager.Instance.GetString("ui_shopslot_lefttime_min");
				m_uiTime.text = string.Format(text, min);
			}
		}
		else if (userMail.MailType == Const.MailType.kImageNotice) {
			m_uiTime.gameObject.SetActive(true);
			m_uiTime.text = ResourceManager.Instance.GetString("ui_mailslot_ing");
		}
		else {
			m_uiTime.gameObject.SetActive(false);
		}

		// The background alternates by index: 0 uses the even background, 1 the odd one.
		if (index % 2 == 0) {
			m_uiBgEven.SetActive(true);
			m_uiBgOdd.SetActive(false);
		}
		else {
			m_uiBgEven.SetActive(false);
			m_uiBgOdd.SetActive(true);
		}
	}

	private void
	OnBtMessage(GameObject go)
	{
		switch (go.name)
		{
		case "btn_receive":
			// Deco mail is refused locally when the deco inventory is full, without contacting the
			// server.
			if (m_userMail.Category == Const.ItemCategory.kDeco &&
			    PlayerInfo.Instance.DecoInvenFull) {
				SetReceiveDisable();
				return;
			}
			
			StartCoroutine("OpenMailBox");
			break;

		case "btn_show":
			PopupManager.Instance.AddImageNotice(m_userMail.ImgUrl, m_userMail.LinkUrl);
			break;
			
		default:
			break;
		}
	}

	private IEnumerator
	OpenMailBox()
	{
		// The loading popup opened here is closed at the end of the coroutine whether or not the
		// send succeeded.
		Post message = new Post("open_mailboxitem.php");
		message.AddField("strId", NetworkManager.Instance.Userkey);
		message.AddField("mailId", m_userMail.Id);

		PopupManager.Instance.AddLoading();

		yield return StartCoroutine(NetworkManager.Instance.Send(message));

		if (NetworkManager.Instance.Success()) {
			XmlDocument xml = NetworkManager.Instance.GetResponseXml();
			// Rewards are applied only on kSuccess; F00037 gets an error notice and any other code
			// goes to ResponseFail.
			int code = ((XmlNode)xml).GetInnerValue("response/code").ToInt();

			if (code == (int)NetworkDefine.ResultCode.kSuccess) {
				int category = -1;
				int itemId = -1;
				int amount = 0;
				bool invenFull = false;
				
				XmlNodeList nodeList = ((XmlNode)xml).SelectNodes("response/item");
				// Each item node is applied in turn, and category and amount keep the last node's
				// values for the pet branch below. A successful item switches the row to delete
				// and lowers MailBoxCount, but never below zero.
				foreach (XmlNode node in nodeList) {
					category = node.GetAttrValue("category").ToInt();
					itemId = node.GetAttrValue("itemid").ToInt();
					amount = node.GetAttrValue("amount").ToInt();
					invenFull = node.GetAttrValue("inven_full").ToBool();

					if (invenFull) {
						SetReceiveDisable();
					}
					else {
						PlayerInfo.Instance.PushRewardItem((Const.ItemCategory)category, itemId, 1, amount, string.Empty);
						
						m_uiReceive.SetActive(false);
						m_uiDelete.SetActive(true);
						m_uiReceiveDisable.SetActive(false);

						if (PlayerInfo.Instance.MailBoxCount > 0) {
							PlayerInfo.Instance.MailBoxCount--;
						}
					}
				}

				XmlNode nodePet = ((XmlNode)xml).SelectSingleNode("response/pet");
				if (nodePet != null) {
					int petId = nodePet.GetAttrValue("id").ToInt();
					int petLevel = nodePet.GetAttrValue("level").ToInt();

					// The branch is picked by the last item's category, which stays -1 when there
					// is no item node. Cape or skin shows the ui_petinvenfull notice with that
					// amount, pet-egg mail opens the egg popup, and anything else pushes the pet
					// with a reward message.
					if (category == (int)Const.ItemCategory.kCape || category == (int)Const.ItemCategory.kSkin) {
						string title = ResourceManager.Instance.GetString("ui_notice_title");
						string key = ResourceManager.Instance.GetString("ui_petinvenfull");
						string msg = string.Format(key, amount);
						
						PopupManager.Instance.AddNotice(Notice.Type.kOk, title, msg, true);
					}
					else if (m_userMail.Category == Const.ItemCategory.kPetEgg) {
						GameObject goPopup = PopupManager.Instance.AddPopup("peteggopen");
						if (goPopup != null) {
							PetEggOpenPopup popup = goPopup.GetComponent<PetEggOpenPopup>();
							if (popup != null) {
								// The pet is new if the player has no inventory entry for it,
								// checked before the pet is pushed below. The egg grade comes from
								// the mail's shop item, or kGradeBC if none is found.
								bool isNew = false;
								InvenItem invenItem = PlayerInfo.Instance.GetInvenItem(Const.ItemCategory.kPet, petId);
								if (invenItem == null) {
									isNew = true;
								}
								
								ShopItem shopItem = ShopItemInfo.Instance.GetItem(m_userMail.Category, m_userMail.ItemId);
								if (shopItem != null) {
									popup.Load((Const.PetEggGradeType)shopItem.Grade, petId, isNew);
								}
								else {
									popup.Load(Const.PetEggGradeType.kGradeBC, petId, isNew);
								}
							}
						}
						
						PlayerInfo.Instance.PushRewardItem(Const.ItemCategory.kPet, petId, petLevel, 1, string.Empty);
					}
					else {
						string msg = ResourceManager.Instance.GetString("ui_reward_petegg");
						PlayerInfo.Instance.PushRewardItem(Const.ItemCategory.kPet, petId, petLevel, 1, msg, true);
					}
				}

				XmlNode nodeReward = ((XmlNode)xml).SelectSingleNode("response/rewarditem");
				if (nodeReward != null) {
					int rewardCategory = nodeReward.GetAttrValue("category").ToInt();
					int rewardItemId = nodeReward.GetAttrValue("itemid").ToInt();
					int rewardLevel = nodeReward.GetAttrValue("level").ToInt();
					int rewardAmount = nodeReward.GetAttrValue("amount").ToInt();
					bool rewardInvenFull = nodeReward.GetAttrValue("inven_full").ToBool();

					// Handled after a 1.5 second delay: a full inventory shows the mailbox-full
					// notice, otherwise the item is pushed with the level-max message.
					if (rewardInvenFull) {
						StartCoroutine("ShowInvenFull");
					}
					else {
						string msg = ResourceManager.Instance.GetString("ui_reward_levelmax");
						StartCoroutine(ShowRewardItem((Const.ItemCategory)rewardCategory, rewardItemId, rewardLevel, rewardAmount, msg));
					}
				}
				
				// The sender is found by nickname and gets one more received fruit, stamped with
				// the current Unix time; an unknown sender is skipped.
				if (m_userMail.MailType == Const.MailType.kFriendFruit) {
					UserFriend friend = FriendInfo.Instance.GetFriendByNickName(m_userMail.Sender);
					if (friend != null) {
						friend.AddReceivedFruitCount(1, Help.GetUnixTimeNow());
					}
				}

				// Set on every success code, including when some items hit a full inventory.
				m_userMail.Recevied = true;
			}
			else {
				switch (code)
				{
				case (int)NetworkDefine.ResultCode.F00037:
					PopupManager.Instance.AddErrorNotice(code);
					break;
					
				default:
					NetworkManager.Instance.ResponseFail(code);
					break;
				}
			}
		}

		PopupManager.Instance.CloseLoading();
	}
	
	private IEnumerator
	ShowInvenFull()
	{
		yield return new WaitForSeconds(1.5f);

		string msg = ResourceManager.Instance.GetString("ui_inven_full_mailbox");
		PopupManager.Instance.AddNoticeSimple(msg);
		PlayerInfo.Instance.MailBoxCount++;
	}
	
	private IEnumerator
	ShowRewardItem(Const.ItemCategory category, int itemId, int level, int amount, string msg)
	{
		yield return new WaitForSeconds(1.5f);
		
		PlayerInfo.Instance.PushRewardItem(category, itemId, level, amount, msg, true);
	}
	
	/// <summary>
	/// Used by both the local deco check and the server's inventory-full flag; it leaves only the
	/// disabled receive button visible.
	/// </summary>
	private void
	SetReceiveDisable()
	{
		string msg = ResourceManager.Instance.GetString("ui_inven_full");
		PopupManager.Instance.AddNoticeSimple(msg);

		m_uiReceive.SetActive(false);
		m_uiDelete.SetActive(false);
		m_uiReceiveDisable.SetActive(true);
	}
}
