/*
 * Tracks characters that are locked behind an unlock mission and asks the server to unlock each
 * one once the player meets its mission's threshold. Init loads the character table, records every
 * character whose mission type is above zero, and starts a coroutine loop. AddEvent reads the
 * player's current value for a mission type and moves each character whose UnlockMissionParam is
 * met into a request queue. The loop sends one request at a time, tries each up to three times two
 * seconds apart, and shows a notice on success. Calls made before Init are ignored, and
 * IsLockedItem only ever reports characters.
 */
using UnityEngine;
using System.Collections;
using System.Xml;
using System.Collections.Generic;

// . lv
// . num of item

public class ShopUnlockManager : MonoBehaviour {
	public static ShopUnlockManager Instance = null;

	/// <summary>
	/// Keyed by ItemId. Dictionary.Add throws on a duplicate, so a second Init call, or two
	/// characters with the same ItemId, would throw.
	/// </summary>
	private Dictionary<int, Const.UnlockMissionType> m_lockCharacterList = new Dictionary<int, Const.UnlockMissionType>();
	/// <summary>
	/// Works as a first-in, first-out queue that CheckUnlockCharacter drains one id at a time.
	/// </summary>
	private List<int> m_requestUnlockCharacterId = new List<int>();

	private bool m_init = false;
	
	void Awake(){
		Instance = this;
	}
	
	public void Init() {
		
		// load all character
		ResourceManager.Instance.Load(ResourceManager.ResourceType.kCharacterInfo);
		Dictionary<int , CharInfo> dictList = ResourceManager.Instance.GetCharacterInfoAll();
		foreach(KeyValuePair<int, CharInfo> obj in dictList){
			CharInfo info = obj.Value;
			if(info.UnlockMissionType > 0) {
				m_lockCharacterList.Add (info.ItemId, info.UnlockMissionType);
			}
		}
		
		m_init = true;
		
		StartCoroutine ("CheckUnlockCharacter");
	}
	
	public void AddUnlocked(Const.ItemCategory category, int itemId) {
		// The category argument is not used; removal goes by itemId alone.
		if(m_init == false) {
			return;
		}
		
		// unlock
		if(m_lockCharacterList.ContainsKey(itemId)) {
			m_lockCharacterList.Remove(itemId);
		}
	}
	
	public void AddEvent(Const.UnlockMissionType type) {
		
		if(m_init == false) {
			return;
		}
		
		// calculate 
		int param = GetCurrentParam(type);
		// A current value of 0 stops here, so no character is checked for that mission type.
		if(param == 0) {
			// not unlock
			return;
		}
		
		// check unlock
		CheckUnlockMission(type, param);
	}
	
	int GetCurrentParam(Const.UnlockMissionType type) {
		int param = 0;
		
		// Mission types with no case here give 0.
		switch(type) {
		case Const.UnlockMissionType.kUserLevel :
			param = PlayerInfo.Instance.Level;
			break;
		case Const.UnlockMissionType.kAttackLevel :
			param = PlayerInfo.Instance.AttackLevel;
			break;
		case Const.UnlockMissionType.kHPLevel :
			param = PlayerInfo.Instance.HPLevel;
			break;
		case Const.UnlockMissionType.kCapeItemCount :
			param = ShopItemInfo.Instance.GetHasItemCount(Const.ItemCategory.kCape);
			break;
		case Const.UnlockMissionType.kCharacterItemCount :
			param = ShopItemInfo.Instance.GetHasItemCount(Const.ItemCategory.kCharacter);
			break;
		case Const.UnlockMissionType.kDecoItemCount :
			param = ShopItemInfo.Instance.GetHasItemCount(Const.ItemCategory.kDeco);
			break;
		case Const.UnlockMissionType.kPetItemCount :
			param = ShopItemInfo.Instance.GetHasItemCount(Const.ItemCategory.kPet);
			break;
		}
		
		return param;
	}
	
	void CheckUnlockMission(Const.UnlockMissionType type, int param) {
		
		// Ids are gathered first and removed afterwards, because removing from a Dictionary while
		// foreach is enumerating it throws InvalidOperationException.
		List<int> unlockList = new List<int>();
		
		foreach(KeyValuePair<int, Const.UnlockMissionType> obj in m_lockCharacterList){
			// lock info
			if(obj.Value == type) {
				// get character
				int characterId = obj.Key;
				
				CharInfo info = ResourceManager.Instance.GetCharacterInfo(characterId);
				
				// For example, with a threshold of 10 and a player level of 12, the character is
				// queued.
				if(param >= info.UnlockMissionParam) {
					unlockList.Add (characterId);
				}
			}
		}
		
		for(int i = 0; i < unlockList.Count; i++) {
			m_requestUnlockCharacterId.Add(unlockList[i]);
			// Once removed here, a character is never queued again, even if every request for it
			// fails.
			m_lockCharacterList.Remove(unlockList[i]);
		}
	}
	
	IEnumerator CheckUnlockCharacter() {
		
		while(true) {
			// request
			if(m_requestUnlockCharacterId.Count > 0) {
				
				int characterId = m_requestUnlockCharacterId[0];
				m_requestUnlockCharacterId.RemoveAt(0);
				
				// Waits for the whole request, retries included, before taking the next id. The
				// loop otherwise polls once per frame.
				yield return StartCoroutine ("RequestUnlockCharacter", characterId);
			}
			
			yield return null;
		}
	}
	
	IEnumerator RequestUnlockCharacter(int characterId) {
		Post message = new Post("req_shopunlock.php");
		message.AddField("strId", NetworkManager.Instance.Userkey);
		message.AddField("category", (int)Const.ItemCategory.kCharacter);
		message.AddField("itemId", characterId);

		int tryCount = 3;
		
		// The post-decrement test runs the body three times. A reply with a nonzero code goes to
		// ResponseFail and breaks without retrying. Only a failed send waits two seconds and tries
		// again, including after the last try.
		while(tryCount-- > 0) {
			
			yield return StartCoroutine (NetworkManager.Instance.Send(message));
			
			if(NetworkManager.Instance.Success()) {
				
				XmlDocument xml = NetworkManager.Instance.GetResponseXml();
				
				int code = xml.GetInnerValue("response/code").ToInt();
				
				if(code == 0) {
					string text = ResourceManager.Instance.GetString ("ui_unlockmission_character");
					
					string itemName = ItemCategoryInfo.Instance.GetItemName(Const.ItemCategory.kCharacter, characterId);
					
					string msg = string.Format (text, itemName);
					
					PopupManager.Instance.AddNoticeSimple(msg, true);
				}
				else {
					NetworkManager.Instance.ResponseFail(code);
				}
				break;
			}
			
			yield return new WaitForSeconds(2.0f);
		}
		
		yield return null;
	}
	
	public bool IsLockedItem(Const.ItemCategory category, int itemId) {
		
		// Before Init, every item reads as unlocked.
		if(category != Const.ItemCategory.kCharacter ) {
			return false;
		}
		
		if (m_init == false) {
			return false;
		}
		
		return m_lockCharacterList.ContainsKey (itemId);
	}
}
