/*
 * Runs a pooled box that carries a friend's character down into play, lets the player shoot it,
 * and on destruction hands the character over to a dropped friend item. Set stores the friend
 * data, reparents the character under the icon parent and starts the kLoading step. Update then
 * advances the step machine whenever m_nextStepTime passes. SetStep gives each step its duration
 * from m_stepTime, and its travel speed and time from SetSpeedAndNextTime. While the character is
 * held, the MoveFriend coroutine keeps it spinning on the character marker. SetDestroy releases
 * the character, spawns the explosion, the friend item and scattered loot, then runs the destroy
 * steps, which end by returning the box to the pool.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class FriendBox : Box
{
    const float kMoveSpeedGoIn = 200f;
    const float kMoveSpeedGoOut = 200f;
    const float kMoveSpeed = 300f;
    
    const int kDamageDefault = 1;
    const int kDamagePunch = 2;
    const int kDamageCaptureEscape = 1;
    
    /// <summary>
    /// Go-in offset from the start height of 520: the box moves 200 down, to y 320.
    /// </summary>
    Vector2 kGoInTranslatePos = new Vector2(0f, -200f);
    
    /// <summary>
    /// Targets for kMove are picked inside this rect: x from -250 to 250, y from 200 to 400.
    /// </summary>
    Rect kNextPosRect = new Rect(-250f, 200f, 500f, 200f);
    
    /// <summary>
    /// Set adds this to the scene distance at spawn; once the scene distance passes that total
    /// during kWait, the box leaves or is removed.
    /// </summary>
    const int kGoOutDistance = 500;
    
    enum Step
    {
        kNone = -1,
        kLoading,
        kGoIn,
        kMove,
        kWait,
        kGoOut,
        kDestroyWait,
        kDestroyGoOut,
    };
    
    /// <summary>
    /// Durations in seconds, indexed by (int)Step, so the order must match the enum from kLoading
    /// on. kLoading is 0, so it advances on the next Update. For kGoIn, kGoOut and kDestroyGoOut,
    /// the 10000 is replaced by the travel time from SetSpeedAndNextTime; kMove's is replaced only
    /// when a target is found. kWait lasts 1 s and kDestroyWait 2 s.
    /// </summary>
    float[] m_stepTime = new float[] {
        0f,
        10000,
        10000,
        1,
        10000,
        2,
        10000,
    };
    
    public enum AnimStatus
    {
        kIdle,
        kLose,
    }
    
    public GameObject m_uiDestroy;
    public GameObject m_uiLaser;
    public SpriteRenderer m_iconSpriteRenderer;
    public GameObject m_uiCharacterParent;
    public GameObject m_uiIconParent;
    public GameObject m_uiCharacterPos;
    
    Character m_character = null;
    private Transform m_characterPreParent = null;
    private Transform m_characterTransform = null;
    
    Step m_step = Step.kNone;
    
    float m_nextStepTime = 0;
    
    string m_friendUserKey;
    string m_friendName;
    
    private Sprite m_friendIconSprite;
    
    float m_nextDropTime = 0f;
    
    int m_goOutDistance = 0;
    
    /// <summary>
    /// Animator state names, indexed by (int)AnimStatus, so the order must match that enum.
    /// </summary>
    string[] kAnimStatusString = new string[] {
        "enemyBoss_idle", // kIdle
        "enemyBoss_lose", // kLose
    };
    
    public Animator m_anim;
    
    //animation
    static int m_wigCurrentMax = 0;
    /// <summary>
    /// These wig fields are static, so every FriendBox shares one shuffled order and one cursor.
    /// </summary>
    static int m_wigCurrentIndex = 0;
    static int[] m_wigIndexArray = null;
    
    public GameObject[] m_uiWig;

    /// <summary>
    /// The destroy UI is hidden before base initialisation, so a pooled box starts without it.
    /// </summary>
    public override void Awake()
    {
        m_uiDestroy.SetActive(false);
        base.Awake();
        
        SizeCorrection = 20;
    }

    /// <summary>
    /// Pushes the box back in z by m_positionZ, which then grows by 3 and wraps to 0 on reaching
    /// 100. The trace runs 0, 3 … 99, then 102 becomes 0, so z ranges from -300 to -399.
    /// </summary>
    void Start()
    {
        Vector3 pos = myTransform.localPosition;
        pos.z = -300f - m_positionZ;
        myTransform.localPosition = pos;
        m_positionZ += 3;
        if (m_positionZ >= 100)
        {
            m_positionZ = 0;
        }
    }
    
    /// <summary>
    /// If the box is disabled while still holding the character (not released by SetDestroy), the
    /// character object is destroyed along with it.
    /// </summary>
    void OnDisable()
    {
        if (m_character)
        {
            Destroy(m_character.gameObject);
            m_character = null;
        }
    }
    
    /// <summary>
    /// The character's previous parent is saved so ReleaseCharacter can put it back. It is then
    /// placed at the icon parent's origin with unit scale and no rotation.
    /// </summary>
    void InitCharacter(Character character)
    {
        if (m_character != null)
        {
            ReleaseCharacter();
        }
        
        m_character = character;
        m_characterTransform = character.transform;
        m_characterPreParent = m_characterTransform.parent;
        m_characterTransform.parent = m_uiIconParent.transform;
        m_characterTransform.localPosition = Vector3.zero;
        m_characterTransform.localScale = Vector3.one;
        m_characterTransform.localRotation = Quaternion.identity;
        m_character.gameObject.SetActive(true);
    }
    
    /// <summary>
    /// The character is deactivated and returned to its saved parent. Clearing m_character ends the
    /// MoveFriend loop and stops OnDisable from destroying the character.
    /// </summary>
    void ReleaseCharacter()
    {
        if (m_character != null)
        {
            m_character.gameObject.SetActive(false);
            m_characterTransform.parent = m_characterPreParent;
            m_character = null;
        }
    }
    
    /// <summary>
    /// Call this after taking the box from the pool. gameFriendInfo.Character must be set, since
    /// SetStatus is called on it straight away. The go-out threshold is the current scene distance
    /// plus 500.
    /// </summary>
    public void Set(GameFriendInfo gameFriendInfo, float curDistance)
    {
        m_friendUserKey = gameFriendInfo.FriendUserKey;
        m_friendName = gameFriendInfo.FriendName;
        m_friendIconSprite = gameFriendInfo.IconSprite;
        
        InitCharacter(gameFriendInfo.Character);
        m_character.SetStatus(Character.Status.kHelp);
        
        m_goOutDistance = (int)GameGlobalManager.Instance.GameScene.Distance + kGoOutDistance;
        
        SetStep(Step.kLoading);
        
        m_uiCharacterParent.SetActive(true);
        
        SetWig();
        
        GuideManager.Instance.AddGuideEvent( GuideManager.GuideEvent.kCreateFriendBox );
    }
    
    /// <summary>
    /// On first use, builds an index array from this box's wig count. It reshuffles each time the
    /// shared cursor is at 0, shows only the wig at the cursor, then advances the cursor. With 3
    /// wigs shuffled to [2,0,1], three boxes get wigs 2, 0 and 1, and the fourth box triggers a new
    /// shuffle.
    /// </summary>
    void SetWig()
    {
        if (m_wigIndexArray == null)
        {
            m_wigCurrentMax = m_uiWig.Length;
            m_wigIndexArray = new int[m_wigCurrentMax];
            for (int i = 0; i < m_wigIndexArray.Length; i++)
            {
                m_wigIndexArray[i] = i;
            }
        }
                
        if (m_wigCurrentIndex == 0)
        {
            Help.ShuffleArray(m_wigIndexArray);
        }
        for (int i = 0; i < m_uiWig.Length; i++)
        {
            m_uiWig[i].SetActive(i == m_wigIndexArray[m_wigCurrentIndex]);
        }
        
        m_wigCurrentIndex++;
        if (m_wigCurrentIndex >= m_wigCurrentMax)
        {
            m_wigCurrentIndex = 0;
        }
    }
    
    /// <summary>
    /// A hit counts only after NoDamageTime has passed. The cooldown is renewed before the NoDamage
    /// check, so hits on an invulnerable box still start a new window.
    /// </summary>
    public override void OnTriggerEnter2D(UnityEngine.Collider2D other)
    {
        if ((bool)other)
        {
            if (other.tag == "Shot" || other.tag == "Missile")
            {
                if (Time.time > NoDamageTime)
                {
                    NoDamageTime = Time.time + kNoDamageDelay;
                    if (NoDamage)
                    {
                        return;
                    }
                    StartCoroutine("SetEffectDamage");

                    // A missile deals 2 damage, without the punch camera tween or punch sound.
                    if (other.tag == "Missile")
                    {
                        this.ApplyDamage(kDamagePunch);
                    }
                    else
                    {
                        Shot shot = other.gameObject.GetComponent<Shot>();
                        // Pass and punch shots keep flying through the box; other shots are
                        // deactivated on impact.
                        if (shot.ShotType != Const.ShotType.kPass && shot.ShotType != Const.ShotType.kPunch)
                        {
                            other.gameObject.SetActive(false);
                        }
                        if (shot.ShotType == Const.ShotType.kPunch) {
                            this.ApplyDamage(kDamagePunch, true);
                        }
                        else
                        {
                            this.ApplyDamage(kDamageDefault);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Stops MoveFriend and releases the character before the friend item is built. The character
    /// then survives the box's later return to the pool, because OnDisable finds m_character null.
    /// </summary>
    public override void SetDestroy(bool force)
    {
        GameGlobalManager.Instance.SoundManager.PlaySoundBoom();
        GameGlobalManager.Instance.GameScene.SetNoEnemyTime(10f);
        StopCoroutine("MoveFriend");
        // Kept in a local because ReleaseCharacter clears m_character.
        Character character = m_character;
        this.ReleaseCharacter();
        
        m_uiCharacterParent.SetActive(false);
        
        GameGlobalManager.Instance.GameScene.UpdateGamePoint(m_gamePoint);
        
        EffectInfo effectInfo = ResourceManager.Instance.GetEffectInfo("enemy_explosion_boss");
        GameObject effectObj = ObjectPoolManager.Instance.GetPoolObject(effectInfo.ObjectName);
        effectObj.transform.localPosition = this.transform.localPosition;
        
        GameItemInfo gameItemInfo = ResourceManager.Instance.GetGameItemInfo("friend");
        GameObject dropItemObj = GameGlobalManager.Instance.DropItemManager.CreateDropItem(
            gameItemInfo.ObjectName, myTransform.position, 0);
        ItemFriend itemFriend = dropItemObj.GetComponent<ItemFriend>();
        itemFriend.SetParam(character, m_friendIconSprite);
        itemFriend.FriendName = m_friendName;
        itemFriend.FriendUserKey = m_friendUserKey;
        
        // Clears the remaining enemies and schedules the next stage in 3.5 s, while the box waits
        // in kDestroyWait.
        GameGlobalManager.Instance.GameScene.KillEnemyAll();
        GameGlobalManager.Instance.GameScene.GotoNextStage(3.5f);
        SetStep(Step.kDestroyWait);
        
        StartCoroutine("DropItems");
    }
    
    void EndFriendBox()
    {
        ObjectPoolManager.Instance.ReturnPoolObject(this.gameObject);
    }
    
    /// <summary>
    /// Scales diff to the given speed, and ends the step when the travel time has elapsed. For diff
    /// (0,-200) at 200, the distance is 200 and the time 1 s, so Speed is (0,-200) and
    /// m_nextStepTime is now + 1.
    /// </summary>
    void SetSpeedAndNextTime(Vector2 diff, float moveSpeed)
    {
        float dist = Mathf.Sqrt(diff.x * diff.x + diff.y * diff.y);
        float time = dist / moveSpeed;
        Speed = diff / time;
        m_nextStepTime = Time.time + time;
    }

    public override void Update()
    {
        base.Update();

        // In simulated play, a box below y 360 is destroyed and pooled at once.
        if (GameGlobalManager.Instance.SimulatePlay)
        {
            if (myTransform.localPosition.y < 360)
            {
                this.SetDestroy(true);
                this.EndFriendBox();
            }
        }
        
        switch (m_step)
        {
        case Step.kLoading:
            if (Time.time > m_nextStepTime)
            {
                SetStep(Step.kGoIn);
            }
            break;
            
        case Step.kGoIn:
            if (Time.time > m_nextStepTime)
            {
                SetStep(Step.kWait);
            }
            break;
            
        case Step.kMove:
            if (Time.time > m_nextStepTime)
            {
                SetStep(Step.kWait);
            }
            break;
    
        case Step.kWait:
            // Past the go-out distance, the box leaves upward. With the start booster flag set and
            // a threshold under 2000, it is destroyed instead (still dropping its items) and
            // pooled straight away.
            if (GameGlobalManager.Instance.GameScene.Distance > m_goOutDistance)
            {
                if (GameGlobalManager.Instance.GameScene.IsFlagStartBooster && m_goOutDistance < 2000)
                {
                    SetDestroy(true);
                    this.EndFriendBox();
                }
                else
                {
                    SetStep(Step.kGoOut);
                }
            }
            else
            {
                // After kWait's 1 s, the box becomes damageable, shows its HP bar and heads for a
                // new random spot.
                if (Time.time > m_nextStepTime)
                {
                    SetNoDamage(false);
                    SetShowHPBar(true);
                    if (PlayerInfo.Instance.RushMode)
                    {
                        SetStep(Step.kMove);
                    }
                    else
                    {
                        SetStep(Step.kMove);
                    }
                }
            }
            break;

        // The box escaped: it is pooled and the next stage starts with no delay.
        case Step.kGoOut:
            if (Time.time > m_nextStepTime)
            {
                EndFriendBox();
                GameGlobalManager.Instance.GameScene.GotoNextStage(0f);
            }
            break;
        
        case Step.kDestroyWait:
            if (Time.time > m_nextStepTime)
            {
                SetStep(Step.kDestroyGoOut);
            }
            break;
            
        case Step.kDestroyGoOut:
            if (Time.time > m_nextStepTime)
            {
                EndFriendBox();
            }
            break;
        }
    }
    
    /// <summary>
    /// The step's default duration is set first, so the step-specific code below can overwrite it
    /// with a travel time.
    /// </summary>
    void SetStep(Step step)
    {
        m_step = step;
        m_nextStepTime = Time.time + m_stepTime[(int)m_step];
        switch (m_step)
        {
        case Step.kLoading:
            m_uiDestroy.SetActive(false);
            m_uiLaser.SetActive(true);
            this.m_character.gameObject.SetActive(true);
            m_iconSpriteRenderer.sprite = m_friendIconSprite;
            myTransform.SetLocalPosition(0f, 520f);
            SetAnimStatus(AnimStatus.kIdle);
            StartCoroutine("MoveFriend");
            break;

        case Step.kGoIn:
            myTransform.SetLocalPosition(0f, 520f);
            SetNoDamage(true);
            SetShowHPBar(false);
            SetSpeedAndNextTime(kGoInTranslatePos, kMoveSpeedGoIn);
            break;

        case Step.kMove:
            // Makes up to 10 random tries for a target more than 100 units away. The squared
            // distance is compared with 100*100 to avoid a square root.
            for (int i = 0; i < 10; i++)
            {
                Vector2 pos;
                pos.x = UnityEngine.Random.Range(kNextPosRect.xMin, kNextPosRect.xMax);
                pos.y = UnityEngine.Random.Range(kNextPosRect.yMin, kNextPosRect.yMax);
    
                Vector2 diff;
                diff.x = pos.x - myTransform.localPosition.x;
                diff.y = pos.y - myTransform.localPosition.y;
                if (((diff.x * diff.x) + (diff.y * diff.y)) > 100*100)
                {
                    SetSpeedAndNextTime(diff, kMoveSpeed);
                    break;
                }
            }
            break;

        case Step.kWait:
            Speed = new Vector2(0f, 0f);
            break;

        // Moves straight up to y 800; from y 320 that is 480 units at 200, so 2.4 s.
        case Step.kGoOut:
            {
                SetNoDamage(true);
                Vector2 diff;
                diff.x = 0f;
                diff.y = 800f - myTransform.localPosition.y;
                SetSpeedAndNextTime(diff, kMoveSpeedGoOut);
            }
            break;
    
        // Stops the box, shows the destroy UI and plays the lose animation for kDestroyWait's 2 s.
        case Step.kDestroyWait:
            m_uiDestroy.SetActive(true);
            m_uiLaser.SetActive(false);
            SetShowHPBar(false);
            SetNoDamage(true);
            Speed = new Vector2(0f, 0f);
            SetAnimStatus(AnimStatus.kLose);
            break;

        // After the 2 s wait, the box flies up to y 800 at the go-out speed and is pooled on
        // arrival.
        case Step.kDestroyGoOut:
            Vector2 diff2;
            diff2.x = 0f;
            diff2.y = 800f - myTransform.localPosition.y;
            SetSpeedAndNextTime(diff2, kMoveSpeedGoOut);
            break;
        }
    }
    
    /// <summary>
    /// Each frame, pins the character one unit behind the marker in z and spins it 5 * 100 = 500
    /// degrees per second. The loop ends once m_character is cleared.
    /// </summary>
    IEnumerator MoveFriend()
    {
        while (true)
        {
            if (m_character == null)
            {
                break;
            }
            Vector3 pos = m_uiCharacterPos.transform.position;
            pos.z += 1;
            m_characterTransform.position = pos;
            
            float deltaAngle = 5f * Time.deltaTime * 100f;
            m_characterTransform.rotation = m_characterTransform.rotation * Quaternion.Euler(new Vector3(0f, 0f, deltaAngle));
            
            yield return null;
        }
    }
    
    /// <summary>
    /// Beyond the HP loss, each hit has a 30% chance (r in 0..29 of 0..99) to drop 2 golds, at most
    /// once per 0.8 s.
    /// </summary>
    void ApplyDamage(int damage, bool punch = false)
    {
        UpdateHP(-damage);
        int r = UnityEngine.Random.Range(0, 100);
        if (m_nextDropTime < Time.time && r < 30)
        {
            GameGlobalManager.Instance.DropItemManager.CreateRandomGolds(2, myTransform.position);
            m_nextDropTime = Time.time + 0.8f;
        }
        if (punch)
        {
            GameGlobalManager.Instance.GameScene.SetCameraTweenAtPunch();
            GameGlobalManager.Instance.SoundManager.PlaySoundPunch();
        }
        else
        {
            GameGlobalManager.Instance.SoundManager.PlaySoundHit();
        }
    }
    
    /// <summary>
    /// Runs nine rounds. Each round drops a gold with a random upward force, waits kNoDamageDelay,
    /// then drops a candy with the same force: point2 at 80%, otherwise point4. Rounds are 0.2 s
    /// apart.
    /// </summary>
    IEnumerator DropItems()
    {
        for (int i = 9;i > 0;i--)
        {
            // drop gold
            Vector2 force;
            force.x = UnityEngine.Random.Range(-300, 300);
            force.y = UnityEngine.Random.Range(300, 500);
            GameGlobalManager.Instance.DropItemManager.CreateRandomGolds(1, myTransform.position, force);
            
            yield return new WaitForSeconds( kNoDamageDelay );
            
            // candy_b & candy_o
            int rand = UnityEngine.Random.Range(0, 100);
            if (rand < 80)
            {
                GameItemInfo info = ResourceManager.Instance.GetGameItemInfo("point2");
                GameGlobalManager.Instance.DropItemManager.CreateDropItem(info.ObjectName, myTransform.position, force);
            }
            else
            {
                GameItemInfo info = ResourceManager.Instance.GetGameItemInfo("point4");
                GameGlobalManager.Instance.DropItemManager.CreateDropItem(info.ObjectName, myTransform.position, force);
            }
            
            yield return new WaitForSeconds( 0.2f );
        }
        yield return null;
    }
    
    /// <summary>
    /// During the destroy steps, only kLose may play, so animation events asking for idle cannot
    /// replace the lose pose. Playing at normalized time 0 restarts the state.
    /// </summary>
    public void SetAnimStatus(AnimStatus step)
    {
        if (m_step == Step.kDestroyWait || m_step == Step.kDestroyGoOut)
        {
            if (step != AnimStatus.kLose)
            {
                return;
            }
        }
        m_anim.Play(kAnimStatusString[(int)step], -1, 0f);
    }
}
