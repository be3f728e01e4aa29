/*
 * On an iPhone player, Awake replaces the attached UISprite's sprite with m_otherSpriteName and
 * resizes it pixel-perfect; on other platforms, or without a UISprite, nothing changes.
 */
using UnityEngine;

public class ChangeSprite : MonoBehaviour
{
    UISprite m_uiSprite;

    public string m_otherSpriteName;

    void Awake()
    {
        m_uiSprite = GetComponent<UISprite>();

        if (m_uiSprite == null)
        {
            return;
        }

        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            m_uiSprite.spriteName = m_otherSpriteName;
            m_uiSprite.MakePixelPerfect();
        }
    }
}
