/*
 * Builds the list of friends the player meets during one run, with one entry per boss stage, and
 * then hands them out in order as the run goes on. ResetInGame records each boss stage's distance
 * and fills the list. In rush mode it repeats one named friend. Otherwise each slot gets a
 * weighted random pick from real friends, then from guests, and falls back to a generated NPC. Add
 * records the last character placed so the next slot avoids repeating it. In-game code then calls
 * GetNextFriendInfoInGame and SetRescue, and the rescued lists are read at the end of the run.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameFriendsInfo
{
	/// <summary>
	/// Position in m_gameFriendInfo of the next friend GetNextFriendInfoInGame hands out;
	/// ResetInGame sets it back to 0.
	/// </summary>
	int m_nextFriendIndexInGame = 0;

	/// <summary>
	/// Distance of each boss stage, in stage-list order; its Count sets how many friend slots are
	/// filled.
	/// </summary>
	List<int> m_distance = new List<int>();

	List<GameFriendInfo> m_gameFriendInfo = new List<GameFriendInfo>();

	/// <summary>
	/// Character id of the last entry added, or -1 before any; used so two slots in a row don't
	/// show the same character.
	/// </summary>
	int m_lastCharacterId = -1;


	private GameFriendsInfo()
	{
	}

	private static GameFriendsInfo m_Instance = null;
	/// <summary>
	/// Created lazily on first access; after Release the next access builds a fresh, empty
	/// instance.
	/// </summary>
	public static GameFriendsInfo Instance
	{
		get
		{
			if ( m_Instance == null ) {
				m_Instance = new GameFriendsInfo();
			}
			return m_Instance;
		}
	}


	public static void Release()
	{
		m_Instance = null;
	}

	public List<GameFriendInfo> FriendList
	{
		get
		{
			return m_gameFriendInfo;
		}
	}

	/// <summary>
	/// Clears the friends and distances but not m_nextFriendIndexInGame, which ResetInGame resets.
	/// </summary>
	public void Reset()
	{
		m_gameFriendInfo.Clear ();
		m_distance.Clear ();
	}


	// プレイ中にクリアしていく今回の旅のフレンドを初期化
	// 旅のフレンドはStageInfoに設定されたボス数
	public void ResetInGame( GameObject parent )
	{
		m_nextFriendIndexInGame = 0;

		// 設定されている最終距離を記録しとく
		InitDistance ();

		if ( PlayerInfo.Instance.RushMode ) {
			InitFriendListRushMode ( parent );
		} else {
			InitFriendList ( parent );
		}
	}

	/// <summary>
	/// Appends rather than replaces, so Reset must run first or the distances from earlier runs
	/// stay in the list.
	/// </summary>
	private void InitDistance()
	{
		List<StageInfo> list = ResourceManager.Instance.GetStageInfoList ();
		for ( int i=0; i<list.Count; i++ ) {
			if ( list[i].Boss == true ) {
				m_distance.Add (list [i].Distance);
			}
		}
	}


	// ゲームフレンド初期化（ボスのかわりに追いかける）
	// ラッシュモードではフレンド一人だけを作る
	private void InitFriendListRushMode( GameObject parent )
	{
		// Only the first friend whose nickname matches the rush-mode name is copied. If none
		// match, this default object is still added below with no Character.
		GameFriendInfo gameFriendInfo = new GameFriendInfo ();

		for ( int i = 0; i < FriendInfo.Instance.UserFriendList.Count; i++ ) {
			UserFriend friend = FriendInfo.Instance.UserFriendList [i];
			if ( friend.Nickname != RushModeInfo.Instance.FriendName ) {
				continue;
			}

			gameFriendInfo.FriendUserKey = friend.Userkey;
			gameFriendInfo.FriendName = friend.Nickname;
			gameFriendInfo.CharacterId = friend.CharacterId;
			gameFriendInfo.CharacterLevel = friend.CharacterLevel;
			gameFriendInfo.AttackLevel = friend.AttackLevel;
			gameFriendInfo.CapeId = friend.CapeId;
			gameFriendInfo.HP = friend.HP;
			gameFriendInfo.Damage = friend.Damage;

			CharInfo charInfo = ResourceManager.Instance.GetCharacterInfo (gameFriendInfo.CharacterId);
			gameFriendInfo.Character = Character.CreateCharacter (parent, gameFriendInfo.CharacterId, gameFriendInfo.CapeId);
			gameFriendInfo.Character.gameObject.SetActive( false );
			gameFriendInfo.IconSprite = ResourceManager.Instance.ProfileDefault;

			break;
		}

		// The same object is added once per distance, so every slot shares one Character and one
		// Rescued flag.
		if ( gameFriendInfo != null ) {

			// 距離の数だけ同じフレンドを入れる
			for ( int i=0; i<m_distance.Count; i++ ) {
				Add (gameFriendInfo);
			}
		}
	}


	// 初期化メイン
	private void InitFriendList( GameObject parent )
	{
		// Builds the weighted pools, dropping the player's own entry and anything with zero or
		// negative weight; the running totals must stay equal to the sum of the weights left in
		// each pool.
		List<UserFriend> userFriendList = new List<UserFriend> ();
		int allUserFriendProb = 0;
		FriendInfo.Instance.SortRankingListByCreateFriendProb ();
		for ( int i = 0; i < FriendInfo.Instance.UserFriendList.Count; i++ ) {
			UserFriend source = FriendInfo.Instance.UserFriendList [i];
			if (source.Userkey == NetworkManager.Instance.Userkey) {
				continue;
			}

			if ( source.CreateFriendProb <= 0 ) {
				continue;
			}
			allUserFriendProb += source.CreateFriendProb;
			userFriendList.Add ( source );
		}


		List<UserFriend> guestFriendList = new List<UserFriend> ();
		int allGuestFriendProb = 0;
		for ( int i = 0; i < FriendInfo.Instance.GuestFriendList.Count; i++ ) {
			UserFriend source = FriendInfo.Instance.GuestFriendList [i];
			if ( source.CreateFriendProb <= 0 ) {
				continue;
			}
			allGuestFriendProb += source.CreateFriendProb;
			guestFriendList.Add ( source );
		}

		// キャラ、ケープ候補
		int[] characterIdArray = null;
		// The ids of all character and cape shop items are gathered as NPC candidates.
		Dictionary<int, ShopItem> characterItemDictionary = ShopItemInfo.Instance.GetShopItemList ( Const.ItemCategory.kCharacter );
		characterIdArray = new int[characterItemDictionary.Count];
		int index = 0;
		foreach( KeyValuePair<int, ShopItem> pair in characterItemDictionary ) {
			ShopItem shopItem = pair.Value;
			characterIdArray [index] = shopItem.ItemId;
			index++;
		}
			
		int[] capeIdArray = null;
		Dictionary<int, ShopItem> capeItemDictionary = ShopItemInfo.Instance.GetShopItemList ( Const.ItemCategory.kCape );
		capeIdArray = new int[capeItemDictionary.Count];
		index = 0;
		foreach( KeyValuePair<int, ShopItem> pair in capeItemDictionary ) {
			ShopItem shopItem = pair.Value;
			capeIdArray [index] = shopItem.ItemId;
			index++;
		}

		m_lastCharacterId = -1;
		int lastDistance = 0;
		for ( int i = 0; i < m_distance.Count; i++ ) {
			int currentDistance = m_distance [i];

			// Runs once, on the first boss at or past 4000. It permanently removes friends below
			// level 5 from both pools and takes their weight off the totals; j-- keeps the index
			// correct after RemoveAt.
			if ( lastDistance < 4000 && currentDistance >= 4000 ) {
				// 4000mをこえたら要レベル
				for ( int j = 0; j < userFriendList.Count; j++ ) {
					if ( currentDistance >= 4000 && userFriendList [j].CharacterLevel < 5 ) {
						allUserFriendProb -= userFriendList[j].CreateFriendProb;
						userFriendList.RemoveAt (j);
						j--;
					}
				}
				for ( int j = 0; j < guestFriendList.Count; j++ ) {
					if ( currentDistance >= 4000 && guestFriendList [j].CharacterLevel < 5 ) {
						allGuestFriendProb -= guestFriendList[j].CreateFriendProb;
						guestFriendList.RemoveAt (j);
						j--;
					}
				}
			}
			lastDistance = currentDistance;

			// rand is 0 to 99. With 30 or more user friends this gives 70% user friends, 20%
			// guests and 10% NPC; with fewer it gives 50%, 40% and 10%. A failed user pick falls
			// through to the guest check because rand < first is always below 90.
			int rand = UnityEngine.Random.Range ( 0, 100 );
			UserFriend gameFriendUserFriend = null;

			int first = 0;
			if ( userFriendList.Count >= 30 ) {
				first = 70;
			} else {
				first = 50;
			}

			if ( rand < first ) {
				int selected = SelectUserFriend ( userFriendList, allUserFriendProb, currentDistance );
				if ( selected >= 0 ) {
					gameFriendUserFriend = userFriendList [selected];
					// A chosen friend leaves its pool and its weight leaves the total, so no one
					// appears twice.
					allUserFriendProb -= userFriendList[selected].CreateFriendProb;
					userFriendList.RemoveAt (selected);

					AddGameFriend ( gameFriendUserFriend, parent, currentDistance );
					continue;
				}
			}

			if ( rand < 90 ) {
				// もしゲストから
				int selected = SelectUserFriend ( guestFriendList, allGuestFriendProb, currentDistance );
				if ( selected >= 0 ) {
					gameFriendUserFriend = guestFriendList [selected];
					allGuestFriendProb -= guestFriendList[selected].CreateFriendProb;
					guestFriendList.RemoveAt (selected);

					AddGameFriend ( gameFriendUserFriend, parent, currentDistance );
					continue;
				}
			}

			// Used when rand is 90 or more, or when neither pool yields an eligible friend; i sets
			// the NPC's strength.
			AddGameFriendNpc ( characterIdArray, capeIdArray, i, parent, currentDistance );
		}
	}

	/// <summary>
	/// Weighted roulette. For example, with weights 10, 20 and 30 and rand 25, the running sums 10
	/// and 30 pick index 1. Once rand is below the sum, each later entry also passes, so a skipped
	/// entry (under level 5 past 4000, or same character as last) moves the pick to the next
	/// eligible one. It returns -1 if none is eligible or the list is empty.
	/// </summary>
	private int SelectUserFriend( List<UserFriend> friendList, int probAll, int currentDistance )
	{
		int selected = -1;

		int rand = UnityEngine.Random.Range (0, probAll);
		int prob = 0;
		for ( int j = 0; j < friendList.Count; j++ ) {
			prob += friendList [j].CreateFriendProb;
			if ( rand < prob ) {

				if ( currentDistance >= 4000 && friendList[j].CharacterLevel < 5 ) {
					continue;
				}
				if ( friendList[j].CharacterId == m_lastCharacterId ) {
					continue;
				}

				selected = j;
				break;
			}
		}

		return selected;
	}

	/// <summary>
	/// All list additions go through here so m_lastCharacterId stays current.
	/// </summary>
	private void Add( GameFriendInfo gameFriendInfo )
	{
		m_gameFriendInfo.Add (gameFriendInfo);
		m_lastCharacterId = gameFriendInfo.CharacterId;
	}

	private void AddGameFriendNpc( int[] characterIdArray, int[] capeIdArray, int index, GameObject parent, int currentDistance )
	{
		GameFriendInfo gameFriendInfo = new GameFriendInfo ();
		gameFriendInfo.IsNPC = true;

		// Shuffles in place and takes element 0, or element 1 if element 0 repeats the last
		// character.
		Help.ShuffleArray (characterIdArray);
		if ( characterIdArray [0] == m_lastCharacterId ) {
			gameFriendInfo.CharacterId = characterIdArray [1];
		} else {
			gameFriendInfo.CharacterId = characterIdArray [0];
		}

		CharInfo charInfo = ResourceManager.Instance.GetCharacterInfo (gameFriendInfo.CharacterId);
		ShopItem item1 = ShopItemInfo.Instance.GetItem (Const.ItemCategory.kCharacter, gameFriendInfo.CharacterId);
		// An id with no character data or shop entry is replaced by character 1.
		if ( charInfo == null || item1 == null ) {
			// 妙なキャラＩＤならＩＤ１にしとく
			gameFriendInfo.CharacterId = 1;
			charInfo = ResourceManager.Instance.GetCharacterInfo (gameFriendInfo.CharacterId);
			item1 = ShopItemInfo.Instance.GetItem (Const.ItemCategory.kCharacter, gameFriendInfo.CharacterId);
		}

		string characterName = ItemCategoryInfo.Instance.GetItemName ( Const.ItemCategory.kCharacter, gameFriendInfo.CharacterId );
		gameFriendInfo.FriendName = characterName;
		// A user key such as "npc3" lets GetFriendInfo(string) find NPCs too.
		gameFriendInfo.FriendUserKey = "npc" + index;

		// Levels grow with the slot index and are capped. Character level: i=3 gives 7 and i=4
		// gives 9, capped to 8. Attack level: i=7 gives 22, capped to 20.
		gameFriendInfo.CharacterLevel = index * 2 + 1;
		if ( gameFriendInfo.CharacterLevel > 8 ) {
			gameFriendInfo.CharacterLevel = 8;
		}

		gameFriendInfo.AttackLevel = index * 3 + 1;
		if ( gameFriendInfo.AttackLevel > 20 ) {
			gameFriendInfo.AttackLevel = 20;
		}
		// power scales the index to 0..29 across all slots. With 10 slots, i=5 gives power 15 and
		// HP 400+14*20=680, while i=0 gives power 0 and HP 380.
		int power = index * 30 / m_distance.Count;
		int char_level = gameFriendInfo.CharacterLevel;
		int item_level = gameFriendInfo.AttackLevel;
		gameFriendInfo.HP = 400 + (power-1) * 20;
		// Damage adds 10 per attack level above 1 to the character's base attack, plus
		// AttackIncrease per character level above 1.
		gameFriendInfo.Damage = 0 + 10 * (item_level-1) + charInfo.Attack + (char_level-1)*charInfo.AttackIncrease;

		Help.ShuffleArray (capeIdArray);
		gameFriendInfo.CapeId = capeIdArray [0];

		gameFriendInfo.Character = Character.CreateCharacter (parent, gameFriendInfo.CharacterId, gameFriendInfo.CapeId);
		gameFriendInfo.Character.gameObject.SetActive( false );

		gameFriendInfo.IconSprite = ResourceManager.Instance.ProfileDefault;

		Add (gameFriendInfo);
	}

	/// <summary>
	/// Copies the friend's stats as given. Only a character id with no data is replaced by 1, and a
	/// missing profile image is requested by nickname while the default sprite is shown.
	/// </summary>
	private void AddGameFriend( UserFriend friend, GameObject parent, int currentDistance )
	{
		GameFriendInfo gameFriendInfo = new GameFriendInfo ();

		gameFriendInfo.FriendUserKey = friend.Userkey;
		gameFriendInfo.FriendName = friend.Nickname;
		gameFriendInfo.CharacterId = friend.CharacterId;
		gameFriendInfo.CharacterLevel = friend.CharacterLevel;
		gameFriendInfo.AttackLevel = friend.AttackLevel;
		gameFriendInfo.CapeId = friend.CapeId;
		gameFriendInfo.HP = friend.HP;
		gameFriendInfo.Damage = friend.Damage;

		CharInfo charInfo = ResourceManager.Instance.GetCharacterInfo (gameFriendInfo.CharacterId);
		if ( charInfo == null ) {
			gameFriendInfo.CharacterId = 1;
			charInfo = ResourceManager.Instance.GetCharacterInfo (1);
		}

		gameFriendInfo.Character = Character.CreateCharacter (parent, gameFriendInfo.CharacterId, gameFriendInfo.CapeId);
		gameFriendInfo.Character.gameObject.SetActive( false );

		gameFriendInfo.IconSprite = ResourceManager.Instance.ProfileDefault;
		if ( ProfileManager.Instance.IsExist (friend.Nickname) == false ) {
			ProfileManager.Instance.RequestDownload (friend.Nickname, friend.ProfileURL);
		}
	
		Add ( gameFriendInfo );
	}

	/// <summary>
	/// Linear search by user key; returns the first match or null.
	/// </summary>
	public GameFriendInfo GetFriendInfo( string userKey )
	{
		foreach ( GameFriendInfo gameInfo in m_gameFriendInfo ) {
			if ( gameInfo.FriendUserKey == userKey ) {
				return gameInfo;
			}
		}

		return null;
	}

	private GameFriendInfo GetFriendInfo( int index )
	{
		if ( index < 0 || index >= m_gameFriendInfo.Count ) {
			return null;
		}
		return m_gameFriendInfo [index];
	}

	public int Count
	{
		get
		{
			return m_gameFriendInfo.Count;
		}
	}

	// ゲーム内でクリアしたら拾う今回の旅フレンド情報
	public GameFriendInfo GetNextFriendInfoInGame( bool setNext )
	{
		// Passing setNext false peeks at the current friend; passing true also advances. It
		// returns null once every slot has been handed out, without advancing.
		GameFriendInfo gameFriendInfo = GetFriendInfo ( m_nextFriendIndexInGame );
		if ( gameFriendInfo == null ) {
			return null;
		}

		if ( setNext == true ) {
			m_nextFriendIndexInGame++;
		}

		return gameFriendInfo;
	}

	/// <summary>
	/// Marks the first entry with this key; in rush mode that flag is shared by every slot.
	/// </summary>
	public void SetRescue( string userKey )
	{
		GameFriendInfo gameFriendInfo = GetFriendInfo (userKey);
		gameFriendInfo.Rescued = true;
	}


	/// <summary>
	/// Returns rescued real friends by user key; NPCs are left out.
	/// </summary>
	public List<string> GetRescuedFriendList()
	{
		List<string> userKeyList = new List<string> ();
		foreach( GameFriendInfo info in m_gameFriendInfo ) {
			if ( info.Rescued == false || info.IsNPC == true ) {
				continue;
			}
			userKeyList.Add ( info.FriendUserKey );
		}
		return userKeyList;
	}

	/// <summary>
	/// Unlike the key list, this one includes rescued NPCs, in slot order.
	/// </summary>
	public List<int> GetRescuedFriendCharacterIdList()
	{
		List<int> characterIdList = new List<int> ();
		foreach( GameFriendInfo info in m_gameFriendInfo ) {
			if ( info.Rescued == false ) {
				continue;
			}
			characterIdList.Add ( info.CharacterId );
		}
		return characterIdList;
	}
}
