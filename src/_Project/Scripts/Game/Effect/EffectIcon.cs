/*
 * Sends one alpha or color value to a group of sprite renderers and NGUI widgets so the whole icon
 * fades or tints together. Start copies the inspector arrays into lists, Add appends more
 * components at runtime, and SetAlpha and SetColor walk all four lists. The last values set are
 * cached for GetAlpha and GetColor.
 */
using System.Collections.Generic;

using UnityEngine;

public class EffectIcon : MonoBehaviour
{
    [SerializeField]
    SpriteRenderer[] m_spriteRenderer;

    [SerializeField]
    UISprite[] m_uiSprite;

    [SerializeField]
    UILabel[] m_uiLabel;

    [SerializeField]
    UITexture[] m_uiTexture;

    /// <summary>
    /// These hold only what was last passed in and are not read back from the components; SetColor
    /// does not update m_currentAlpha.
    /// </summary>
    float m_currentAlpha = 1f;

    Color m_currentColor = Color.white;

    List<SpriteRenderer> m_spriteRendererList = new List<SpriteRenderer>();
    List<UISprite> m_uiSpriteList = new List<UISprite>();
    List<UILabel> m_uiLabelList = new List<UILabel>();
    List<UITexture> m_uiTextureList = new List<UITexture>();

    /// <summary>
    /// Start appends the inspector entries after any components already given through Add, so Add
    /// calls made before Start are kept, not replaced.
    /// </summary>
    void Start()
    {
        for (int i = 0; i < m_spriteRenderer.Length; ++i)
        {
            m_spriteRendererList.Add(m_spriteRenderer[i]);
        }

        for (int i = 0; i < m_uiSprite.Length; ++i)
        {
            m_uiSpriteList.Add(m_uiSprite[i]);
        }

        for (int i = 0; i < m_uiLabel.Length; ++i)
        {
            m_uiLabelList.Add(m_uiLabel[i]);
        }

        for (int i = 0; i < m_uiTexture.Length; ++i)
        {
            m_uiTextureList.Add(m_uiTexture[i]);
        }
    }

    /// <summary>
    /// The Add overloads register components created at runtime. Those components take part in
    /// every later SetAlpha and SetColor call, but they are not given the current alpha or color
    /// when added.
    /// </summary>
    public void Add(SpriteRenderer spriteRenderer)
    {
        m_spriteRendererList.Add(spriteRenderer);
    }

    public void Add(UISprite uiSprite)
    {
        m_uiSpriteList.Add(uiSprite);
    }

    public void Add(UILabel uiLabel)
    {
        m_uiLabelList.Add(uiLabel);
    }

    public void Add(UITexture uiTexture)
    {
        m_uiTextureList.Add(uiTexture);
    }

    public float GetAlpha()
    {
        return m_currentAlpha;
    }

    public void SetAlpha(float alpha)
    {
        m_currentAlpha = alpha;

        for (int i = 0; i < m_spriteRendererList.Count; ++i)
        {
            m_spriteRendererList[i].SetAlpha(alpha);
        }

        for (int i = 0; i < m_uiSpriteList.Count; ++i)
        {
            m_uiSpriteList[i].SetAlpha(alpha);
        }

        for (int i = 0; i < m_uiLabelList.Count; ++i)
        {
            m_uiLabelList[i].SetAlpha(alpha);
        }

        for (int i = 0; i < m_uiTextureList.Count; ++i)
        {
            m_uiTextureList[i].SetAlpha(alpha);
        }
    }

    public Color GetColor()
    {
        return m_currentColor;
    }

    /// <summary>
    /// The whole Color, alpha channel included, is written to every component in all four lists.
    /// </summary>
    public void SetColor(Color color)
    {
        m_currentColor = color;

        for (int i = 0; i < m_spriteRendererList.Count; ++i)
        {
            m_spriteRendererList[i].color = color;
        }

        for (int i = 0; i < m_uiSpriteList.Count; ++i)
        {
            m_uiSpriteList[i].color = color;
        }

        for (int i = 0; i < m_uiLabelList.Count; ++i)
        {
            m_uiLabelList[i].color = color;
        }

        for (int i = 0; i < m_uiTextureList.Count; ++i)
        {
            m_uiTextureList[i].color = color;
        }
    }
}
