/*
 * Fills a friend-help popup with the name, the open tween and the icon. NPCs use their sprite
 * texture; friends known to FriendInfo get their profile loaded, and unknown keys leave the icon
 * unchanged.
 */
using UnityEngine;

public class FriendHelp : MonoBehaviour
{
    public UILabel m_uiName;
    public TweenController m_tween;
    public UITexture m_uiIconFriendTexture;
    public IconFriend m_uiIconFriend;
    
    public void Init(GameFriendInfo info)
    {
        m_uiName.text = info.FriendName;
        m_tween.PlayTweenOpenAnim();
        if (info.IsNPC) {
            m_uiIconFriendTexture.mainTexture = info.IconSprite.texture;
        }
        else
        {
            UserFriend userFriend = FriendInfo.Instance.GetFriend(info.FriendUserKey);
            if (userFriend != null)
            {
                m_uiIconFriend.LoadProfile(userFriend.Userkey, userFriend.ProfileURL);
            }
        }
    }
}
