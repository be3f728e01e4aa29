/*
 * Holds the player's profile and session state in one shared instance that is created on first
 * use: currencies, hearts, upgrade levels, fruit counts, an inventory per item category, equipped
 * loadouts, ability slots and queues of pending rewards. Three loadout records (normal,
 * experience, rush mode) sit behind CurrentItemInfo, so the character, pet, cape and deco
 * accessors read and write whichever record the RushMode and Experience flags select. For that
 * reason SetExperienceGameData and SetRushModeGameData set a flag before calling SetGameData.
 * Hearts recharge lazily: reading Heart, the charge percent or the remaining time first runs
 * UpdateHeartCharging. AddItem is the main way to grant items; it routes each category into
 * currency, inventory or fruit state and then asks the mission manager to re-check. The reward and
 * level-up reward lists are first-in-first-out queues drained by the Pop methods.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerInfo
{
	/// <summary>
	/// Number of IsShowSendFruitPopup calls per popup, and the value the counter returns to after a
	/// popup or Reset. With 3, successive calls move the counter 2, 1, 0, so the third call returns
	/// true and the counter goes back to 3.
	/// </summary>
	public const	int		kSendFruitWaitCount					= 3;
	public const	int		kSendFruitCanelWaitCount			= 6;

	const			int		kSendFruitAmountCheck				= 80;

	/// <summary>
	/// Created on the first Instance access and cleared by Release.
	/// </summary>
	static	PlayerInfo	m_Instance							= null;

	/// <summary>
	/// Upgrade cost table shared by HP and attack upgrades, indexed by level minus one: level 1
	/// costs 800 and level 3 costs 1800. It has 30 entries, and the 30th (-1) is returned
	/// unchanged. A level outside 1..30 indexes outside the array and throws.
	/// </summary>
	static	SecInt[]		m_costLevelUp				= {new SecInt(800),new SecInt(1300),new SecInt(1800),new SecInt(2300),new SecInt(2800),new SecInt(3300),new SecInt(3800),new SecInt(4300),new SecInt(4800),new SecInt(5300),new SecInt(5900),new SecInt(6500),new SecInt(7100),new SecInt(7700),new SecInt(8300),new SecInt(8900),new SecInt(9500),new SecInt(10100),new SecInt(10700),new SecInt(11300),new SecInt(12000),new SecInt(12700),new SecInt(13400),new SecInt(14100),new SecInt(14800),new SecInt(15500),new SecInt(16200),new SecInt(16900),new SecInt(17600),new SecInt(-1)};

	public	static	PlayerInfo	Instance
	{
		get
		{
			// After Release, the next access builds a fresh object with constructor defaults, so
			// all earlier state is gone.
			if (m_Instance == null)
				m_Instance = new PlayerInfo();
			return m_Instance;
		}
	}

	public	static	void	Release()
	{
		m_Instance = null;
	}

	private	bool	m_experience						= false;
	private	bool	m_rushMode							= false;

	private bool	m_showCPANotice						= false;

	private	int		m_level								= 1;
	private	int		m_exp								= 0;
	/// <summary>
	/// Gold is kept in two parts. The Gold getter returns the real part plus the fake part, while
	/// its setter and AddGold change only the real part.
	/// </summary>
	private	SecInt	m_gold								= new SecInt(0);
	private	SecInt	m_goldFake							= new SecInt(0);
	private	SecInt	m_cash								= new SecInt(0);
	/// <summary>
	/// Current heart count. UpdateHeartCharging raises it by recharge only while it is below 5;
	/// AddItem caps it at Const.kHeartMax.
	/// </summary>
	private	int		m_heart								= 0;
	/// <summary>
	/// Unix time in seconds at which the current heart interval began; 0 means no recharge is
	/// running.
	/// </summary>
	private	int		m_lastHeartTime						= 0;
	private	int		m_decoInvenAmount					= 0;
	private	SecInt	m_hp								= new SecInt(400);
	private	SecInt	m_hpLevel							= new SecInt(1);
	private	SecInt	m_attackLevel						= new SecInt(1);
	private	SecInt	m_damage							= new SecInt(0);
	private	SecInt	m_shotId							= new SecInt(1);
	private	SecInt	m_skillType							= new SecInt(0);
	private	SecFloat	m_skillChargingTime				= new SecFloat(0.0f);
	private	SecFloat	m_skillParam					= new SecFloat(0.0f);
	
	public	int		MCardExpireTime						= 0;

	private	int		m_fruitPoint						= 0;
	private	int		m_todayFruitId						= 0;
	private	int		m_todayFruitNecessaryAmount			= 0;
	private int		m_todayFruitExchangecount			= 0;
	private	bool	m_todayFruitNotice					= false;
	private	bool	m_todayFirstReward					= false;

	private	bool	m_isFirstLogin						= false;
	private int		m_mailBoxCount						= 0;
	private int		m_todayPlayCount					= 0;
	private int		m_friendRequestCount				= 0;
	private	int		m_marketReview						= 0;
	private bool	m_mcardBonusReceived				= false;

	/// <summary>
	/// The boost and ability arrays are sized by their enum's kMax and filled in the constructor,
	/// so every index below kMax holds an object.
	/// </summary>
	private	SecBool[]	m_boostItem							= new SecBool[(int)Const.BoostItemType.kMax];
	/// <summary>
	/// Set to true by any pet contribution; only SetGameData clears it.
	/// </summary>
	private	SecBool[]	m_abilityPet						= new SecBool[(int)Const.AbilitySkillType.kMax];
	private	SecBool[]	m_abilitySlot						= new SecBool[(int)Const.AbilitySkillType.kMax];
	/// <summary>
	/// Sum of the parameters from every source that switched the ability on; it is cleared when the
	/// ability is switched off.
	/// </summary>
	private	SecFloat[]	m_abilityParam						= new SecFloat[(int)Const.AbilitySkillType.kMax];

	/// <summary>
	/// AddItem and CheckTodayFruitProgress index this by fruit id minus one, while GetFruitAmount
	/// and SetFruitAmount take the zero-based index directly.
	/// </summary>
	private int[]	m_fruitAmount						= new int[(int)Const.FruitType.kMax];
	/// <summary>
	/// Point gains per source that have not yet been reported; GetAndRemoveFruitPointAdd drains
	/// them.
	/// </summary>
	private int[]	m_fruitPointAdd						= new int[(int)Const.FruitPointAddType.kMax];

	/// <summary>
	/// The BoostRandomItemId property casts this to Const.BoostItemType, so it reads as -1 until
	/// set.
	/// </summary>
	private	int		m_boostRandomItemId					= -1;

	private	string	m_nextRewardNotice					= string.Empty;

	private	int		m_petEggOpenPetId					= -1;
	private	int		m_petEggOpenPetEggGrade				= 2;

	/// <summary>
	/// Queue of rewards: PushRewardItem appends and PopRewardItem removes from the front.
	/// </summary>
	private	List<RewardItem>				m_rewardItemList		= new List<RewardItem>();

	private List<NextLevelUpRewardItem>		m_nextLevelUpRewardItemList = new List<NextLevelUpRewardItem>();

	private	int		m_sendFruitWaitCount				= kSendFruitWaitCount;
	/// <summary>
	/// Remaining reset time as given, together with the Unix time it was set. The getter passes
	/// both to Help.GetRemainUnixTime, so a read reflects time passed since the set.
	/// </summary>
	private	int		m_fruitInvenResetTime				= 0;
	private	int		m_fruitInvenResetTimeSetTime		= 0;

	/// <summary>
	/// Each entry is a (category, itemId) pair. SetGameData clears all three lists at the start of
	/// every setup.
	/// </summary>
	private	List<KeyValuePair<int, int>>	m_expBonusItemList		= new List<KeyValuePair<int, int>>();
	private	List<KeyValuePair<int, int>>	m_goldBonusItemList		= new List<KeyValuePair<int, int>>();
	private	List<KeyValuePair<int, int>>	m_pointBonusItemList	= new List<KeyValuePair<int, int>>();

	/// <summary>
	/// One container per item category, created in the constructor.
	/// </summary>
	private	InvenItemContainer[]	m_invenItemList			= new InvenItemContainer[(int)Const.ItemCategory.kMax];

	/// <summary>
	/// One loadout: character, pet, cape and deco slots, each with a level. Deco slots start at -1,
	/// UnselectDeco writes 0, and the deco methods treat any id of 0 or less as an empty slot.
	/// </summary>
	class ItemData {
		public	SecInt	m_characterId					= new SecInt(1);
		public	SecInt	m_characterLevel				= new SecInt(1);

		public	SecInt	m_petId							= new SecInt(-1);
		public	SecInt	m_petLevel						= new SecInt(1);

		public	SecInt	m_capeId						= new SecInt(-1);
		public	SecInt	m_capeLevel						= new SecInt(1);

		public	SecInt[] m_decoId						= new SecInt[(int)Const.DecoSlotType.kMax];
		public	SecInt[] m_decoLevel					= new SecInt[(int)Const.DecoSlotType.kMax];

		public ItemData()
		{
			for (int i = 0; i < (int)Const.DecoSlotType.kMax; i++)
			{
				m_decoId[i]								= new SecInt(-1);
				m_decoLevel[i]							= new SecInt(1);
			}
		}
	}

	/// <summary>
	/// Normal loadout, used when neither RushMode nor Experience is set.
	/// </summary>
	private	ItemData	m_itemInfo						= new ItemData();
	private	ItemData	m_itemInfoExperience			= new ItemData();
	private	ItemData	m_itemInfoRushMode				= new ItemData();

	/// <summary>
	/// Fills every array slot so later code can dereference elements without null checks.
	/// </summary>
	private	PlayerInfo()
	{
		for (int i = 0; i < (int)Const.BoostItemType.kMax; i++)
		{
			m_boostItem[i] = new SecBool();
		}

		for (int i = 0; i < (int)Const.AbilitySkillType.kMax; i++)
		{
			m_abilityPet[i]		= new SecBool();
			m_abilitySlot[i]	= new SecBool();
			m_abilityParam[i]	= new SecFloat();
		}

		for (int i = 0; i < (int)Const.FruitType.kMax; i++)
		{
			m_fruitAmount[i] = 0;
		}

		for (int i = 0; i < (int)Const.ItemCategory.kMax; i++)
		{
			m_invenItemList[i] = new InvenItemContainer();
		}

		for (int i = 0; i < (int)Const.FruitPointAddType.kMax; i++)
		{
			m_fruitPointAdd[i] = 0;
		}
	}

	#region	PlayerInfo
	public	int		Level
	{
		get { return m_level; }
		set { m_level = value; }
	}

	public	int		Exp
	{
		get { return m_exp; }
		set { m_exp = value; }
	}

	public	int		Gold
	{
		get
		{
			// With real 500 and fake 100 this returns 600. Setting Gold to 700 then makes the real
			// part 700, so Gold reads 800.
			int gold = m_gold.Data + m_goldFake.Data;
			return gold;
		}
		set { m_gold.Data = value; }
	}
	public	int		GoldReal
	{
		get
		{
			return m_gold.Data;
		}
	}
	public	int		GoldFake
	{
		get
		{
			return m_goldFake.Data;
		}
		set { m_goldFake.Data = value; }
	}
	
	public	int		Cash
	{
		get { return m_cash.Data; }
		set { m_cash.Data = value; }
	}

	public	int		Heart
	{
		get
		{
			// The getter can raise m_heart, because it applies recharge before returning.
			UpdateHeartCharging();
			return m_heart;
		}
		set
		{
			m_heart = value;

			// Reaching 5 stops the recharge timer. Setting a lower value does not start it; only
			// UseHeart starts it.
			if (m_heart >= 5)
			{
				m_lastHeartTime = 0;
			}
		}
	}

	public	int		LastHeartTime
	{
		get { return m_lastHeartTime; }
		set { m_lastHeartTime = value; }
	}

	public	int		DecoInvenAmount
	{
		get { return m_decoInvenAmount; }
		set { m_decoInvenAmount = value; }
	}

	public	bool	DecoInvenFull
	{
		get
		{
			// Full once the deco inventory count reaches m_decoInvenAmount, so a capacity of 0
			// always reports full.
			Dictionary<int, InvenItem> invenList = GetInvenList(Const.ItemCategory.kDeco);
			if (invenList.Count >= m_decoInvenAmount)
				return true;
			return false;
		}
	}
	
	public	int		HP
	{
		get { return m_hp.Data; }
		set { m_hp.Data = value; }
	}
	
	public	int		HPLevel
	{
		get { return m_hpLevel.Data; }
		set { m_hpLevel.Data = value; }
	}
	
	public	int		AttackLevel
	{
		get { return m_attackLevel.Data; }
		set { m_attackLevel.Data = value; }
	}
	
	public	int		Damage
	{
		get { return m_damage.Data; }
		set { m_damage.Data = value; }
	}

	public	Const.CharacterSkillType	SkillType
	{
		get { return (Const.CharacterSkillType)m_skillType.Data; }
		set { m_skillType.Data = (int)value; }
	}

	public	float						SkillChargingTime
	{
		get { return m_skillChargingTime.Data; }
		set { m_skillChargingTime.Data = value; }
	}

	public	float						SkillParam
	{
		get { return m_skillParam.Data; }
		set { m_skillParam.Data = value; }
	}
	
	public	bool	Experience
	{
		get { return m_experience; }
		set { m_experience = value; }
	}
	public	bool	RushMode
	{
		get { return m_rushMode; }
		set { m_rushMode = value; }
	}

	public	bool	ShowCPANotice
	{
		get { return m_showCPANotice; }
		set { m_showCPANotice = value; }
	}

	ItemData	CurrentItemInfo
	{
		get
		{
			// Rush mode takes priority over experience when both flags are set.
			if (m_rushMode)
				return m_itemInfoRushMode;
			if (Experience)
				return m_itemInfoExperience;
			return m_itemInfo;
		}
	}
	
	public	int		CharacterId
	{
		get { return CurrentItemInfo.m_characterId.Data; }
		set { CurrentItemInfo.m_characterId.Data = value; }
	}
	
	public	int		CharacterLevel
	{
		get { return CurrentItemInfo.m_characterLevel.Data; }
		set { CurrentItemInfo.m_characterLevel.Data = value; }
	}
	
	public	int		PetId
	{
		get { return CurrentItemInfo.m_petId.Data; }
		set { CurrentItemInfo.m_petId.Data = value; }
	}
	
	public	int		PetLevel
	{
		get { return CurrentItemInfo.m_petLevel.Data; }
		set { CurrentItemInfo.m_petLevel.Data = value; }
	}
	
	public	int		CapeId
	{
		get { return CurrentItemInfo.m_capeId.Data; }
		set { CurrentItemInfo.m_capeId.Data = value; }
	}
	
	public	int		CapeLevel
	{
		get { return CurrentItemInfo.m_capeLevel.Data; }
		set { CurrentItemInfo.m_capeLevel.Data = value; }
	}
	
	public	int		PetEggOpenResultPetId
	{
		get { return m_petEggOpenPetId; }
		set { m_petEggOpenPetId = value; }
	}

	public	int		PetEggOpenResultPetEggGrade
	{
		get { return m_petEggOpenPetEggGrade; }
		set { m_petEggOpenPetEggGrade = value; }
	}

	public	void	ResetSendFruitCount(int waitCount)
	{
		m_sendFruitWaitCount = waitCount;
	}

	public	bool	IsShowSendFruitPopup()
	{
		// Every call consumes one count, so true comes back once per kSendFruitWaitCount calls.
		m_sendFruitWaitCount--;

		if (m_sendFruitWaitCount <= 0)
		{
			ResetSendFruitCount(kSendFruitWaitCount);
			return true;
		}

		return false;
	}

	public	bool	TryGetAbilityParam(Const.AbilitySkillType type, out float param, out bool byPet)
	{
		// The out values are zeroed first, so a false return also yields 0 and false.
		param = 0.0f;
		byPet = false;

		if (!HasAbility(type))
			return false;

		param = m_abilityParam[(int)type].Data;
		byPet = m_abilityPet[(int)type].Data;

		return true;
	}

	bool	HasAbility(Const.AbilitySkillType type)
	{
		// Rejects types outside the enum range so the array index below stays valid.
		if (type < 0 || type >= Const.AbilitySkillType.kMax)
			return false;

		return m_abilitySlot[(int)type].Data;
	}

	#endregion

	public	Const.BoostItemType	BoostRandomItemId
	{
		get { return (Const.BoostItemType)m_boostRandomItemId; }
		set { m_boostRandomItemId = (int)value; }
	}

	public	int		FruitPoint
	{
		get { return m_fruitPoint; }
	}

	public	int[]	FruitPointAdd
	{
		get	{ return m_fruitPointAdd; }
	}

	public	int		TodayFruitId
	{
		get { return m_todayFruitId; }
		set { m_todayFruitId = value; }
	}

	public	int		TodayFruitNecessary
	{
		get { return m_todayFruitNecessaryAmount; }
		set { m_todayFruitNecessaryAmount = value; }
	}

	public	int		TodayFruitExchangeCount
	{
		get { return m_todayFruitExchangecount; }
		set { m_todayFruitExchangecount = value; }
	}

	public	int		GetFruitAmount(int index)
	{
		// An index out of range reads as 0 and is ignored by the setter.
		if (index < 0 || index >= (int)Const.FruitType.kMax)
			return 0;

		return m_fruitAmount[index];
	}
	public	void	SetFruitAmount(int index, int amount)
	{
		if (index < 0 || index >= (int)Const.FruitType.kMax)
			return;

		m_fruitAmount[index] = amount;
	}

	public	int		FruitInvenResetTime
	{
		get
		{
			return Help.GetRemainUnixTime(m_fruitInvenResetTime, m_fruitInvenResetTimeSetTime);
		}
		set
		{
			// Records when the value was set, so the getter can subtract the time that has passed.
			m_fruitInvenResetTimeSetTime	= Help.GetUnixTimeNow();
			m_fruitInvenResetTime			= value;
		}
	}

	public	bool	TodayFruitNotice
	{
		get { return m_todayFruitNotice; }
		set { m_todayFruitNotice = value; }
	}

	public	bool	TodayFirstReward
	{
		get { return m_todayFirstReward; }
		set { m_todayFirstReward = value; }
	}

	public	bool	IsFirstLogin
	{
		get { return m_isFirstLogin; }
		set { m_isFirstLogin = value; }
	}
	public	int		MailBoxCount
	{
		get { return m_mailBoxCount; }
		set { m_mailBoxCount = value; }
	}
	public	int		TodayPlayCount
	{
		get { return m_todayPlayCount; }
		set { m_todayPlayCount = value; }
	}
	public	int		FriendRequestCount
	{
		get { return m_friendRequestCount; }
		set { m_friendRequestCount = value; }
	}
	public	int		MarketReview
	{
		get { return m_marketReview; }
		set { m_marketReview = value; }
	}
	public	bool	MCardBonusReceived
	{
		get { return m_mcardBonusReceived; }
		set { m_mcardBonusReceived = value; }
	}	

	public	string	NextRewardNotice
	{
		get { return m_nextRewardNotice; }
		set { m_nextRewardNotice = value; }
	}

	public	void							AddInvenItem(Const.ItemCategory category, InvenItem item)
	{
		// Only the upper bound is checked here.
		if (category >= Const.ItemCategory.kMax)
			return;

		m_invenItemList[(int)category].AddItem(item);
	}

	public	void							DeleteInvenItem(Const.ItemCategory category, int itemId)
	{
		if (category >= Const.ItemCategory.kMax)
			return;

		m_invenItemList[(int)category].DeleteItem(itemId);

		// Removing a deco also clears it from the slots of the currently selected loadout; the
		// other loadouts keep it.
		if (category == Const.ItemCategory.kDeco)
			UnselectDeco(itemId);
	}

	public	InvenItem						GetInvenItem(Const.ItemCategory category, int itemId)
	{
		// The category must be below kMax, since GetInvenList returns null otherwise. A missing
		// item id returns null.
		var	invenList	= GetInvenList(category);

		InvenItem	item	= null;
		if (false == invenList.TryGetValue(itemId, out item))
			return null;

		return item;
	}

	public	Dictionary<int, InvenItem>		GetInvenList(Const.ItemCategory category)
	{
		if (category >= Const.ItemCategory.kMax)
			return null;

		return m_invenItemList[(int)category].GetList();
	}

	public	void							SetItemLevel(Const.ItemCategory category, int itemId, int level)
	{
		if (category >= Const.ItemCategory.kMax)
			return;

		m_invenItemList[(int)category].SetLevel(itemId, level);
	}

	public	float	GetHeartChargePercent()
	{
		UpdateHeartCharging();

		// Returns 1 when no recharge is running, that is, at full hearts.
		if (m_lastHeartTime == 0)
			return 1.0f;

		int	now			= Help.GetUnixTimeNow();
		int	timeGap		= now - m_lastHeartTime;

		// Elapsed fraction of the current interval: 150 seconds into a 600-second interval gives
		// 0.25.
		return	(1.0f * timeGap) / Const.kHeartChargingTime;
	}

	public	string	GetHeartRemainTimeString()
	{
		UpdateHeartCharging();

		if (m_lastHeartTime == 0)
			return "Heart_Full";

		int	now			= Help.GetUnixTimeNow();
		int	timeGap		= now - m_lastHeartTime;
		int	remainTime	= Const.kHeartChargingTime - timeGap;

		int	minute		= remainTime / 60;
		int	second		= remainTime % 60;

		// Minutes, then seconds padded to two digits: 125 seconds left gives "2:05".
		string	result	= string.Format("{0}:{1:00}", minute, second);
		return	result;
	}

	public	void	UpdateHeartCharging()
	{
		if (m_lastHeartTime == 0)
			return;

		// Each finished interval adds one heart and moves the start forward by exactly one
		// interval, so leftover time carries into the next heart. With 2 hearts, an interval of
		// 600 and 1300 seconds elapsed, the loop ends with 4 hearts and a start 1200 seconds
		// later, 100 seconds into the next charge. With 3 hearts the loop reaches 5 and clears the
		// timer.
		while (true)
		{
			if (m_heart >= 5)
			{
				m_lastHeartTime = 0;
				break;
			}

			int	now			= Help.GetUnixTimeNow();
			if (now < m_lastHeartTime + Const.kHeartChargingTime)
				break;

			m_heart			+= 1;
			m_lastHeartTime	+= Const.kHeartChargingTime;
		}
	}

	public	void	UseHeart()
	{
		UpdateHeartCharging();

		// Does nothing when no heart is available.
		if (m_heart == 0)
			return;

		m_heart--;

		// Starts the recharge clock only if it is not already running, so an ongoing interval
		// keeps its progress.
		if (m_heart < 5 && m_lastHeartTime == 0)
		{
			m_lastHeartTime = Help.GetUnixTimeNow();
		}
	}
	
	/// <summary>
	/// Writes the loadout fields through CurrentItemInfo, so the mode flags must be set before the
	/// call. It then clears every boost, ability slot and bonus list, and applies the character and
	/// pet combination bonus. characterId must resolve in ResourceManager, because charInfo is used
	/// without a null check.
	/// </summary>
	public	void	SetGameData(	int				hp,
									int				damage,
									int				characterId,
									int				characterLevel,
									Const.CharacterSkillType	characterSkillType,
									int				petId,
									int				petLevel,
									int				capeId,
									int				capeLevel)
	{
		HP								= hp;
		Damage							= damage;

		CharInfo	charInfo			= ResourceManager.Instance.GetCharacterInfo(characterId);
		SkillType						= characterSkillType;
		// Skill gauge and skill parameter come from the character data at the given character
		// level.
		SkillChargingTime				= charInfo.GetSkillGauge(characterLevel);
		SkillParam						= charInfo.GetSkillParam(characterLevel);
		CharacterId						= characterId;
		CharacterLevel					= characterLevel;
		PetId							= petId;
		PetLevel						= petLevel;
		CapeId							= capeId;
		CapeLevel						= capeLevel;

		for (int i = 0; i < (int)Const.BoostItemType.kMax; i++)
		{
			m_boostItem[i].Data = false;
		}

		for (int i = 0; i < (int)Const.AbilitySkillType.kMax; i++)
		{
			m_abilityPet[i].Data	= false;
			m_abilitySlot[i].Data	= false;
			m_abilityParam[i].Data	= 0.0f;
		}
		
		m_expBonusItemList.Clear();
		m_goldBonusItemList.Clear();
		m_pointBonusItemList.Clear();
		
		// Only the first combination entry whose pet matches the equipped pet is applied; its
		// parameter goes in without the pet flag.
		var	data = ItemCategoryInfo.Instance.GetCombinationItem(Const.ItemCategory.kCharacter, CharacterId);
		if (data.Count > 0)
		{
			for (int i = 0; i < data.Count; i++)
			{
				if ((Const.ItemCategory)data[i].Category == Const.ItemCategory.kPet && 
					data[i].ItemId == PetId)
				{
					SetCombinationSlot((Const.AbilitySkillType)data[i].SkillType, data[i].Param, true);
					break;
				}
			}
		}
	}

	public	void	SetBoost(Const.BoostItemType type, bool value)
	{
		if (type < 0 || type >= Const.BoostItemType.kMax)
			return;

		m_boostItem[(int)type].Data = value;
	}

	public	bool	IsBoost(Const.BoostItemType type)
	{
		if (type < 0 || type >= Const.BoostItemType.kMax)
			return false;

		return m_boostItem[(int)type].Data;
	}

	public	void	SetPetSkill(Const.AbilitySkillType type, float param, bool value)
	{
		// Only pet skills mark the slot as coming from a pet; the cape, deco and combination
		// setters pass false.
		SetAbilitySlot(type, param, value, true);
	}

	public	void	SetCapeSkill(Const.AbilitySkillType type, float param, bool value)
	{
		SetAbilitySlot(type, param, value, false);
	}

	public	void	SetDecoSkill(Const.AbilitySkillType type, float param, bool value)
	{
		SetAbilitySlot(type, param, value, false);
	}

	public	void	SetCombinationSlot(Const.AbilitySkillType type, float param, bool value)
	{
		SetAbilitySlot(type, param, value, false);
	}

	public	void	SetAbilitySlot(Const.AbilitySkillType type, float param, bool value, bool byPet)
	{
		if (type < 0 || type >= Const.AbilitySkillType.kMax)
			return;

		// The pet flag is only ever set here, never cleared, so a later non-pet source cannot
		// reset it.
		if (byPet)
			m_abilityPet[(int)type].Data	= true;

		m_abilitySlot[(int)type].Data		= value;
		
		// Switching off discards every earlier contribution. Switching on adds to them: a pet
		// giving 0.1 and then a deco giving 0.05 to the same type leave 0.15.
		if (value == false)
		{
			m_abilityParam[(int)type].Data	= 0.0f;
		}
		else
		{
			m_abilityParam[(int)type].Data	+= param;
		}
	}

	public	void	AddExpBonusItemList(Const.ItemCategory category, int itemId)
	{
		m_expBonusItemList.Add(new KeyValuePair<int, int>((int)category, itemId));
	}

	public	List<KeyValuePair<int, int>>	GetExpBonusItemList()
	{
		return m_expBonusItemList;
	}

	public	void	AddGoldBonusItemList(Const.ItemCategory category, int itemId)
	{
		m_goldBonusItemList.Add(new KeyValuePair<int, int>((int)category, itemId));
	}

	public	List<KeyValuePair<int, int>>	GetGoldBonusItemList()
	{
		return m_goldBonusItemList;
	}

	public	void	AddPointBonusItemList(Const.ItemCategory category, int itemId)
	{
		m_pointBonusItemList.Add(new KeyValuePair<int, int>((int)category, itemId));
	}

	public	List<KeyValuePair<int, int>>	GetPointBonusItemList()
	{
		return m_pointBonusItemList;
	}

	public	void	AddExp(int exp)
	{
		// Only adds experience; no level check happens here.
		m_exp += exp;
	}

	public	void	AddGold(int gold)
	{
		m_gold.Data += gold;
	}
	
	public	int		GetLevelUpHPCost()
	{
		// HPLevel 3 reads index 2, giving 1800.
		return m_costLevelUp[HPLevel - 1].Data;
	}
	
	public	int		GetLevelUpHPCost(int level)
	{
		return m_costLevelUp[level - 1].Data;
	}

	public	int		GetLevelUpAttackCost()
	{
		// Uses the same table as HP; AttackLevel 1 costs 800.
		return m_costLevelUp[AttackLevel - 1].Data;
	}
	
	public	int		GetLevelUpAttackCost(int level)
	{
		return m_costLevelUp[level - 1].Data;
	}
	
	/// <summary>
	/// Records the egg result for display. An owned pet gains one level, capped at kItemMaxLevel,
	/// and the level argument is ignored. A new pet is added at the given level.
	/// </summary>
	public	void	SetPetEggOpenResult(int petEggGrade, int itemId, int level)
	{
		PetEggOpenResultPetEggGrade	= petEggGrade;
		PetEggOpenResultPetId		= itemId;

		InvenItem	item	= GetInvenItem(Const.ItemCategory.kPet, itemId);
		if (item != null)
		{
			item.Level++;
			if (item.Level >= Const.kItemMaxLevel)
				item.Level = Const.kItemMaxLevel;
		}
		else
		{
			InvenItem	newItem	= new InvenItem();
			newItem.ItemId				= itemId;
			newItem.Level				= level;
			AddInvenItem(Const.ItemCategory.kPet, newItem);
		}
	}

	public	void	PushRewardItem(Const.ItemCategory category, int itemId, int level, int amount, string msg, bool showPopup = false)
	{
		RewardItem item = new RewardItem();
		item.Category			= category;
		item.ItemId				= itemId;
		item.Level				= level;
		item.Amount				= amount;
		item.Message			= msg;
		item.ShowPopup			= showPopup;

		m_rewardItemList.Add(item);
	}

	public	bool	HasRewardItem()
	{
		// Callers loop while this is true and take items with PopRewardItem.
		return m_rewardItemList.Count > 0 ? true : false;
	}

	public	RewardItem	PopRewardItem()
	{
		if (m_rewardItemList.Count > 0)
		{
			// Removing index 0 gives first-in-first-out order; an empty queue returns null.
			RewardItem	result	= m_rewardItemList[0];
			m_rewardItemList.RemoveAt(0);
			return result;
		}

		return	null;
	}

	/// <summary>
	/// Grants one reward by category, then always runs the mission check. Currency cases refresh
	/// the lobby info UI when a lobby scene exists. The character, pet and cape cases overwrite the
	/// level, capped at kItemMaxLevel. The kPetEgg, kGameItem, kDecoInvenExtend and kSetItem cases
	/// change nothing here.
	/// </summary>
	public	void	AddItem(Const.ItemCategory category, int itemId, int level, int amount)
	{
		switch (category)
		{
		case	Const.ItemCategory.kGold:
			AddGold(amount);

			LobbyScene	scene	= SceneManager.Instance.GetLobbyScene();
			if (scene)
				scene.SetMyInfoUI();

			break;
			
		case	Const.ItemCategory.kCash:
			Cash += amount;

			scene	= SceneManager.Instance.GetLobbyScene();
			if (scene)
				scene.SetMyInfoUI();

			break;
			
		case	Const.ItemCategory.kHeart:
			// Goes through the Heart property, so recharge is applied before the amount is added
			// and the result is capped at kHeartMax.
			Heart += amount;
			if (Heart > Const.kHeartMax)
				Heart = Const.kHeartMax;

			scene	= SceneManager.Instance.GetLobbyScene();
			if (scene)
				scene.SetMyInfoUI();

			break;
			
		case	Const.ItemCategory.kCharacter:
			InvenItem	characterItem	= GetInvenItem(category, itemId);
			if (characterItem != null)
			{
				characterItem.Level = level;
				if (characterItem.Level >= Const.kItemMaxLevel)
					characterItem.Level = Const.kItemMaxLevel;
			}
			else
			{
				InvenItem	newItem	= new InvenItem();
				newItem.ItemId		= itemId;
				newItem.Level		= level;
				AddInvenItem(Const.ItemCategory.kCharacter, newItem);
			}

			// Only characters are registered as unlocked in the shop; the other inventory
			// categories only record an unlock mission event.
			ShopUnlockManager.Instance.AddUnlocked(Const.ItemCategory.kCharacter, itemId);
			ShopUnlockManager.Instance.AddEvent(Const.UnlockMissionType.kCharacterItemCount);

			break;
			
		case	Const.ItemCategory.kPetEgg:
			break;
			
		case	Const.ItemCategory.kPet:
			InvenItem	petItem	= GetInvenItem(category, itemId);
			if (petItem != null)
			{
				petItem.Level = level;
				if (petItem.Level >= Const.kItemMaxLevel)
					petItem.Level = Const.kItemMaxLevel;
			}
			else
			{
				InvenItem	newItem	= new InvenItem();
				newItem.ItemId		= itemId;
				newItem.Level		= level;
				AddInvenItem(Const.ItemCategory.kPet, newItem);
			}

			ShopUnlockManager.Instance.AddEvent(Const.UnlockMissionType.kPetItemCount);

			break;
			
		case	Const.ItemCategory.kCape:
			InvenItem	capeItem	= GetInvenItem(category, itemId);
			if (capeItem != null)
			{
				capeItem.Level = level;
				if (capeItem.Level >= Const.kItemMaxLevel)
					capeItem.Level = Const.kItemMaxLevel;
			}
			else
			{
				InvenItem	newItem	= new InvenItem();
				newItem.ItemId				= itemId;
				newItem.Level				= level;
				AddInvenItem(Const.ItemCategory.kCape, newItem);
			}

			ShopUnlockManager.Instance.AddEvent(Const.UnlockMissionType.kCapeItemCount);

			break;
			
		case	Const.ItemCategory.kDeco:
			InvenItem	decoItem	= GetInvenItem(category, itemId);
			if (decoItem != null)
			{
				decoItem.Level = level;
				// An owned deco always ends at level 1 or below, whatever level was passed. A new
				// deco keeps the given level.
				if (decoItem.Level >= 1)
					decoItem.Level = 1;
			}
			else
			{
				InvenItem	newItem	= new InvenItem();
				newItem.ItemId				= itemId;
				newItem.Level				= level;
				AddInvenItem(Const.ItemCategory.kDeco, newItem);
			}

			// Equips the deco in the lobby when a slot is free or it is already equipped,
			// following the same test SelectDeco uses.
			if (Instance.IsEnableSelectDeco(itemId))
			{
				scene	= SceneManager.Instance.GetLobbyScene();
				if (scene)
					scene.SelectItem(Const.ItemCategory.kDeco, itemId);
			}

			ShopUnlockManager.Instance.AddEvent(Const.UnlockMissionType.kDecoItemCount);

			break;

		case	Const.ItemCategory.kBoostItem:
			InvenItem	boostItem	= GetInvenItem(category, itemId);
			if (boostItem != null)
			{
				boostItem.Level = level;
				// Boost items stack: the amount is added and the level replaced.
				boostItem.Amount += amount;
			}
			else
			{
				InvenItem	newItem	= new InvenItem();
				newItem.ItemId				= itemId;
				newItem.Level				= level;
				newItem.Amount				= amount;
				AddInvenItem(Const.ItemCategory.kBoostItem, newItem);
			}
			
			break;
			
		case	Const.ItemCategory.kFruit:
			// itemId is a one-based fruit id; it is not range checked here.
			m_fruitAmount[itemId - 1] += amount;
			
			break;
			
		case	Const.ItemCategory.kFruitPoint:
			m_fruitPoint += amount;
			
			break;
			
		case	Const.ItemCategory.kGameItem:
		case	Const.ItemCategory.kDecoInvenExtend:
		case	Const.ItemCategory.kSetItem:
			break;
		}

		MissionManager.Instance.CheckInPlayerInfo();
	}

	public	void	CheckTodayFruitProgress(out int todayFruitId, out int necessary)
	{
		todayFruitId	= 0;
		necessary		= 0;

		// A today fruit id of 0 means none is set, and both outputs stay 0.
		if (m_todayFruitId == 0)
			return;

		int	targetAmount	= m_todayFruitNecessaryAmount;
		int	myAmount		= m_fruitAmount[m_todayFruitId - 1];

		todayFruitId	= m_todayFruitId;
		// Can be negative when the player holds more than needed: needing 30 while holding 40
		// gives -10, while holding 12 gives 18.
		necessary		= targetAmount - myAmount;
	}
	
	public	List<int>	CheckOtherFruitAmount()
	{
		List<int>	lackFruitList	= new List<int>();

		for (int i = 0; i < m_fruitAmount.Length; i++)
		{
			// Returns fruit ids (index plus one) of every fruit other than today's with at least
			// 10 held.
			int	fruitId	= (i + 1);

			if (fruitId == m_todayFruitId)
				continue;

			if (m_fruitAmount[i] >= 10)
			{
				lackFruitList.Add(fruitId);
			}
		}

		return	lackFruitList;
	}

	public	bool	SetExperienceGameData(Const.ItemCategory category, int itemId, int level)
	{
		// Reads the loadout that is current before the mode switch, then overrides only the chosen
		// category; any other category returns false without changing the mode.
		int	characterId	= Instance.CharacterId;	
		int	characterLevel	= Instance.CharacterLevel;	
		int	petId	= Instance.PetId;	
		int	petLevel	= Instance.PetLevel;	
		int	capeId	= Instance.CapeId;	
		int	capeLevel	= Instance.CapeLevel;	

		switch (category)
		{
		case	Const.ItemCategory.kCharacter:
			characterId	= itemId;
			characterLevel	= level;
			break;

		case	Const.ItemCategory.kPet:
			petId	= itemId;
			petLevel	= level;
			break;

		case	Const.ItemCategory.kCape:
			capeId	= itemId;
			capeLevel	= level;
			break;

		default:
			return	false;
		}

		CharInfo	info	= ResourceManager.Instance.GetCharacterInfo(characterId);
		if (info == null)
			return	false;

		// HP grows 20 per HP level above 1, so HPLevel 3 adds 40. Attack adds the character's
		// base, AttackIncrease per character level above 1 and 10 per attack level above 1:
		// character level 4 with AttackIncrease 5 and AttackLevel 2 adds 15 + 10.
		int	hp				= Const.kDefaultHp + ((Instance.HPLevel - 1) * 20);
		int	attack			= Const.kDefaultAttack + info.Attack + ((characterLevel - 1) * info.AttackIncrease) + ((Instance.AttackLevel - 1) * 10);
		Const.CharacterSkillType	skillType		= info.CharacterSkillType;

		// The flags must change before SetGameData so its writes land in the experience loadout.
		Experience		= true;
		RushMode		= false;

		SetGameData(	hp,
						attack,
						characterId,
						characterLevel,
						skillType,
						petId,
						petLevel,
						capeId,
						capeLevel);

		return	true;
	}

	public	void	ResetExperienceGameData()
	{
		// Only the flag changes; the experience loadout data stays for the next session.
		Experience		= false;
	}

	public	void	ResetRushModeGameData()
	{
		m_rushMode		= false;
	}

	/// <summary>
	/// Uses the current character, pet and cape at kItemMaxLevel. HP comes from the caller, and
	/// attack leaves out the AttackLevel upgrade.
	/// </summary>
	public	bool	SetRushModeGameData(int	hp)
	{
		int	characterId	= Instance.CharacterId;	
		int	characterLevel	= Const.kItemMaxLevel;
		int	petId	= Instance.PetId;	
		int	petLevel	= Const.kItemMaxLevel;
		int	capeId	= Instance.CapeId;	
		int	capeLevel	= Const.kItemMaxLevel;

		CharInfo	info	= ResourceManager.Instance.GetCharacterInfo(characterId);
		if (info == null)
			return	false;

		int	attack			= Const.kDefaultAttack + info.Attack + ((characterLevel - 1) * info.AttackIncrease);
		Const.CharacterSkillType	skillType		= info.CharacterSkillType;

		Experience		= false;
		RushMode		= true;

		SetGameData(	hp,
						attack,
						characterId,
						characterLevel,
						skillType,
						petId,
						petLevel,
						capeId,
						capeLevel);

		return	true;
	}

	public	void	SelectDeco(int decoId, int decoLevel)
	{
		var	data	= CurrentItemInfo;

		for (int i = 0; i < (int)Const.DecoSlotType.kMax; i++)
		{
			// An already equipped deco only has its level updated, which prevents duplicate slots.
			if (data.m_decoId[i].Data == decoId)
			{
				data.m_decoId[i].Data		= decoId;
				data.m_decoLevel[i].Data	= decoLevel;
				return;
			}
		}

		for (int i = 0; i < (int)Const.DecoSlotType.kMax; i++)
		{
			// Otherwise the deco takes the first empty slot; with every slot taken nothing
			// changes.
			if (data.m_decoId[i].Data <= 0)
			{
				data.m_decoId[i].Data		= decoId;
				data.m_decoLevel[i].Data	= decoLevel;
				return;
			}
		}
	}

	public	void	UnselectDeco(int decoId)
	{
		var	data	= CurrentItemInfo;

		for (int i = 0; i < (int)Const.DecoSlotType.kMax; i++)
		{
			if (data.m_decoId[i].Data == decoId)
			{
				// Clears every slot holding this id, resetting its level to 1.
				data.m_decoId[i].Data		= 0;
				data.m_decoLevel[i].Data	= 1;
			}
		}
	}

	public	bool	IsSelectedDeco(int decoId)
	{
		var	data	= CurrentItemInfo;

		for (int i = 0; i < (int)Const.DecoSlotType.kMax; i++)
		{
			if (data.m_decoId[i].Data == decoId)
			{
				return true;
			}
		}

		return false;
	}

	public	bool	IsEnableSelectDeco(int decoId)
	{
		var	data	= CurrentItemInfo;

		for (int i = 0; i < (int)Const.DecoSlotType.kMax; i++)
		{
			// True exactly when SelectDeco would place or update the deco.
			if (data.m_decoId[i].Data <= 0 || data.m_decoId[i].Data == decoId)
			{
				return true;
			}
		}

		return false;
	}
	
	public	List<KeyValuePair<int, int>>	GetSelectedDeco()
	{
		List<KeyValuePair<int, int>>	result	= new List<KeyValuePair<int, int>>();

		var	data	= CurrentItemInfo;

		for (int i = 0; i < (int)Const.DecoSlotType.kMax; i++)
		{
			// Returns (id, level) pairs in slot order, skipping empty slots.
			if (data.m_decoId[i].Data > 0)
			{
				result.Add(new KeyValuePair<int, int>(data.m_decoId[i].Data, data.m_decoLevel[i].Data));
			}
		}

		return	result;
	}
	
	public	void	SetFruitPoint(int fruitPoint)
	{
		m_fruitPoint = fruitPoint;
	}

	/// <summary>
	/// Clears only the mode flags, the notice flag and the send-fruit counter; currencies,
	/// inventory and loadouts stay.
	/// </summary>
	public	void	Reset()
	{
		m_experience	= false;
		m_rushMode		= false;

		m_showCPANotice = false;

		m_sendFruitWaitCount = kSendFruitWaitCount;
	}

	public	void	ResetFruitPoint(int fruitPoint)
	{
		// Replaces the total and discards pending per-source gains without reporting them.
		m_fruitPoint = fruitPoint;

		for (int i = 0; i < (int)Const.FruitPointAddType.kMax; i++)
		{
			m_fruitPointAdd[i] = 0;
		}
	}

	public	void	AddFruitPoint(int add, Const.FruitPointAddType type)
	{
		// The total always grows. The per-source tally changes only for a type inside the range,
		// so a gain with an out-of-range type is never reported.
		m_fruitPoint += add;

		if (type >= 0 && type < Const.FruitPointAddType.kMax)
			m_fruitPointAdd[(int)type] += add;
	}

	public	bool	GetAndRemoveFruitPointAdd(out Const.FruitPointAddType type, out int add)
	{
		type	= Const.FruitPointAddType.kInvalid;
		add		= 0;

		// Returns the lowest-index positive entry and zeroes it. Callers repeat until false to
		// drain every source; entries of zero or below are skipped and left as they are.
		for (int i = 0; i < m_fruitPointAdd.Length; i++)
		{
			if (m_fruitPointAdd[i] > 0)
			{
				type	= (Const.FruitPointAddType)i;
				add		= m_fruitPointAdd[i];
				m_fruitPointAdd[i]	= 0;

				return	true;
			}
		}

		return	false;
	}

	public	void	PushNextLevelUpRewardItem(int nextLevel, Const.ItemCategory category, int itemId, int amount)
	{
		NextLevelUpRewardItem	item	= new NextLevelUpRewardItem();
		// Appended to a queue that PopNextLevelUpRewardItem drains from the front.
		item.Set(nextLevel, category, itemId, amount);
		m_nextLevelUpRewardItemList.Add(item);
	}

	public	bool	HasNextLevelUpRewardItem()
	{
		return m_nextLevelUpRewardItemList.Count > 0 ? true : false;
	}

	public	NextLevelUpRewardItem	PopNextLevelUpRewardItem()
	{
		if (m_nextLevelUpRewardItemList.Count > 0)
		{
			NextLevelUpRewardItem	result	= m_nextLevelUpRewardItemList[0];
			m_nextLevelUpRewardItemList.RemoveAt(0);
			return result;
		}
		
		return	null;
	}
}
