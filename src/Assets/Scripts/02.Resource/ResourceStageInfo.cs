/*
 * Parses one stage layout XML into eight lists of distance-keyed records: obstacle stages, boxes,
 * missile boxes, special enemies, items, enemy groups, bomb counts and meteors.
 * ResourceStageInfo.Load selects each element group under stageinfo, builds the matching record
 * type and calls its Init to pull attributes through HelpXml.GetValue, then stores the record in
 * its list. Every record derives from StageInfoBase, whose Distance is what the shared Sort
 * comparer orders by, so seven lists end up in ascending distance while the bomb list keeps
 * document order. Load runs once per instance, guarded by a flag.
 */
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// Common base that gives every stage record a Distance, read back from the value stored in
/// m_distance.
/// </summary>
public class StageInfoBase
{
    public int Distance { get { return m_distance.Data; } }

    public StageInfoBase()
    {
    }

    /// <summary>
    /// Each subclass's Init writes the parsed distance into this object through its Data property,
    /// and Distance reads it back.
    /// </summary>
    protected SecInt m_distance = new SecInt();
}

public class StageInfo : StageInfoBase
{
    public bool Boss { get { return m_boss; } }

    public StageInfo()
    {
    }

    /// <summary>
    /// Reads the distance and the boss flag into locals and copies them into the fields. Because
    /// both are out arguments, GetValue always assigns them, so the initial 0 and false do not act
    /// as defaults.
    /// </summary>
    public void Init(XmlNode node)
    {
        int distance = (int)0;
        if (HelpXml.GetValue(node, "distance", out distance) == false)
        {
        }
        m_distance.Data = distance;

        bool boss = false;
        if (HelpXml.GetValue(node, "boss", out boss) == false)
        {
        }
        m_boss = boss;
    }

    public override string ToString()
    {
        return string.Format("StageInfo : {0}m {1}", m_distance, m_boss);
    }

    private bool m_boss;
}

public class StageBoxInfo : StageInfoBase
{
    public Const.BoxCategory Category { get { return m_category; } }

    public StageBoxInfo()
    {
    }

    /// <summary>
    /// The name attribute is not kept as text; Const.GetBoxCategory turns it into a BoxCategory, so
    /// the category depends on how that lookup maps the string.
    /// </summary>
    public void Init(XmlNode node)
    {
        // 距離
        int distance = (int)0;
        if (HelpXml.GetValue(node, "distance", out distance) == false)
        {
        }
        m_distance.Data = distance;

        // 箱種類
        string name;
        if (HelpXml.GetValue(node, "name", out name) == false)
        {
        }
        m_category = Const.GetBoxCategory(name);
    }

    public override string ToString()
    {
        return string.Format("StageBoxInfo : {0}m {1}", m_distance, m_category);
    }

    private Const.BoxCategory m_category;
}

public class StageMissileBoxInfo : StageInfoBase
{
    public int Count { get { return m_count; } }
    public int Interval { get { return m_interval; } }
    public bool MissileMode { get { return m_missileMode; } }

    public StageMissileBoxInfo()
    {
    }

    /// <summary>
    /// Besides distance, reads count, interval and the missilemode flag straight into the fields
    /// through GetValue's out arguments.
    /// </summary>
    public void Init(XmlNode node)
    {
        // 距離
        int distance = (int)0;
        if (HelpXml.GetValue(node, "distance", out distance) == false)
        {
        }
        m_distance.Data = distance;

        //ミサイルボックス数
        if (HelpXml.GetValue(node, "count", out m_count) == false)
        {
        }

        //インターバル
        if (HelpXml.GetValue(node, "interval", out m_interval) == false)
        {
        }

        //ミサイルモードで出現するか
        if (HelpXml.GetValue(node, "missilemode", out m_missileMode) == false)
        {
        }
    }

    public override string ToString()
    {
        return string.Format("StageBoxInfo : {0}m {1} {2}", m_distance, m_count, m_interval);
    }

    private int m_count;
    private int m_interval;
    private bool m_missileMode;
}

public class StageSpecialEnemyInfo : StageInfoBase
{
    public string Name { get { return m_name; } }
    public int Count { get { return m_count; } }
    public int Interval { get { return m_interval; } }

    public StageSpecialEnemyInfo()
    {
    }

    /// <summary>
    /// Reads distance, then the name, count and interval straight into the fields; the name is kept
    /// as the raw attribute string.
    /// </summary>
    public void Init(XmlNode node)
    {
        // 距離
        int distance = (int)0;
        if (HelpXml.GetValue(node, "distance", out distance) == false)
        {
        }
        m_distance.Data = distance;

        // 生成タイプ
        if (HelpXml.GetValue(node, "name", out m_name) == false)
        {
        }

        // 数
        if (HelpXml.GetValue(node, "count", out m_count) == false)
        {
        }

        // 間隔
        if (HelpXml.GetValue(node, "interval", out m_interval) == false)
        {
        }
    }

    public override string ToString()
    {
        return string.Format("StageBoxInfo : {0}m {1} {2} {3}", m_distance, m_name, m_count, m_interval);
    }

    private string m_name;
    private int m_count;
    private int m_interval;
}

public class StageItemInfo : StageInfoBase
{
    public string Name { get { return m_name; } }

    public StageItemInfo()
    {
    }

    /// <summary>
    /// Reads only a distance and an item name.
    /// </summary>
    public void Init(XmlNode node)
    {
        int distance = (int)0;
        if (HelpXml.GetValue(node, "distance", out distance) == false)
        {
        }
        m_distance.Data = distance;

        if (HelpXml.GetValue(node, "name", out m_name) == false)
        {
        }
    }

    public override string ToString()
    {
        return string.Format("StageItemInfo : {0}m {1}", m_distance, m_name);
    }

    private string m_name;
}

public class StageEnemyInfo : StageInfoBase
{
    /// <summary>
    /// Up to five enemy type names filled by Init. The getter returns the array itself, so callers
    /// see and can change the stored entries.
    /// </summary>
    public string[] Name { get { return m_name; } }

    public bool Wave { get { return m_wave; } }

    public float Interval { get { return m_interval; } }
    public float Speed { get { return m_speed; } }
    public int PatternLevel { get { return m_patternLevel; } }
    public int FruitInterval { get { return m_fruitInterval; } }

    /// <summary>
    /// Sets all five slots to string.Empty, so slots that Init does not fill read as empty rather
    /// than null. The array already exists here because field initializers run before the
    /// constructor body.
    /// </summary>
    public StageEnemyInfo()
    {
        for (int i = 0;i < 5;i++)
        {
            m_name[i] = string.Empty;
        }
    }

    public void Init(XmlNode node)
    {
        int distance = (int)0;
        if (HelpXml.GetValue(node, "distance", out distance) == false)
        {
        }
        m_distance.Data = distance;

        if (HelpXml.GetValue(node, "wave", out m_wave) == false)
        {
        }

        if (HelpXml.GetValue(node, "interval", out m_interval) == false)
        {
        }

        if (HelpXml.GetValue(node, "speed", out m_speed) == false)
        {
        }

        if (HelpXml.GetValue(node, "patternlevel", out m_patternLevel) == false)
        {
        }

        if (HelpXml.GetValue(node, "fruitinterval", out m_fruitInterval) == false)
        {
        }

        // createtype is a comma-separated list of counts, matched by position to the entries of
        // typeName below.
        string createType;
        if (HelpXml.GetValue(node, "createtype", out createType) == false)
        {
        }

        int typeIndex = 0;
        string[] typeName = 
        {
            "enemy01",
            "enemy02",
            "enemy03",
            "enemy04",
            "enemyPunch",
        };

        // Entries are walked from last to first, and each type's name is written count times until
        // the five slots are full. For example, with "1,0,2,0,3" index 4 gives enemyPunch three
        // times (slots 0-2) and index 2 gives enemy03 twice (slots 3-4). Index 0 then finds
        // typeIndex already at 5 and adds nothing.
        string[] type = createType.Split(',');
        for (int i = type.Length - 1;i >= 0;i--)
        {
            int count = type[i].ToInt();
            if (count == 0)
            {
                continue;
            }
            for (int j = 0;j < count;j++)
            {
                // Caps the result at five names. Higher-index types are placed first, so they win
                // when the counts add up to more than five.
                if (typeIndex >= 5)
                {
                    break;
                }
                m_name[typeIndex] = typeName[i];
                typeIndex++;
            }
        }
    }

    public override string ToString()
    {
        return string.Format("StageEnemyInfo : {0}m {1} {2}", m_distance, m_name, m_patternLevel);
    }

    private bool m_wave;
    private float m_interval;
    private float m_speed;
    private int m_fruitInterval;

    private string[] m_name = new string[5];
    /// <summary>
    /// Starts at 1, but Init always overwrites it, because GetValue must assign its out argument.
    /// </summary>
    private int m_patternLevel = 1;
}

public class StageBombCountInfo : StageInfoBase
{
    public int[] Count { get { return m_count; } }

    public int[] Prob { get { return m_prob; } }

    public StageBombCountInfo()
    {
    }

    /// <summary>
    /// count and prob are comma-separated integer lists whose lengths are compared below. For
    /// example, count "1,2,3" with prob "50,30,20" gives Count [1,2,3] and Prob [50,30,20], and
    /// each array's length follows its own list.
    /// </summary>
    public void Init(XmlNode node)
    {
        int distance = (int)0;
        if (HelpXml.GetValue(node, "distance", out distance) == false)
        {
        }
        m_distance.Data = distance;

        string count;
        if (HelpXml.GetValue(node, "count", out count) == false)
        {
        }

        string[] c = count.Split(',');
        m_count = new int[c.Length];
        for (int i = 0; i < c.Length; i++)
        {
            m_count[i] = c[i].ToInt();
        }

        string prob;
        if (HelpXml.GetValue(node, "prob", out prob) == false)
        {
        }

        // total sums the prob entries for the comparison with 100 below; in the example it is
        // 50+30+20 = 100.
        int total = 0;
        string[] p = prob.Split(',');
        m_prob = new int[p.Length];
        for (int i = 0; i < p.Length; i++)
        {
            m_prob[i] = p[i].ToInt();
            total += m_prob[i];
        }

        if (total != 100)
        {
        }

        if (m_count.Length != m_prob.Length)
        {
        }
    }

    private int[] m_count;
    private int[] m_prob;
}

public class StageMeteorInfo : StageInfoBase
{
    public int Count { get { return m_count; } }
    public int Interval { get { return m_interval; } }
    public int Speed { get { return m_speed; } }

    public StageMeteorInfo()
    {
    }

    /// <summary>
    /// Reads distance, then the count, interval and speed as integers straight into the fields.
    /// </summary>
    public void Init(XmlNode node)
    {
        // 距離
        int distance = (int)0;
        if (HelpXml.GetValue(node, "distance", out distance) == false)
        {
        }
        m_distance.Data = distance;

        //隕石数
        if (HelpXml.GetValue(node, "count", out m_count) == false)
        {
        }

        //インターバル
        if (HelpXml.GetValue(node, "interval", out m_interval) == false)
        {
        }

        //速度
        if (HelpXml.GetValue(node, "speed", out m_speed) == false)
        {
        }
    }

    public override string ToString()
    {
        return string.Format("StageBoxInfo : {0}m {1} {2}", m_distance, m_count, m_interval);
    }

    private int m_count;
    private int m_interval;
    private int m_speed;
}

/// <summary>
/// Holds the parsed lists for one stage XML, whose resource path is given to the constructor. The
/// getters return the live lists, so changes made by callers persist.
/// </summary>
public class ResourceStageInfo
{
    public List<StageInfo> StageInfo { get { return m_stageInfo; } }
    public List<StageBoxInfo> StageBoxInfo { get { return m_stageBoxInfo; } }
    public List<StageMissileBoxInfo> StageMissileBoxInfo { get { return m_stageMissileBoxInfo; } }
    public List<StageSpecialEnemyInfo> StageSpecialEnemyInfo { get { return m_stageSpecialEnemyInfo; } }
    public List<StageItemInfo> StageItemInfo { get { return m_stageItemInfo; } }
    public List<StageEnemyInfo> StageEnemyInfo { get { return m_stageEnemyInfo; } }
    public List<StageBombCountInfo> StageBombCountInfo { get { return m_stageBombCountInfo; } }
    public List<StageMeteorInfo> StageMeteorInfo { get { return m_stageMeteorInfo; } }

    public ResourceStageInfo(string xmlPath)
    {
        m_xmlPath = xmlPath;
    }

    /// <summary>
    /// Each section below selects one element name under stageinfo, creates the matching record for
    /// each node in document order, appends it, and then sorts that list by distance.
    /// </summary>
    public void Load()
    {
        if (m_isLoad == true)
        {
            return;
        }

        XmlDocument doc = HelpXml.LoadInResource(m_xmlPath);

        // 障害物石情報
        XmlNodeList nodeStageInfoList = doc.SelectNodes("stageinfo/stage");
        foreach (XmlNode node in nodeStageInfoList)
        {
            StageInfo info = new StageInfo();
            info.Init(node);
            m_stageInfo.Add(info);
        }
        // List.Sort is not stable, so records that share a distance may not keep their XML order.
        m_stageInfo.Sort(Sort);

        // 箱情報
        XmlNodeList nodeStageBoxInfoList = doc.SelectNodes("stageinfo/box");
        foreach (XmlNode node in nodeStageBoxInfoList)
        {
            StageBoxInfo info = new StageBoxInfo();
            info.Init(node);
            m_stageBoxInfo.Add(info);
        }
        m_stageBoxInfo.Sort(Sort);

        // ミサイル箱情報
        XmlNodeList nodeStageMissileBoxInfo = doc.SelectNodes("stageinfo/missilebox");
        foreach (XmlNode node in nodeStageMissileBoxInfo)
        {
            StageMissileBoxInfo info = new StageMissileBoxInfo();
            info.Init(node);
            m_stageMissileBoxInfo.Add(info);
        }
        m_stageMissileBoxInfo.Sort(Sort);

        // 敵特別情報
        XmlNodeList nodeStageSpecialEnemyInfoList = doc.SelectNodes("stageinfo/specialenemy");
        foreach (XmlNode node in nodeStageSpecialEnemyInfoList)
        {
            StageSpecialEnemyInfo info = new StageSpecialEnemyInfo();
            info.Init(node);
            m_stageSpecialEnemyInfo.Add(info);
        }
        m_stageSpecialEnemyInfo.Sort(Sort);

        // アイテム情報
        XmlNodeList nodeStageItemInfoList = doc.SelectNodes("stageinfo/item");
        foreach (XmlNode node in nodeStageItemInfoList)
        {
            StageItemInfo info = new StageItemInfo();
            info.Init(node);
            m_stageItemInfo.Add(info);
        }
        m_stageItemInfo.Sort(Sort);

        // 敵情報
        XmlNodeList nodeStageEnemyInfoList = doc.SelectNodes("stageinfo/enemy");
        foreach (XmlNode node in nodeStageEnemyInfoList)
        {
            StageEnemyInfo info = new StageEnemyInfo();
            info.Init(node);
            m_stageEnemyInfo.Add(info);
        }
        m_stageEnemyInfo.Sort(Sort);

        // ボム情報
        XmlNodeList nodeStageBompCountInfoList = doc.SelectNodes("stageinfo/bomb");
        // Unlike the other sections, this list is not sorted afterwards, so bomb entries keep
        // their document order.
        foreach (XmlNode node in nodeStageBompCountInfoList)
        {
            StageBombCountInfo info = new StageBombCountInfo();
            info.Init(node);
            m_stageBombCountInfo.Add(info);
        }

        // 隕石情報
        XmlNodeList nodeStageMeteorInfoList = doc.SelectNodes("stageinfo/meteor");
        foreach (XmlNode node in nodeStageMeteorInfoList)
        {
            StageMeteorInfo info = new StageMeteorInfo();
            info.Init(node);
            m_stageMeteorInfo.Add(info);
        }
        m_stageMeteorInfo.Sort(Sort);

        // Set only after every section has been read; later calls then return without reading the
        // file again.
        m_isLoad = true;
    }

    /// <summary>
    /// Orders records by ascending Distance. For example, 100 against 250 returns -1, 250 against
    /// 100 returns 1, and equal distances return 0.
    /// </summary>
    private static int Sort(StageInfoBase info1, StageInfoBase info2)
    {
        if (info1.Distance > info2.Distance)
        {
            return 1;
        }
        if (info1.Distance < info2.Distance)
        {
            return -1;
        }
        return 0;
    }

    private bool m_isLoad;
    private string m_xmlPath;

    private List<StageInfo> m_stageInfo = new List<StageInfo>();
    private List<StageBoxInfo> m_stageBoxInfo = new List<StageBoxInfo>();
    private List<StageMissileBoxInfo> m_stageMissileBoxInfo = new List<StageMissileBoxInfo>();
    private List<StageSpecialEnemyInfo> m_stageSpecialEnemyInfo = new List<StageSpecialEnemyInfo>();
    private List<StageItemInfo> m_stageItemInfo = new List<StageItemInfo>();
    private List<StageEnemyInfo> m_stageEnemyInfo = new List<StageEnemyInfo>();
    private List<StageBombCountInfo> m_stageBombCountInfo = new List<StageBombCountInfo>();
    private List<StageMeteorInfo> m_stageMeteorInfo = new List<StageMeteorInfo>();
}
