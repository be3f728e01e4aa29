/*
 * Shows the try-game-point event: a remaining-time label and a grid of mission slots up to the
 * player's current mission. Init only clears m_init, so the next Update builds the UI once.
 * OnDisable destroys the slots and scrolls the panel back to its Awake position, so every opening
 * rebuilds. Slots are created newest first.
 */
using UnityEngine;
using System.Collections.Generic;

public class EventTryGamePointPopup : Popup
{
    public UIDraggablePanel m_uiPanel;
    public UIGrid m_uiGrid;

    public UILabel m_uiLeftTime;

    private Vector3 m_panelPosition;
    private GameObject m_prefabSlot;

    List<EventTryGamePointSlot> m_slot = new List<EventTryGamePointSlot>();

    /// <summary>
    /// Starts true so Update does nothing until Init has run.
    /// </summary>
    bool m_init = true;

    void Awake()
    {
        m_panelPosition = m_uiPanel.transform.localPosition;
        m_prefabSlot = ResourceManager.Instance.GetSlotPrefab("event_trygamepoint");
    }

    void OnDisable()
    {
        for (int i = 0; i < m_slot.Count; ++i)
        {
            NGUITools.DestroyImmediate(m_slot[i].gameObject);
        }
        m_slot.Clear();

        m_uiPanel.MoveRelative(m_panelPosition - m_uiPanel.transform.localPosition);
        m_uiGrid.Reposition();
    }

    public override void Init()
    {
        base.Init();

        m_init = false;
    }

    void InitUI()
    {
        // Time
        InitLeftTime();

        // Mission
        MissionCategoryData data = MissionManager.Instance.GetMissionCategoryData(Const.MissionCategory.kEvent_TryGamePoint);
        if(data == null)
        {
            return;
        }

        List<MissionContent> contents = data.Info.Content;
        List<MissionUserData> userData = data.UserData;

        int index = 0; // 완료하지 못한 미션 (역순으로 셋팅 하기 때문에 index는 최대값)
        // Stops at the first incomplete mission, or ends on the last index when all are complete;
        // with missions 0 and 1 complete and 2 not, index is 2.
        for (int i = 0; i < contents.Count; ++i)
        {
            index = i;
            if (userData[i].Complete == false)
            {
                break;
            }
        }

        // Counting down to 0 adds the current mission first, so slots for 2, 1 and 0 appear in
        // that order in the grid.
        for (int i = index; i >= 0; --i)
        {
            GameObject go = NGUITools.AddChild(m_uiGrid.gameObject, m_prefabSlot);
            if (go != null)
            {
                EventTryGamePointSlot script = go.GetComponent<EventTryGamePointSlot>();
                if (script != null)
                {
                    script.Init(contents[i], userData[i].Complete);
                    m_slot.Add(script);
                }
            }
        }
        m_uiGrid.Reposition();
    }

    void InitLeftTime()
    {
        string strTime = string.Empty;

        float fLeftTime = FriendInfo.Instance.ResetLeftTime;
        int nDays = 0;
        int nHours = 0;
        int nMin = 0;
        Help.GetLeftTime(fLeftTime, out nDays, out nHours, out nMin);
        // Only the largest non-zero unit is shown: 1 day 5 hours shows the day string with 1, 0
        // days 3 hours shows the hour string with 3, and anything else shows minutes.
        if (nDays > 0)
        {
            string msg = ResourceManager.Instance.GetString("ui_shopslot_lefttime_day");
            strTime = string.Format(msg, nDays);
        }
        else if (nHours > 0)
        {
            string msg = ResourceManager.Instance.GetString("ui_shopslot_lefttime_hour");
            strTime = string.Format(msg, nHours);
        }
        else
        {
            string msg = ResourceManager.Instance.GetString("ui_shopslot_lefttime_min");
            strTime = string.Format(msg, nMin);
        }

        string msgTime = ResourceManager.Instance.GetString("lb_event_trygamepoint_time");
        m_uiLeftTime.text = string.Format(msgTime, strTime);
    }

    void Update()
    {
        if (m_init == false)
        {
            InitUI();
            m_init = true;
        }
    }

    public void OnBtMessage(GameObject go)
    {
        switch (go.name)
        {
            case "Bt_Close":
                ClosePopup();
                break;
            default:
                break;
        }
    }   
}
