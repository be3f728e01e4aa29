/*
 * ShotManager keeps pools of pre-instantiated shot objects and fires them in timed volleys.
 * InitObjectPool builds one ShotPreLoad for the player, one per friend id and two for punches.
 * Each pool holds ten volleys, with one shot per ShotParam of its type, all parented under the
 * singleton and left inactive. FireShot picks the type and the pool, then emits one volley for
 * every shot delay that has passed since the pool's NextTime, placing and activating the current
 * volley's shots and advancing the ring. Awake must set Instance before InitObjectPool runs, since
 * pooled shots are parented to it.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShotManager : MonoBehaviour {
    /// <summary>
    /// Indexed by shot id minus one, as in GetShotTypeParam; an id outside the array falls back to
    /// the entry for id 1.
    /// </summary>
    public ShotTypeParam[] m_paramCharacter;
    /// <summary>
    /// A single shot type used for every punch, player or friend.
    /// </summary>
    public ShotTypeParam m_paramPunch;
    public Sprite[] m_uiSpriteShotSub;
    
    private ShotPreLoad m_shotPreLoadPlayer = new ShotPreLoad();
    /// <summary>
    /// Keyed by friend character id; an entry is created only once and kept across InitObjectPool
    /// calls, so a friend pool is never rebuilt.
    /// </summary>
    private Dictionary<int, ShotPreLoad> m_shotPreLoadFriend = new Dictionary<int, ShotPreLoad>();
    private ShotPreLoad m_shotPreLoadPlayerPunch = new ShotPreLoad();
    /// <summary>
    /// One punch pool is shared by all friends.
    /// </summary>
    private ShotPreLoad m_shotPreLoadFriendPunch = new ShotPreLoad();

    // Singleton Instance
    public static ShotManager Instance = null;

    /// <summary>
    /// attackLevel is 1-based: level 1 returns element 0, and level 0 or one past the array length
    /// throws IndexOutOfRangeException.
    /// </summary>
    public Sprite GetSpriteShotSub(int attackLevel) 
    {
        return m_uiSpriteShotSub[attackLevel - 1];
    }
    
    void Awake() {
        Instance = this;
    }
    
    /// <summary>
    /// A ring of kPreLoadingShotCount volleys; m_shot is laid out volley by volley, so volley v's
    /// shot for param j sits at v * m_shotParamCount + j.
    /// </summary>
    class ShotPreLoad
    {
        private const int kPreLoadingShotCount = 10;
        
        private int m_index;
        private int m_shotParamCount;
        private Shot[] m_shot;
        private List<Shot> m_currentShot = new List<Shot>();
        private float m_shotNextTime;
        
        /// <summary>
        /// Destroys every pooled shot immediately and drops the array; m_shot must not be null
        /// here, which Init checks before calling.
        /// </summary>
        public void Reset()
        {
            for (int i = 0; i < m_shot.Length; ++i)
            {
                NGUITools.DestroyImmediate(m_shot[i].gameObject);
            }
            m_shot = null;
            m_index = 0;
        }
        
        public void Init(ShotParam[] shotParam)
        {
            if (m_shot != null)
            {
                Reset();
            }
            
            m_index = 0;
            m_shotParamCount = shotParam.Length;
            // With 3 params this makes 30 shots; i % 3 puts the prefabs of params 0, 1 and 2 in
            // slots 0, 1 and 2, and the pattern repeats for each of the ten volleys.
            m_shot = new Shot[kPreLoadingShotCount * shotParam.Length];
        
            int index = 0;
            for (int i = 0; i < kPreLoadingShotCount * shotParam.Length; ++i)
            {
                int shotParamIndex = i % shotParam.Length;
                GameObject shotObject = Instantiate(shotParam[shotParamIndex].prefab) as GameObject;
                shotObject.transform.parent = Instance.transform;
                shotObject.SetActive(false);                    
                m_shot[index] = shotObject.GetComponent<Shot>();
                ++index;
            }
            // FireShot needs the time to be strictly after NextTime, so a call in this same frame
            // fires nothing and the first call in a later frame fires at once.
            m_shotNextTime = Time.time;
        }    
        
        public void SetNext()
        {
            // Wraps after the tenth volley, so a volley's shots are reused ten volleys later
            // whether or not they are still active.
            ++m_index;
            if (m_index >= kPreLoadingShotCount)
            {
                m_index = 0;
            }
        }
        
        /// <summary>
        /// Fills and returns the same cached list on each call, so a caller must finish with it
        /// before calling again. With m_shotParamCount 3 and m_index 4 it returns slots 12, 13 and
        /// 14.
        /// </summary>
        public List<Shot> GetCurrentShot()
        {
            m_currentShot.Clear();
            
            for (int i = 0; i < m_shotParamCount; ++i)
            {
                m_currentShot.Add(m_shot[m_index * m_shotParamCount + i]);
            }
            return m_currentShot;
        }

        public int Index { get { return m_index; } }

        public float NextTime 
        { 
            get { return m_shotNextTime; } 
            set { m_shotNextTime = value; } 
        }
    }
    
    /// <summary>
    /// Call this after Awake and before FireShot or SetShot. The player and punch pools are rebuilt
    /// on every call, destroying their old shots, and a friend id with no ShotTypeParam gets a pool
    /// of type 1.
    /// </summary>
    public void InitObjectPool(int player, List<int> friend)
    {
        m_shotPreLoadPlayer.Init(GetShotTypeParam(player).shotParam);

        for (int i = 0; i < friend.Count; ++i)
        {
            int friendId = friend[i];
            if (m_shotPreLoadFriend.ContainsKey(friendId) == false)
            {
                ShotPreLoad preLoad = new ShotPreLoad();
                if (GetShotTypeParam(friendId) != null)
                {
                    preLoad.Init(GetShotTypeParam(friendId).shotParam);
                }
                else
                {
                    preLoad.Init(GetShotTypeParam(1).shotParam);
                }
                
                m_shotPreLoadFriend[friendId] = preLoad;
            }
        }
                
        m_shotPreLoadPlayerPunch.Init(GetShotTypeParamPunch().shotParam);
        m_shotPreLoadFriendPunch.Init(GetShotTypeParamPunch().shotParam);
    }
    
    public void FireShot(Vector3 pos, 
                         int characterId, 
                         int characterLevel, 
                         int attackLevel, 
                         int damage, 
                         int shotCount, 
                         bool isFriend, 
                         bool punch, 
                         bool skillPunch)
    {
        float curTime = Time.time;
        Vector3 basePos = new Vector3(pos.x, pos.y, pos.z);

        ShotTypeParam shotTypeParam = null;

        // A punch uses its own type; otherwise an unknown character id falls back to type 1,
        // matching the fallback in InitObjectPool.
        if (punch)
        {
            shotTypeParam = GetShotTypeParamPunch();
        }
        else
        {
            shotTypeParam = GetShotTypeParam(characterId);
            if (shotTypeParam == null)
            {
                shotTypeParam = GetShotTypeParam(1);
            }
        }

        // For a friend, this needs a pool that InitObjectPool created for characterId; otherwise
        // the dictionary indexer throws KeyNotFoundException.
        ShotPreLoad shotPreLoad = GetShotPreLoad(characterId, isFriend, punch);

        int fireCount = 0;
        // Catches up on missed volleys: one volley fires per shotTimeDelay elapsed, so a long
        // frame emits several.
        while (curTime > shotPreLoad.NextTime)
        {
            ++fireCount;

            float dtTime = curTime - shotPreLoad.NextTime;

            // Cuts dtTime down to the time left past the last whole delay, which then pushes shots
            // forward along their path. With NextTime 1.00, curTime 1.25 and delay 0.1, dtTime
            // goes 0.25, 0.15, 0.05, so the volley starts 0.05 s along. NextTime then becomes
            // 1.10, and the next two passes also leave 0.05 until NextTime reaches 1.30.
            for (; dtTime > shotTypeParam.shotTimeDelay; dtTime -= shotTypeParam.shotTimeDelay)
            {
            }

            List<Shot> shot = shotPreLoad.GetCurrentShot();
            if (shotTypeParam.shotParam.Length != shot.Count)
            {
                ULogger.LogError(
                    string.Format("[ShotManager.FireShot] shotTypeParam.shotParam.Length({0}) != shot.Count({1})", 
                                  shotTypeParam.shotParam.Length, shot.Count));
            }

            int loopCount = Mathf.Min(shotCount, shotTypeParam.shotParam.Length);
            
            // A skill punch on a normal shot always fires three shots, reading params and pooled
            // shots 0 to 2, so the type needs at least three of each.
            if (skillPunch && punch == false)
            {
                loopCount = 3;
            }
            
            for (int i = 0; i < loopCount; ++i)
            {
                int index = shotPreLoad.Index;
                Vector3 speed = shotTypeParam.shotParam[i].speed;
                // Every shot except the first gets a random horizontal speed; the int overload of
                // Random.Range gives -800 to 799.
                if (skillPunch && i > 0)
                {
                    speed.x = Random.Range(-800, 800);
                }
                Const.ShotType shotType = shotTypeParam.shotParam[i].shotType;
                // The cast truncates toward zero: damage 25 with a damageScale of 1.5 gives 37.
                int shotDamage = (int)((float)damage * shotTypeParam.shotParam[i].damageScale);

                Vector3 velocity = basePos;
                velocity.x += dtTime * speed.x;
                velocity.y += dtTime * speed.y;
                // Depth comes from the volley index, 0 to 9, so z runs from -5.00 to -4.91 and
                // each volley in the ring draws at its own depth.
                velocity.z = -5f + 0.01f * index;
                shot[i].transform.localPosition = velocity;
                shot[i].SetShotParam(
                    characterId, 
                    characterLevel, 
                    attackLevel, 
                    curTime, 
                    shotDamage, 
                    speed, 
                    shotType);

                shot[i].gameObject.SetActive(true);
            }

            shotPreLoad.SetNext();
            // Advancing NextTime by exactly one delay, rather than to curTime, keeps the firing
            // rhythm fixed and lets the while loop catch up.
            shotPreLoad.NextTime += shotTypeParam.shotTimeDelay;
        }
        
        if (fireCount > 5)
        {
            ULogger.LogWarning(string.Format("[ShotManager.FireShot] fireCount({0})", fireCount));
        }
    }
    
    /// <summary>
    /// Shot ids are 1-based: id 1 reads element 0, and ids below 1 or past the array return null.
    /// </summary>
    public ShotTypeParam GetShotTypeParam(int shotId)
    {
        int shotIndex = shotId - 1;
        if (shotIndex >= 0 && shotIndex < m_paramCharacter.Length)
        {
            return m_paramCharacter[shotIndex];
        }
        
        return null;
    }
    
    ShotTypeParam GetShotTypeParamPunch()
    {
        return m_paramPunch;
    }

    /// <summary>
    /// Resets the pool's timer to now, so the next FireShot does not fire catch-up volleys for time
    /// spent before this call.
    /// </summary>
    public void SetShot(int characaterId, bool isFriend, bool punch)
    {
        ShotPreLoad shotPreLoad = GetShotPreLoad(characaterId, isFriend, punch);
        if (shotPreLoad != null)
        {
            shotPreLoad.NextTime = Time.time;
        }
        else if (shotPreLoad == null)
        {
            shotPreLoad = GetShotPreLoad(6, isFriend, punch);
        }
    }
    
    /// <summary>
    /// The punch pools and the player pool ignore characterId; only friend pools are looked up by
    /// it.
    /// </summary>
    ShotPreLoad GetShotPreLoad(int characaterId, bool isFriend, bool punch)
    {
        if (punch)
        {
            if (isFriend)
            {
                return m_shotPreLoadFriendPunch;
            }
            else
            {
                return m_shotPreLoadPlayerPunch;
            }
        }
        else if (isFriend)
        {
            return m_shotPreLoadFriend[characaterId];
        }
        else
        {
            return m_shotPreLoadPlayer;
        }
    }
}
