/*
 * Sets up a pooled sprite effect: it swaps in the named sprite, sizes it to the sprite's pixel
 * size, restarts both optional open tweens and moves the effect to pos.
 */
using UnityEngine;

public class EffectSprite : EffectBase
{
    public TweenController m_tween;

    public UISprite m_sprite;
    public TweenController m_tweenSprite;

    public override void Init(string spriteName, Vector3 pos)
    {
        m_sprite.spriteName = spriteName;
        m_sprite.MakePixelPerfect();

        if (m_tweenSprite)
        {
            m_tweenSprite.PlayTweenOpenAnim();
        }

        if (m_tween)
        {
            m_tween.PlayTweenOpenAnim();
        }

        transform.localPosition = pos;
    }
}
