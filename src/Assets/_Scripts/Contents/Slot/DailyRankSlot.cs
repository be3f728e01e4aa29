/*
 * One row of the daily ranking list. Init shows a medal sprite for ranks 1 to 3 or a numeric label
 * otherwise, along with the player's name, points, profile image and character and pet icons. It
 * picks a background that marks the local player's own row and alternates for other rows, then
 * shows the rank reward. Icons are created under parent objects and destroyed before reloading, so
 * a reused row does not pile up old icons.
 */
using UnityEngine;

public class DailyRankSlot : MonoBehaviour {

	public UILabel m_uiRank = null;
	public UISprite m_uiRank01 = null;
	public UISprite m_uiRank02 = null;
	public UISprite m_uiRank03 = null;
	public UILabel m_uiName = null;
	public UILabel m_uiGamePoint = null;

	public IconFriend m_uiIconFriend = null;

	public GameObject m_uiBgSelf = null;
	public GameObject m_uiBgFriend01 = null;
	public GameObject m_uiBgFriend02 = null;

	public GameObject m_uiIconCharacterParent = null;
	private GameObject m_iconCharacter = null;
	public GameObject m_uiIconPetParent = null;
	private GameObject m_iconPet = null;

	public GameObject m_uiRewardParent = null;
	public GameObject m_uiIconRewardParent = null;
	private GameObject m_iconReward = null;
	public UILabel m_uiRewardCount = null;
	public GameObject m_uiComplete = null;

	private string m_userKey = "";
	private string m_userId = "";
	private int m_rank = 0;

	private DailyRank m_dailyRank = null;

	void Awake()
	{
	}

	// 리스트 초기화
	public void Init(int rank, DailyRank dailyRank)
	{
		m_rank = rank;
		m_dailyRank = dailyRank;

		// Exactly one of the four rank displays is left active: ranks 1, 2 and 3 use their
		// sprites, and any other value, including 0 or negatives, falls to the numeric label.
		switch (m_rank)
		{
		case 1:
			m_uiRank.gameObject.SetActive(false);
			m_uiRank01.gameObject.SetActive(true);
			m_uiRank02.gameObject.SetActive(false);
			m_uiRank03.gameObject.SetActive(false);
			break;
		case 2:
			m_uiRank.gameObject.SetActive(false);
			m_uiRank01.gameObject.SetActive(false);
			m_uiRank02.gameObject.SetActive(true);
			m_uiRank03.gameObject.SetActive(false);
			break;
		case 3:
			m_uiRank.gameObject.SetActive(false);
			m_uiRank01.gameObject.SetActive(false);
			m_uiRank02.gameObject.SetActive(false);
			m_uiRank03.gameObject.SetActive(true);
			break;
		default:
			m_uiRank.text = m_rank.ToString();
			m_uiRank.gameObject.SetActive(true);
			m_uiRank01.gameObject.SetActive(false);
			m_uiRank02.gameObject.SetActive(false);
			m_uiRank03.gameObject.SetActive(false);
			break;
		}

		m_userKey = dailyRank.Userkey;
		m_userId = dailyRank.Nickname;
		m_uiName.text = dailyRank.Nickname;
		// Grouped with a forced digit, e.g. 12345 shows "12,345" and 0 shows "0".
		m_uiGamePoint.text = dailyRank.RankGamePoint.ToString("#,##0");

		// 캐릭터 슬롯 타입 별 선택된 캐릭터, 펫 활성화
		InitIconUI(dailyRank.CharacterId, dailyRank.PetId, dailyRank.CapeId);

		m_uiIconFriend.LoadProfile(dailyRank.Userkey, dailyRank.ProfileURL);
		if (m_dailyRank.MySelf)
		{
			m_uiBgSelf.SetActive(true);
			m_uiBgFriend01.SetActive(false);
			m_uiBgFriend02.SetActive(false);
		}
		else
		{
			// Other players' rows alternate backgrounds by rank parity: rank 4 gets the first
			// friend background and rank 5 the second.
			if (m_rank % 2 == 0)
			{
				m_uiBgSelf.SetActive(false);
				m_uiBgFriend01.SetActive(true);
				m_uiBgFriend02.SetActive(false);
			}
			else
			{
				m_uiBgSelf.SetActive(false);
				m_uiBgFriend01.SetActive(false);
				m_uiBgFriend02.SetActive(true);
			}
		}

		// 랭킹별 리워드
		InitRewardUI();
	}

	// 슬롯 타입 별 선택된 캐릭터, 펫 활성화
	private void InitIconUI(int characterId, int petId, int capeId)
	{
		// 캐릭터
		if (m_iconCharacter != null)
		{
			// The old icon is destroyed first; an id of 0 or less then loads nothing, so that slot
			// stays empty.
			NGUITools.DestroyImmediate(m_iconCharacter);
		}
		if (characterId > 0)
		{
			m_iconCharacter = ItemCategoryInfo.Instance.LoadIcon(Const.ItemCategory.kCharacter, characterId, m_uiIconCharacterParent);
		}

		// 펫
		if (m_iconPet != null)
		{
			NGUITools.DestroyImmediate(m_iconPet);
		}
		if (petId > 0)
		{
			m_iconPet = ItemCategoryInfo.Instance.LoadIcon(Const.ItemCategory.kPet, petId, m_uiIconPetParent);
		}
	}

	// 랭킹별 리워드
	private void InitRewardUI()
	{
		if (m_iconReward != null)
		{
			NGUITools.DestroyImmediate(m_iconReward);
		}

		// 내 것이면 보상 표시 안함.
		if (m_dailyRank.MySelf)
		{
			m_uiRewardParent.SetActive(false);
			return;
		}

		m_uiRewardParent.SetActive(true);

		// 등수별 보상 표시
		DailyRankReward reward = ResourceManager.Instance.GetDailyRankReward(m_dailyRank.RankId);
		if (reward != null)
		{
			m_iconReward = ItemCategoryInfo.Instance.LoadIcon((Const.ItemCategory)reward.Category, reward.ItemId, m_uiIconRewardParent);
			m_uiRewardCount.text = reward.Amount.ToString();
		}

		// The complete mark shows when RewardExist is false, so it appears only once no reward
		// remains for this row.
		if (m_dailyRank.RewardExist)
		{
			m_uiComplete.SetActive(false);
		}
		else
		{
			m_uiComplete.SetActive(true);
		}
	}

	void OnBtFriendInfo()
	{
		// Opens the friend info popup with this row's data; Init is skipped if the popup lacks
		// that component.
		GameObject go = PopupManager.Instance.AddPopup("friend_info");
		FriendInfoPopup friendInfoPopup = go.GetComponent<FriendInfoPopup>();
		if (friendInfoPopup)
		{
			friendInfoPopup.Init(m_dailyRank, false);
		}
	}
}
