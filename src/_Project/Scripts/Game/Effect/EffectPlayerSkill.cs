/*
 * Pooled skill effect that copies the local position of the friend or of the player, chosen in
 * Init, and returns itself to the pool after three seconds.
 */
using UnityEngine;

public class EffectPlayerSkill : EffectObject
{   
    bool m_isFriend;
    float m_startTime;

    public void Init(bool isFriend)
    {
        m_isFriend = isFriend;
        m_startTime = Time.time;

        UpdatePosition();
    }

    void Update()
    {
        // Measured from the Time.time recorded in Init.
        if (Time.time - m_startTime > 3f)
        {
            EndEffect();
        }

        UpdatePosition();
    }

    void UpdatePosition()
    {
        if (m_isFriend)
        {
            transform.localPosition = GameGlobalManager.Instance.Friend.transform.localPosition;
        }
        else
        {
            transform.localPosition = GameGlobalManager.Instance.Player.transform.localPosition;
        }
    }
}
