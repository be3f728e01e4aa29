/*
 * Shows the player's fruit of the day, with its icon, name and message tinted in the fruit's
 * color, over a background that keeps spinning; either button tells the lobby and closes the
 * popup.
 */
using UnityEngine;

public class TodayFruitPopup : Popup
{
	/// <summary>
	/// Degrees per second around z; Update scales it by frame time, so one full turn takes four
	/// seconds.
	/// </summary>
	const float kIconBgRotationSpeed = -90f;

	public UILabel m_uiName;
	public UILabel m_uiMessage;
	public UISprite m_uiIcon;
	public GameObject m_uiIconBg;

	public override void Init()
	{
		InitUI();
	}

	private void InitUI()
	{
		int fruitId = PlayerInfo.Instance.TodayFruitId;
		m_uiIcon.spriteName = string.Format("itemFruit{0}Big", fruitId);
		
		string itemName = ItemCategoryInfo.Instance.GetItemName(Const.ItemCategory.kFruit, fruitId);
		m_uiName.text = itemName;
		m_uiName.color = ColorManager.Instance.GetFruitColor(fruitId);
		
		// The 00 format pads the id to two digits, so fruit 3 gives "ui_todayfruit_fruit_03".
		string messageKey = string.Format("ui_todayfruit_fruit_{0:00}", fruitId);
		m_uiMessage.text = ResourceManager.Instance.GetString(messageKey);
		m_uiMessage.color = ColorManager.Instance.GetFruitColor(fruitId);
	}
	
	void Update()
	{
		m_uiIconBg.transform.Rotate(0.0f, 0.0f, kIconBgRotationSpeed * Time.deltaTime);
	}

	public void OnBtMessage(GameObject go)
	{
		switch(go.name)
		{
		case "Bt_Ok":
		case "Bt_Close":
			LobbyScene lobbyScene = SceneManager.Instance.GetLobbyScene();
			// Without a lobby scene the popup still closes.
			if(lobbyScene)
			{
				lobbyScene.OnReturnTodayFruit();
			}
			ClosePopup();
			break;
		}
	}
}
