/*
 * Lists the player's friends, minus the player's own ranking entry, as present slots in a
 * draggable panel. Awake stores the panel's start position and the slot template. Init starts
 * InitUI, which waits one frame, rebuilds the list and scrolls the panel back to that stored
 * position. OnDisable resets the scroll again so the next opening also starts there.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FriendPresentCashPopup : Popup 
{
	public UIDraggablePanel2 m_uiPanel;
	public UIGrid m_uiGrid;
	public GameObject m_uiEmpty;
	
	Vector3 m_panelPosition = Vector3.zero;
	
	List<UserFriend> m_friendList = new List<UserFriend>();
	
	void Awake()
	{
		m_panelPosition = m_uiPanel.transform.localPosition;
		m_uiPanel.TemplatePrefab = ResourceManager.Instance.GetSlotPrefab("friend_presentcash");
	}

	void OnDisable()
	{
		m_uiPanel.MoveRelative(m_panelPosition - m_uiPanel.transform.localPosition);
		m_uiGrid.Reposition();
	}
	
	public override void Init()
	{
		StartCoroutine("InitUI");
	}
	
	IEnumerator InitUI()
	{
		yield return null;
		
		int myRank = FriendInfo.Instance.GetMyRank();
		
		m_friendList.Clear();
		for( int i=0; i<FriendInfo.Instance.UserFriendList.Count; i++ )
		{
			UserFriend friend = FriendInfo.Instance.UserFriendList[i];
			// Ranks count from 1, so a myRank of 3 drops the entry at index 2, which is treated as
			// the player's own.
			if( myRank != (i+1) )
			{
				m_friendList.Add( friend );
			}
		}
		
		m_uiPanel.MoveRelative(m_panelPosition - m_uiPanel.transform.localPosition);
		
		m_uiPanel.Init(m_friendList.Count, delegate(UIListItem item, int index)
		{
			FriendPresentCashSlot slot = item.Target.GetComponent<FriendPresentCashSlot>();
			// Indexes outside the list hide the slot instead of reading past the end.
			if( index < 0 || index >= m_friendList.Count )
			{
				slot.gameObject.SetActive(false);
			}
			else
			{
				UserFriend friend = m_friendList[index];
				slot.gameObject.SetActive(true);
				slot.Init(friend, this, index);
			}
		});
		
		if( m_friendList.Count > 0 )
		{
			m_uiEmpty.SetActive(false);
		}
		else
		{
			m_uiEmpty.SetActive(true);
		}
	}
	
	public void OnBtMessage( GameObject go )
	{
		switch( go.name )
		{
		case "Bt_Close":
			ClosePopup();
			break;
		default:
			break;
		}
	}
}
