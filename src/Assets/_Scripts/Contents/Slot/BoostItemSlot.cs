/*
 * One row of the boost item picker. InitUI fills it from a ShopItem as either owned (shows the
 * held count, starts checked, costs nothing) or purchasable (shows the price, starts unchecked).
 * Clicks toggle the check, refusing a purchase the player's gold can't cover. The check object's
 * active state is the one selection flag that Bill, IsSelected and the click handler read.
 */
using UnityEngine;

public class BoostItemSlot : MonoBehaviour {
	public SelectBoostItemPopup m_popup = null;

	public GameObject m_uiItemSlot = null;

	public GameObject m_goPrice = null;
	public UILabel m_uiPrice = null;

	public GameObject m_goTake = null;
	public UILabel m_uiAmount = null;

	public GameObject m_uiCheck = null;
	public GameObject m_uiCheckOff = null;

	private int m_itemId = 0;
	/// <summary>
	/// Stays 0 for owned items, so Bill never charges for them.
	/// </summary>
	private int m_price = 0;
	private int m_amount = 0;

	public int ItemId { get { return m_itemId; } }

    public int Amount { get { return m_amount; } }
	public void InitUI(ShopItem shopItem)
	{
		m_itemId = shopItem.ItemId;
		m_amount = shopItem.AmountInven;
		m_price = 0;

		if (m_amount > 0)
		{
			m_goPrice.SetActive(false);
			m_goTake.SetActive(true);
			string key = ResourceManager.Instance.GetString("ui_lobby_boostitemhave");
			m_uiAmount.text = string.Format(key, shopItem.AmountInven);
			m_uiCheck.SetActive(true);
			m_uiCheckOff.SetActive(false);
		}
		else
		{
			m_goPrice.SetActive(true);
			m_goTake.SetActive(false);
			m_price = (int)shopItem.ShopPrice;
			// Thousands are grouped, e.g. 12500 shows as "12,500"; this pattern prints a price of
			// 0 as an empty string.
			m_uiPrice.text = string.Format("{0:#,###}", m_price);
			m_uiCheck.SetActive(false);
			m_uiCheckOff.SetActive(true);
		}
	}

	void OnBtBoostItemSlot(GameObject go)
	{
		LobbyScene lobby = SceneManager.Instance.GetLobbyScene();
		if (lobby == null)
			return;

		if (m_uiCheck.activeSelf)
		{
			m_uiCheck.SetActive(false);
			m_uiCheckOff.SetActive(true);
		}
		else
		{
			if (m_amount == 0)
			{
				// Affordability is measured against the gold left after the popup's current sum;
				// e.g. 1000 gold with 700 already summed leaves 300, so a 400 price is refused.
				int totalGold = PlayerInfo.Instance.Gold - m_popup.SumPrice();
				if (totalGold < m_price)
				{
					lobby.AddPopupNotEnoughGold();
					return;
				}
			}

			m_uiCheck.SetActive(true);
			m_uiCheckOff.SetActive(false);
			m_popup.SelectBoostItem((Const.BoostItemType)m_itemId);
		}

		// Runs after both selecting and deselecting, so the reserved gold follows the popup's sum
		// either way.
		if (m_amount == 0)
		{
			lobby.SetPrepaidGold(m_popup.SumPrice()); // ASSERT: 예약 처리
		}
	}

	public int Bill()
	{
		if (m_uiCheck.activeSelf == true)
			return m_price;

		return 0;
	}

	public void SetSelect(bool b)
	{
		m_uiCheck.SetActive(b);
	}

	public bool IsSelected()
	{
		return m_uiCheck.activeSelf;
	}
}
