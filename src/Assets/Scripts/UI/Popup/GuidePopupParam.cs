/*
 * Carries the setup for one guide popup: a content type (character, item or plain text), a cover
 * layout, the text, and flags for the OK button and input blocking. Each Init method clears the
 * callback target and close time, then sets the popup type to kGuide along with its own fields.
 * Return and SetCloseTime are meant to be called after Init, because Init's Reset would clear
 * them. PopupPos holds one screen position per CoverType value.
 */
using UnityEngine;

public class GuidePopupParam : PopupParam
{
	public Type m_type;
	public CoverType m_coverType = CoverType.kNone;
	public CharacterType m_characterType = CharacterType.kDefault;
	/// <summary>
	/// Only InitItem and InitCharacter write the item or character type. Other Init calls leave the
	/// previous value in place.
	/// </summary>
	public ItemType m_itemType = ItemType.kFruit01;
	public string m_text;
	public bool m_enableOk;
	public bool m_enableInputIgnore;
	/// <summary>
	/// Object and method name to call back. Both are set together by Return.
	/// </summary>
	public GameObject Message;
	public float CloseTime;
	public string Function = string.Empty;

	/// <summary>
	/// Clears only the callback and close time. The content fields are overwritten by whichever
	/// Init method called this.
	/// </summary>
	void Reset()
	{
		Message = null;
		Function = string.Empty;
		CloseTime = 0;
	}


	public void InitItem(CoverType coverType, ItemType itemType, string text, bool enableOk, bool enableInputIgnore)
	{
		Reset();
		
		// Every Init marks the param as a guide popup, regardless of content type.
		PopupType = Const.PopupType.kGuide;
		m_type = Type.kItem;
		m_coverType = coverType;
		m_itemType = itemType;
		m_text = text;
		m_enableOk = enableOk;
		m_enableInputIgnore = enableInputIgnore;
	}
	
	public void InitCharacter(CoverType coverType, CharacterType characterType, string text, bool enableOk, bool enableInputIgnore)
	{
		Reset();
		
		PopupType = Const.PopupType.kGuide;
		m_type = Type.kCharacter;
		m_coverType = coverType;
		m_characterType = characterType;
		m_text = text;
		m_enableOk = enableOk;
		m_enableInputIgnore = enableInputIgnore;
	}

	public void InitText(CoverType coverType, string text, bool enableOk, bool enableInputIgnore)
	{
		Reset();
		
		PopupType = Const.PopupType.kGuide;
		m_type = Type.kText;
		m_coverType = coverType;
		m_text = text;
		m_enableOk = enableOk;
		m_enableInputIgnore = enableInputIgnore;
	}
	
	public void Return(GameObject go, string function)
	{
		Message = go;
		Function = function;
	}
	
	public void SetCloseTime(float time)
	{
		CloseTime = time;
	}
	
	/// <summary>
	/// Entries follow the CoverType order starting at kGameCreateEnemy, one per value. The 21
	/// entries match kMax, and kNone has no entry.
	/// </summary>
	public static Vector3[] PopupPos = new Vector3[]
	{
		new Vector3(0f, 147f, -5f),		//CoverType.kGameCreateEnemy,
		new Vector3(0f, 240f, -5f),		//CoverType.kGameShowHP,
		new Vector3(0f, -60f, -5f),		//CoverType.kGameMoveLeftRight,
		new Vector3(0f, 0f, -5f),		//CoverType.kLobbyReady,
		new Vector3(0f, 0f, -5f),		//CoverType.kLobbyGameStart,
		new Vector3(0f, 36f, -5f),		//CoverType.kLobbyLevelUpGuide,
		new Vector3(0f, 36f, -5f),		//CoverType.kLobbyLevelUpHP,
		new Vector3(0f, 36f, -5f),		//CoverType.kLobbyLevelUpAttack,
		new Vector3(0f, 0f, -5f),		//CoverType.kLobbyFruitPoint,
		new Vector3(0f, -250f, -5f),	//CoverType.kLobbyFruitPointFruit01,
		new Vector3(0f, -250f, -5f),	//CoverType.kLobbyFruitPointOpenBox,
		new Vector3(0f, 283f, -5f),		//CoverType.kLobbyOpenFruitBoxSelectBox,
		new Vector3(0f, -80f, -5f),		//CoverType.kLobbyFruitPointTodayFruit,
		new Vector3(0f, 200f, -5f),		//CoverType.kLobbyFruitPointFruit,
		new Vector3(0f, 0f, -5f),		//CoverType.kLobbyFruitPointClose,
		new Vector3(0f, 0f, -5f),		//CoverType.kDefault,
		new Vector3(0f, -354f, -5f),	//CoverType.kLobbyBoostItem,
		new Vector3(0f, -240f, -5f),	//CoverType.kLobbyLevelUpCharacterItemInfo,
		new Vector3(0f, 32f, -5f),		//CoverType.kLobbyLevelUpCharacater,
		new Vector3(0f, 0f, -5f),		//CoverType.kLobbyLevelUpCharacterItemInfoClose,
		new Vector3(0f, 0f, -5f),		//CoverType.kLobbyLevelUpGoldFake,
	};

	public enum Type
	{
		kCharacter,
		kItem,
		kText,
	};
	
	public enum CoverType
	{
		/// <summary>
		/// Uses -1 so that the real cover types start at 0 and line up with the PopupPos entries.
		/// </summary>
		kNone = -1,
		kGameCreateEnemy,
		kGameShowHP,
		kGameMoveLeftRight,
		kLobbyReady,
		kLobbyGameStart,
		kLobbyLevelUpGuide,
		kLobbyLevelUpHP,
		kLobbyLevelUpAttack,
		kLobbyFruitPoint,
		kLobbyFruitPointFruit01,
		kLobbyFruitPointOpenBox,
		kLobbyOpenFruitBoxSelectBox,
		kLobbyFruitPointTodayFruit,
		kLobbyFruitPointFruit,
		kLobbyFruitPointClose,
		kDefault,
		kLobbyBoostItem,
		kLobbyLevelUpCharacterItemInfo,
		kLobbyLevelUpCharacater,
		kLobbyLevelUpCharacterItemInfoClose,
		kLobbyLevelUpGoldFake,
		kMax,
	};

	public enum CharacterType
	{
		kDefault,
		kNice,
		kMax,
	};
	
	public enum ItemType
	{
		kFruit01,
		kFruitOther,
		kPoint,
		kEnemyBomb,
		kFriendBox,
		kMissileBox,
		kPotionBox,
		kTreasureBox,
		kEnemyAllKill,
		kBonusStage,
		kMax,
	};
}
