/*
 * Counts in-game mission events that match the bound MissionContent and shows the count after an
 * "x"; InitMissionContent must run before AddEvent.
 */
using UnityEngine;

public class EventGameUI : MonoBehaviour
{
    public UILabel m_uiLabel;

    MissionContent m_content;

    int m_count;

    void Awake()
    {
        SetUI();
    }

    public void InitMissionContent(MissionContent content)
    {
        m_content = content;        
    }

    public void AddEvent(Const.MissionType type, int index)
    {
        if (m_content.MissionType == type)
        {
            // A Param02 of 0 accepts any index. Otherwise Param02 is one-based, so index 2 counts
            // only when Param02 is 3.
            if (m_content.Param02 == 0 ||
                m_content.Param02 == index + 1)
            {
                ++m_count;
                SetUI();
            }
        }
    }

    void SetUI()
    {
        m_uiLabel.text = string.Format("x{0}", m_count);
    }
}
