/*
 * Shows the player's new rank after a rank-up, with points and how many players were passed. Its
 * Init takes the rank data and is an overload, not an override, so the base Init() stays the empty
 * hook.
 */
using UnityEngine;

public class RankUpPopup : Popup
{

// Property
    public UILabel m_uiRankUp;
    public UILabel m_uiName;
    public UILabel m_uiRecord;
    public UILabel m_uiWinCount;
    public UILabel m_uiFruitPointCount;
    public IconFriend m_uiIconFriend;

    public void Init(int rankOld, int rankNew, int gamepoint, int fruitpoint)
    {
        string stringKey = ResourceManager.Instance.GetString("ui_rank");
        m_uiRankUp.text = string.Format(stringKey, rankNew);

        m_uiName.text = NetworkManager.Instance.Nickname;

        stringKey = ResourceManager.Instance.GetString("ui_point");
        m_uiRecord.text = string.Format(stringKey,gamepoint);
        stringKey = ResourceManager.Instance.GetString("ui_usercount");
        // Players passed is the rank difference: moving from rank 12 to rank 9 shows 3.
        m_uiWinCount.text = string.Format(stringKey, rankOld - rankNew);

        m_uiFruitPointCount.text = fruitpoint.ToString();

        UserFriend userFriend = FriendInfo.Instance.GetMyUserFriend();
        // The profile image is loaded only when the player's own friend entry exists.
        if (userFriend != null)
        {
            m_uiIconFriend.LoadProfile(userFriend.Userkey, userFriend.ProfileURL);
        }
    }

    private void OnBtMessage(GameObject go)
    {
        switch (go.name)
        {
            case "Bt_Ok":
            case "Bt_Close":
                ClosePopup();
                break;
        }
    }
}
