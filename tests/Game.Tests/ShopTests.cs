using UnityEngine;
using Xunit;

// The shop's jobs: buying an item and upgrading one, from the lobby's shop button, the item's slot and its info popup
// (ItemInfoPopup, the purchase notice, LobbyScene.RequestPurchase, LobbyShop), against the server stand-in; then the
// rules they rest on: not enough gold, a locked character.
public class ShopTests
{
	// Lobby > Shop, once its first list has come (until then a tab's list may be made again).
	static LobbyShop OpenShop()
	{
		// Bt_Shop is pressed only from outside the shop; an open shop is used as it is.
		if (!SceneManager.Instance.GetLobbyScene().IsSubScene(LobbyScene.LobbySubScene.kShop)) {
			LobbyTests.Press(LobbyTests.Find<LobbyMain>(), "Bt_Shop");
			// Waiting for the first list keeps a slot found below from being replaced when the
			// list is made again.
			LobbyTests.Until(() => ExperienceItemInfo.Instance.IsInitList());	// the shop's first list is asked for
		}
		return LobbyTests.Find<LobbyShop>();
	}

	// Lobby > Shop > the category's tab > the item's slot: its info popup (the slot's button calls ShowDetailPopup).
	static ItemInfoPopup OpenItem(string tab, Const.ItemCategory category, int itemId)
	{
		LobbyTests.Press(OpenShop(), tab);
		ShopSlot slot = null;
		// Experience slots can carry the same category and id, so only the regular slot is taken.
		LobbyTests.Until(() => (slot = (ShopSlot)System.Array.Find(Object.FindObjectsOfType(typeof(ShopSlot)),
			o => ((ShopSlot)o).Category == category && ((ShopSlot)o).ItemId == itemId && !((ShopSlot)o).Experience)) != null);
		// Called directly, as the slot's button does.
		slot.SendMessage("ShowDetailPopup");
		return LobbyTests.Find<ItemInfoPopup>();
	}

	// The popup's price button, then "yes" on the purchase notice.
	static void Buy(ItemInfoPopup popup, string button)
	{
		LobbyTests.Press(popup, button);
		LobbyTests.Press(PopupManager.Instance.m_uiNotice, "Bt_Yes");
	}

	static string Notice()
	{
		// Returns null while no notice shows, so callers can wait for one.
		return PopupManager.Instance.m_uiNotice.gameObject.activeSelf ? PopupManager.Instance.m_uiNotice.m_LbMessage.text : null;
	}

	[Fact]
	public void BuyingAnItemSpendsItsPriceAndOwnsIt()
	{
		Account a = null;
		LobbyTests.EnterLobby(x => { a = x; x.Gold = 8000; });
		ItemInfoPopup popup = OpenItem("Bt_ShopCape", Const.ItemCategory.kCape, 2);
		int price = (int)ShopItemInfo.Instance.GetItem(Const.ItemCategory.kCape, 2).ShopPrice;
		Assert.True(popup.m_uiGold.activeSelf);
		// {0:#,###} groups thousands, so 5000 shows as "5,000" in English formatting. A price of 0
		// would show as "".
		Assert.Equal(string.Format("{0:#,###}", price), popup.m_uiGoldPrice.text);

		Buy(popup, "btn_gold");
		// The item arrives once the server answers.
		LobbyTests.Until(() => PlayerInfo.Instance.GetInvenItem(Const.ItemCategory.kCape, 2) != null);
		Assert.Equal(8000 - price, PlayerInfo.Instance.Gold);
		LobbyTests.Until(() => popup.m_uiUpgrade.activeSelf);	// owned now: the popup offers its upgrade
		lock (a) {
			Assert.NotNull(a.GetItem(Const.ItemCategory.kCape, 2));
			Assert.Equal(8000 - price, a.Gold);
		}
	}

	// The cape every account starts with, raised from level 1 for the cost CapeInfo.xml gives.
	[Fact]
	public void UpgradingAnItemRaisesItsLevelForTheDataFilesCost()
	{
		Account a = null;
		LobbyTests.EnterLobby(x => { a = x; x.Gold = 5000; });
		ItemInfoPopup popup = OpenItem("Bt_ShopCape", Const.ItemCategory.kCape, 1);
		// The cost of going from level 1 to 2.
		int cost = ResourceManager.Instance.GetCapeInfo(1).GetLevelUpCost(1);
		Assert.True(popup.m_uiUpgrade.activeSelf);
		Assert.Equal(string.Format("{0:#,###}", cost), popup.m_uiUpgradePrice.text);

		LobbyTests.Press(popup, "btn_upgrade");
		LobbyTests.Until(() => PlayerInfo.Instance.GetInvenItem(Const.ItemCategory.kCape, 1).Level == 2);
		Assert.Equal(2, PlayerInfo.Instance.CapeLevel);		// the cape worn
		Assert.Equal(5000 - cost, PlayerInfo.Instance.Gold);
		lock (a) {
			Assert.Equal(2, a.GetItem(Const.ItemCategory.kCape, 1).Level);
			Assert.Equal(5000 - cost, a.Gold);
		}
	}

	// Short of gold the lobby asks nothing of the server: it offers the gold shop. When its count is out of date
	// (the gold was spent on another device), the server's code 31 leads to the same offer, and nothing changes.
	[Fact]
	public void WithoutEnoughGoldNothingIsBoughtOrUpgraded()
	{
		Account a = null;
		LobbyTests.EnterLobby(x => { a = x; x.Gold = 4000; });
		string notEnough = ResourceManager.Instance.GetString("ui_notenough_gold");
		// 4000 gold is 1000 short of this price.
		ItemInfoPopup popup = OpenItem("Bt_ShopCape", Const.ItemCategory.kCape, 2);	// 5000
		Buy(popup, "btn_gold");
		Assert.Equal(notEnough, Notice());	// at once: the server was not asked
		LobbyTests.Press(PopupManager.Instance.m_uiNotice, "Bt_No");
		LobbyTests.Press(popup, "btn_close");

		// Only the server's count drops. The client still shows 4000, enough for the 1000 upgrade,
		// so it asks the server.
		lock (a)
			a.Gold = 500;
		popup = OpenItem("Bt_ShopCape", Const.ItemCategory.kCape, 1);	// an upgrade for 1000
		LobbyTests.Press(popup, "btn_upgrade");
		LobbyTests.Until(() => Notice() == notEnough);
		// Runs on a while longer (the condition is never met), so any late change would show.
		World.RunUntil(() => false, 30);
		Assert.Null(PlayerInfo.Instance.GetInvenItem(Const.ItemCategory.kCape, 2));
		Assert.Equal(1, PlayerInfo.Instance.GetInvenItem(Const.ItemCategory.kCape, 1).Level);
		// The refusal changes nothing here, not even the gold count to the server's 500.
		Assert.Equal(4000, PlayerInfo.Instance.Gold);
		lock (a) {
			Assert.Null(a.GetItem(Const.ItemCategory.kCape, 2));
			Assert.Equal(1, a.GetItem(Const.ItemCategory.kCape, 1).Level);
			Assert.Equal(500, a.Gold);
		}
	}

	// CharacterInfo.xml locks character 2 until level 3 and character 3 until two pets are owned. A locked character
	// sells for gems at its list price; once its unlock mission is met (the lobby tells the server) it sells for gold
	// at its unlocked price.
	[Fact]
	public void ALockedCharacterSellsForGemsAndAnUnlockedOneForGold()
	{
		Account a = null;
		// Level 3 meets character 2's unlock mission, while character 3 stays locked.
		LobbyTests.EnterLobby(x => { a = x; x.Level = 3; x.Gold = 40000; x.Cash = 40; });
		ShopItem locked = ShopItemInfo.Instance.GetItem(Const.ItemCategory.kCharacter, 3);
		ShopItem unlocked = ShopItemInfo.Instance.GetItem(Const.ItemCategory.kCharacter, 2);
		// Waits until the lobby has told the server of the one mission met.
		LobbyTests.Until(() => { lock (a) return a.ShopUnlocks.Count == 1; });
		Assert.True(locked.Locked);
		Assert.False(unlocked.Locked);

		ItemInfoPopup popup = OpenItem("Bt_ShopChar", Const.ItemCategory.kCharacter, 3);
		Assert.True(popup.m_uiLock.activeSelf);
		// A locked character's gem price is its list price.
		Assert.Equal(string.Format("{0:#,###}", locked.Price), popup.m_uiCashMissionPrice.text);
		Buy(popup, "btn_cash");
		LobbyTests.Until(() => PlayerInfo.Instance.GetInvenItem(Const.ItemCategory.kCharacter, 3) != null);
		Assert.Equal(40 - (int)locked.Price, PlayerInfo.Instance.Cash);
		LobbyTests.Until(() => Notice() != null);	// "use it now?"
		// "No" keeps the current character worn.
		LobbyTests.Press(PopupManager.Instance.m_uiNotice, "Bt_No");
		LobbyTests.Press(popup, "btn_close");

		popup = OpenItem("Bt_ShopChar", Const.ItemCategory.kCharacter, 2);
		Assert.True(popup.m_uiGold.activeSelf);
		// Once unlocked, it sells for UnlockedPrice in gold, not its list price.
		Assert.Equal(string.Format("{0:#,###}", unlocked.UnlockedPrice), popup.m_uiGoldPrice.text);
		Buy(popup, "btn_gold");
		LobbyTests.Until(() => PlayerInfo.Instance.GetInvenItem(Const.ItemCategory.kCharacter, 2) != null);
		Assert.Equal(40000 - unlocked.UnlockedPrice, PlayerInfo.Instance.Gold);
		lock (a) {
			Assert.NotNull(a.GetItem(Const.ItemCategory.kCharacter, 3));
			Assert.NotNull(a.GetItem(Const.ItemCategory.kCharacter, 2));
			Assert.Equal(40 - (int)locked.Price, a.Cash);
			Assert.Equal(40000 - unlocked.UnlockedPrice, a.Gold);
		}
	}

	// What the shop offers to put in use is worn, here and on the server (LobbyScene's select_character and select_pet):
	// the character just bought ("use it now?" yes) and the pet just hatched from an egg (its popup's select).
	[Fact]
	public void ACharacterBoughtAndAPetHatchedInTheShopArePutInUse()
	{
		Account a = null;
		LobbyTests.EnterLobby(x => { a = x; x.Cash = 30; x.Gold = 3000; });
		ItemInfoPopup popup = OpenItem("Bt_ShopChar", Const.ItemCategory.kCharacter, 3);
		Buy(popup, "btn_cash");
		LobbyTests.Until(() => Notice() != null);	// "use it now?"
		LobbyTests.Press(PopupManager.Instance.m_uiNotice, "Bt_Yes");
		LobbyTests.Until(() => PlayerInfo.Instance.CharacterId == 3);
		LobbyTests.Press(popup, "btn_close");

		Buy(OpenItem("Bt_ShopPet", Const.ItemCategory.kPetEgg, 1), "btn_gold");
		PetEggOpenPopup egg = LobbyTests.Find<PetEggOpenPopup>();
		// A hatched pet can be worn at once from the egg's popup.
		Assert.True(egg.m_uiBtOkSelect.activeSelf);
		LobbyTests.Press(egg, "Bt_Select");
		// Which pet hatches is not fixed, so any id above 0 counts.
		LobbyTests.Until(() => PlayerInfo.Instance.PetId > 0);
		Assert.NotNull(PlayerInfo.Instance.GetInvenItem(Const.ItemCategory.kPet, PlayerInfo.Instance.PetId));
		lock (a) {
			Assert.Equal(3, a.CharacterId);
			Assert.Equal(PlayerInfo.Instance.PetId, a.PetId);
		}
	}

	// Two decos owned: the deco list's info popup (from its slot) and the shop's deco tab (the slot's select) each put
	// one on, here and on the server.
	[Fact]
	public void OwnedDecosArePutOnFromTheDecoListAndTheShop()
	{
		Account a = null;
		LobbyTests.EnterLobby(x => {
			a = x;
			// Decos 1 and 2 are owned, and neither is worn.
			x.Items(Const.ItemCategory.kDeco)[1] = new OwnedItem { Id = 1 };
			x.Items(Const.ItemCategory.kDeco)[2] = new OwnedItem { Id = 2 };
		});
		LobbyShop shop = OpenShop();
		LobbyTests.Press(shop, "Bt_DecoList");
		// Which owned slot comes first is not fixed. second = 3 - first, so 1 gives 2 and 2 gives
		// 1.
		DecoListSlot owned = System.Array.Find(LobbyTests.Find<DecoListPopup>().GetComponentsInChildren<DecoListSlot>(), s => s.m_uiHave.activeSelf);
		// The slot's own object is passed as the pressed button.
		owned.SendMessage("OnBtDecoListSlot", owned.gameObject);
		ItemInfoDecoPopup info = LobbyTests.Find<ItemInfoDecoPopup>();
		int first = info.ItemId, second = 3 - first;
		LobbyTests.Press(info, "btn_select");
		LobbyTests.Until(() => PlayerInfo.Instance.IsSelectedDeco(first));
		info.ClosePopup();
		LobbyTests.Press(LobbyTests.Find<DecoListPopup>(), "btn_close");

		LobbyTests.Press(shop, "Bt_ShopDeco");
		ShopSlotDeco slot = null;
		LobbyTests.Until(() => (slot = System.Array.Find(shop.GetComponentsInChildren<ShopSlotDeco>(), s => s.ItemId == second)) != null);
		LobbyTests.Press(slot, "btn_select");
		LobbyTests.Until(() => PlayerInfo.Instance.IsSelectedDeco(second));
		// Putting on the second deco keeps the first one on.
		Assert.True(PlayerInfo.Instance.IsSelectedDeco(first));
		lock (a) {
			Assert.True(a.GetItem(Const.ItemCategory.kDeco, 1).Selected);
			Assert.True(a.GetItem(Const.ItemCategory.kDeco, 2).Selected);
		}
	}

	// The gem shop's first product: the market's billing (the stand-in) never answers paid, so no gems come, on the
	// client or the server, and the loading popup closes at BillingManager's own time-out (20 s).
	[Fact]
	public void BuyingGemsUnpaidAddsNoGemsAndTheLoadingClosesAtTheTimeOut()
	{
		Account a = null;
		LobbyTests.EnterLobby(x => { a = x; x.Cash = 10; });
		LobbyTests.Press(LobbyTests.Find<LobbyMyInfo>(), "btn_cash");
		LobbyTests.Press(LobbyTests.Find<CashShopPopup>(), "btn_001");
		GameObject loading = PopupManager.Instance.m_uiLoading.gameObject;
		Assert.True(loading.activeSelf);
		float start = Time.time;
		Assert.True(World.RunUntil(() => !loading.activeSelf), World.Log.ToString());
		// Closing between 19.9 and 20.5 s shows it was the 20 s time-out, not an earlier answer.
		Assert.InRange(Time.time - start, 19.9f, 20.5f);
		// No gems were added, neither on the client nor on the account.
		Assert.Equal(10, PlayerInfo.Instance.Cash);
		lock (a)
			Assert.Equal(10, a.Cash);
	}
}
