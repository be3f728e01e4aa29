/*
 * A lazily created singleton owns one loader object per kind of game data table and fills each one
 * on request through Load. The rest of the game reads those tables through its lookup methods. A
 * resource path is looked up first among asset bundles registered with AddAssetBundleList, and
 * falls back to Resources.Load otherwise. Stage queries go through the StageInfo property, which
 * picks the rush-mode table or the normal one from PlayerInfo on every call, so the same distance
 * can give different answers when that flag changes. Lookups only see tables that a caller has
 * already loaded with Load.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using System.Xml;
public class ResourceManager {

	/// <summary>
	/// Selects the table that Load fills. Every member before kMax has a case in Load. kMax has
	/// none, so Load(kMax) does nothing.
	/// </summary>
	public enum ResourceType {
		kGameItemInfo = 0,
		kStageInfo,
		kStageInfoRushMode,
		kEnemyInfo,
		kEnemyGameItemInfo,
		kBonusBoxInfo,
		kBoxInfo,
		kEffectInfo,
		kSkillMissileInfo,
		kStringInfo,
		kPopupInfo,
		kSlotInfo,
		kMissionInfo,
		kDailyRankRewardInfo,
		kIconInfo,
		kCharacterInfo,
		kPetInfo,
		kCapeInfo,
		kDecoInfo,
		kMax
	};
	
	private ResourceGameItemInfo m_gameItem = new ResourceGameItemInfo();
	private ResourceEnemyGameItemInfo m_enemyGameItem = new ResourceEnemyGameItemInfo();
	private ResourceEnemyInfo m_enemy = new ResourceEnemyInfo();
	/// <summary>
	/// The two stage tables are built the same way and differ only in the resource path. The
	/// StageInfo property chooses between them on each call.
	/// </summary>
	private ResourceStageInfo m_stageInfo = new ResourceStageInfo("Xml/StageInfo");
	private ResourceStageInfo m_stageInfoRushMode = new ResourceStageInfo("Xml/StageInfo_RushMode");
	private ResourceBonusBoxInfo m_bonusBoxInfo = new ResourceBonusBoxInfo();
	private ResourceBoxInfo m_boxInfo = new ResourceBoxInfo();
	private ResourceEffectInfo m_effectInfo = new ResourceEffectInfo();
	private ResourceStringInfo m_stringInfo = new ResourceStringInfo();
	private ResourcePopupInfo m_popupInfo = new ResourcePopupInfo();
	private ResourceSlotInfo m_slotInfo = new ResourceSlotInfo();
	private ResourceMissionInfo m_missionInfo = new ResourceMissionInfo();
	private ResourceDailyRankRewardInfo m_dailyRankRewardInfo = new ResourceDailyRankRewardInfo();
	private ResourceIconInfo m_iconInfo = new ResourceIconInfo();
	private ResourceCharacterInfo m_characterInfo = new ResourceCharacterInfo();
	private ResourcePetInfo m_petInfo = new ResourcePetInfo();
	private ResourceCapeInfo m_capeInfo = new ResourceCapeInfo();
	private ResourceDecoInfo m_decoInfo = new ResourceDecoInfo();
	
	private ResourceSkillMissileInfo m_skillMissileInfo = new ResourceSkillMissileInfo();
	
	/// <summary>
	/// One registered bundle. Only assetBundle is read in this class; url and version are stored
	/// and never read here.
	/// </summary>
	class AssetBundleInfo {
		public string url;
		public int version;
		public AssetBundle assetBundle;
	}
	
	/// <summary>
	/// Keyed by the same path that LoadResource receives, so a registered bundle takes the place of
	/// the Resources asset with that path.
	/// </summary>
	private Dictionary<string, AssetBundleInfo> m_assetBundleList = new Dictionary<string, AssetBundleInfo>();
	
	private ResourceManager() {}
	static private ResourceManager m_Instance = null;
	
	/// <summary>
	/// Creates the instance on first access. Nothing here clears it, so every caller shares the
	/// same tables and bundle list.
	/// </summary>
	static public ResourceManager Instance {
		get {
			if(m_Instance == null) {
				m_Instance = new ResourceManager();
			}
			
			return m_Instance;
		}
	}
	
	private Sprite m_profileDefault = null;
	/// <summary>
	/// The sprite is loaded once and cached. If the load gives null (not found, or not a Sprite),
	/// the field stays null and the load is tried again on the next access.
	/// </summary>
	public Sprite ProfileDefault {
		get {
			if(m_profileDefault == null) {
				m_profileDefault = Instance.LoadResource("Atlases/Friend/iconDefault", typeof(Sprite)) as Sprite;
			}
			return m_profileDefault;
		}
	}
	
	
	/// <summary>
	/// Unload(true) also destroys objects already loaded from each bundle. After Clear,
	/// LoadResource falls back to Resources for those paths.
	/// </summary>
	public void UnloadAssetBundles()
	{
		foreach(var asset in m_assetBundleList) {
			asset.Value.assetBundle.Unload(true);
		}
		m_assetBundleList.Clear();
	}
	
	/// <summary>
	/// Registering a path that is already present overwrites its fields in place. The previous
	/// AssetBundle reference is replaced here but not unloaded here.
	/// </summary>
	public void AddAssetBundleList(string path, string url, int version, AssetBundle assetBundle)
	{
		if(m_assetBundleList.ContainsKey(path)) {
			m_assetBundleList[path].url = url;
			m_assetBundleList[path].version = version;
			m_assetBundleList[path].assetBundle = assetBundle;
		} else {
			AssetBundleInfo info = new AssetBundleInfo();
			info.url = url;
			info.version = version;
			info.assetBundle = assetBundle;
			m_assetBundleList.Add(path, info);
		}
	}
	
	public int GetAssetBundleListCount()
	{
		return m_assetBundleList.Count;
	}
	
	/// <summary>
	/// A bundle hit returns mainAsset and ignores systemTypeInstance. Callers cast with "as", so a
	/// type mismatch reaches them as null, as does a missing Resources asset.
	/// </summary>
	public UnityEngine.Object LoadResource(string path, System.Type systemTypeInstance) {
		if(m_assetBundleList.ContainsKey(path)) {
			AssetBundleInfo info = m_assetBundleList[path];
			return info.assetBundle.mainAsset;
		}
		
		return Resources.Load(path, systemTypeInstance);
	}
	
	public void ReloadStringInfo() {
		m_stringInfo.Reset();
		
		Load(ResourceType.kStringInfo);
	}
	
	/// <summary>
	/// Tables are never loaded by the getters themselves. A caller must call Load for a type before
	/// the matching lookups return anything from it.
	/// </summary>
	public void Load(ResourceType type) {
		switch(type) {
		case ResourceType.kGameItemInfo:
			m_gameItem.Load();
			break;
		case ResourceType.kEnemyInfo:
			m_enemy.Load();
			break;
		case ResourceType.kEnemyGameItemInfo:
			m_enemyGameItem.Load();
			break;
		case ResourceType.kStageInfo:
			m_stageInfo.Load();
			break;
		case ResourceType.kStageInfoRushMode:
			m_stageInfoRushMode.Load();
			break;
		case ResourceType.kBonusBoxInfo:
			m_bonusBoxInfo.Load();
			break;
		case ResourceType.kBoxInfo:
			m_boxInfo.Load();
			break;
		case ResourceType.kEffectInfo:
			m_effectInfo.Load();
			break;
		case ResourceType.kStringInfo:
			m_stringInfo.Load();
			break;
		case ResourceType.kPopupInfo:
			m_popupInfo.Load();
			break;
		case ResourceType.kSlotInfo:
			m_slotInfo.Load();
			break;
		case ResourceType.kIconInfo:
			m_iconInfo.Load();
			break;
		case ResourceType.kCharacterInfo:
			m_characterInfo.Load();
			break;
		case ResourceType.kPetInfo:
			m_petInfo.Load();
			break;
		case ResourceType.kCapeInfo:
			m_capeInfo.Load();
			break;
		case ResourceType.kDecoInfo:
			m_decoInfo.Load();
			break;
		case ResourceType.kSkillMissileInfo:
			m_skillMissileInfo.Load();
			break;
		case ResourceType.kMissionInfo:
			m_missionInfo.Load();
			break;
		case ResourceType.kDailyRankRewardInfo:
			m_dailyRankRewardInfo.Load();
			break;
		}
	}
	
	// GameItemInfo
	public ResourceGameItemInfo GameItemInfo {get{return m_gameItem;}}
	/// <summary>
	/// Read again on every access, so callers that cache the result keep the table that was active
	/// at that moment.
	/// </summary>
	public ResourceStageInfo StageInfo {
		get {
			if(PlayerInfo.Instance.RushMode) {
				return m_stageInfoRushMode;
			}
			return m_stageInfo;
		}
	}
	
	/// <summary>
	/// Gives null for an unknown name instead of indexing the table.
	/// </summary>
	public GameItemInfo GetGameItemInfo(string name) {
		if(m_gameItem.Data.ContainsKey(name) == false) {
			return null;
		}
		
		return m_gameItem.Data[name];
	}
	
	public GameItemInfo GetGameItemInfo(Const.GameItemCategory category, int index) {
		return m_gameItem.GetByCategory(category, index);
	}
	
	public int GetGameItemInfoCount(Const.GameItemCategory category) {
		return m_gameItem.GetCount(category);
	}

	public void ReloadGameItemDropProb() {
		m_gameItem.ReloadDropProb();
	}
	public void ResetGameItemProb(string itemName, int prob) {
		m_gameItem.ResetGameItemProb(itemName, prob);
	}
	
	// EnemyInfo
	public EnemyInfo GetEnemyInfo(string name) {
		// Indexes Data with no presence check, unlike most name lookups in this class, so an
		// unknown name is not turned into null here.
		return m_enemy.Data[name];
	}
	
	public EnemyInfo GetEnemyInfo(Const.EnemyCategory category, int index) {
		return m_enemy.GetByCategory(category, index);
	}
	
	public bool HasEnemyGameItemInfo(string enemyName) {
		return m_enemyGameItem.HasEnemyGameItemInfo(enemyName);
	}
	
	public string GetRandomEnemyGameItem(string enemyName, int distance, int addProbPercent) {
		return m_enemyGameItem.GetRandomGameItem(enemyName, distance, addProbPercent);
	}
	
	/// <summary>
	/// Matches the window from Distance up to Distance+100, end excluded. The loop keeps the last
	/// match, so overlapping windows resolve to the later entry. With entries at 0 and 100,
	/// distance 150 gives the second entry and 250 gives null; with entries at 0 and 50, distance
	/// 60 matches both and gives the second.
	/// </summary>
	public StageInfo GetStageInfo(int distance) {
		List<StageInfo> stageInfos = StageInfo.StageInfo;
		
		int index = -1;
		
		for(int i = 0; i < stageInfos.Count; i++) {
			if(distance >= stageInfos[i].Distance && distance < stageInfos[i].Distance+100) {
				index = i;
			}
		}
		
		if(index == -1) {
			return null;
		}
		
		return stageInfos[index];
	}
	
	public List<StageInfo> GetStageInfoList() {
		return StageInfo.StageInfo;
	}
	
	/// <summary>
	/// Uses the same 100-wide window and last-match rule as GetStageInfo.
	/// </summary>
	public StageBoxInfo GetStageBoxInfo(int distance) {
		List<StageBoxInfo> stageInfos = StageInfo.StageBoxInfo;
		
		int index = -1;
		
		for(int i = 0; i < stageInfos.Count; i++) {
			if(distance >= stageInfos[i].Distance && distance < stageInfos[i].Distance+100) {
				index = i;
			}
		}
		
		if(index == -1) {
			return null;
		}
		
		return stageInfos[index];
	}
	
	/// <summary>
	/// index counts only entries of the given category, in list order. With categories A, B, A, a
	/// request for (A, 1) returns the third entry. An index past the last match, or a negative one,
	/// gives null.
	/// </summary>
	public StageBoxInfo GetStageBoxInfo(Const.BoxCategory category, int index) {
		List<StageBoxInfo> stageInfos = StageInfo.StageBoxInfo;
		
		int selIndex = 0;
		
		for(int i = 0; i < stageInfos.Count; i++) {
			if(category == stageInfos[i].Category) {
				if(selIndex == index) {
					return stageInfos[i];
				}
				
				selIndex++;
			}
		}
		

		return null;
	}
	
	/// <summary>
	/// There is no upper bound here: the last entry whose Distance is at or below the given
	/// distance wins. With thresholds 0, 500 and 1000, distance 700 gives the 500 entry. A distance
	/// below every threshold gives null. The result is the latest threshold passed only if the list
	/// is in ascending order.
	/// </summary>
	public StageMissileBoxInfo GetStageMissileBoxInfo(int distance) {
		List<StageMissileBoxInfo> stageInfos = StageInfo.StageMissileBoxInfo;
		
		int index = -1;
		
		for(int i = 0; i < stageInfos.Count; i++) {
			if(distance >= stageInfos[i].Distance) {
				index = i;
			}
		}
		
		if(index == -1) {
			return null;
		}
		
		return stageInfos[index];
	}
	
	/// <summary>
	/// Uses the same last-threshold rule as GetStageMissileBoxInfo.
	/// </summary>
	public StageSpecialEnemyInfo GetStageSpecialEnemyInfo(int distance) {
		List<StageSpecialEnemyInfo> stageInfos = StageInfo.StageSpecialEnemyInfo;
		
		int index = -1;
		
		for(int i = 0; i < stageInfos.Count; i++) {
			if(distance >= stageInfos[i].Distance) {
				index = i;
			}
		}
		
		if(index == -1) {
			return null;
		}
		
		return stageInfos[index];
	}
	
	/// <summary>
	/// Uses the same last-threshold rule as GetStageMissileBoxInfo.
	/// </summary>
	public StageItemInfo GetStageItemInfo(int distance) {
		List<StageItemInfo> stageInfos = StageInfo.StageItemInfo;
		
		int index = -1;
		
		for(int i = 0; i < stageInfos.Count; i++) {
			if(distance >= stageInfos[i].Distance) {
				index = i;
			}
		}
		
		if(index == -1) {
			return null;
		}
		
		return stageInfos[index];
	}
	
	/// <summary>
	/// Uses the same last-threshold rule as GetStageMissileBoxInfo.
	/// </summary>
	public StageEnemyInfo GetStageEnemyInfo(int distance) {
		List<StageEnemyInfo> stageInfos = StageInfo.StageEnemyInfo;
		
		int index = -1;
		
		for(int i = 0; i < stageInfos.Count; i++) {
			if(distance >= stageInfos[i].Distance) {
				index = i;
			}
		}
		
		if(index == -1) {
			return null;
		}
		
		return stageInfos[index];
	}
	
	/// <summary>
	/// Uses the same last-threshold rule as GetStageMissileBoxInfo.
	/// </summary>
	public StageBombCountInfo GetStageBombCountInfo(int distance) {
		List<StageBombCountInfo> stageInfos = StageInfo.StageBombCountInfo;
		
		int index = -1;
		
		for(int i = 0; i < stageInfos.Count; i++) {
			if(distance >= stageInfos[i].Distance) {
				index = i;
			}
		}
		
		if(index == -1) {
			return null;
		}
		
		return stageInfos[index];
	}
	
	/// <summary>
	/// Uses the same last-threshold rule as GetStageMissileBoxInfo.
	/// </summary>
	public StageMeteorInfo GetStageMeteorInfo(int distance) {
		List<StageMeteorInfo> stageInfos = StageInfo.StageMeteorInfo;
		
		int index = -1;
		
		for(int i = 0; i < stageInfos.Count; i++) {
			if(distance >= stageInfos[i].Distance) {
				index = i;
			}
		}
		
		if(index == -1) {
			return null;
		}
		
		return stageInfos[index];
	}

	public BonusBoxInfo GetBonusBoxInfo(int index) {
		// Indexes Data directly, so callers should keep index below GetBonusBoxInfoCount().
		return m_bonusBoxInfo.Data[index];
	}
	
	public int GetBonusBoxInfoCount() {
		return m_bonusBoxInfo.Data.Count;
	}
	
	public BoxInfo GetBoxInfo(string name) {
		if(m_boxInfo.Data.ContainsKey(name)) {
			return m_boxInfo.Data[name];
		}
		
		return null;
	}
	
	public BoxInfo GetBoxInfo(Const.BoxCategory category, int index) {
		return m_boxInfo.GetByCategory(category, index);
	}
	
	// EffectInfo
	public EffectInfo GetEffectInfo(string name) {
		if(m_effectInfo.Data.ContainsKey(name) == false) {
			return null;
		}
		
		return m_effectInfo.Data[name];
	}
	
	public List<EffectInfo> GetEffectInfo(Const.EffectCategory category) {
		return m_effectInfo.GetByCategory(category);
	}
	
	// PopupInfo
	public PopupInfo GetPopupInfo(string name) {
		if(m_popupInfo.Data.ContainsKey(name) == false) {
			return null;
		}
		
		return m_popupInfo.Data[name];
	}
	
	// SlotInfo
	private SlotInfo GetSlotInfo(string name) {
		if(m_slotInfo.Data.ContainsKey(name) == false) {
			return null;
		}
		
		return m_slotInfo.Data[name];
	}
	
	public GameObject GetSlotPrefab(string name) {
		// Gives null when the slot name is unknown or the slot has no path. Otherwise the prefab
		// goes through LoadResource, so a registered bundle with that path takes precedence.
		SlotInfo slotInfo = Instance.GetSlotInfo(name);
		if(slotInfo == null) {
			return null;
		}
		string path = slotInfo.Path;
		if(path == null) {
			return null;
		}
		
		return Instance.LoadResource(path, typeof(GameObject)) as GameObject;
	}
	
	// StringInfo
	public string GetString(string key) {
		// Gives the key itself when it is missing, so a missing entry shows up as its raw key.
		// HasString tells the two cases apart.
		if(m_stringInfo.Data.ContainsKey(key)) {
			return m_stringInfo.Data[key];
		}
		return key;
	}
	
	public bool HasString(string key) {
		if (m_stringInfo.Data.ContainsKey (key)) {
			return true;
		}
		return false;
	}
	
	// IconInfo
	public IconInfo GetIconInfo(Const.ItemCategory category, int itemId) {
		return m_iconInfo.GetIconInfo(category, itemId);
	}
	
	// CharacterInfo
	public CharInfo GetCharacterInfo(int characterSN) {
		if(m_characterInfo.Data.ContainsKey(characterSN) == false) {
			return null;
		}
		
		return m_characterInfo.Data[characterSN];
	}
	
	public int GetCharacterInfoCount() {
		return m_characterInfo.Data.Count;
	}
	
	public Dictionary<int, CharInfo> GetCharacterInfoAll() {
		// ShopUnlockManager.Init iterates this to find characters that are locked behind a
		// mission.
		return m_characterInfo.Data;
	}
	
	// pet
	public PetInfo GetPetInfo(int petId) {
		if(m_petInfo.Data.ContainsKey(petId) == false) {
			return null;
		}
		
		return m_petInfo.Data[petId];
	}
	
	// cape
	public CapeInfo GetCapeInfo(int capeId) {
		if(m_capeInfo.Data.ContainsKey(capeId) == false) {
			return null;
		}
		
		return m_capeInfo.Data[capeId];
	}
	
	// deco
	public DecoInfo GetDecoInfo(int decoId) {
		if(m_decoInfo.Data.ContainsKey(decoId) == false) {
			return null;
		}
		
		return m_decoInfo.Data[decoId];
	}
	
	// SkillMissileInfo
	public SkillMissileInfo GetSkillMissileInfo(string name) {
		if(m_skillMissileInfo.Data.ContainsKey(name) == false) {
			return null;
		}
		
		return m_skillMissileInfo.Data[name];
	}
	
	// Mission info
	public MissionInfo GetMissionInfo(int id) {
		return m_missionInfo.GetInfo(id);
	}
	public MissionContent GetMissionContent(int id, int index) {
		return m_missionInfo.GetContent (id, index);
	}
	
	public DailyRankReward GetDailyRankReward(int rankId) {
		if(m_dailyRankRewardInfo.Data.ContainsKey(rankId) == false) {
			return null;
		}
		
		return m_dailyRankRewardInfo.Data[rankId];
	}

	// loading tip
	int m_loadingTipCount = 0;
	/// <summary>
	/// m_loadingTipCount caches the parsed "tipcount" string after its first successful read.
	/// ReloadStringInfo does not reset it.
	/// </summary>
	int m_loadingTipIndex = 0;
	public string GetLoadingTip(){
		
		// While "tipcount" is missing, each call returns empty and tries again on the next call.
		if(m_loadingTipCount == 0) {
			if(HasString ("tipcount")) {
				m_loadingTipCount = GetString ("tipcount").ToInt ();
			} else {
				return string.Empty;
			}
		}
		
		// The int overload of Random.Range excludes its maximum, so a tipcount of 5 picks one of
		// tip0 to tip4.
		m_loadingTipIndex = Random.Range (0, m_loadingTipCount);
		
		if (HasString("tip"+m_loadingTipIndex)) {
			string tip = GetString ("tip"+m_loadingTipIndex);; 
			return tip;
		}
		return string.Empty;
	}
}
