/*
 * Drives a button's idle and pressed looks from the TweenAnimList entries of a TweenControllerStep
 * on the same object. Slot 0 is the default animation and slot 1 is the pressed one.
 */
using UnityEngine;

public class TweenButton : MonoBehaviour
{
    enum Step
    {
        kDefault,
        kPress,
        kMax,
    }

    TweenControllerStep m_tween;

    TweenAnimList[] m_tweenAnim = new TweenAnimList[(int)Step.kMax];

    void Awake()
    {
        m_tween = gameObject.GetComponent<TweenControllerStep>();

        if (m_tween)
        {
            for (int i = 0; i < m_tween.tweenAnim.Length; ++i)
            {
                m_tweenAnim[i] = m_tween.tweenAnim[i];
            }
        }

        OnDefault();
    }

    void OnDefault()
    {
        m_tweenAnim[(int)Step.kDefault].Play();
        m_tweenAnim[(int)Step.kPress].Disable();
    }

    /// <summary>
    /// Only a press swaps the animations; a release leaves the pressed animation running.
    /// </summary>
    void OnPress(bool isPressed)
    {
        if (isPressed)
        {
            m_tweenAnim[(int)Step.kDefault].Disable();
            m_tweenAnim[(int)Step.kPress].Play();
        }
    }
    
}
