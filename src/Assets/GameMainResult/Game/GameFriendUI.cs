/*
 * Serializable references to the friend HP tween, the name label and the friend icon.
 */
using System;
using UnityEngine;

[Serializable]
public class GameFriendUI
{
	public TweenController m_uiHPFriendTween;
	public UILabel m_uiHPFriendName;

	public UITexture m_uiIconFriendTexture;
	public IconFriend m_uiIconFriend;
}
