/*
 * Holds the scene's UI fonts and serves them by FontType. The first instance to wake becomes the
 * global Instance and clears it on destroy, also in edit mode.
 */
using UnityEngine;


[ExecuteInEditMode]
public class FontManager : MonoBehaviour
{
    static public FontManager Instance = null;

    public enum FontType
    {
        kNotoSansBold_NanumGothicExtraBold,
        kNotoSansBold_kSidinaru,
        kNotoSansBold_kSidinaru_112,
        kBonGothic_92,
        kSindinaruScoreNum_80,
        kSindinaruStrokeNum_120,
        kMax,
    }

    public UIFont[]    m_uiFontUI;

    /// <summary>
    /// A later instance leaves the existing one in place.
    /// </summary>
    void Awake()
    {
        if (FontManager.Instance == null)
        {
            FontManager.Instance = this;
        }
    }

    void OnDestroy()
    {
        if (FontManager.Instance == this)
        {
            FontManager.Instance = null;
        }
    }

    /// <summary>
    /// The array must follow enum order; kMax is the count.
    /// </summary>
    public UIFont GetFont(FontManager.FontType fontType)
    {
        return m_uiFontUI[(int)fontType];
    }
}
