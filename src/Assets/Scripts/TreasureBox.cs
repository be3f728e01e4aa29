/*
 * A treasure box that, at or below y 360, reacts to Shot or Missile contact at most once per 0.5
 * s. On each such hit it bounces back toward x 0 with a random spin, loses one HP and drops five
 * items chosen by its current colour; the fifth hit adds a bonus item. The colour is a sprite
 * index that FixedUpdate cycles through m_sprite, and each hit shortens that cycle by 0.2 s. The
 * same index selects both the shown sprite and the item tag in CreateTreasureItem, so the order of
 * m_sprite matters. FixedUpdate decays the spin toward ±50.
 */
using UnityEngine;

/// <summary>
/// ゴールドボックス
/// </summary>
public class TreasureBox : Box
{
    public SpriteRenderer m_uiSprite;           // 色

    [SerializeField]
    private Sprite[] m_sprite;

    /// <summary>
    /// OnEnable also sets this 0.5 s ahead, so the box cannot be hit during its first half second.
    /// </summary>
    private float m_createNextTime = 0.0f;      // 排出オブジェクトのクールタイム
    /// <summary>
    /// Counts accepted hits and is reset in OnEnable; CreateTreasureItem adds its bonus drop when
    /// it equals 5.
    /// </summary>
    private int m_createCount = 0;              // 排出回数

    private float kBounceSpeed = 700.0f;        // 宝箱の射出速度
    private float kGravity = -500.0f;           // 重力(価値が薄れないようにふわふわ落ちる)
    private const float kCreateInterval = 0.5f; // 排出オブジェクトのクールタイム間隔

    // 色
    private int m_colorIndex = 0;       // 色index
    /// <summary>
    /// Seconds between colour steps. It starts at 1 and drops 0.2 per hit, reaching about 0 after
    /// five hits, after which the colour changes on every physics step.
    /// </summary>
    private float m_changeColorInterval = 1.0f;
    private float m_nextChangeColorTime = 0.0f;

    public override void Awake()
    {
        base.Awake ();
        this.SizeCorrection = 20;
        this.Gravity = kGravity;
    }

    public override void OnEnable()
    {
        base.OnEnable ();
        m_createCount = 0;
        m_createNextTime = Time.time + kCreateInterval;

        // 色
        m_colorIndex = Random.Range (0, m_sprite.Length);
        m_uiSprite.sprite = m_sprite [m_colorIndex];

        // 回転
        m_rotationForce = Random.Range (300.0f, 500.0f);

        // 色
        m_changeColorInterval = 1.0f;
        m_nextChangeColorTime = Time.time + m_changeColorInterval;
    }

    public override void Init()
    {
        base.Init ();

        // ガイドイベント発行：ゴールドボックス作成
        GuideManager.Instance.AddGuideEvent (GuideManager.GuideEvent.kCreateTreasureBox);
    }

    public override void OnTriggerEnter2D (Collider2D other)
    {
        if (other) {
            string tag = other.tag;
            if (tag == "Shot" || tag == "Missile") {
                // 画面上端にいる時は、当たらない
                if (this.transform.position.y > 360.0f) {
                    return;
                }

                 if (Time.time > m_createNextTime) {
                    m_createNextTime = Time.time + kCreateInterval;
                    m_createCount++;

                    float speedX = Random.Range(87.5f, 350.0f);
                    if (this.transform.position.x > 0) {
                        speedX *= -1;
                    }
                    // Vertical speed shrinks with height: at y 100 it is 600, and at y 300 it is
                    // 400.
                    float speedY = kBounceSpeed - this.transform.position.y;
                    this.Speed = new Vector2 (speedX, speedY);

                    // 回転
                    m_rotationForce = Random.Range (300.0f, 500.0f);
                    // Random.Range with int arguments excludes the upper bound, so this is a 50/50
                    // sign flip.
                    if (Random.Range (0, 2) == 0) {
                        m_rotationForce *= -1;
                    }
          
                    CreateTreasureItem ();

                    //ダメージ
                    this.UpdateHP (-1);

                    // 色
                    m_changeColorInterval -= 0.2f;
                    // The colour is re-rolled after CreateTreasureItem, so the dropped items match
                    // the colour that was shown before the hit.
                    m_colorIndex = Random.Range (0, m_sprite.Length);
                    m_uiSprite.sprite = m_sprite [m_colorIndex];

                    // 砕く音再生
                    if (tag == "Shot") {
                        Shot shot = other.gameObject.GetComponent <Shot> ();
                        switch (shot.ShotType) {
                        case Const.ShotType.kPunch:
                            GameGlobalManager.Instance.SoundManager.PlaySoundPunch ();
                            break;
                        default :
                            GameGlobalManager.Instance.SoundManager.PlaySoundHit ();
                            break;
                        }
                    } else {
                        GameGlobalManager.Instance.SoundManager.PlaySoundHit ();
                    }


                    // エフェクト生成
                    if (this.HP == 0) {
                        EffectInfo effectInfo = ResourceManager.Instance.GetEffectInfo ("enemy_struck");
                        GameObject poolObject = ObjectPoolManager.Instance.GetPoolObject (effectInfo.ObjectName);
                        poolObject.transform.localPosition = this.transform.localPosition;
                    }
                }
            }
        }
    }

    public void FixedUpdate()
    {
        // 回転減速
        if (m_rotationForce > 50) {
            // Spin loses 3 per physics step until it is within ±50. For example, 400 reaches 49
            // after 117 steps.
            m_rotationForce -= 3;
        } else if (m_rotationForce < -50) {
            m_rotationForce += 3;
        }

        // 色切替
        if (Time.time > m_nextChangeColorTime) {
            m_colorIndex++;
            if (m_colorIndex >= m_sprite.Length) {
                m_colorIndex = 0;
            }
            m_uiSprite.sprite = m_sprite [m_colorIndex];;

            m_nextChangeColorTime = Time.time + m_changeColorInterval;
        }
    }

    /// <summary>
    /// 宝物生成
    /// </summary>
    private void CreateTreasureItem()
    {
        string tagName = "point1";
        // Five items per hit; CreateDropItem receives indices 0 through 4.
        int count = 5;

        // Indices above 5 keep the default tag point1.
        switch(m_colorIndex) {
            case 0: tagName = "gold1";  break;  // 宝箱赤
            case 1: tagName = "gold2";  break;  // 宝箱橙
            case 2: tagName = "point3"; break;  // 宝箱水
            case 3: tagName = "point1"; break;  // 宝箱白
            case 4: tagName = "point4"; break;  // 宝箱黒
            case 5: tagName = "point2"; break;  // 宝箱青
        }

        int i = 0;

        // ゴールド排出
        GameItemInfo goldInfo = ResourceManager.Instance.GetGameItemInfo (tagName);
        for (i = 0; i < count; ++i) {
            GameGlobalManager.Instance.DropItemManager.CreateDropItem (goldInfo.ObjectName, this.transform.position, i);
            
        }

        // ギファード排出
        if (m_createCount == 5) {
            // Range(0, 100) yields 0..99, giving 20% fruit1 to fruit7, 10% punch, 20% magnet, 20%
            // booster and 30% goldbig.
            int kind = Random.Range (0, 100);
            if (kind < 20) {
                tagName = "fruit" + Random.Range (1, 8); // フルーツ
            } else if (kind < 30) {
                tagName = "punch";                       // パンチ
            } else if (kind < 50) {
                tagName = "magnet";                      // マグネット
            } else if (kind < 70) {
                tagName = "booster";                     // ブースター
            } else {
                tagName = "goldbig";                     // メガコイン
            }
            
            GameItemInfo giftInfo = ResourceManager.Instance.GetGameItemInfo (tagName);
            GameGlobalManager.Instance.DropItemManager.CreateDropItem (giftInfo.ObjectName, this.transform.position, i);
        }
    }
}
