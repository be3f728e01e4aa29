/*
 * Shows progress for the collect-item event: a count label and one completion marker per mission.
 * Init only sets m_init to false; the next Update calls InitUI once and sets it back, so the UI is
 * filled a frame after opening.
 */
using UnityEngine;

public class EventCollectItemPopup : Popup
{
    public UILabel m_uiCount;
    public GameObject[] m_uiComplete;

    bool m_init = true;

    public override void Init()
    {
        base.Init();

        m_init = false;
    }

    void InitUI()
    {
        MissionCategoryData data = MissionManager.Instance.GetMissionCategoryData(Const.MissionCategory.kEvent_CollectItem);
        if(data == null)
        {
            return;
        }

        int nCurItemCount = 0;
        // Takes Param of the first incomplete entry, or of the last entry when all are complete;
        // for example, complete, complete, then incomplete with Param 4 shows 4. With no entries
        // the count stays 0.
        for (int i = 0; i < data.UserData.Count; ++i)
        {
            nCurItemCount = data.UserData[i].Param;
            if (data.UserData[i].Complete == true)
                continue;
            break;
        }

        string msg = ResourceManager.Instance.GetString("ui_count");
        m_uiCount.text = string.Format(msg, nCurItemCount);

        for (int i = 0; i < m_uiComplete.Length; ++i)
        {
            if (data.UserData[i].Complete == true)
            {
                m_uiComplete[i].gameObject.SetActive(true);
            }
            else
            {
                m_uiComplete[i].gameObject.SetActive(false);
            }
        }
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
