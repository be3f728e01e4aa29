/*
 * Lists up to ten rescued guest friends, each in a slot that can send a friend request, and closes
 * itself once every listed friend has been requested. Init builds the slots from GameFriendsInfo's
 * rescued list. Update polls the friends' RequestFriendAlready flags every frame. OnDisable
 * destroys the slots.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FriendEscapeGuestPopup : Popup
{
    private const int kMaxFriendList = 10;

    public UIGrid m_uiGrid;
    private GameObject m_prefabSlot;

    List<FriendGuestFriendSlot> m_friendSlot = new List<FriendGuestFriendSlot>();

    List<UserFriend> m_userFriend = new List<UserFriend>();

    void Awake()
    {
        m_prefabSlot = ResourceManager.Instance.GetSlotPrefab("friend_guestfriend");
    }

    void OnDisable()
    {
        for (int i = 0; i < m_friendSlot.Count; ++i)
        {
            NGUITools.DestroyImmediate(m_friendSlot[i].gameObject);
        }
        m_friendSlot.Clear();

        m_uiGrid.Reposition();
    }

    public override void Init()
    {
        base.Init();

        List<string> rescuedFriendList = GameFriendsInfo.Instance.GetRescuedFriendList();
        // Caps the list at kMaxFriendList; 14 rescued names yield at most 10 slots.
        int nMax = Mathf.Min(rescuedFriendList.Count, kMaxFriendList);

        int index = 0;
        for (int i = 0; i < nMax; ++i)
        {
            UserFriend friend = FriendInfo.Instance.GetGuestFriend(rescuedFriendList[i]);
            if (friend == null)
            {
                continue;
            }

            GameObject go = NGUITools.AddChild(m_uiGrid.gameObject, m_prefabSlot);
            FriendGuestFriendSlot script = go.GetComponent<FriendGuestFriendSlot>();
            if (script != null)
            {
                script.Init(friend, index);
                // index counts only slots actually created, so skipped friends leave no gaps in
                // the numbering.
                ++index;

                m_friendSlot.Add(script);
                // Friends are tracked alongside their slots so Update can check their request
                // state.
                m_userFriend.Add(friend);
            }
        }

        m_uiGrid.Reposition();
    }

    void Update()
    {
        bool bClose = true;
        for (int i = 0; i < m_userFriend.Count; ++i)
        {
            // Any friend with RequestFriendAlready false keeps the popup open.
            if (m_userFriend[i].RequestFriendAlready == false)
            {
                bClose = false;
            }
        }

        if (bClose == true)
        {
            StartCoroutine("DoClosePopup");
        }
    }

    IEnumerator DoClosePopup()
    {
        yield return new WaitForSeconds(1.0f);

        ClosePopup();
    }

    public void OnBtMessage(GameObject go)
    {
        switch (go.name)
        {
            case "btn_close":
                ClosePopup();
                break;
            default:
                break;
        }
    }
}
