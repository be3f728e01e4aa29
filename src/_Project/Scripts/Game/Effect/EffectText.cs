/*
 * Places a text effect at pos, sets its label, and restarts the open tween of the root, of the
 * label and of every extra controller.
 */
using UnityEngine;

public class EffectText : EffectBase
{
    public TweenController m_tween;

    public UILabel m_text;
    public TweenController m_tweenText;

    public TweenController[] m_tweenEtc;

    public override void Init(string text, Vector3 pos)
    {
        transform.localPosition = pos;
        m_text.text = text;

        if (m_tween)
        {
            m_tween.PlayTweenOpenAnim();
        }

        if (m_tweenText)
        {
            m_tweenText.PlayTweenOpenAnim();
        }

        for (int i = 0; i < m_tweenEtc.Length; ++i)
        {
            m_tweenEtc[i].PlayTweenOpenAnim();
        }

    }
}
