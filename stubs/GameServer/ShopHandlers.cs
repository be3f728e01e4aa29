// Stand-in for the game's servers: the shop pages (product lists, purchases, set items, pet eggs, boost items, the deco
// inventory), the shop unlocks, selecting and deleting owned items, and the upgrades (items, HP and attack levels).
using System;
using System.Collections.Generic;
using System.Xml;

public partial class GameServer
{
	private Random m_random = new Random();

	private void AddShopRoutes()
	{
		m_routes["get_shoplist_all.php"] = ShopListAll;
		m_routes["get_shoplist_gold.php"] = q => Products(GameData.kGoldProducts);
		m_routes["get_shoplist_heart.php"] = q => Products(GameData.kHeartProducts);
		m_routes["get_shoplist_inven.php"] = q => Products(GameData.kInvenProducts);
		m_routes["get_shoplist_cash.php"] = q => { Res r = new Res(ResponseCode.Success); CashProducts(r, r.Root); return r; };
		m_routes["get_shoplist_experience.php"] = ShopListExperience;

		m_routes["purchase_character.php"] = q => PurchaseItem(q, Const.ItemCategory.kCharacter, "characterid");
		m_routes["purchase_pet.php"] = q => PurchaseItem(q, Const.ItemCategory.kPet, "petid");
		m_routes["purchase_cape.php"] = q => PurchaseItem(q, Const.ItemCategory.kCape, "capeid");
		m_routes["purchase_deco.php"] = q => PurchaseItem(q, Const.ItemCategory.kDeco, "decoid");
		m_routes["purchase_petegg.php"] = PurchasePetEgg;
		m_routes["purchase_setitem.php"] = PurchaseSetItem;
		m_routes["purchase_gold.php"] = q => PurchaseWithCash(q, GameData.kGoldProducts, Const.ItemCategory.kGold);
		m_routes["purchase_heart.php"] = q => PurchaseWithCash(q, GameData.kHeartProducts, Const.ItemCategory.kHeart);
		m_routes["purchase_inven.php"] = q => PurchaseWithCash(q, GameData.kInvenProducts, Const.ItemCategory.kDecoInvenExtend);
		m_routes["purchase_boostitem.php"] = PurchaseBoostItem;
		m_routes["req_shopunlock.php"] = ShopUnlock;

		m_routes["select_character.php"] = q => Select(Const.ItemCategory.kCharacter, q.Int("characterId"));
		m_routes["select_pet.php"] = q => Select(Const.ItemCategory.kPet, q.Int("petId"));
		m_routes["select_cape.php"] = q => Select(Const.ItemCategory.kCape, q.Int("capeId"));
		m_routes["select_deco.php"] = q => SelectDeco(q.Int("decoId"), true);
		m_routes["unselect_deco.php"] = q => SelectDeco(q.Int("decoId"), false);
		m_routes["delete_deco.php"] = q => new Res(Account.Items(Const.ItemCategory.kDeco).Remove(q.Int("decoId")) ? ResponseCode.Success : ResponseCode.InvalidID);

		m_routes["upgrade_character.php"] = q => Upgrade(q, Const.ItemCategory.kCharacter, q.Int("characterId"));
		m_routes["upgrade_pet.php"] = q => Upgrade(q, Const.ItemCategory.kPet, q.Int("petId"));
		m_routes["upgrade_cape.php"] = q => Upgrade(q, Const.ItemCategory.kCape, q.Int("capeId"));
		m_routes["upgrade_deco.php"] = q => Upgrade(q, Const.ItemCategory.kDeco, q.Int("decoId"));
		m_routes["req_levelup_hp.php"] = q => LevelUpStat(q, true);
		m_routes["req_levelup_attack.php"] = q => LevelUpStat(q, false);
	}

	private static int[] Row(int[][] table, int itemId)
	{
		return Array.Find(table, row => row[0] == itemId);
	}

	// Account.ShopUnlocks holds category << 32 | itemid.
	private static long UnlockKey(int itemId)
	{
		return (long)Const.ItemCategory.kCharacter << 32 | (uint)itemId;
	}

	private bool Unlocked(int itemId)
	{
		return Account.ShopUnlocks.Contains(UnlockKey(itemId));
	}

	// What an item of the item tables costs here (type 0 gold, 1 cash); false when it is not in the tables.
	private bool Price(Const.ItemCategory category, int itemId, out int price, out int type)
	{
		price = 0;
		type = GameData.kPriceGold;
		DataItem item = Data.GetItem(category, itemId);
		if (item == null)
			return false;
		switch (category) {
		case Const.ItemCategory.kCharacter:
			bool unlocked = item.UnlockMission > 0 && Unlocked(itemId);
			price = unlocked ? GameData.kCharacterUnlockedPrice : GameData.kCharacterPrice;
			type = unlocked ? GameData.kPriceGold : GameData.kPriceCash;
			break;
		case Const.ItemCategory.kPet: price = GameData.kPetPrice; type = GameData.kPriceCash; break;
		case Const.ItemCategory.kCape: price = GameData.kCapePrice; break;
		case Const.ItemCategory.kDeco: price = GameData.kDecoPrice; break;
		}
		return true;
	}

	private int Spend(int price, int type)
	{
		if (type == GameData.kPriceCash) {
			if (Account.Cash < price)
				return ResponseCode.NotEnoughCash;
			Account.Cash -= price;
		}
		else {
			if (Account.Gold < price)
				return ResponseCode.NotEnoughGold;
			Account.Gold -= price;
		}
		return ResponseCode.Success;
	}

	// A child element for each name, value pair.
	private static void Fields(Res r, XmlElement parent, params object[] fields)
	{
		for (int i = 0; i + 1 < fields.Length; i += 2)
			r.Text(parent, (string)fields[i], fields[i + 1]);
	}

	private static void Product(Res r, XmlElement list, params object[] fields)
	{
		Fields(r, r.Text(list, "product", null), fields);
	}

	private Res ShopListAll(Req q)
	{
		Res r = new Res(ResponseCode.Success);
		string[] names = { "character", "pet", "cape", "deco" };
		Const.ItemCategory[] categories = { Const.ItemCategory.kCharacter, Const.ItemCategory.kPet, Const.ItemCategory.kCape, Const.ItemCategory.kDeco };
		for (int i = 0; i < names.Length; i++) {
			XmlElement list = r.Text(r.Sub("get_shoplist_" + names[i]), "product_list", null);
			foreach (DataItem item in Data.Items(categories[i]).Values) {
				int price, type;
				Price(categories[i], item.Id, out price, out type);
				if (categories[i] == Const.ItemCategory.kCharacter) {
					price = GameData.kCharacterPrice;	// the locked price; u_price is the one once the unlock mission is done
					type = GameData.kPriceCash;
				}
				Product(r, list, "itemid", item.Id, "grade", 0, "rewarditem", Data.RewardDeco(categories[i], item.Id), "price", price,
					"price_before", price, "pricetype", type, "u_mission", item.UnlockMission, "u_price", GameData.kCharacterUnlockedPrice,
					"u_pricetype", GameData.kPriceGold, "lefttime", 0, "status", 0, "order", item.Id);
			}
		}
		XmlElement eggs = r.Text(r.Sub("get_shoplist_petegg"), "product_list", null);
		foreach (int[] egg in GameData.kPetEggs)
			Product(r, eggs, "itemid", egg[0], "grade", egg[1], "price", egg[2], "price_before", egg[2], "pricetype", egg[3], "status", 0, "order", egg[0]);
		XmlElement boosts = r.Text(r.Sub("get_shoplist_boostitem"), "product_list", null);
		foreach (int[] boost in GameData.kBoostProducts)
			Product(r, boosts, "itemid", boost[0], "price", boost[1], "pricetype", GameData.kPriceGold, "status", 0);
		XmlElement sets = r.Text(r.Sub("get_shoplist_setitem"), "product_list", null);
		foreach (int[] set in GameData.kSetItems)
			Product(r, sets, "itemid", set[0], "grade", 0, "price", set[1], "price_before", set[1], "pricetype", set[2], "status", 0, "order", set[0]);
		// type 1: the one-chance shop's gems, which only the login's list tells apart
		XmlElement cash = CashProducts(r, r.Sub("get_shoplist_cash"));
		foreach (object[] row in GameData.kOneChanceProducts)
			Product(r, cash, "type", 1, "pid", row[0], "itemid", row[1], "price", row[2], "price_en", row[3],
				"amount", Data.OneChanceGems[(int)row[1]], "order", row[1]);
		return r;
	}

	// Gold, hearts and deco slots, sold for cash: itemid, price, amount.
	private Res Products(int[][] table)
	{
		Res r = new Res(ResponseCode.Success);
		XmlElement list = r.Text("product_list", null);
		foreach (int[] row in table)
			Product(r, list, "itemid", row[0], "price", row[1], "price_before", row[1], "amount", row[2], "status", 0, "order", row[0]);
		return r;
	}

	// Gems for real money: bought through the market's billing, which answers unpaid here.
	private XmlElement CashProducts(Res r, XmlElement parent)
	{
		XmlElement list = r.Text(parent, "product_list", null);
		foreach (object[] row in GameData.kCashProducts)
			Product(r, list, "type", 0, "pid", row[0], "itemid", row[1], "price", row[2], "price_en", row[3], "amount", row[4], "order", row[1]);
		return list;
	}

	// Characters the player does not own may be tried in a game at full level until the day ends.
	private Res ShopListExperience(Req q)
	{
		Res r = new Res(ResponseCode.Success);
		XmlElement list = r.Text("experience_list", null);
		foreach (DataItem item in Data.Items(Const.ItemCategory.kCharacter).Values) {
			if (Account.GetItem(Const.ItemCategory.kCharacter, item.Id) != null)
				continue;
			Fields(r, r.Text(list, "experience", null), "category", (int)Const.ItemCategory.kCharacter, "itemid", item.Id,
				"level", Const.kItemMaxLevel, "lefttime", Account.SecondsToNextDay(), "order", item.Id);
		}
		return r;
	}

	private Res PurchaseItem(Req q, Const.ItemCategory category, string idName)
	{
		int itemId = q.Int("itemId");
		int price, type;
		if (!Price(category, itemId, out price, out type))
			return new Res(ResponseCode.InvalidProduct);
		if (Account.GetItem(category, itemId) != null)
			return new Res(ResponseCode.AlreadyExist);
		if (category == Const.ItemCategory.kCharacter && q.Int("unlock") == 1 && !Unlocked(itemId))
			return new Res(ResponseCode.ProductIsLocked);
		if (category == Const.ItemCategory.kDeco && Account.DecoInvenFull)
			return new Res(ResponseCode.InvalidParams);
		if (q.Int("price") != price)
			return new Res(ResponseCode.PriceMismatch);
		int code = Spend(price, type);
		if (code != ResponseCode.Success)
			return new Res(code);

		Account.Grant((int)category, itemId, 1, 1, GameData.kMsgReward);
		Account.FruitPoint += GameData.kPurchaseFruitPoint;
		Res r = new Res(ResponseCode.Success, idName, itemId);
		MyInfo(r, GameData.kPurchaseFruitPoint);
		return r;
	}

	// A pet egg hatches one of the pets of the data: a new one, or one owned a level up.
	private OwnedItem OpenPetEgg()
	{
		List<int> pets = new List<int>(Data.Items(Const.ItemCategory.kPet).Keys);
		if (pets.Count == 0)
			return null;
		int petId = pets[m_random.Next(pets.Count)];
		OwnedItem pet = Account.GetItem(Const.ItemCategory.kPet, petId);
		Account.Grant((int)Const.ItemCategory.kPet, petId, pet == null ? 1 : pet.Level + 1, 1, GameData.kMsgReward);
		return Account.GetItem(Const.ItemCategory.kPet, petId);
	}

	private Res PurchasePetEgg(Req q)
	{
		int[] egg = Row(GameData.kPetEggs, q.Int("itemId"));
		if (egg == null || Data.Items(Const.ItemCategory.kPet).Count == 0)
			return new Res(ResponseCode.InvalidProduct);
		if (q.Int("price") != egg[2])
			return new Res(ResponseCode.PriceMismatch);
		int code = Spend(egg[2], egg[3]);
		if (code != ResponseCode.Success)
			return new Res(code);

		OwnedItem pet = OpenPetEgg();
		Account.FruitPoint += GameData.kPurchaseFruitPoint;
		Res r = new Res(ResponseCode.Success, "petid", pet.Id, "petlevel", pet.Level);
		MyInfo(r, GameData.kPurchaseFruitPoint);
		return r;
	}

	// A set item: its price, and each item it holds (a deco over the inventory goes to the mail box).
	private Res PurchaseSetItem(Req q)
	{
		int index = Array.FindIndex(GameData.kSetItems, row => row[0] == q.Int("itemId"));
		if (index < 0)
			return new Res(ResponseCode.InvalidProduct);
		if (q.Int("price") != GameData.kSetItems[index][1])
			return new Res(ResponseCode.PriceMismatch);
		int code = Spend(GameData.kSetItems[index][1], GameData.kSetItems[index][2]);
		if (code != ResponseCode.Success)
			return new Res(code);

		Res r = new Res(ResponseCode.Success);
		MyInfo(r, 0);	// the money once paid: the client adds the items as rewards
		foreach (Reward item in GameData.kSetItemGoods[index]) {
			bool full = Account.Grant(item.Category, item.ItemId, 1, item.Amount, GameData.kMsgReward);
			r.Node("item", "category", item.Category, "itemid", item.ItemId, "level", 1, "amount", item.Amount, "invenfull", full);
		}
		return r;
	}

	// Gold, hearts or deco slots for cash.
	private Res PurchaseWithCash(Req q, int[][] table, Const.ItemCategory category)
	{
		int[] row = Row(table, q.Int("itemId"));
		if (row == null)
			return new Res(ResponseCode.InvalidProduct);
		if (q.Int("price") != row[1])
			return new Res(ResponseCode.PriceMismatch);
		if (category == Const.ItemCategory.kHeart && Account.Heart + row[2] > Const.kHeartMax)
			return new Res(ResponseCode.MaxHeart);
		int code = Spend(row[1], GameData.kPriceCash);
		if (code != ResponseCode.Success)
			return new Res(code);

		if (category == Const.ItemCategory.kDecoInvenExtend)
			Account.DecoInvenAmount += row[2];
		else
			Account.Grant((int)category, 0, 1, row[2], GameData.kMsgReward);
		Res r = new Res(ResponseCode.Success);
		if (category == Const.ItemCategory.kDecoInvenExtend)
			r.Text(r.Text("inven", null), "amount", Account.DecoInvenAmount);
		MyInfo(r, 0);
		return r;
	}

	private Res PurchaseBoostItem(Req q)
	{
		int[] row = Row(GameData.kBoostProducts, q.Int("itemId"));
		if (row == null)
			return new Res(ResponseCode.InvalidProduct);
		if (q.Int("price") != row[1])
			return new Res(ResponseCode.PriceMismatch);
		int code = Spend(row[1], GameData.kPriceGold);
		if (code != ResponseCode.Success)
			return new Res(code);

		Res r = new Res(ResponseCode.Success, "itemid", row[0], "amount", 1);
		if (row[0] == GameData.kRandomBoxItemId) {
			Account.BoostRandom = m_random.Next((int)Const.BoostItemType.kRandomMin, (int)Const.BoostItemType.kMax);
			r.Text("random", Account.BoostRandom);
		}
		else {
			Account.Grant((int)Const.ItemCategory.kBoostItem, row[0], 1, 1, GameData.kMsgReward);
		}
		MyInfo(r, 0);
		return r;
	}

	// A character's unlock mission is done when the account reaches its param.
	private Res ShopUnlock(Req q)
	{
		DataItem item = Data.GetItem(Const.ItemCategory.kCharacter, q.Int("itemId"));
		if (item == null || item.UnlockMission == 0)
			return new Res(ResponseCode.InvalidProduct);
		// by Const.UnlockMissionType: user level, attack level, HP level, capes, characters, decos, pets owned
		int[] have = { 0, Account.Level, Account.AttackLevel, Account.HPLevel, Account.Items(Const.ItemCategory.kCape).Count,
			Account.Items(Const.ItemCategory.kCharacter).Count, Account.Items(Const.ItemCategory.kDeco).Count, Account.Items(Const.ItemCategory.kPet).Count };
		if (item.UnlockMission >= have.Length || have[item.UnlockMission] < item.UnlockParam)
			return new Res(ResponseCode.ProductIsLocked);
		Account.ShopUnlocks.Add(UnlockKey(item.Id));
		return new Res(ResponseCode.Success);
	}

	private Res Select(Const.ItemCategory category, int itemId)
	{
		if (category == Const.ItemCategory.kPet && itemId == -1) {
			Account.PetId = -1;		// no pet
			return new Res(ResponseCode.Success);
		}
		if (Account.GetItem(category, itemId) == null)
			return new Res(category == Const.ItemCategory.kCharacter ? ResponseCode.InvalidCharacter : ResponseCode.InvalidID);
		switch (category) {
		case Const.ItemCategory.kCharacter: Account.CharacterId = itemId; break;
		case Const.ItemCategory.kPet: Account.PetId = itemId; break;
		case Const.ItemCategory.kCape: Account.CapeId = itemId; break;
		}
		return new Res(ResponseCode.Success);
	}

	private Res SelectDeco(int decoId, bool select)
	{
		OwnedItem deco = Account.GetItem(Const.ItemCategory.kDeco, decoId);
		if (deco == null)
			return new Res(ResponseCode.InvalidID);
		int selected = 0;
		foreach (OwnedItem item in Account.Items(Const.ItemCategory.kDeco).Values)
			selected += item.Selected && item != deco ? 1 : 0;
		if (select && selected >= (int)Const.DecoSlotType.kMax)
			return new Res(ResponseCode.InvalidParams);
		deco.Selected = select;
		return new Res(ResponseCode.Success);
	}

	// One level up for the upgrade cost of the item table (the request's cost where the table has none).
	private Res Upgrade(Req q, Const.ItemCategory category, int itemId)
	{
		OwnedItem item = Account.GetItem(category, itemId);
		if (item == null)
			return new Res(ResponseCode.InvalidID);
		if (item.Level >= (category == Const.ItemCategory.kDeco ? 1 : Const.kItemMaxLevel))
			return new Res(ResponseCode.InvalidParams);
		DataItem data = Data.GetItem(category, itemId);
		int cost;
		if (data == null || !data.Cost.TryGetValue(item.Level, out cost))
			cost = q.Int("cost");

		if (q.Int("cost") != cost) {
			Res mismatch = new Res(ResponseCode.PriceMismatch, "level", item.Level);
			MyInfo(mismatch, 0);
			return mismatch;
		}
		// the character guide's upgrade is the guide's gift
		bool guide = category == Const.ItemCategory.kCharacter && q.Int("guidestep") == (int)Const.GuideCategory.kGuide04_LevelUpCharacter;
		int code = Spend(guide ? 0 : cost, GameData.kPriceGold);
		if (code != ResponseCode.Success)
			return new Res(code);

		item.Level++;
		Account.FruitPoint += GameData.kUpgradeFruitPoint;
		Res r = new Res(ResponseCode.Success, "level", item.Level);
		int deco = Data.RewardDeco(category, itemId);
		if (item.Level == Const.kItemMaxLevel && deco > 0)	// the last level earns the item's deco
			r.Node("rewarditem", "category", (int)Const.ItemCategory.kDeco, "itemid", deco, "level", 1, "amount", 1,
				"inven_full", Account.Grant((int)Const.ItemCategory.kDeco, deco, 1, 1, GameData.kMsgReward));
		MyInfo(r, GameData.kUpgradeFruitPoint);
		return r;
	}

	// HP and attack levels: the cost is the client's (no table of it is shared); free in the guide that teaches it.
	private Res LevelUpStat(Req q, bool hp)
	{
		int level = hp ? Account.HPLevel : Account.AttackLevel;
		if (level >= (hp ? GameData.kHPLevelMax : GameData.kAttackLevelMax))
			return new Res(ResponseCode.InvalidParams);
		bool guide = q.Int("guidestep") == (int)Const.GuideCategory.kGuide06_LevelUpAttackAndHP;
		int code = Spend(guide ? 0 : q.Int("cost"), GameData.kPriceGold);
		if (code != ResponseCode.Success)
			return new Res(code);

		if (hp)
			Account.HPLevel++;
		else
			Account.AttackLevel++;
		Account.FruitPoint += GameData.kUpgradeFruitPoint;
		Res r = new Res(ResponseCode.Success, hp ? "hplevel" : "attacklevel", hp ? Account.HPLevel : Account.AttackLevel);
		MyInfo(r, GameData.kUpgradeFruitPoint);
		return r;
	}
}
