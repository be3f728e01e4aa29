/*
 * Plays the TweenController's open animation each time the popup is enabled, and OnClose plays the
 * close animation; that component must be on the same object.
 */
using UnityEngine;

public class TweenPopup : MonoBehaviour 
{
    TweenController m_tween;

    void Awake()
    {        
        m_tween = gameObject.GetComponent<TweenController>();        
    }

    void OnEnable()
    {
        OnOpen();
    }

    void OnOpen()
    {        
        m_tween.PlayTweenOpenAnim();
    }

    public void OnClose()
    {
        m_tween.PlayTweenCloseAnim();
    }
}
