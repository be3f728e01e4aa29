/*
 * One friend row in the gift picker for cash shop presents. Init shows the friend's name, level,
 * profile and an alternating background. Pressing select opens the present cash shop popup aimed
 * at that friend and then closes the popup that listed the rows.
 */
using UnityEngine;

public class FriendPresentCashSlot : MonoBehaviour {
	public UILabel m_uiName = null;
	public UILabel m_uiLevel = null;
	public IconFriend m_uiIconFriend = null;
	public GameObject m_uiBgOdd = null;
	public GameObject m_uiBgEven = null;

	private UserFriend m_userFriend = null;
	/// <summary>
	/// Set by Init; OnBtMessage calls ClosePopup on it, so Init must run before a click.
	/// </summary>
	private Popup m_popupParent = null;

	void Awake()
	{
	}

	public void Init(UserFriend userFriend, Popup popup, int index)
	{
		m_userFriend = userFriend;
		m_popupParent = popup;

		m_uiName.text = userFriend.Nickname;
		m_uiLevel.text = string.Format("Lv.{0}", userFriend.Level);

		m_uiIconFriend.LoadProfile(userFriend.Userkey, userFriend.ProfileURL);

		if (index % 2 == 0)
		{
			m_uiBgEven.SetActive(true);
			m_uiBgOdd.SetActive(false);
		}
		else
		{
			m_uiBgEven.SetActive(false);
			m_uiBgOdd.SetActive(true);
		}
	}

	void OnBtMessage(GameObject go)
	{
		switch (go.name)
		{
		case "btn_select":
			GameObject popup = PopupManager.Instance.AddPopup("presentcashshop");
			// Only the target friend is passed to the new popup; if it lacks the component, the
			// parent popup still closes.
			PresentCashShopPopup presentCashShopPopup = popup.GetComponent<PresentCashShopPopup>();
			if (presentCashShopPopup)
			{
				presentCashShopPopup.SetFriend(m_userFriend.Nickname, m_userFriend.Userkey);
			}
			m_popupParent.ClosePopup();
			break;
		}
	}
}
