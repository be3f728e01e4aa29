using UnityEngine;

/// <summary>
/// Serializable so this group of item UI references is edited inline in the owner's inspector.
/// </summary>
[System.Serializable]
public class LobbyItem
{
	public GameObject m_uiParent;

	/// <summary>
	/// 벤젠스 종류 일 경우에는 벤젠 이름
	/// 일반 무기, 버프 아이템은 아이템 이름을 표시한다.
	/// </summary>
	public UILabel m_uiItemName;

	/// <summary>
	/// 장비 아이템 등급 (버프 아이템은 등급 표시 X)
	/// </summary>
	public UISprite m_uiGrade;

	/// <summary>
	/// 장비 아이템 레벨
	/// </summary>
	public UILabel m_uiLevel;

	/// <summary>
	/// 장비 아이템 경험치
	/// </summary>
	public UIFilledSprite m_uiLevelFilled;
}
