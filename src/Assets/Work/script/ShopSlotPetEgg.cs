/*
 * Pet egg shop slot whose select button asks the lobby to show the item, never in experience mode.
 */
using UnityEngine;

public class ShopSlotPetEgg : ShopSlot
{
	public ShopSlotPetEgg()
	{
	}

	private void OnBtMessage(GameObject go)
	{
		switch(go.name)
		{
		case "btn_select":
			LobbyScene scene = SceneManager.Instance.GetLobbyScene();
			scene.ShowItem(m_shopItem.Category, m_shopItem.ItemId, false);
			break;
		}
	}
}
