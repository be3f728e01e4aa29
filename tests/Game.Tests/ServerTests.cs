using UnityEngine;
using Xunit;

// Jobs that wait on the server stand-in's answers: a set item bought from the shop, an image notice before the lobby.
public class ServerTests
{
	// The shop opens on the characters, the set items first (ShopSlotSetItem); buying the starter set spends its gems,
	// and the lobby's reward popups give each item it holds (20000 gold, 5 gems, 3 hearts).
	[Fact]
	public void BuyingASetItemSpendsItsPriceAndGrantsWhatItHolds()
	{
		Account a = null;
		LobbyTests.EnterLobby(x => { a = x; x.Cash = 30; });
		// The set's price is kSetItems[0][1], the one its slot shows, and the set gives 5 gems
		// back: 30 - price + 5.
		int gold = PlayerInfo.Instance.Gold, cash = 30 - GameData.kSetItems[0][1] + 5;
		LobbyTests.Press(LobbyTests.Find<LobbyMain>(), "Bt_Shop");
		ShopSlotSetItem slot = LobbyTests.Find<ShopSlotSetItem>();
		Assert.Equal(1, slot.ItemId);
		Assert.Equal(GameData.kSetItems[0][1].ToString(), slot.m_uiCashPrice.text);

		LobbyTests.Press(slot, "btn_cash");
		LobbyTests.Press(PopupManager.Instance.m_uiNotice, "Bt_Yes");
		// Each item comes in its own reward popup, which is closed before the next one shows.
		foreach (Reward item in GameData.kSetItemGoods[0]) {
			LobbyTests.Until(() => PopupManager.Instance.IsActivePopup("rewarditem"));
			LobbyTests.Press(LobbyTests.Find<RewardItemPopup>(), "Bt_Close");
		}
		// 8 is the hearts held before plus the set's 3.
		LobbyTests.Until(() => PlayerInfo.Instance.Heart == 8);
		Assert.Equal(gold + 20000, PlayerInfo.Instance.Gold);
		Assert.Equal(cash, PlayerInfo.Instance.Cash);
		lock (a) {
			Assert.Equal(gold + 20000, a.Gold);
			Assert.Equal(cash, a.Cash);
			Assert.Equal(8, a.Heart);
		}
	}

	// The player, closing the image notice once it shows (while EnterLobby runs the frames until the lobby is ready).
	class Reader : MonoBehaviour
	{
		public string Image;

		/// <summary>
		/// Runs every frame and does nothing until the notice is shown.
		/// </summary>
		void Update()
		{
			ImageNotice notice = PopupManager.Instance.m_uiImageNotice;
			if (!notice.gameObject.activeSelf)
				return;
			// The texture carries the name of the address it came from.
			Image = notice.m_uiTexture.material.mainTexture.name;
			// OnBtMessage takes the pressed button's object, and one named btn_close closes the
			// notice.
			notice.SendMessage("OnBtMessage", new GameObject("btn_close"));
		}
	}

	// The lobby shows an image notice (its image from the address the image-notice list gives) and waits until it is
	// closed; then it is ready.
	[Fact]
	public void AnImageNoticeIsShownAndClosedBeforeTheLobbyIsReady()
	{
		Reader reader = null;
		LobbyTests.EnterLobby(a => {
			// Only a title is given; the image address comes from the notice list the lobby
			// fetches.
			a.ImageNotices.Add(new PlatformNotice { Title = "Event" });
			reader = new GameObject("Reader").AddComponent<Reader>();
		});
		Assert.Equal(GameServer.kDefaultPrefix + "cdn/notice.png", reader.Image);
		// It is the same address as the first entry of that list.
		Assert.Equal(reader.Image, NoticeInfo.Instance.ImageNoticeList[0].ImgUrl);
	}
}
