/*
 * Projectile component. SetShotParam stores damage, velocity and shot type, and picks sprites for
 * the given levels. Update then moves the object by Speed times the time since the previous frame,
 * and deactivates it above y 460. Other code, such as the boxes, reads ShotType to decide whether
 * to deactivate the shot and which sound to play. SetShotIcon runs the same setup with zero damage
 * and zero speed.
 */
using UnityEngine;

public class Shot : MonoBehaviour
{
    public GameObject m_iconShot;
    public SpriteRenderer m_spriteMain;
    public SpriteRenderer[] m_spriteSub;
    public Sprite[] m_spriteMainLevel;

    private CircleCollider2D m_collider;
    private float m_startRadius;

    private string m_name = null;
    private Const.ShotType m_shotType = Const.ShotType.kInvalid;
    private Vector3 m_speed = new Vector3 ();   // 移動速度
    private int m_damage = 0;                   // 攻撃力
    /// <summary>
    /// Time of the last move. 0 means no move has been timed yet, so Update skips the translation
    /// on that frame.
    /// </summary>
    private float m_lastTime = 0.0f;

    // Accessor
    public string Name {
        get{ return m_name; }
        set{ m_name = value; }
    }

    public Const.ShotType ShotType {
        get { return m_shotType; }
        set { m_shotType = value; }
    }

    public Vector3 Speed {
        get { return m_speed; }
        set { m_speed = value; }
    }

    public int Damage {
        get { return m_damage; }
        set { m_damage = value; }
    }

    public float LastTime {
        get { return m_lastTime; }
        set { m_lastTime = value; }
    }

    // Mono methods
    void Awake()
    {
        m_collider = this.GetComponent<CircleCollider2D> ();
        if (m_collider == null) {
            return;
        }

        // Collider radius recorded at wake-up; it stays 0 when there is no CircleCollider2D.
        m_startRadius = m_collider.radius;
    }

    // Public methods
    public void SetShotLevel(int characterId, int characterLevel, int attackLevel)
    {
        // Levels outside 1..8 fall back to 1, which reads m_spriteMainLevel[0]; level 8 reads
        // index 7.
        if (characterLevel <= 0 ||
            characterLevel > 8) {
            characterLevel = 1;
        }

        for (int i = 0; i < m_spriteSub.Length; ++i) {
            // Every sub sprite receives the same sprite for attackLevel, and a null result hides
            // all of them.
            Sprite sprite = ShotManager.Instance.GetSpriteShotSub (attackLevel);
            if (sprite == null) {
                m_spriteSub [i].gameObject.SetActive (false);
            } else {
                m_spriteSub [i].gameObject.SetActive (true);
                m_spriteSub [i].sprite = sprite;
            }
        }

        m_spriteMain.sprite = m_spriteMainLevel [characterLevel - 1];
    }

    bool IsStaticScale()
    {
        return true;
    }

    public void SetShotIcon(int characterId, int characterLevel, int attackLevel)
    {
        SetShotParam (characterId, characterLevel, attackLevel, Time.time, 0, Vector3.zero, Const.ShotType.kNormal);
    }

    public void SetShotParam(int characterId, int characterLevel, int attackLevel, 
        float time, int damage, Vector3 speed, Const.ShotType type)
    {
        this.Damage = damage;
        this.Speed = speed;
        this.ShotType = type;

        SetShotLevel (characterId, characterLevel, attackLevel);
        // Set last, so the next Update measures elapsed time from the given start. For example,
        // time 10.0 with the next frame at 10.02 moves the shot by Speed × 0.02.
        m_lastTime = time;
    }

    #region Updates
    void Update()
    {
        float time = Time.time;
        float diff = time - m_lastTime;

        if (m_lastTime != 0) {
            this.transform.Translate (m_speed.x * diff, m_speed.y * diff, 0);
        }

        if (this.transform.position.y > 460.0f) {
            this.gameObject.SetActive (false);
        }

        m_lastTime = time;;
    }
    #endregion
}
