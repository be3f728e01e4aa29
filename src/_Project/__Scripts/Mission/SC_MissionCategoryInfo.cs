/// <summary>
/// A lazily created singleton factory that maps a mission category to its MissionCategoryData
/// subclass. The three event categories share MissionCategoryEvent, and the one-chance shop and
/// unknown categories get the base class. Release drops the instance so the next access builds a
/// new one.
/// </summary>
public class MissionCategoryInfo {
    private MissionCategoryInfo() {}

    private static MissionCategoryInfo m_Instance = null;

    public static MissionCategoryInfo Instance {
        get {
            if (m_Instance == null) {
                m_Instance = new MissionCategoryInfo();
            }
            return m_Instance;
        }
    }

    public static void Release() {
        m_Instance = null;
    }

    public MissionCategoryData CreateMissionCategoryData(Const.MissionCategory category) {
        switch (category) {
        case Const.MissionCategory.kGoogleEventQuest: return new MissionCategoryGoogleEventQuest();
        case Const.MissionCategory.kOneChanceShop: return new MissionCategoryData();
        case Const.MissionCategory.kAchievement: return new MissionCategoryAchievement();
        case Const.MissionCategory.kEvent_WebURL: 
        case Const.MissionCategory.kEvent_TryGamePoint: 
        case Const.MissionCategory.kEvent_CollectItem: return new MissionCategoryEvent();
        default: break;
        }
        return new MissionCategoryData();
    }
}
