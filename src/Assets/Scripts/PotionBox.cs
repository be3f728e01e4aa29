/*
 * A box that, while its world y is at or below 360, takes hits from Shot or Missile colliders,
 * loses one HP per accepted hit and drops fruit of a single kind chosen when the object is
 * enabled. Two timers throttle hits: NoDamageTime and m_dropCoolTime each push the next accepted
 * hit 0.1 s ahead. SetDestroy replaces the usual drop with one big fruit. On a forced removal it
 * also ejects the small fruit that the remaining HP would have produced. During simulated play,
 * Update forces that removal once the box's local y falls below 360.
 */
using UnityEngine;

/// <summary>
/// ポーションボックス
/// </summary>
public class PotionBox : Box
{
    /// <summary>
    /// Time before which a further hit is ignored. OnEnable resets it to 0, so a reused box accepts
    /// its first hit at once.
    /// </summary>
    private float m_dropCoolTime = 0.0f;

    /// <summary>
    /// Fruit id shared by every drop from this box. OnEnable draws it again, so each reuse can
    /// carry a different fruit.
    /// </summary>
    private int m_fruitIndex = 1;

    private const float kPotionDropCoolTime = 0.1f;     // Potionボックスの連打対策

    // Mono methods

    public override void Awake()
    {
        base.Awake ();
        this.SizeCorrection = 20;
    }

    public override void OnEnable()
    {
        base.OnEnable ();
        m_dropCoolTime = 0.0f;
        m_fruitIndex = GameGlobalManager.Instance.GameScene.GetRandomFruitId ();
    }

    public override void Init()
    {
        base.Init ();

        // ガイドイベント発行：ポーションボックス作成
        GuideManager.Instance.AddGuideEvent (GuideManager.GuideEvent.kCreatePotionBox);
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

                // NoDamageTime is advanced before the NoDamage check, so a hit that NoDamage
                // ignores still opens the 0.1 s window.
                if (Time.time > this.NoDamageTime) {
                    this.NoDamageTime = Time.time + 0.1f;

                    if (NoDamage) {
                        return;
                    }

                    if (m_dropCoolTime > Time.time) {
                        return;
                    }
                    m_dropCoolTime = Time.time + kPotionDropCoolTime;

                    StartCoroutine("SetEffectDamage");

                    // ダメージ
                    int damage = 1;
                    if (tag == "Missile") {
                        damage = 1;
                        GameGlobalManager.Instance.SoundManager.PlaySoundHit ();
                    } else {
                        // 弾の削除
                        Shot shot = other.gameObject.GetComponent <Shot> ();
                        // Pass-type shots keep flying through the box; every other shot type is
                        // deactivated on contact.
                        if (shot.ShotType != Const.ShotType.kPass) {
                            other.gameObject.SetActive (false);
                        }

                        switch (shot.ShotType) {
                            case Const.ShotType.kPunch:
                                GameGlobalManager.Instance.GameScene.SetCameraTweenAtPunch();
                                GameGlobalManager.Instance.SoundManager.PlaySoundPunch ();
                                break;
                            default :
                                GameGlobalManager.Instance.SoundManager.PlaySoundHit ();
                                break;
                        }
                    }

                    this.UpdateHP (-damage);

                    // With damage at 1, the first branch is not taken. createCount is 1, or 0 when
                    // this hit emptied HP, because destruction drops the big fruit instead.
                    // Example: HP 3 becomes 2 and one fruit is thrown at speed (random x, 300).
                    int createCount = 1;
                    if (damage > 1) {
                        createCount = damage - 1;
                    } else if (this.HP == 0) {
                        createCount = 0;    // 破壊時は果物を落とさない
                    }

                    // 果物を落とす
                    for (int i = 0; i < createCount; ++i) {
                        Vector2 speed;
                        speed.x = Random.Range (-40, 40);
                        // Each further fruit is thrown 100 higher than the one before, e.g. 300,
                        // 400, 500, so several drops spread out vertically.
                        speed.y = 300 + (100 * i);
                        GameGlobalManager.Instance.DropItemManager.CreateFruit (m_fruitIndex, this.transform.position, speed);
                    }
                }
            }
        }
    }

    public override void SetDestroy (bool force)
    {
        Vector2 speed;
        speed.x = Random.Range (-40, 40);
        speed.y = 300.0f;

        // 強制削除の場合、所持フルーツを排出
        if (force) {
            // The loop runs while i < HP - 1. For example, HP 4 gives three small fruits, each
            // with a fresh random x speed, followed by the big fruit. HP 1 or less gives only the
            // big fruit.
            for (int i = 0; i < this.HP - 1.0f; ++i) {
                speed.x = Random.Range (-40, 40);
                GameGlobalManager.Instance.DropItemManager.CreateFruit (m_fruitIndex, this.transform.position, speed);
            }
            GameGlobalManager.Instance.DropItemManager.CreateBigFruit (m_fruitIndex, this.transform.position, speed);
        } else {
            GameGlobalManager.Instance.DropItemManager.CreateBigFruit (m_fruitIndex, this.transform.position, speed);
        }

        base.SetDestroy (force);
    }

    public override void Update()
    {
        base.Update ();

        // シミュレーションプレイの場合は強制削除
        if (GameGlobalManager.Instance.SimulatePlay) {
            // Forced removal, so in simulated play the box releases all its fruit as it passes
            // below 360.
            if (this.transform.localPosition.y < 360.0f) {
                SetDestroy (true);
            }
        }
    }
}
