/*
 * Controls the stage background and the clouds that drift over it. One GameBgScroll per stage,
 * plus a bonus one, is kept, with only the current one active. SetNextSprite starts a fade-out,
 * sprite swap and fade-in that Update runs through SpriteChangeStep. During kPlay, Update spawns
 * pooled clouds at random intervals into a fixed list of 8 slots, some of them item clouds spaced
 * by scene distance. SetStartStage must be called between Awake, which resets the index to 0, and
 * Start, which reads it.
 */
using UnityEngine;

public class GameBg : MonoBehaviour
{
    const float kFadeOutColorDelta = 4f;
    const float kFadeInColorDelta = 8f;
    
    const float kCreateCloudTimeMin = 1.2f;
    const float kCreateCloudTimeMax = 2.4f;
    
    /// <summary>
    /// With 0, the r &lt; kGoldItemPercent test never passes, so goldMode stays false.
    /// </summary>
    const int kGoldItemPercent = 0;
    
    /// <summary>
    /// Scene-distance gap between item clouds, picked anew after each one.
    /// </summary>
    const float kSpecialCloudIntervalMin = 600f;
    const float kSpecialCloudIntervalMax = 900f;
    
    const float kCloudSpeedMinY = -210f;
    const float kCloudSpeedMaxY = -190f;
    const float kCloudScaleMin = 0.6f;
    const float kCloudScaleMax = 1.0f;

    enum SpriteChangeStep
    {
        kPlay = 0,
        kFadeOut,
        kChangeSprite,
        kFadeIn,
    };
    
    /// <summary>
    /// Indexes line up with m_uiGameBgScroll. The same names are the string keys for the stage name
    /// shown in m_uiStageName.
    /// </summary>
    string[] kBgSpriteName = {
        "BackGround01",
        "BackGround02",
        "BackGround03",
        "BackGround04",
        "BackGround05",
        "BackGround06",
        "BackGround07",
        "BackGround08",
        "BackGround09",
        "BackGround10",
        "BackGround11",
        "BackGround12"
    };

    string kBgBonusSpriteName = "BackGroundBonus";
    
    const int kCloudCountMax = 8;
    
    public GameBgScroll[] m_uiGameBgScroll;
    public GameBgScroll m_uiGameBgScrollBonus;
    private GameBgScroll m_currentGameBgScroll = null;
    private SpriteChangeStep m_changeStep = SpriteChangeStep.kPlay;
    
    /// <summary>
    /// The first item cloud can appear once the scene distance exceeds 500.
    /// </summary>
    float m_specialCloudNextDistance = 500f;
    
    float m_createCloudTime = 0;
    
    /// <summary>
    /// A null slot is free. A slot whose pooled cloud has gone inactive is freed lazily by
    /// CheckCloudDisable or RelocateClouds.
    /// </summary>
    Cloud[] m_cloudList = new Cloud[kCloudCountMax];

    public UILabel m_uiStageName;
    public TweenerPlayer m_uiTweenerPlayer;
    
    string m_stageName = null;
    
    int m_startStageIndex;
    int m_spriteIndex;
    bool m_bonusMode = false;
    
    Color m_color = Color.white;
    
    public void SetStartStage(int i)
    {
        m_startStageIndex = i;
    }
    
    Vector2 m_scroll = new Vector2();
    
    /// <summary>
    /// The scroll is stored so that SetSprite can reapply it to a newly activated sprite.
    /// </summary>
    public void SetScroll(float x, float y)
    {
        m_scroll.x = x;
        m_scroll.y = y;
        for (int i = 0;i < m_uiGameBgScroll.Length;i++)
        {
            m_uiGameBgScroll[i].SetScroll(x, y);
        }
        m_uiGameBgScrollBonus.SetScroll(x, y);
    }
    
    void Awake()
    {
        m_startStageIndex = 0;
        for (int i = 0;i < m_uiGameBgScroll.Length;i++)
        {
            m_uiGameBgScroll[i].Init();
        }
        m_uiGameBgScrollBonus.Init();
    }

    void Start()
    {
        SetSprite(m_startStageIndex);
        m_changeStep = SpriteChangeStep.kPlay;
        m_spriteIndex = m_startStageIndex;
        m_bonusMode = false;
        SetNextCreateCloudTime();
        
        m_stageName = ResourceManager.Instance.GetString(kBgSpriteName[m_startStageIndex]);
        if (m_uiStageName != null && m_uiTweenerPlayer != null)
        {
            m_uiStageName.text = m_stageName;
            m_uiTweenerPlayer.Play();
        }
    }

    void Update()
    {
        if (GameGlobalManager.Instance.GameScene == null)
        {
            return;
        }
        switch (m_changeStep)
        {
        case SpriteChangeStep.kPlay:
            // At most one cloud is spawned per timer expiry. The timer is rescheduled first, so a
            // failed spawn (no free slot, no info, no pooled object) waits a full interval before
            // retrying.
            if (Time.time > m_createCloudTime)
            {
                float distance = GameGlobalManager.Instance.GameScene.Distance;
                SetNextCreateCloudTime();
                CheckCloudDisable();

                int i = -1; // Find Slot
                for (int j = 0; j < kCloudCountMax;j++)
                {
                    if (m_cloudList[j] == null)
                    {
                        i = j;
                        break;
                    }
                }

                if (i == -1)
                {
                    break;
                }

                bool goldMode = false;
                if (GameGlobalManager.Instance.GameScene.IsNormalMode() && distance > m_specialCloudNextDistance)
                {
                    int r = UnityEngine.Random.Range(0, 100);
                    if (r < kGoldItemPercent)
                    {
                        goldMode = true;
                    }
                }
                
                BoxInfo boxInfo = null;
                if (goldMode)
                {
                    boxInfo = ResourceManager.Instance.GetBoxInfo("cloud");
                }
                else
                {
                    boxInfo = ResourceManager.Instance.GetBoxInfo("cloud");
                }

                if (boxInfo == null)
                {
                    break;
                }

                GameObject objectCloud = ObjectPoolManager.Instance.GetPoolObject(boxInfo.ObjectName);
                if (objectCloud == null)
                {
                    break;
                }

                Cloud cloud = objectCloud.GetComponent<Cloud>();
                if (cloud == null)
                {
                    break;
                }

                // x falls in 80..260 and takes its sign from the parity of its integer part: 143.7
                // stays positive, while 200.2 becomes -200.2. Clouds therefore spawn on either
                // side and never between -80 and 80.
                float x = UnityEngine.Random.Range(80f, 260f);
                if (((int)x) % 2 == 0)
                {
                    x *= -1;
                }

                Vector2 pos;
                pos.x = x;
                // Clouds spawn at y 560 and fall at 190 to 210 per second.
                pos.y = 560f;

                cloud.transform.SetPosition(pos.x, pos.y);
                
                float scale = UnityEngine.Random.Range(kCloudScaleMin, kCloudScaleMax);
                Vector3 tempScale = cloud.transform.localScale;
                tempScale.x = scale;
                tempScale.y = scale;
                cloud.transform.localScale = tempScale;
                
                float speedY = UnityEngine.Random.Range(kCloudSpeedMinY, kCloudSpeedMaxY);
                
                cloud.Speed = new Vector2(0f, speedY);
                
                // Once the item-cloud distance is passed, this cloud becomes the special one, and
                // the next threshold moves 600 to 900 further on.
                if (distance > m_specialCloudNextDistance)
                {
                    if (goldMode)
                    {
                        cloud.SetGoldCloud();
                    }
                    else
                    {
                        cloud.SetItemCloud();
                    }
                    m_specialCloudNextDistance = distance + UnityEngine.Random.Range(kSpecialCloudIntervalMin, kSpecialCloudIntervalMax);
                }

                m_cloudList[i] = cloud;
            }
            break;

        case SpriteChangeStep.kFadeOut:
            // All channels, alpha included, drop by 4 per second, so white reaches alpha 0 in
            // about 0.25 s. Clouds use alpha minus 0.4, so they turn clear before the background
            // does.
            Color color = m_color - (Color.white * kFadeOutColorDelta * Time.deltaTime);
            SetCloudsAlpha(color.a - 0.4f);
            if (color.a <= 0f)
            {
                SetSpriteChangeStep(SpriteChangeStep.kChangeSprite);
            }
            m_color = color;
            break;
        
        // This step lasts one frame: it swaps the sprite, hides and relocates the clouds, shows
        // the stage name, then starts the fade-in.
        case SpriteChangeStep.kChangeSprite:
            // set background sprite
            if (m_bonusMode)
            {
                SetSpriteBonus();
                m_stageName = ResourceManager.Instance.GetString(kBgBonusSpriteName);
            }
            else
            {
                SetSprite(m_spriteIndex);
                m_stageName = ResourceManager.Instance.GetString(kBgSpriteName[m_spriteIndex]);
            }


            
            // set clouds transparent
            SetCloudsAlpha(0f);
            RelocateClouds();
            
            if (m_uiStageName != null)
            {
                m_uiStageName.text = m_stageName;
            }
            if (m_uiTweenerPlayer != null)
            {
                m_uiTweenerPlayer.Play();
            }
            
            SetSpriteChangeStep(SpriteChangeStep.kFadeIn);
            
            break;

        case SpriteChangeStep.kFadeIn:
            // Channels rise by 8 per second. The colour snaps to white once red reaches 1, which
            // ends the fade and restores the clouds' default alpha.
            Color color2 = m_color + (Color.white * kFadeInColorDelta * Time.deltaTime);
            if (color2.r >= 1f)
            {
                color2 = Color.white;
            }
            m_color = color2;
            
            SetCloudsAlpha(color2.a - 0.4f);
            
            if (color2 == Color.white)
            {
                SetSpriteChangeStep(SpriteChangeStep.kPlay);
                SetCloudsDefaultAlpha();
            }
            break;
        }
    }
    
    /// <summary>
    /// Activates and resets only the entry at index, reapplies the stored scroll and makes it
    /// current; every other entry and the bonus one are hidden. An index outside the array leaves
    /// no stage sprite active and keeps the previous current one.
    /// </summary>
    void SetSprite(int index)
    {
        for (int i = 0; i < m_uiGameBgScroll.Length; i++)
        {
            if (i == index)
            {
                m_uiGameBgScroll[i].gameObject.SetActive(true);
                m_uiGameBgScroll[i].Reset();
                SetScroll(m_scroll.x, m_scroll.y);
                m_currentGameBgScroll = m_uiGameBgScroll[i];
            }
            else
            {
                m_uiGameBgScroll[i].gameObject.SetActive(false);
            }
        }
        m_uiGameBgScrollBonus.gameObject.SetActive(false);
    }
    
    void SetSpriteBonus()
    {
        for (int i = 0; i < m_uiGameBgScroll.Length; i++)
        {
            m_uiGameBgScroll[i].gameObject.SetActive(false);
        }
        m_uiGameBgScrollBonus.gameObject.SetActive(true);
        m_uiGameBgScrollBonus.Reset();
        m_currentGameBgScroll = m_uiGameBgScrollBonus;
    }
    
    /// <summary>
    /// bonusMode takes effect at kChangeSprite time. proceedNext advances the stage index with
    /// wrap-around, so index 11 of the 12 names becomes 0. The fade-out starts at once.
    /// </summary>
    public void SetNextSprite(bool bonusMode, bool proceedNext)
    {
        m_bonusMode = bonusMode;
        if (proceedNext)
        {
            m_spriteIndex++;
            if (m_spriteIndex >= kBgSpriteName.Length)
            {
                m_spriteIndex = 0;
            }
        }
        
        SetSpriteChangeStep(SpriteChangeStep.kFadeOut);
    }
    
    /// <summary>
    /// Advances the stage index with the same wrap, but starts no fade; the new sprite appears at
    /// the next change.
    /// </summary>
    public void ReserveNextSprite()
    {
        m_spriteIndex++;
        if (m_spriteIndex >= kBgSpriteName.Length)
        {
            m_spriteIndex = 0;
        }
    }
    
    void SetSpriteChangeStep(SpriteChangeStep step)
    {
        m_changeStep = step;
        switch (step)
        {
        case SpriteChangeStep.kPlay:
            m_color = Color.white;
            break;
            
        case SpriteChangeStep.kFadeOut:
            m_color = Color.white;
            if (m_currentGameBgScroll != null)
            {
                m_currentGameBgScroll.SetFadeOut();
            }
            break;
            
        case SpriteChangeStep.kChangeSprite:
            break;
            
        // The fade-in starts from white with alpha 0.
        case SpriteChangeStep.kFadeIn:
            m_color = Color.white;
            m_color.a = 0;
            if (m_currentGameBgScroll != null)
            {
                m_currentGameBgScroll.SetFadeIn();
            }
            break;
        }
    }
    
    void SetNextCreateCloudTime()
    {
        m_createCloudTime = Time.time + UnityEngine.Random.Range(kCreateCloudTimeMin, kCreateCloudTimeMax);
    }
    
    /// <summary>
    /// Frees any slot whose cloud has been deactivated, for example after returning to the pool.
    /// </summary>
    void CheckCloudDisable()
    {
        for (int i = 0;i < kCloudCountMax;i++)
        {
            if (m_cloudList[i] == null)
            {
                continue;
            }
            if (!m_cloudList[i].gameObject.activeSelf)
            {
                m_cloudList[i] = null;
            }
        }
    }
    
    /// <summary>
    /// Only active clouds in occupied slots are changed.
    /// </summary>
    void SetCloudsAlpha(float a)
    {
        for (int i = 0; i < kCloudCountMax; i++)
        {
            if (m_cloudList[i] == null)
            {
                continue;
            }
            if (m_cloudList[i].gameObject.activeSelf)
            {
                m_cloudList[i].SetAlpha(a);
            }
        }
    }
    
    void SetCloudsDefaultAlpha()
    {
        for (int i = 0; i < kCloudCountMax; i++)
        {
            if (m_cloudList[i] == null)
            {
                continue;
            }
            if (m_cloudList[i].gameObject.activeSelf)
            {
                m_cloudList[i].ReturnToDefaultAlpha();
            }
        }
    }
    
    /// <summary>
    /// Moves active clouds to x ±80..260, using the same parity rule as spawning, and to a y from 0
    /// to 459 from the integer Random.Range. Slots holding inactive clouds are freed.
    /// </summary>
    void RelocateClouds()
    {
        for (int i = 0;i < m_cloudList.Length;i++)
        {
            if (m_cloudList[i] == null)
            {
                continue;
            }
            if (m_cloudList[i].gameObject.activeSelf)
            {
                float x = UnityEngine.Random.Range(80f, 260f);
                if (((int)x) % 2 == 0)
                {
                    x *= -1;
                }
                float y = UnityEngine.Random.Range(0, 460);

                m_cloudList[i].transform.SetLocalPosition(x, y);
            }
            else
            {
                m_cloudList[i] = null;
            }
        }
    }
}
