/*
 * Passes animation-event status requests to the linked FriendBox, if one is assigned.
 */
using UnityEngine;

public class FriendBoxAnimationEvent : MonoBehaviour {
    
    public FriendBox m_friendBox;
    
    void OnAnimationEvent(FriendBox.AnimStatus status)
    {
        if ((bool)m_friendBox)
        {
            m_friendBox.SetAnimStatus(status);
        }
    }
}
