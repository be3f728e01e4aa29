/*
 * Runs the lobby shop screen. Category buttons set the current category and rebuild that
 * category's horizontally scrolling page of shop slots. Each frame, the slot nearest the page's
 * left edge drives the detail view. Purchase coroutines post to the server, show a loading popup
 * while waiting, and on code 0 apply the returned player info and inventory changes, then refresh
 * slots or offer to equip the new item. Several coroutines and notice callbacks are started by
 * method-name strings, so those methods must keep their names.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Xml;

public class LobbyShop : MonoBehaviour
{
	/// <summary>
	/// Tween that slides the whole shop panel in and out; Move picks its step and InitPosition sets
	/// its start position.
	/// </summary>
	public TweenControllerStep	m_uiTween;

	/// <summary>
	/// Slot prefabs loaded once in Awake. SetShopItemList picks one by each item's own category, so
	/// set items on the character page get the set-item prefab.
	/// </summary>
	private GameObject 	m_prefabSetItem = null;
	private GameObject 	m_prefabPetEgg = null;
	private GameObject 	m_prefabNormal = null;
	private GameObject 	m_prefabDeco = null;

	public GameObject m_uiPetTitle;
	public GameObject m_uiDecoTitle;
	public UILabel m_uiDecoInvenAmount;

	public GameObject m_uiCategoryCharacterOn;
	public GameObject m_uiCategoryPetOn;
	public GameObject m_uiCategoryCapeOn;
	public GameObject m_uiCategoryDecoOn;

	public ShopView			m_uiShopView;
	public ShopViewPetEgg	m_uiShopViewPetEgg;
	public GameObject		m_uiShopViewDeco;

	/// <summary>
	/// Category and id of the item shown in the detail view. Update compares against these so the
	/// view is rebuilt only when the centred slot changes, not every frame.
	/// </summary>
	private int m_shopViewItemId = 0;

	public DragShop	m_dragShopPageChar;
	public DragShop	m_dragShopPagePet;
	public DragShop	m_dragShopPageCape;
	public DragShop	m_dragShopPageDeco;
	public GameObject	m_uiDecoEmpty;

	/// <summary>
	/// kInvalid until SetCategory first runs, and Update does nothing while it stays kInvalid.
	/// </summary>
	private Const.ItemCategory m_currentCategory = Const.ItemCategory.kInvalid;
	/// <summary>
	/// Category used by the next InitShopList. It is reset to kCharacter after use, so a later Init
	/// without a new SetInitCategory opens the character page.
	/// </summary>
	private Const.ItemCategory m_initCategory = Const.ItemCategory.kCharacter;
	private Const.ItemCategory m_shopViewItemCategory = Const.ItemCategory.kInvalid;

	/// <summary>
	/// Item remembered by ShowPurchaseItemSelect so that OnReturnPurchaseSelect, which runs later
	/// from a notice callback, knows what to select or refresh.
	/// </summary>
	private ShopItem m_purchaseItemSelect = null;

	/// <summary>
	/// Prepares the four drag pages, hides every title and detail view until a category is built,
	/// and loads the slot prefabs the list builders instantiate.
	/// </summary>
	private void Awake()
	{
		m_dragShopPageChar.Init();
		m_dragShopPagePet.Init();
		m_dragShopPageCape.Init();
		m_dragShopPageDeco.Init();

		m_uiPetTitle.SetActive( false );
		m_uiDecoTitle.SetActive( false );
		m_uiDecoEmpty.SetActive( false );

		m_uiShopView.gameObject.SetActive( false );
		m_uiShopViewPetEgg.gameObject.SetActive( false );
		m_uiShopViewDeco.SetActive( false );

		m_prefabSetItem = ResourceManager.Instance.GetSlotPrefab( "shopslot_setitem" );
		m_prefabPetEgg = ResourceManager.Instance.GetSlotPrefab( "shopslot_petegg" );
		m_prefabNormal = ResourceManager.Instance.GetSlotPrefab( "shopslot_normal" );
		m_prefabDeco = ResourceManager.Instance.GetSlotPrefab( "shopslot_deco" );
	}

	/// <summary>
	/// Starts the shop by method name, so InitShopList must keep that exact name.
	/// </summary>
	public void Init()
	{
		StartCoroutine( "InitShopList" );
	}

	/// <summary>
	/// Rebuilds a category page with autoScroll on, so the page jumps to the player's current item.
	/// </summary>
	private void SetShopSlotListUI( Const.ItemCategory category )
	{
		StartCoroutine( InitShopSlotUI( category, false, true ) );
	}

	// Use this for initialization
	private void Start()
	{
	
	}
	
	// Update is called once per frame
	private void Update()
	{
		// Before the first SetCategory there is no page to track.
		if( m_currentCategory == Const.ItemCategory.kInvalid )
			return;

		// The deco page has no centred detail view; only the inventory count label is refreshed,
		// every frame, so it follows purchases and deletions.
		if( m_currentCategory == Const.ItemCategory.kDeco ) {
			Dictionary<int, InvenItem> list = PlayerInfo.Instance.GetInvenList( Const.ItemCategory.kDeco );
			string format = ResourceManager.Instance.GetString( "ui_lobbyshop_inven" );
			m_uiDecoInvenAmount.text = string.Format( format, list.Count, PlayerInfo.Instance.DecoInvenAmount );
			return;
		}

		DragShop dragShop = GetDragShop( m_currentCategory );
		if( dragShop == null ) {
			return;
		}

		// Picks the slot closest to the start position by rounding the scroll distance to whole
		// cells. Example with cellWidth 200: a distance of 250 gives (250+100)/200 = 1.75,
		// truncated to index 1; a distance of 90 gives 0.95, index 0.
		float cellWidth = (float)dragShop.m_grid.cellWidth;

		// 왼쪽 끝으로부터의 거리(음수)
		float scrollValue = dragShop.m_positionBegin.x - dragShop.m_panel.transform.localPosition.x;
		int index = (int)((scrollValue + cellWidth/2f) / cellWidth);

		List<ShopSlot> list2 = dragShop.m_shopSlot;
		for( int i = 0; i < list2.Count; i++ ) {
			if( i == index ) {
				Const.ItemCategory category	= list2[i].Category;
				int	 itemid			= list2[i].ItemId;
				// Same slot as last frame, so the detail view is already correct.
				if( m_shopViewItemCategory == category && m_shopViewItemId == itemid ) {
					return;
				}

				ShopItem item = list2[i].ShopItem;
				// A slot without a ShopItem leaves the cache unchanged, so the same index is
				// checked again next frame.
				if( item != null ) {
					m_shopViewItemCategory = category;
					m_shopViewItemId = itemid;

					// Pet egg slots use their own detail view, which is initialised without a
					// slot.
					if( category == Const.ItemCategory.kPetEgg ) {
						m_uiShopView.gameObject.SetActive( false );
						m_uiShopViewPetEgg.gameObject.SetActive( true );
						m_uiShopViewPetEgg.InitUI();
					}
					else {
						m_uiShopView.gameObject.SetActive( true );
						m_uiShopViewPetEgg.gameObject.SetActive( false );
						m_uiShopView.InitUI( list2[i] );
					}
				}
				break;
			}
		}
	}

	/// <summary>
	/// Button handler dispatched by the clicked GameObject's name, so renaming a button in the
	/// scene breaks its case here. Category buttons set the highlight and then rebuild the page, in
	/// that order, because the rebuild reads m_currentCategory.
	/// </summary>
	private void OnBtMessage( GameObject go )
	{
		switch( go.name ) {
			case "Bt_Close" :
				SceneManager.Instance.GetLobbyScene().GoBack();
				break;

			case "Bt_ShopChar" :
			{
				SetCategory( Const.ItemCategory.kCharacter );
				SetShopSlotListUI( m_currentCategory );
				break;
			}

			case "Bt_ShopCape" :
			{
				SetCategory( Const.ItemCategory.kCape );
				SetShopSlotListUI( m_currentCategory );
				break;
			}

			case "Bt_ShopPet" :
			{
				SetCategory( Const.ItemCategory.kPet );
				SetShopSlotListUI( m_currentCategory );
				break;
			}

			case "Bt_ShopDeco" :
			{
				SetCategory( Const.ItemCategory.kDeco );
				SetShopSlotListUI( m_currentCategory );
				break;
			}

			case "Bt_PetList" :
				PopupManager.Instance.AddPopup( "petlistpopup" );
				break;

			case "Bt_DecoList" :
				PopupManager.Instance.AddPopup( "decolistpopup" );
				break;

			case "Bt_DecoInvenPurchase" :
			{
				// The inventory-extension product list is fetched from the server only the first
				// time; after that the popup opens straight away.
				if( false == ShopItemInfo.Instance.IsInitList( Const.ItemCategory.kDecoInvenExtend ) ) {
					StartCoroutine( "GetShopInvenList" );
				}
				else {
					ShowNoticePurchaseInven();
				}
				break;
			}

			default :
				break;
		}
	}

	/// <summary>
	/// Fills ExperienceItemInfo from the server. It is reset only on code 0, so a failed request
	/// leaves the previous data and the init flag untouched. The loading popup is closed whether or
	/// not the request succeeded.
	/// </summary>
	private IEnumerator GetShopExperienceList()
	{
		Post message = new Post( "get_shoplist_experience.php" );
		message.AddField( "strId", NetworkManager.Instance.Userkey );
		message.AddField( "market", NetworkManager.Instance.Market );
		PopupManager.Instance.AddLoading();
		yield return StartCoroutine(  NetworkManager.Instance.Send( message ) );
		if( NetworkManager.Instance.Success() ) {
			XmlDocument xml = NetworkManager.Instance.GetResponseXml();
			int code = ((XmlNode)xml).GetInnerValue( "response/code" ).ToInt();
			if( code == 0 ) {
				ExperienceItemInfo.Instance.Reset();
				XmlNodeList nodeList = ((XmlNode)xml).SelectNodes( "response/experience_list/experience" );
				foreach( XmlNode node in nodeList ) {
					ExperienceItem item = new ExperienceItem();
					item.Category	= (Const.ItemCategory)node.GetInnerValue( "category" ).ToInt();
					item.ItemId		= node.GetInnerValue( "itemid" ).ToInt();
					item.Level		= node.GetInnerValue( "level" ).ToInt();
					item.LeftTime	= node.GetInnerValue( "lefttime" ).ToInt();
					item.Order		= node.GetInnerValue( "order" ).ToInt();
					ExperienceItemInfo.Instance.AddItem( item );
				}
				ExperienceItemInfo.Instance.SetInitList();
			} else {
				NetworkManager.Instance.ResponseFail( code );
			}
		}
		PopupManager.Instance.CloseLoading();
	}

	/// <summary>
	/// Buys a character. The item is read from ShopItemInfo before the request; price is sent as a
	/// string and unlock as 1 or 0. On code 0 the returned player info is applied, the server's
	/// character id is added to the inventory, and after the loading popup closes the player is
	/// asked whether to select it.
	/// </summary>
	private IEnumerator PurchaseCharacter( int itemId )
	{
		ShopItem shopItem = ShopItemInfo.Instance.GetItem( Const.ItemCategory.kCharacter, itemId );
		Post message = new Post( "purchase_character.php" );
		message.AddField( "strId", NetworkManager.Instance.Userkey );
		message.AddField( "itemId", shopItem.ItemId );
		message.AddField( "unlock", shopItem.Unlocked ? 1 : 0 );
		message.AddField( "price", shopItem.ShopPrice.ToString() );
		bool success = false;
		PopupManager.Instance.AddLoading();
		yield return StartCoroutine(  NetworkManager.Instance.Send( message ) );
		if( NetworkManager.Instance.Success() ) {
			XmlDocument xml = NetworkManager.Instance.GetResponseXml();
			int code = ((XmlNode)xml).GetInnerValue( "response/code" ).ToInt();
			if( code == 0 ) {
				int characterId = ((XmlNode)xml).GetInnerValue( "response/characterid" ).ToInt();
				XmlNode node = ((XmlNode)xml).SelectSingleNode( "response/myinfo" );
				LobbyScene lobby = SceneManager.Instance.GetLobbyScene();
				lobby.SetMyInfo( node, Const.FruitPointAddType.kPurchaseItem );
				PlayerInfo.Instance.AddItem( Const.ItemCategory.kCharacter, characterId, 1, 1 );

				string msg = ResourceManager.Instance.GetString("ui_purchase_success");
				PopupManager.Instance.AddNoticeSimple( msg, true );

				success = true;
			} else {
				NetworkManager.Instance.ResponseFail( code );
			}
		}
		PopupManager.Instance.CloseLoading();
		// The select prompt starts only after CloseLoading, and it waits its own 1.5 seconds, so
		// it appears after the success notice.
		if( success ) {
			StartCoroutine( "ShowPurchaseItemSelect", shopItem );
		}
	}

	/// <summary>
	/// Same flow as PurchaseCharacter, for capes. The price is sent as an int and no unlock flag is
	/// sent.
	/// </summary>
	private IEnumerator PurchaseCape( int itemId )
	{
		ShopItem shopItem = ShopItemInfo.Instance.GetItem( Const.ItemCategory.kCape, itemId );
		Post message = new Post( "purchase_cape.php" );
		message.AddField( "strId", NetworkManager.Instance.Userkey );
		message.AddField( "itemId", shopItem.ItemId );
		message.AddField( "price", (int)shopItem.ShopPrice );
		bool success = false;
		PopupManager.Instance.AddLoading();
		yield return StartCoroutine(  NetworkManager.Instance.Send( message ) );
		if( NetworkManager.Instance.Success() ) {
			XmlDocument xml = NetworkManager.Instance.GetResponseXml();
			int code = ((XmlNode)xml).GetInnerValue( "response/code" ).ToInt();
			if( code == 0 ) {
				int capeId = ((XmlNode)xml).GetInnerValue( "response/capeid" ).ToInt();
				XmlNode node = ((XmlNode)xml).SelectSingleNode( "response/myinfo" );
				LobbyScene lobby = SceneManager.Instance.GetLobbyScene();
				lobby.SetMyInfo( node, Const.FruitPointAddType.kPurchaseItem );
				PlayerInfo.Instance.AddItem( Const.ItemCategory.kCape, capeId, 1, 1 );

				string msg = ResourceManager.Instance.GetString("ui_purchase_success");
				PopupManager.Instance.AddNoticeSimple( msg, true );

				success = true;
			} else {
				NetworkManager.Instance.ResponseFail( code );
			}
		}
		PopupManager.Instance.CloseLoading();
		if( success ) {
			StartCoroutine( "ShowPurchaseItemSelect", shopItem );
		}
	}

	/// <summary>
	/// Buys a deco item. There is no success notice or select prompt; on code 0 the deco page is
	/// rebuilt without auto-scroll, so the new item and the inventory count appear.
	/// </summary>
	private IEnumerator PurchaseDeco( int itemId )
	{
		ShopItem item = ShopItemInfo.Instance.GetItem( Const.ItemCategory.kDeco, itemId );
		Post message = new Post( "purchase_deco.php" );
		message.AddField( "strId", NetworkManager.Instance.Userkey );
		message.AddField( "itemId", item.ItemId );
		message.AddField( "price", (int)item.ShopPrice );
		PopupManager.Instance.AddLoading();
		yield return StartCoroutine(  NetworkManager.Instance.Send( message ) );
		if( NetworkManager.Instance.Success() ) {
			XmlDocument xml = NetworkManager.Instance.GetResponseXml();
			int code = ((XmlNode)xml).GetInnerValue( "response/code" ).ToInt();
			if( code == 0 ) {
				int itemid = ((XmlNode)xml).GetInnerValue( "response/decoid" ).ToInt();
				XmlNode node = ((XmlNode)xml).SelectSingleNode( "response/myinfo" );
				LobbyScene lobby = SceneManager.Instance.GetLobbyScene();
				lobby.SetMyInfo( node, Const.FruitPointAddType.kPurchaseItem );
				PlayerInfo.Instance.AddItem( Const.ItemCategory.kDeco, itemid, 1, 1 );

				UpdateShopSlotUI( Const.ItemCategory.kDeco, false );
			} else {
				NetworkManager.Instance.ResponseFail( code );
			}
		}
		PopupManager.Instance.CloseLoading();
	}

	/// <summary>
	/// Same flow as PurchaseCape, for pets, using the pet id the server returns.
	/// </summary>
	private IEnumerator PurchasePet( int itemId )
	{
		ShopItem shopItem = ShopItemInfo.Instance.GetItem( Const.ItemCategory.kPet, itemId );
		Post message = new Post( "purchase_pet.php" );
		message.AddField( "strId", NetworkManager.Instance.Userkey );
		message.AddField( "itemId", shopItem.ItemId );
		message.AddField( "price", (int)shopItem.ShopPrice );
		bool success = false;
		PopupManager.Instance.AddLoading();
		yield return StartCoroutine(  NetworkManager.Instance.Send( message ) );
		if( NetworkManager.Instance.Success() ) {
			XmlDocument xml = NetworkManager.Instance.GetResponseXml();
			int code = ((XmlNode)xml).GetInnerValue( "response/code" ).ToInt();
			if( code == 0 ) {
				int petId = ((XmlNode)xml).GetInnerValue( "response/petid" ).ToInt();
				XmlNode node = ((XmlNode)xml).SelectSingleNode( "response/myinfo" );
				LobbyScene lobby = SceneManager.Instance.GetLobbyScene();
				lobby.SetMyInfo( node, Const.FruitPointAddType.kPurchaseItem );
				PlayerInfo.Instance.AddItem( Const.ItemCategory.kPet, petId, 1, 1 );

				string msg = ResourceManager.Instance.GetString("ui_purchase_success");
				PopupManager.Instance.AddNoticeSimple( msg, true );

				success = true;
			} else {
				NetworkManager.Instance.ResponseFail( code );
			}
		}
		PopupManager.Instance.CloseLoading();
		if( success ) {
			StartCoroutine( "ShowPurchaseItemSelect", shopItem );
		}
	}
	/// <summary>
	/// Buys a pet egg. The server chooses the pet and its level; the egg-open popup shows the
	/// result, and an optional reward item is handled after a delay.
	/// </summary>
	private IEnumerator PurchasePetEgg( int itemId )
	{
		ShopItem shopItem = ShopItemInfo.Instance.GetItem( Const.ItemCategory.kPetEgg, itemId );
		Post message = new Post( "purchase_petegg.php" );
		message.AddField( "strId", NetworkManager.Instance.Userkey );
		message.AddField( "itemId", shopItem.ItemId );
		message.AddField( "price", (int)shopItem.ShopPrice );
		PopupManager.Instance.AddLoading();
		yield return StartCoroutine(  NetworkManager.Instance.Send( message ) );
		if( NetworkManager.Instance.Success() ) {
			XmlDocument xml = NetworkManager.Instance.GetResponseXml();
			int code = ((XmlNode)xml).GetInnerValue( "response/code" ).ToInt();

			if( code == 0 ) {
				int petId		= ((XmlNode)xml).GetInnerValue( "response/petid" ).ToInt();
				int petLevel	= ((XmlNode)xml).GetInnerValue( "response/petlevel" ).ToInt();
				{
					XmlNode node = ((XmlNode)xml).SelectSingleNode( "response/myinfo" );
					LobbyScene lobby = SceneManager.Instance.GetLobbyScene();
					lobby.SetMyInfo( node, Const.FruitPointAddType.kPurchaseItem );
				}

				string name = ItemCategoryInfo.Instance.GetItemName( Const.ItemCategory.kPet, petId );
				GameObject goPopup = PopupManager.Instance.AddPopup( "peteggopen" );
				if( goPopup != null ) {
					PetEggOpenPopup popup = goPopup.GetComponent<PetEggOpenPopup>();
					if( popup != null ) {
						bool isNew = false;
						// This lookup must run before the AddItem call further down. Once the pet
						// is added it would always be found, and isNew would always be false.
						InvenItem invenItem = PlayerInfo.Instance.GetInvenItem( Const.ItemCategory.kPet, petId );
						if( invenItem == null ) {
							isNew = true;
						}
						// The egg's grade value is cast to the popup's egg grade type.
						popup.Load( (Const.PetEggGradeType)shopItem.Grade, petId, isNew );
					}
				}

				{
					XmlNode node = ((XmlNode)xml).SelectSingleNode( "response/rewarditem" );
					if( node != null ) {
						int rewardCategory	= node.GetAttrValue( "category" ).ToInt();
						int rewardItemId	= node.GetAttrValue( "itemid" ).ToInt();
						int rewardLevel		= node.GetAttrValue( "level" ).ToInt();
						int rewardAmount	= node.GetAttrValue( "amount" ).ToInt();
						// A full inventory shows the mailbox notice instead of the reward popup;
						// both run after 1.5 seconds.
						bool rewardInvenFull	= node.GetAttrValue( "inven_full" ).ToBool();
						if( rewardInvenFull ) {
							StartCoroutine( "ShowInvenFull" );
						}
						else {
							string msg			= ResourceManager.Instance.GetString( "ui_reward_levelmax" );
							StartCoroutine( ShowRewardItem( (Const.ItemCategory)rewardCategory, rewardItemId,
															rewardLevel, rewardAmount, msg ) );
						}
					}
				}


				// The inventory gets the level the server rolled, not 1. The pet page is then
				// rebuilt in egg mode.
				PlayerInfo.Instance.AddItem( Const.ItemCategory.kPet, petId, petLevel, 1 );
				UpdateShopSlotUI( Const.ItemCategory.kPet, true );
			} else {
				// Code 37 goes to AddErrorNotice; every other non-zero code goes to the generic
				// ResponseFail handler.
				switch( code ) {
				case 37 :
					PopupManager.Instance.AddErrorNotice( code );
					break;
				default :
					NetworkManager.Instance.ResponseFail( code );
					break;
				}
			}
		}
		PopupManager.Instance.CloseLoading();
	}
	/// <summary>
	/// Buys a set item, which can grant several items. The moneytype field is 2 or 3 depending on a
	/// NetworkManager flag.
	/// </summary>
	private IEnumerator PurchaseSetItem( int itemId )
	{
		ShopItem shopItem = ShopItemInfo.Instance.GetItem( Const.ItemCategory.kSetItem, itemId );
		Post message = new Post( "purchase_setitem.php" );
		message.AddField( "strId", NetworkManager.Instance.Userkey );
		message.AddField( "itemId", shopItem.ItemId );
		message.AddField( "price", (int)shopItem.ShopPrice );
		if( NetworkManager.Instance.IsNaver ) {
			message.AddField( "moneytype", 2 );
		} else {
			message.AddField( "moneytype", 3 );
		}
		PopupManager.Instance.AddLoading();
		yield return StartCoroutine(  NetworkManager.Instance.Send( message ) );
		if( NetworkManager.Instance.Success() ) {
			XmlDocument xml = NetworkManager.Instance.GetResponseXml();
			int code = ((XmlNode)xml).GetInnerValue( "response/code" ).ToInt();
			if( code == 0 ) {
				SceneManager.Instance.GetLobbyScene().SetMyInfo( ((XmlNode)xml).SelectSingleNode( "response/myinfo" ), Const.FruitPointAddType.kPurchaseItem );
				XmlNodeList nodelist = ((XmlNode)xml).SelectNodes( "response/item" );
				// Each granted item gets its own delayed coroutine, and they all start now, so
				// their notices arrive together after about 1.5 seconds.
				foreach( XmlNode node in nodelist ) {
					int category = node.GetAttrValue( "category" ).ToInt();
					int itemid	 = node.GetAttrValue( "itemid" ).ToInt();
					int level	 = node.GetAttrValue( "level" ).ToInt();
					int amount	 = node.GetAttrValue( "amount" ).ToInt();
					bool invenfull	 = node.GetAttrValue( "invenfull" ).ToBool();
					if( invenfull ) {
						StartCoroutine( "ShowInvenFull" );
					}
					else {
						string msg = ResourceManager.Instance.GetString( "ui_reward_setitem" );
						StartCoroutine( ShowRewardItem( (Const.ItemCategory)category, itemid,
														level, amount, msg ) );
					}
				}
				{
					string msg = ResourceManager.Instance.GetString("ui_purchase_success");
					PopupManager.Instance.AddNoticeSimple( msg, true );
				}
				// Refreshes whichever page is open, because set items are listed on the character
				// page.
				UpdateShopSlotUI( m_currentCategory, false );
			} else {
				NetworkManager.Instance.ResponseFail( code );
			}
		}
		PopupManager.Instance.CloseLoading();
	}

	/// <summary>
	/// Started by name. After the delay it shows the notice and increments MailBoxCount on the
	/// client by one, so the mailbox count changes without another request.
	/// </summary>
	private IEnumerator ShowInvenFull()
	{
		yield return new WaitForSeconds( 1.5f );

		string msg = ResourceManager.Instance.GetString("ui_inven_full_mailbox");
		PopupManager.Instance.AddNoticeSimple( msg, false );

		PlayerInfo.Instance.MailBoxCount = PlayerInfo.Instance.MailBoxCount + 1;
	}


	/// <summary>
	/// The delay lets the purchase notices show first; PushRewardItem then queues the reward with
	/// the given message.
	/// </summary>
	private IEnumerator ShowRewardItem( Const.ItemCategory category, int itemId, int level, int amount, string msg )
	{
		yield return new WaitForSeconds( 1.5f );
		PlayerInfo.Instance.PushRewardItem( category, itemId, level, amount, msg, true );
	}

	/// <summary>
	/// Scrolls a page to the slot matching category, id and experience flag, animated by
	/// SpringPanel with strength 8. The target is the start position shifted left by whole cells;
	/// for example, slot 3 with cellWidth 200 ends 600 left of m_positionBegin. If nothing matches,
	/// the page stays where it is.
	/// </summary>
	public void MoveItemView( Const.ItemCategory category, int itemId, bool experience )
	{
		DragShop dragShop = GetDragShop( category );
		if( dragShop == null ) {
			return;
		}

		float cellWidth = (float)dragShop.m_grid.cellWidth;
		List<ShopSlot> list = dragShop.m_shopSlot;
		for( int i = 0; i < list.Count; i++ ) {
			if( list[i].Category == category && list[i].ItemId == itemId && list[i].Experience == experience ) {
				Vector3 scrollValue = dragShop.m_positionBegin - new Vector3( cellWidth * i, 0f, 0f );
				SpringPanel.Begin( dragShop.m_panel.gameObject, scrollValue, 8f );
				return;
			}
		}
	}

	/// <summary>
	/// Deletes a deco item on the server. On code 0 it removes the item locally and rebuilds the
	/// deco page with auto-scroll.
	/// </summary>
	private IEnumerator DeleteDeco( int itemId )
	{
		Post message = new Post( "delete_deco.php" );
		message.AddField( "strId", NetworkManager.Instance.Userkey );
		message.AddField( "decoId", itemId );
		PopupManager.Instance.AddLoading();
		yield return StartCoroutine(  NetworkManager.Instance.Send( message ) );
		if( NetworkManager.Instance.Success() ) {
			XmlDocument xml = NetworkManager.Instance.GetResponseXml();
			int code = ((XmlNode)xml).GetInnerValue( "response/code" ).ToInt();
			if( code == 0 ) {
				PlayerInfo.Instance.DeleteInvenItem( Const.ItemCategory.kDeco, itemId );
				SetShopSlotListUI( Const.ItemCategory.kDeco );

			} else {
				NetworkManager.Instance.ResponseFail( code );
			}
		}
		PopupManager.Instance.CloseLoading();
	}

	/// <summary>
	/// Rebuilds a page without auto-scroll. InitShopSlotUI still resets the panel to its start
	/// position, so the page opens at its first slot.
	/// </summary>
	public void UpdateShopSlotUI( Const.ItemCategory category, bool isPetEgg )
	{
		StartCoroutine( InitShopSlotUI( category, isPetEgg, false ) );
	}

	/// <summary>
	/// Opens the starting category and then waits for the experience list, if it is not loaded yet,
	/// before building slots, because the slot builders read ExperienceItemInfo.
	/// </summary>
	private IEnumerator InitShopList()
	{
		SetCategory( m_initCategory );
		m_initCategory = Const.ItemCategory.kCharacter;

		if( false == ExperienceItemInfo.Instance.IsInitList() ) {
			yield return StartCoroutine( "GetShopExperienceList" );
		}

		// 리스트 구성
		SetShopSlotListUI( m_currentCategory );
	}
	/// <summary>
	/// Rebuilds one category page: it sets titles and the detail view, hides all four pages, clears
	/// old slots, resets the scroll, waits one frame, then adds slots in a fixed order. On the pet
	/// page that order is the pet egg, then experience items, then shop items. Slot order equals
	/// grid position, which Update, MoveItemView and InitScroll rely on.
	/// </summary>
	private IEnumerator InitShopSlotUI( Const.ItemCategory category, bool isPetEgg, bool autoScroll )
	{
		if( category == Const.ItemCategory.kPet ) {
			m_uiPetTitle.SetActive( true );
			m_uiDecoTitle.SetActive( false );
			m_uiDecoEmpty.SetActive( false );
			// A player without a pet is shown the egg view even when the caller did not ask for
			// it.
			if( PlayerInfo.Instance.PetId <= 0 ) {
				isPetEgg = true;
			}
		}
		else if( category == Const.ItemCategory.kDeco ) {
			m_uiPetTitle.SetActive( false );
			m_uiDecoTitle.SetActive( true );
			Dictionary<int, InvenItem> list = PlayerInfo.Instance.GetInvenList( Const.ItemCategory.kDeco );
			string format = ResourceManager.Instance.GetString( "ui_lobbyshop_inven" );
			m_uiDecoInvenAmount.text = string.Format( format, list.Count, PlayerInfo.Instance.DecoInvenAmount );
			if( list.Count > 0 ) {
				m_uiDecoEmpty.SetActive( false );
			}
			else {
				m_uiDecoEmpty.SetActive( true );
			}
		} else {
			m_uiPetTitle.SetActive( false );
			m_uiDecoTitle.SetActive( false );
			m_uiDecoEmpty.SetActive( false );
		}

		if( isPetEgg == true ) {
			m_uiShopView.gameObject.SetActive( false );
			m_uiShopViewPetEgg.gameObject.SetActive( true );
			m_uiShopViewDeco.gameObject.SetActive( false );

			// Caches id 0, so the next Update treats whatever slot is centred as a change and
			// refreshes the detail view.
			m_shopViewItemCategory = category;
			m_shopViewItemId = 0;
		}
		else if( category == Const.ItemCategory.kDeco ) {
			m_uiShopView.gameObject.SetActive( false );
			m_uiShopViewPetEgg.gameObject.SetActive( false );
			m_uiShopViewDeco.gameObject.SetActive( true );
		}
		else {
			m_uiShopView.gameObject.SetActive( true );
			m_uiShopViewPetEgg.gameObject.SetActive( false );
			m_uiShopViewDeco.gameObject.SetActive( false );
		}

		m_dragShopPageChar.m_panel.gameObject.SetActive( false );
		m_dragShopPagePet.m_panel.gameObject.SetActive( false );
		m_dragShopPageCape.m_panel.gameObject.SetActive( false );
		m_dragShopPageDeco.m_panel.gameObject.SetActive( false );

		DragShop dragShop = GetDragShop( category );
		if( dragShop == null ) {
			yield break;
		}

		GameObject panel = dragShop.m_panel.gameObject;
		GameObject parent = dragShop.m_grid.gameObject;

		panel.SetActive( true );

		// DestroyImmediate removes the old slots at once, so Reposition later in this method lays
		// out only the new ones.
		for( int i = 0; i < dragShop.m_shopSlot.Count; i++ ) {
			NGUITools.DestroyImmediate( dragShop.m_shopSlot[i].gameObject );
		}
		dragShop.m_shopSlot.Clear();

		// 초기 위치로 이동
		dragShop.m_panel.MoveRelative( dragShop.m_positionBegin - dragShop.m_panel.transform.localPosition );

		// The builders run a frame after the old slots are removed and the panel is moved.
		yield return null;

		if( category == Const.ItemCategory.kPet ) {
			SetPetEggItemList( Const.ItemCategory.kPetEgg, dragShop.m_shopSlot, parent );
		}
		SetExperienceItemList( category, dragShop.m_shopSlot, parent );
		SetShopItemList( category, dragShop.m_shopSlot, parent );

		dragShop.m_grid.Reposition();

		// 들어갔을 때 자동스크롤
		if( autoScroll ) {
			InitScroll( category );
		}

		yield return null;
	}

	/// <summary>
	/// Jumps a freshly built page to the player's current item without animation. The pet page
	/// always returns to the start. Deco keeps itemId -1, so the deco page moves only if a slot has
	/// that id.
	/// </summary>
	private void InitScroll( Const.ItemCategory category )
	{
		DragShop dragShop = null;
		int itemId = -1;
		switch( category ) {
		case Const.ItemCategory.kCharacter :
			dragShop = m_dragShopPageChar;
			itemId = PlayerInfo.Instance.CharacterId;
			break;
		case Const.ItemCategory.kPet :
			dragShop = m_dragShopPagePet;
			itemId = PlayerInfo.Instance.PetId;
			break;
		case Const.ItemCategory.kCape :
			dragShop = m_dragShopPageCape;
			itemId = PlayerInfo.Instance.CapeId;
			break;
		case Const.ItemCategory.kDeco :
			dragShop = m_dragShopPageDeco;
			break;
		default :
			break;
		}

		if( dragShop == null ) {
			return;
		}

		if( category == Const.ItemCategory.kPet ) {
			// 경험치가 올랐을 수 있으므로 그냥 이렇게 하자
			Vector3 move = dragShop.m_positionBegin - dragShop.m_panel.transform.localPosition;
			dragShop.m_panel.MoveRelative( move );
			// MoveRelative is not a drag, so the page's drag-finished handler is called by hand to
			// let it react to the new position.
			if( dragShop.m_panel.onDragFinished != null ) {
				dragShop.m_panel.onDragFinished();
			}
		}
		else {
			List<ShopSlot> list = dragShop.m_shopSlot;
			for( int i = 0; i < list.Count; i++ ) {
				if( list[i].ItemId == itemId ) {
					float cellWidth = (float)dragShop.m_grid.cellWidth;
					// The move is relative, so the current offset is cancelled and then whole
					// cells are added. Example: panel at begin.x-50, slot 2, cellWidth 200 gives
					// 50-400 = -350, which leaves the panel at begin.x-400.
					Vector3 move = dragShop.m_positionBegin - dragShop.m_panel.transform.localPosition + new Vector3( i * -cellWidth, 0f, 0f );
					dragShop.m_panel.MoveRelative( move );
					if( dragShop.m_panel.onDragFinished != null ) {
						dragShop.m_panel.onDragFinished();
					}
					break;
				}
			}
		}
	}

	/// <summary>
	/// Adds at most one pet egg slot, built from the first entry the dictionary enumerates, because
	/// the loop breaks after one.
	/// </summary>
	private void SetPetEggItemList( Const.ItemCategory category, List<ShopSlot> list, GameObject parent )
	{
		Dictionary<int, ShopItem> shopList = ShopItemInfo.Instance.GetShopItemList( category );
	
		foreach( KeyValuePair<int, ShopItem> pair in shopList ) {
			ShopItem item = pair.Value;

			GameObject prefab = m_prefabPetEgg;
			GameObject go = NGUITools.AddChild( parent, prefab );

			ShopSlot slot = go.GetComponent<ShopSlot>();
			slot.InitUI( item );
			list.Add( slot );

			break;
		}
	}

	/// <summary>
	/// Adds experience slots sorted by their order value; each slot shows the matching ShopItem
	/// with the experience level applied.
	/// </summary>
	private void SetExperienceItemList( Const.ItemCategory category, List<ShopSlot> list, GameObject parent )
	{
		List<ExperienceItem> worklist = ExperienceItemInfo.Instance.GetValidList( category );
		worklist.Sort( ExperienceItem.SortByOrder );
		foreach( ExperienceItem item in worklist ) {
			ShopItem shopitem = ShopItemInfo.Instance.GetItem( category, item.ItemId );

			GameObject prefab = m_prefabNormal;
			GameObject go = NGUITools.AddChild( parent, prefab );
	
			ShopSlot slot = go.GetComponent<ShopSlot>();
			slot.InitUI( shopitem );
			slot.SetExperienceItem( item.Level );

			list.Add( slot );
		}
	}

	/// <summary>
	/// Collects the category's shop items, sorts them, and adds slots only for items marked as shop
	/// slots. Character and cape entries are dropped when their info is missing from
	/// ResourceManager.
	/// </summary>
	private void SetShopItemList( Const.ItemCategory category, List<ShopSlot> list, GameObject parent )
	{
		List<ShopItem> worklist = new List<ShopItem>();

		// 캐릭터일 경우 세트용 캐릭터를 먼저 넣는다
		switch( category ) {
		case Const.ItemCategory.kCharacter :
			{
				Dictionary<int, ShopItem> setItemlist = ShopItemInfo.Instance.GetShopItemList( Const.ItemCategory.kSetItem );

				foreach( KeyValuePair<int, ShopItem> pair in setItemlist ) {
					CharInfo characterInfo = ResourceManager.Instance.GetCharacterInfo( pair.Value.ItemId );
					if( characterInfo == null ) {
						continue;
					}
					worklist.Add(pair.Value);
				}

				Dictionary<int, ShopItem> shoplist = ShopItemInfo.Instance.GetShopItemList( category );

				foreach( KeyValuePair<int, ShopItem> pair in shoplist ) {
					CharInfo characterInfo = ResourceManager.Instance.GetCharacterInfo( pair.Value.ItemId );
					if( characterInfo == null ) {
						continue;
					}
					worklist.Add(pair.Value);
				}

				// Set items and plain characters are sorted together by grade, so set items can
				// end up anywhere in the list.
				worklist.Sort( ShopItem.SortByGrade );
				break;
			}
		case Const.ItemCategory.kPet :
			{
				Dictionary<int, ShopItem> shoplist = ShopItemInfo.Instance.GetShopItemList( category );

				foreach( KeyValuePair<int, ShopItem> pair in shoplist ) {
					worklist.Add(pair.Value);
				}
				worklist.Sort( ShopItem.SortInPet );
				break;
			}
		case Const.ItemCategory.kCape :
			{
				Dictionary<int, ShopItem> shoplist = ShopItemInfo.Instance.GetShopItemList( category );

				foreach( KeyValuePair<int, ShopItem> pair in shoplist ) {
					CapeInfo capeInfo = ResourceManager.Instance.GetCapeInfo( pair.Value.ItemId );
					if( capeInfo == null ) {
						continue;
					}
					worklist.Add(pair.Value);
				}
				worklist.Sort( ShopItem.SortByGrade );
				break;
			}
		case Const.ItemCategory.kDeco :
			{
				Dictionary<int, ShopItem> shoplist = ShopItemInfo.Instance.GetShopItemList( category );

				foreach( KeyValuePair<int, ShopItem> pair in shoplist ) {
					worklist.Add(pair.Value);
				}
				worklist.Sort( ShopItem.SortByGradeDesc );
				break;
			}
		default :
			break;
		}


		foreach( ShopItem item in worklist ) {
			if( item.IsShopSlot == false ) {
				continue;
			}

			GameObject prefab = null;
			// An item whose category has no prefab gets no slot.
			switch( item.Category ) {
			case Const.ItemCategory.kCharacter :
			case Const.ItemCategory.kPet :
			case Const.ItemCategory.kCape :
				prefab = m_prefabNormal;
				break;
			case Const.ItemCategory.kDeco :
				prefab = m_prefabDeco;
				break;
			case Const.ItemCategory.kSetItem :
				prefab = m_prefabSetItem;
				break;
			default :
				break;
			}

			if( prefab == null ) {
				continue;
			}

			GameObject	go = NGUITools.AddChild( parent, prefab );
			ShopSlot slot = go.GetComponent<ShopSlot>();
			slot.InitUI( item );
			list.Add( slot );
		}
	}

	/// <summary>
	/// Pet eggs share the pet page. Any category without a page returns null, and callers stop
	/// there.
	/// </summary>
	private DragShop GetDragShop( Const.ItemCategory category )
	{
		switch( category ) {
		case Const.ItemCategory.kCharacter :
			return m_dragShopPageChar;
		case Const.ItemCategory.kPetEgg :
		case Const.ItemCategory.kPet :
			return m_dragShopPagePet;
		case Const.ItemCategory.kCape :
			return m_dragShopPageCape;
		case Const.ItemCategory.kDeco :
			return m_dragShopPageDeco;
		default :
			break;
		}
		return null;
	}

	public void SetInitCategory( Const.ItemCategory category )
	{
		m_initCategory = category;
	}

	/// <summary>
	/// Updates the current category and its tab highlight only; callers rebuild the list
	/// separately. An unlisted category leaves the highlights as they were.
	/// </summary>
	private void SetCategory( Const.ItemCategory category )
	{
		m_currentCategory = category;

		switch( category ) {
		case Const.ItemCategory.kCharacter :
			m_uiCategoryCharacterOn.SetActive( true );
			m_uiCategoryPetOn.SetActive( false );
			m_uiCategoryCapeOn.SetActive( false );
			m_uiCategoryDecoOn.SetActive( false );
			break;
		case Const.ItemCategory.kPet :
			m_uiCategoryCharacterOn.SetActive( false );
			m_uiCategoryPetOn.SetActive( true );
			m_uiCategoryCapeOn.SetActive( false );
			m_uiCategoryDecoOn.SetActive( false );
			break;
		case Const.ItemCategory.kCape :
			m_uiCategoryCharacterOn.SetActive( false );
			m_uiCategoryPetOn.SetActive( false );
			m_uiCategoryCapeOn.SetActive( true );
			m_uiCategoryDecoOn.SetActive( false );
			break;
		case Const.ItemCategory.kDeco :
			m_uiCategoryCharacterOn.SetActive( false );
			m_uiCategoryPetOn.SetActive( false );
			m_uiCategoryCapeOn.SetActive( false );
			m_uiCategoryDecoOn.SetActive( true );
			break;
		default :
			break;
		}
	}


	/// <summary>
	/// Notice callback: yes starts the coroutine named PurchaseInven by string, and no or any other
	/// answer does nothing.
	/// </summary>
	private void OnReturnPurchaseInven( Notice.Return ret )
	{
		switch( ret ) {
		case Notice.Return.kYes :
			StartCoroutine( "PurchaseInven" );
			break;
		case Notice.Return.kNo :
			break;
		default :
			break;
		}
	}

	/// <summary>
	/// Fetches the deco inventory-extension products. The stored list is cleared before sending, so
	/// it stays empty if the request or the code check fails. Every product gets price type 1, and
	/// the popup opens only on code 0.
	/// </summary>
	private IEnumerator GetShopInvenList()
	{
		Post message = new Post( "get_shoplist_inven.php" );
		message.AddField( "strId", NetworkManager.Instance.Userkey );
		message.AddField( "market", NetworkManager.Instance.Market );
		PopupManager.Instance.AddLoading();
		ShopItemInfo.Instance.Clear( Const.ItemCategory.kDecoInvenExtend );
		yield return StartCoroutine(  NetworkManager.Instance.Send( message ) );
		if( NetworkManager.Instance.Success() ) {
			XmlDocument xml = NetworkManager.Instance.GetResponseXml();
			int code = ((XmlNode)xml).GetInnerValue( "response/code" ).ToInt();
			if( code == 0 ) {
				XmlNodeList nodeList = ((XmlNode)xml).SelectNodes( "response/product_list/product" );
				foreach( XmlNode node in nodeList ) {
					ShopItem item = new ShopItem();
					item.Category	= Const.ItemCategory.kDecoInvenExtend;
					item.ItemId		= node.GetInnerValue( "itemid" ).ToInt();
					item.Price		= node.GetInnerValue( "price" ).ToInt();
					item.PriceBefore= node.GetInnerValue( "price_before" ).ToInt();
					item.PriceType	= 1;
					item.Amount		= node.GetInnerValue( "amount" ).ToInt();
					item.Status		= node.GetInnerValue( "status" ).ToInt();
					item.Order		= node.GetInnerValue( "order" ).ToInt();
					ShopItemInfo.Instance.AddItem( Const.ItemCategory.kDecoInvenExtend, item );
				}
				ShowNoticePurchaseInven();
			} else {
				NetworkManager.Instance.ResponseFail( code );
			}
		}
		PopupManager.Instance.CloseLoading();
	}

	private void ShowNoticePurchaseInven()
	{
		PopupManager.Instance.AddPopup( "decoinvenextend" );
	}

    /// <summary>
    /// Stores the item first, then after 1.5 seconds asks yes or no. The notice calls
    /// OnReturnPurchaseSelect on this GameObject by name.
    /// </summary>
    private IEnumerator ShowPurchaseItemSelect(ShopItem shopItem)
    {
		m_purchaseItemSelect = shopItem;

        yield return new WaitForSeconds(1.5f);

        string title = ResourceManager.Instance.GetString("ui_notice_title");
        string format = ResourceManager.Instance.GetString("ui_purchase_select");
		string msg = string.Format( format, ItemCategoryInfo.Instance.GetItemName( shopItem.Category, shopItem.ItemId ) );
        PopupManager.Instance.AddNotice(Notice.Type.kYesNo, title, msg, gameObject, "OnReturnPurchaseSelect", true);
    }
    /// <summary>
    /// Yes asks the lobby scene to select the bought item. No rebuilds that item's page without
    /// auto-scroll.
    /// </summary>
    private void OnReturnPurchaseSelect(Notice.Return ret)
    {
        switch (ret)
        {
        case Notice.Return.kYes:
            {
				LobbyScene lobbyScene = SceneManager.Instance.GetLobbyScene();
				if( lobbyScene ) {
					lobbyScene.SelectItem( m_purchaseItemSelect.Category, m_purchaseItemSelect.ItemId );
				}
			}
            break;
        case Notice.Return.kNo:
            UpdateShopSlotUI(m_purchaseItemSelect.Category, false);
            break;
        }
    }

	/// <summary>
	/// The move type's integer value is used as the tween step index.
	/// </summary>
	public void Move( LobbyScene.SubSceneMoveType moveType )
	{
		m_uiTween.PlayTweenAnim( (int)moveType );
	}

	public void InitPosition( Vector3 pos )
	{
		m_uiTween.gameObject.transform.localPosition = pos;
	}
}
