using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using UnityEngine;
using Xunit;

// The data tables as the scripts read them: ResourceManager loads each ResourceType from Resources/Xml, and the
// lookups the scenes call find their rows there.
public class ResourceTests
{
	static ResourceManager Rm { get { return ResourceManager.Instance; } }

	public ResourceTests()
	{
		World.NewGame();	// the main scene: ExLocalization picks the language whose string table kStringInfo reads
		// xUnit builds the class anew for each test, so each test starts from a new game with
		// every table below kMax loaded.
		for (ResourceManager.ResourceType t = 0; t < ResourceManager.ResourceType.kMax; t++) Rm.Load(t);
	}

	[Fact]
	public void EveryTableLoadsAndHoldsTheRowsTheScriptsLookUp()
	{
		// a stage's enemies, items, special enemies and boxes, in both stage tables, are rows of their own tables
		foreach (bool rush in new[] { false, true }) {
			// RushMode switches the stage table that the StageInfo lookups read.
			PlayerInfo.Instance.RushMode = rush;
			Assert.NotEmpty(Rm.StageInfo.StageEnemyInfo);
			foreach (StageEnemyInfo s in Rm.StageInfo.StageEnemyInfo)
				foreach (string name in s.Name) Assert.Equal(name, Rm.GetEnemyInfo(name).Name);
			foreach (StageSpecialEnemyInfo s in Rm.StageInfo.StageSpecialEnemyInfo) Assert.NotNull(Rm.GetEnemyInfo(s.Name));
			foreach (StageItemInfo s in Rm.StageInfo.StageItemInfo) Assert.NotNull(Rm.GetGameItemInfo(s.Name));
			// Boxes are matched by category only, so each category the stage table names needs a
			// first row (index 0).
			foreach (StageBoxInfo s in Rm.StageInfo.StageBoxInfo) Assert.NotNull(Rm.GetBoxInfo(s.Category, 0));
		}
		// Back to the normal table for the lookups below.
		PlayerInfo.Instance.RushMode = false;
		Assert.Equal("enemy01", ((GameObject)Rm.GetEnemyInfo("enemy01").Prefab).GetComponent<Enemy>().Name);
		Assert.Equal("enemyBomb", Rm.GetEnemyInfo(Const.EnemyCategory.kBomb, 0).Name);
		Assert.Equal("enemyPunch", Rm.GetEnemyInfo(Const.EnemyCategory.kNormal, 1).Name);
		// ObjectName is the row's Name after "EnemyInfo_": enemyBomb gives EnemyInfo_enemyBomb.
		Assert.Equal("EnemyInfo_enemyBomb", Rm.GetEnemyInfo(Const.EnemyCategory.kBomb, 0).ObjectName);

		// what is dropped: bonus boxes and enemies name game items; fruits by index; effects, boxes, skill missiles by name
		for (int i = 0; i < Rm.GetBonusBoxInfoCount(); i++)
			foreach (string name in Rm.GetBonusBoxInfo(i).Name) Assert.NotNull(Rm.GetGameItemInfo(name));
		// Only one draw is made, so enemyUfo's drop at distance 0 must be certain. The result
		// carries the "GameItemInfo_" prefix.
		Assert.Equal("GameItemInfo_point4", Rm.GetRandomEnemyGameItem("enemyUfo", 0, 0));
		GameItemInfo fruit = Rm.GetGameItemInfo(Const.GameItemCategory.kFruit, 6);
		// Fruit indexes count from 0 and names from 1: index 6 is fruit7, and index 7 has no row.
		Assert.Equal("fruit7", fruit.Name);
		Assert.Equal(Const.GameItemCategory.kFruit, ((GameObject)fruit.Prefab).GetComponent<Item>().Category);
		Assert.Equal(3, Rm.GetEffectInfo(Const.EffectCategory.kPlayerEatItem).Count);
		Assert.Equal("gold", ((GameObject)Rm.GetEffectInfo("player_eat_gold").Prefab).GetComponent<EffectObject>().Param);
		Assert.Equal("missileBox", ((GameObject)Rm.GetBoxInfo("missileBox").Prefab).GetComponent<Box>().Name);
		Assert.Equal("friendBox", Rm.GetBoxInfo(Const.BoxCategory.kFriendBox, 0).Name);
		Assert.NotNull(Rm.GetBoxInfo("cloud"));
		Assert.NotNull(Rm.GetSkillMissileInfo("LaserBeam").Prefab);

		// a character's skill, named from the string table at its level; its pets; a pet's prefab knows its pet
		CharInfo momo = Rm.GetCharacterInfo(1);
		Assert.Equal(Const.CharacterSkillType.kTripleShot, momo.CharacterSkillType);
		Assert.Equal("Triple Shot Lv.2 (5.5s)", momo.GetSkillName(2));
		foreach (CharInfo c in Rm.GetCharacterInfoAll().Values)
			foreach (CombinationInfo pet in c.CombinationInfoList) Assert.NotNull(Rm.GetPetInfo(pet.ItemId));
		Assert.Equal(2, Rm.GetPetInfo(2).Prefab.GetComponent<Pet>().PetId);
		Assert.Equal("Gold +%", Rm.GetPetInfo(2).GetSkillShortName());
		Assert.Equal(1, Rm.GetCapeInfo(2).PosIndex);
		Assert.NotNull(Rm.GetDecoInfo(3));

		// an icon, a string by key, popups and slots by name, a daily rank reward
		Assert.NotNull(Rm.GetIconInfo(Const.ItemCategory.kBoostItem, 1).IconPrefab);
		// The strings are English, the language the new game starts in here.
		Assert.Equal("Starting...", Rm.GetString("loading_init"));
		Assert.NotNull(Rm.GetPopupInfo("iteminfo").Path);
		Assert.NotNull(Rm.GetSlotPrefab("shopslot_normal"));
		Assert.Equal(3000, Rm.GetDailyRankReward(4).Amount);

		// a mission's contents, its category and event
		MissionContent content = Rm.GetMissionContent(1, 3);
		Assert.Equal(Const.MissionType.kGamePlayCount, content.MissionType);
		Assert.Equal(new[] { 10, 1, 1, 5 }, new[] { content.Param01, content.RewardCategory, content.RewardItemId, content.RewardAmount });
		Assert.Equal("achievement_002_1", content.GamecenterId);
		Assert.Equal(Const.MissionCategory.kEvent_WebURL, Rm.GetMissionInfo(5).Category);
		Assert.True(Rm.GetMissionInfo(3).StepByStep);
		Assert.Equal("event_trygamepoint", Rm.GetMissionInfo(3).MissionEvent.PopupName);
	}

	[Fact]
	public void StageLookupsPickTheRowOfTheDistance()
	{
		// a stage (boss) holds from its distance for 100 m
		Assert.True(Rm.GetStageInfo(2500).Boss);
		// A stage row covers [distance, distance + 100): 2500 to 2599 is one row, and 2499 and
		// 2600 have none.
		Assert.Same(Rm.GetStageInfo(2500), Rm.GetStageInfo(2599));
		Assert.Null(Rm.GetStageInfo(2600));
		Assert.Null(Rm.GetStageInfo(2499));
		Assert.False(Rm.GetStageInfo(2000).Boss);
		// Box rows share that 100 m window: 2099 still reads the 2000 row.
		Assert.Equal(2000, Rm.GetStageBoxInfo(2099).Distance);
		Assert.Null(Rm.GetStageBoxInfo(2100));

		// the other rows hold from their distance until the next one
		Assert.Null(Rm.GetStageEnemyInfo(-1));
		// 999 still reads the row before 1000. Past the last row (100000), the last one holds.
		Assert.Equal(4, Rm.GetStageEnemyInfo(999).PatternLevel);
		Assert.Equal(5, Rm.GetStageEnemyInfo(1000).PatternLevel);
		Assert.Equal(9, Rm.GetStageEnemyInfo(100000).PatternLevel);
		Assert.True(Rm.GetStageMissileBoxInfo(3000).MissileMode);
		Assert.Equal(1, Rm.GetStageMeteorInfo(4999).Count);
		Assert.Equal("booster", Rm.GetStageItemInfo(2499).Name);

		// createtype counts the enemies of each kind among the five a row spawns; bombs are counts with chances
		Assert.Equal(new[] { "enemy02", "enemy02", "enemy03", "enemy04", "enemyPunch" }, Rm.GetStageEnemyInfo(6000).Name.OrderBy(n => n));
		Assert.Equal(new[] { "enemy01", "enemy01", "enemy01", "enemy02", "enemy02" }, Rm.GetStageEnemyInfo(1000).Name.OrderBy(n => n));
		StageBombCountInfo bomb = Rm.GetStageBombCountInfo(3000);
		Assert.Equal(new[] { 0, 1, 2 }, bomb.Count);
		// The chances pair with the counts and add up to 100.
		Assert.Equal(new[] { 50, 35, 15 }, bomb.Prob);
	}

	[Fact]
	public void RushModeReadsItsOwnStageTable()
	{
		PlayerInfo.Instance.RushMode = true;
		// The rush table has no boss at 5000 and its own pattern at 8000.
		Assert.Null(Rm.GetStageInfo(5000));
		Assert.Equal(6, Rm.GetStageEnemyInfo(8000).PatternLevel);
		PlayerInfo.Instance.RushMode = false;
		Assert.True(Rm.GetStageInfo(5000).Boss);
		Assert.Equal(9, Rm.GetStageEnemyInfo(8000).PatternLevel);
	}

	[Fact]
	public void ItemTablesAnswerEachLevelAndOnlyTheirLevels()
	{
		CharInfo bolt = Rm.GetCharacterInfo(3);
		// Costs are 500 at level 1, 30000 at level 7, 0 at level 8 (the last level) and -1 past
		// the table.
		Assert.Equal(new[] { 500, 30000, 0, -1 }, new[] { bolt.GetLevelUpCost(1), bolt.GetLevelUpCost(7), bolt.GetLevelUpCost(8), bolt.GetLevelUpCost(9) });
		Assert.Equal(4.5f, bolt.GetSkillParam(2));
		Assert.Equal(17f, bolt.GetSkillGauge(8));
		// Outside the levels the param is 0 and the name is "--".
		Assert.Equal(0f, bolt.GetSkillParam(0));
		Assert.Equal("--", bolt.GetSkillName(9));
		Assert.Equal(new[] { 8, 14 }, new[] { bolt.GetAttack(1), bolt.GetAttack(3) });
		Assert.Equal(new[] { 1, 3 }, bolt.CombinationInfoList.Select(c => c.ItemId));
		Assert.Equal(15f, bolt.CombinationInfoList[1].Param);
		Assert.Equal(Const.AbilitySkillType.kGoldUp, Rm.GetPetInfo(2).SkillType);

		// icons: the head and shop view prefabs only where the row names them; unknown rows are null
		Assert.NotNull(bolt.IconHeadPrefab);
		Assert.Null(Rm.GetPetInfo(1).IconHeadPrefab);
		Assert.NotNull(Rm.GetPetInfo(1).IconShopViewPrefab);
		Assert.Null(Rm.GetIconInfo(Const.ItemCategory.kGold, 99));
		// Characters have no IconInfo row; their icons come from CharInfo.
		Assert.Null(Rm.GetIconInfo(Const.ItemCategory.kCharacter, 1));
		Assert.Null(Rm.GetCharacterInfo(99));
		// Mission 1 has no content at index 6, and there is no mission 99.
		Assert.Null(Rm.GetMissionContent(1, 6));
		Assert.Null(Rm.GetMissionContent(99, 0));
		Assert.Null(Rm.GetGameItemInfo(Const.GameItemCategory.kFruit, 7));
		Assert.Null(Rm.GetEnemyInfo(Const.EnemyCategory.kBomb, 1));
		Assert.Null(Rm.GetSlotPrefab("no_such_slot"));
	}

	[Fact]
	public void EachLanguageHoldsItsOwnTextOfEveryKeyAskedUnknownKeysFallBackAndTipsComeFromTheCountedOnes()
	{
		// An unknown key comes back as itself, so a missing string shows its key.
		Assert.Equal("no_such_key", Rm.GetString("no_such_key"));
		Assert.False(Rm.HasString("no_such_key"));
		string[] tips = { Rm.GetString("tip0"), Rm.GetString("tip1"), Rm.GetString("tip2") };
		// Only tip0 to tip2 are drawn. If they are drawn evenly, 200 draws miss one with odds of
		// about 3·(2/3)^200 ≈ 2e-35.
		var seen = Enumerable.Range(0, 200).Select(i => Rm.GetLoadingTip()).Distinct().OrderBy(s => s);
		Assert.Equal(tips.OrderBy(s => s), seen);

		// each language the popup offers (SetLanguage on closing) loads its file: every key asked, the English text's
		// placeholders, and mostly text of its own
		string[] asked = KeysAsked().Distinct().ToArray();
		var texts = new List<string[]>();
		// texts is indexed by the enum's value, which relies on kKorea being 0.
		for (ExLocalization.Language lang = ExLocalization.Language.kKorea; lang < ExLocalization.Language.kMax; lang++) {
			ExLocalization.Instance.SetLanguage(lang);
			Assert.Equal(lang, ExLocalization.Instance.CurrentLanguage);
			Assert.All(asked, k => Assert.True(Rm.HasString(k), lang + " lacks " + k));
			texts.Add(asked.Select(Rm.GetString).ToArray());
		}
		string[] english = texts[(int)ExLocalization.Language.kEnglish];
		// Placeholders such as {0} or {1:N0} are sorted, so a language may reorder them but not
		// add or drop one.
		Func<string, string> placeholders = s => string.Join(",", Regex.Matches(s, @"\{\d+[^}]*\}").Select(m => m.Value).OrderBy(p => p));
		foreach (string[] other in texts) {
			for (int i = 0; i < asked.Length; i++) Assert.True(placeholders(english[i]) == placeholders(other[i]), asked[i] + ": " + other[i]);
			// Every two languages must differ in more than three quarters of the keys: with 400
			// keys, in at least 301.
			Assert.All(texts.Where(t => t != other), t => Assert.True(t.Where((s, i) => s != other[i]).Count() > asked.Length * 3 / 4));
		}
	}

	// The keys the scripts ask: those their GetString calls name, the few they name elsewhere, the error codes that
	// ResponseFail and the callers show, the platform's error and guide step names, and what the data files name.
	static IEnumerable<string> KeysAsked()
	{
		// Walks up from the test binaries to the first folder holding src.
		string dir = AppContext.BaseDirectory;
		while (!Directory.Exists(Path.Combine(dir, "src"))) dir = Path.GetDirectoryName(dir);
		foreach (string file in Directory.EnumerateFiles(Path.Combine(dir, "src"), "*.cs", SearchOption.AllDirectories))
			foreach (Match m in Regex.Matches(File.ReadAllText(file), @"Instance\.GetString\s*\(\s*""(\w+)""\s*\)")) yield return m.Groups[1].Value;
		string named = "loading_resourceupdate loading_login loading_item_data loading_user_data loading_rank_data loading_end_to_lobby " +
			"BackGroundBonus guide_kCheckTodayFruit_done guide_kHPLevelUpAvailable Gold_Name Cash_Name Heart_Name FruitPoint_Name";
		foreach (string key in named.Split(' ').Concat(Const.kFruitPointAddString).Concat(Enum.GetNames(typeof(DradevoErrorCode)))) yield return key;
		foreach (int code in new[] { -9999, -14, -13, -9, -4, -3, 2, 6, 7, 8, 9, 10, 22, 37, 61, 62, 63, 64, 91 }) yield return "err_errormsg_" + code;
		foreach (GuideManager.GuidePopupType t in Enum.GetValues(typeof(GuideManager.GuidePopupType)))
			if (t != GuideManager.GuidePopupType.kMax && t != GuideManager.GuidePopupType.kCheckLevelUpAvailable) yield return "guide_" + t;
		for (ExLocalization.Language l = ExLocalization.Language.kKorea; l < ExLocalization.Language.kMax; l++) yield return ExLocalization.Instance.GetLanguageStringKey(l);
		// BackGround01 to BackGround12, since {0:00} pads to two digits.
		for (int i = 1; i <= 12; i++) yield return string.Format("BackGround{0:00}", i);
		yield return GameData.kMsgDailyPresent;	// the server's mail texts
		yield return GameData.kMsgReward;

		// items: the rows of the icon and item tables, and every boost item (the random box's results have no icon row)
		foreach (string table in new[] { "IconInfo", "CharacterInfo", "PetInfo", "CapeInfo", "DecoInfo" })
			foreach (XmlNode row in HelpXml.LoadInResource("Xml/" + table).SelectNodes("//info")) {
				Const.ItemCategory c = (Const.ItemCategory)row.GetAttrValue("category").ToInt();
				int id = row.GetAttrValue("sn").ToInt();
				// The key prefix is the category string, the three-digit id and an underscore: id
				// 7 gives kItemCategoryString[c] + "007_".
				string item = string.Format("{0}{1:000}_", Const.kItemCategoryString[(int)c], id);
				// Icon rows carry only a name and a description; the other tables add a skill and
				// a skill description.
				foreach (string part in table == "IconInfo" ? new[] { "Name", "ItemDescription" } : new[] { "Name", "ItemDescription", "Skill", "SkillDescription" })
					yield return item + part;
				if (c == Const.ItemCategory.kPet) yield return item + "SkillShort";
				// Fruit 3 gives ui_todayfruit_fruit_03.
				if (c == Const.ItemCategory.kFruit) yield return string.Format("ui_todayfruit_fruit_{0:00}", id);
			}
		for (Const.BoostItemType b = Const.BoostItemType.kExpUp; b < Const.BoostItemType.kMax; b++) {
			yield return string.Format("BoostItem{0:000}_Name", (int)b);
			yield return string.Format("BoostItem{0:000}_ItemDescription", (int)b);
		}
		foreach (CharInfo ch in Rm.GetCharacterInfoAll().Values) {
			yield return string.Format("shop_char_unlockmission_{0:000}", ch.ItemId);
			foreach (CombinationInfo pet in ch.CombinationInfoList) yield return string.Format("Character{0:000}_Combination_{1:000}", ch.ItemId, pet.ItemId);
		}

		// missions: reward messages, event addresses, achievement names (three steps each), score event steps
		for (int id = 1; Rm.GetMissionInfo(id) != null; id++) {
			MissionInfo mission = Rm.GetMissionInfo(id);
			yield return mission.RewardMessage;
			if (mission.MissionEvent.IsURLEvent) yield return mission.MissionEvent.GetURL();
			foreach (MissionContent content in mission.Content) {
				// Three content steps share one name: indexes 0 to 2 give Achievement001, and 3 to
				// 5 give Achievement002.
				if (mission.Category == Const.MissionCategory.kAchievement) yield return string.Format("Achievement{0:000}_Name", content.Index / 3 + 1);
				if (mission.Category == Const.MissionCategory.kEvent_TryGamePoint) yield return string.Format("ui_event_trygamepoint_mission{0:000}", content.Index);
			}
		}
	}

	[Fact]
	public void DropChancesFollowDistanceBonusCapAndMode()
	{
		// enemy03 drops point1 at 40 %, +150 % makes it sure and -100 % never; enemy04 gains 1 % a km, capped at 100 %
		Assert.All(Drops("enemy03", 0, 150), d => Assert.Equal("GameItemInfo_point1", d));
		Assert.All(Drops("enemy03", 0, -100), d => Assert.Equal("", d));
		Assert.All(Drops("enemy04", 90000, 0), d => Assert.Equal("GameItemInfo_coke", d));
		int half = Drops("enemy04", 190000, -50).Count(d => d != "");
		// At 50 %, 400 draws average 200 with a spread of 10, and 100 to 300 allows ten times that
		// spread.
		Assert.InRange(half, 100, 300);
		// enemy01 drops nothing, whatever the bonus.
		Assert.All(Drops("enemy01", 90000, 150), d => Assert.Equal("", d));

		// the random item draw divides by the sum of the current mode's chances; event items change it until reloaded
		PlayerInfo.Instance.RushMode = true;
		Rm.ReloadGameItemDropProb();
		// Rush mode's chances add up to 96 and the normal mode's to 101.
		Assert.Equal(96, Rm.GameItemInfo.DropItemProbSum);
		PlayerInfo.Instance.RushMode = false;
		Rm.ReloadGameItemDropProb();
		Assert.Equal(101, Rm.GameItemInfo.DropItemProbSum);
		// Setting event1 to 50 adds 50 (101 → 151). Reloading sets event1 back to 0 and the sum
		// back to 101.
		Rm.ResetGameItemProb("event1", 50);
		Assert.Equal(151, Rm.GameItemInfo.DropItemProbSum);
		Rm.ReloadGameItemDropProb();
		Assert.Equal(0, Rm.GetGameItemInfo("event1").DropProb);
		Assert.Equal(101, Rm.GameItemInfo.DropItemProbSum);
	}

	static string[] Drops(string enemy, int distance, int addPercent)
	{
		// 400 draws per call.
		return Enumerable.Range(0, 400).Select(i => Rm.GetRandomEnemyGameItem(enemy, distance, addPercent)).ToArray();
	}
}
