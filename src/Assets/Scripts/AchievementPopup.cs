/*
 * Shows the achievement mission category as a scrolling grid of rows, three missions per row, and
 * keeps a cleared/total counter current. Init rebuilds every row from MissionManager data.
 * OnDisable destroys the rows and scrolls the panel back to the position captured in Awake, so
 * each opening starts clean and at the top. Update recomputes the counter every frame, separately
 * from the rows.
 */
using UnityEngine;
using System.Collections.Generic;

public class AchievementPopup : Popup
{
    public GameObject m_parent;
    public UIDraggablePanel m_uiPanel;
    public UIGrid m_uiGrid;

    /// <summary>
    /// Panel offset captured in Awake; OnDisable and Init move the panel by the difference to
    /// return it here.
    /// </summary>
    private Vector3 m_panelPosition;
    private GameObject m_prefabSlot;

    public UILabel m_uiAchievementCount;

    /// <summary>
    /// Row components created by Init, kept so they can be destroyed before a rebuild or on
    /// disable.
    /// </summary>
    List<AchievementSlot> m_achievementSlot = new List<AchievementSlot>();

    public AchievementPopup()
        : base()
    {

    }

    void Awake()
    {
        m_panelPosition = m_uiPanel.transform.localPosition;
        m_prefabSlot = ResourceManager.Instance.GetSlotPrefab("achievement");
    }

    void OnDisable()
    {
        for (int i = 0; i < m_achievementSlot.Count; ++i)
        {
            NGUITools.DestroyImmediate(m_achievementSlot[i].gameObject);
        }
        m_achievementSlot.Clear();

        m_uiPanel.MoveRelative(m_panelPosition - m_uiPanel.transform.localPosition);
        m_uiGrid.Reposition();
    }

    public override void Init()
    {
        base.Init();

        // Clears rows left from an earlier Init so repeated calls do not stack duplicate rows.
        for (int i = 0; i < m_achievementSlot.Count; ++i)
        {
            NGUITools.DestroyImmediate(m_achievementSlot[i].gameObject);
        }
        m_achievementSlot.Clear();

        m_uiPanel.MoveRelative(m_panelPosition - m_uiPanel.transform.localPosition);
        m_uiGrid.Reposition();

        MissionCategoryData data = MissionManager.Instance.GetMissionCategoryData(Const.MissionCategory.kAchievement);
        if (data == null)
            return;

        // Integer division drops any remainder: 10 entries give 3 rows, and only the first 9 are
        // shown.
        int rowCount = data.Info.Content.Count / 3; // 3 columns per row
        for (int i = 0; i < rowCount; ++i)
        {
            MissionContent[] content = new MissionContent[3];
            MissionUserData[] userData = new MissionUserData[3];

            for (int j = 0; j < 3; j++)
            {
                int contentIndex = i * 3 + j;
                content[j] = data.Info.Content[contentIndex];
                // UserData is read with the same index as Content, so it must hold at least as
                // many entries, in matching order.
                userData[j] = data.UserData[contentIndex];
            }

            GameObject go = NGUITools.AddChild(m_uiGrid.gameObject, m_prefabSlot);
            AchievementSlot script = go.GetComponent<AchievementSlot>();
            if (script != null)
            {
                script.Init(i, content, userData);
                m_achievementSlot.Add(script);
            }
        }

        m_uiGrid.Reposition();
    }

    void Update()
    {
        UpdateAchievementCount();
    }

    private void UpdateAchievementCount()
    {
        MissionCategoryData data = MissionManager.Instance.GetMissionCategoryData(Const.MissionCategory.kAchievement);
        if(data == null)
        {
            string msgCount = ResourceManager.Instance.GetString("ui_achievement_count");
            m_uiAchievementCount.text = string.Format(msgCount, 0, 0);
            return;
        }
        
        // The total comes from Content while clears are counted over UserData; with 2 of 9
        // complete the label gets (2, 9).
        int nTotalCount = data.Info.Content.Count;

        int nClearCount = 0;
        for (int i = 0; i < data.UserData.Count; ++i)
        {
            if (data.UserData[i].Complete == true)
            {
                ++nClearCount;
            }
        }

        string msg = ResourceManager.Instance.GetString("ui_achievement_count");
        m_uiAchievementCount.text = string.Format(msg, nClearCount, nTotalCount);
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
