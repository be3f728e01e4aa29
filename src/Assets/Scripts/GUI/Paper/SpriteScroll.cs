/*
 * Moves the object at a constant speed on each axis and shifts it back by one texture width or
 * height once it has travelled that far from its start, so a repeating sprite seems to scroll
 * endlessly. Awake caches the sprite components, Start calls Reset to record the start position
 * and size, and Update moves and wraps every frame.
 */
using UnityEngine;

public class SpriteScroll : MonoBehaviour
{
    //------------------------------------------
    // スクロールするスピード
    public float m_scrollX = 0.0f;
    public float m_scrollY = 0.0f;

    // スクロールの開始位置
    private float m_startPosX = 0.0f;
    private float m_startPosY = 0.0f;

    // スプライトのテクスチャの横幅
    private float m_textureWidth = 0.0f;
    // スプライトのテクスチャの高さ
    private float m_textureHeight = 0.0f;

    private UISprite m_sprite = null;
    private SpriteRenderer m_spriteRenderer = null;
    //------------------------------------------

    void Awake()
    {
        m_sprite = GetComponent<UISprite>();
        m_spriteRenderer = GetComponent<SpriteRenderer>();
    }


    // Use this for initialization
    void Start()
    {
        Reset();
    }


    /// <summary>
    /// 初期化
    /// </summary>
    public void Reset()
    {
        // スクロールの開始位置を求める
        m_startPosX = transform.localPosition.x;
        m_startPosY = transform.localPosition.y;

        // スプライトのテクスチャの横幅、高さを求める
        if( null != m_sprite )
        {
            m_textureWidth = m_sprite.transform.localScale.x;
            m_textureHeight = m_sprite.transform.localScale.y;
        }

        // Runs after the UISprite branch, so if both components exist the SpriteRenderer's size
        // wins.
        if(null != m_spriteRenderer)
        {
            Rect rect = m_spriteRenderer.sprite.rect;
            // Rect size times scale: a 64-wide rect at scale 2 gives 128.
            m_textureWidth = rect.width * m_spriteRenderer.transform.localScale.x;
            m_textureHeight = rect.height * m_spriteRenderer.transform.localScale.y;
        }
    }


    // Update is called once per frame
    void Update()
    {
        // 座標を移動
        transform.Translate(m_scrollX * Time.deltaTime, m_scrollY * Time.deltaTime, 0);

        // 横方向
        if (m_scrollX > 0.0)
        {
            // 開始位置から、テクスチャの幅の分移動したら開始位置に戻す
            if (transform.localPosition.x > (m_startPosX + m_textureWidth))
            {
                // Shifting back by exactly one width keeps the overshoot: with start 0 and width
                // 100, x reaching 101 becomes 1, so the loop shows no jump.
                transform.Translate(-m_textureWidth, 0, 0);
            }
        }
        else if (m_scrollX < 0.0)
        {
            // 開始位置からマイナスしていき、テクスチャの幅の分移動したら開始位置に戻す
            if (transform.localPosition.x < (m_startPosX - m_textureWidth))
            {
                transform.Translate(m_textureWidth, 0, 0);
            }
        }

        // 縦方向
        if (m_scrollY > 0.0)
        {
            // 開始位置から、テクスチャの高さの分移動したら開始位置に戻す
            if (transform.localPosition.y > (m_startPosY + m_textureHeight))
            {
                transform.Translate(0, -m_textureHeight, 0);
            }
        }
        else if (m_scrollY < 0.0)
        {
            // 開始位置からマイナスしていき、テクスチャの高さの分移動したら開始位置に戻す
            if (transform.localPosition.y < (m_startPosY - m_textureHeight))
            {
                // The vertical wrap mirrors the horizontal one, using the height.
                transform.Translate(0, m_textureHeight, 0);
            }
        }
    }
}
