/*
 * Runs the lobby's fruit exchange screen. It shows today's fruit with the amount needed to
 * exchange it, the six other fruits with send buttons, the fruit box count, an inventory reset
 * timer and an NPC that reacts to results. Init builds the UI, starts a loop that refreshes
 * amounts every 0.02 s and rebuilds when today's fruit or the guide state changes, and sets the
 * NPC to its default pose. Button names routed through OnBtMessage start an exchange request, a
 * send popup or a box-opening popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

public class LobbyFruitPoint : MonoBehaviour 
{
	// 실패 제한
	private const int kFailCountMax = 10;

	/// <summary>
	/// Values index m_uiNpc, so that array needs at least kMax (4) entries in this order.
	/// </summary>
	private enum NpcStatus
	{
		kDefault = 0,
		kTodayFruitSuccess = 1,
		kFail = 2,
		kLimit = 3,
		kMax,
	}

	// 트윈 처리
	public TweenControllerStep m_uiTween;

	public UILabel m_uiTodayFruitName;
	public UILabel m_uiTodayFruitAmountUnit;
	public UILabel m_uiTodayFruitMessage;
	public UISprite m_uiTodayFruitIcon;
    public UILabel m_uiFruitBoxCount;

	public UISprite[] m_uiFruitIcon;
	public UILabel[] m_uiFruitAmount;
	public GameObject[] m_uiFruitEnable;
	public GameObject[] m_uiFruitDisable;

	public UILabel m_uiFruitText;

	/// <summary>
	/// Fruit id per display slot: slot 0 is today's fruit, and slots 1 to 6 hold the others in
	/// ascending order. Ids are one-based, and PlayerInfo amounts are read at id - 1.
	/// </summary>
	private int[] m_uiFruitId = new int[7];
	private int m_todayFruitId;
	private int m_todayFruitNecessary;

	/// <summary>
	/// True while today's fruit is the fixed guide value, so leaving the guide triggers a rebuild.
	/// </summary>
	private bool m_guideExchangeFruit;

	public GameObject[] m_uiNpc;
	/// <summary>
	/// Failures counted toward the limit pose; it starts at a random value, so the limit pose
	/// appears after a varying number of failures.
	/// </summary>
	private int m_failCount;

	private void Awake()
	{
		if(m_uiTween.tweenAnim.Length != 4)
		{
		}

		if(m_uiFruitIcon.Length != 7)
		{
		}		
		
		if(m_uiFruitAmount.Length != 7)
		{
		}

		if(m_uiFruitEnable.Length != 6)
		{
		}

		if(m_uiFruitDisable.Length != 6)
		{
		}
	}

	public void Init()
	{
		ResetUI();

		// Integer Random.Range excludes the max, giving 1 to 9; e.g. a start of 9 shows the limit
		// pose on the first failure.
		m_failCount = Random.Range(1, kFailCountMax);

		StartCoroutine("UpdateFruitPoint");

		SetNpcStatus(NpcStatus.kDefault);
	}

	/// <summary>
	/// InitTodayFruit must set the id and needed amount before SetFruitUI reads them.
	/// </summary>
	private void ResetUI()
	{
		InitTodayFruit();
		
		SetFruitUI();
		SetFruitPointUI();

		SetFruitText();	
	}

	private void InitTodayFruit()
	{
		// During the exchange guide, today's fruit is fixed at id 1 and needs 5, whatever the
		// player's data says.
		if(GuideManager.Instance.GuideCategory == Const.GuideCategory.kGuide02_ExchangeFruitPoint)
   		{
       		m_guideExchangeFruit = true;
       		m_todayFruitId = 1;
       		m_todayFruitNecessary = 5;
   		}
   		else
   		{
       		m_guideExchangeFruit = false;
       		m_todayFruitId = PlayerInfo.Instance.TodayFruitId;
       		m_todayFruitNecessary = PlayerInfo.Instance.TodayFruitNecessary;
   		}
	}

	private IEnumerator UpdateFruitPoint()
	{
		while(true)
		{
			// 가이드 해제 되면 리셋!
			if(m_guideExchangeFruit && GuideManager.Instance.GuideCategory != Const.GuideCategory.kGuide02_ExchangeFruitPoint)
			{
				ResetUI();
			}
			else if(!m_guideExchangeFruit && m_todayFruitId != PlayerInfo.Instance.TodayFruitId)
			{
				ResetUI();
			}
			else
			{
				// 과일 보유량 정보 갱신
				for(int i = 0; i < 7; ++i)
				{
					int fruitId = m_uiFruitId[i];
					int amount = PlayerInfo.Instance.GetFruitAmount(fruitId - 1);
					m_uiFruitAmount[i].text = string.Format("x{0}", amount);
					
					// Slot 0 is today's fruit and has no send button; buttons for slots 1 to 6 use
					// the Enable/Disable index i - 1.
					if(i == 0)
					{
						continue;
					}
						
					// 보유량 10개 미만이면 선물 불가능
					if(amount < kFailCountMax)
					{
						m_uiFruitEnable[i-1].SetActive(false);
						m_uiFruitDisable[i-1].SetActive(true);
					}
					else
					{
						m_uiFruitEnable[i-1].SetActive(true);
						m_uiFruitDisable[i-1].SetActive(false);
					}
				}			

				SetFruitPointUI();	
			}

			// Polls about fifty times a second; the loop has no exit of its own.
			yield return new WaitForSeconds(0.02f);
		}
	}

	private void SetFruitPointUI()
	{
		// FruitBox 로 변환
		int fruitBoxCount = PlayerInfo.Instance.FruitPoint / 100;

		m_uiFruitBoxCount.text = string.Format("x{0}", fruitBoxCount); 
	}
	
	private void SetFruitText()
	{	
		string msg1 = ResourceManager.Instance.GetString("lb_lobbyfruitpoint_warning");		
		string msg2 = string.Empty;
		
		float time = PlayerInfo.Instance.FruitInvenResetTime;
		
		int day, hour, min;
		// Only the largest nonzero unit is shown, e.g. 1 day 5 hours shows only days; under an
		// hour shows minutes, including 0.
		Help.GetLeftTime(time, out day, out hour, out min);
		if(day > 0)
		{
			string str = ResourceManager.Instance.GetString("ui_shopslot_lefttime_day");
			msg2 = string.Format(str, day);
			
		}
		else if(hour > 0)
		{
			string str = ResourceManager.Instance.GetString("ui_shopslot_lefttime_hour");
			msg2 = string.Format(str, hour);
		}
		else
		{
			string str = ResourceManager.Instance.GetString("ui_shopslot_lefttime_min");
			msg2 = string.Format(str, min);
		}
		
		m_uiFruitText.text = string.Format("{0} ({1})", msg1, msg2);
	}

	private void SetFruitUI()
	{
		m_uiTodayFruitName.text = ItemCategoryInfo.Instance.GetItemName(Const.ItemCategory.kFruit, m_todayFruitId);

		string countStr = ResourceManager.Instance.GetString("ui_count");
		m_uiTodayFruitAmountUnit.text = string.Format(countStr, m_todayFruitNecessary);

		m_uiTodayFruitName.color = ColorManager.Instance.GetFruitColor(m_todayFruitId);
		m_uiTodayFruitAmountUnit.color = ColorManager.Instance.GetFruitColor(m_todayFruitId);
		m_uiTodayFruitMessage.color = ColorManager.Instance.GetFruitColor(m_todayFruitId);
	
		m_uiTodayFruitIcon.spriteName = string.Format("itemFruit{0}Big", m_todayFruitId);

		// 오늘의 과일 정보 갱신
		m_uiFruitIcon[0].spriteName = string.Format("fruitIcon_{0:000}", m_todayFruitId);
		m_uiFruitIcon[0].MakePixelPerfect();
		m_uiFruitAmount[0].text = string.Format("x{0}", PlayerInfo.Instance.GetFruitAmount(m_todayFruitId-1));
		m_uiFruitId[0] = m_todayFruitId;	
		
		// 오늘과일을 제외한 나머지 과일 정보 갱신
		int step = 0;
		// Walks fruit ids 1 to 7 while skipping today's. E.g. with today's id 3, the steps run 0,
		// 1, 3, 4, 5, 6, so slots 1 to 6 get ids 1, 2, 4, 5, 6, 7.
		for(int i = 1; i < 7; ++i)
		{
			// index번째 아이템에 오늘의 과일이 나왔을 경우 step을 증가시켜 다음 아이템으로 넘어가게한다
			if(step == m_todayFruitId - 1)
			{
				step++;
			}
			
			m_uiFruitIcon[i].spriteName = string.Format("fruitIcon_{0:000}", (step + 1));
			m_uiFruitIcon[i].MakePixelPerfect();
			m_uiFruitAmount[i].text = string.Format("x{0}", PlayerInfo.Instance.GetFruitAmount(step));
			m_uiFruitId[i] = step + 1;
			
			// 보유량 10개 미만이면 선물 불가능
			if(PlayerInfo.Instance.GetFruitAmount(step) < kFailCountMax)
			{
				m_uiFruitEnable[i-1].SetActive(false);
				m_uiFruitDisable[i-1].SetActive(true);
			}
			else
			{
				m_uiFruitEnable[i-1].SetActive(true);
				m_uiFruitDisable[i-1].SetActive(false);
			}
			
			step++;
		}
	}

	/// <summary>
	/// Dispatches on the clicked object's name; Bt_Send01 to Bt_Send06 pass their number as the
	/// slot index into m_uiFruitId, and unknown names are ignored.
	/// </summary>
	private void OnBtMessage(GameObject go)
    {
        switch(go.name)
        {
            case "Bt_Close" :
                { 
                    GuideManager.Instance.AddGuideEvent(GuideManager.GuideEvent.kBtFruitPointClose);
					SceneManager.Instance.GetLobbyScene().SetSubScene(LobbyScene.LobbySubScene.kMain);
                }
                break;
            case "Bt_OpenBox" :
                {
					OnBtOpenBox();
                }
                break;
			case "Bt_Exchange" :
				{
					OnExchangeTodayFruit();
				}
				break;
            case "Bt_Send01" :
				{
					OnSendFruit(1);
				}
				break;
            case "Bt_Send02" :
				{
					OnSendFruit(2);
				}
				break;
            case "Bt_Send03" :
				{
					OnSendFruit(3);
				}
				break;
            case "Bt_Send04" :
				{
					OnSendFruit(4);
				}
				break;
            case "Bt_Send05" :
				{
					OnSendFruit(5);
				}
				break;
            case "Bt_Send06" :
				{
					OnSendFruit(6);
				}
				break;
            default :
                {
                }
                break;
        }
    }

	// 서버통신
	private void OnExchangeTodayFruit()
	{
		int needAmount = m_todayFruitNecessary;
		// 갯수가 부족하면
		if(PlayerInfo.Instance.GetFruitAmount(m_todayFruitId - 1) < needAmount)
		{
			ShowNpcFail();
			return;
		}
		
		StartCoroutine("ExchangeFruitToPoint", m_todayFruitId);
	}
	
	// 과일전송
	private void OnSendFruit(int btId)
	{
		// Slots 1 to 6 sit after today's fruit, so a send never targets today's fruit.
		int fruitId = m_uiFruitId[btId];
		
		int needAmount = kFailCountMax;
		// 갯수가 부족하면
		if(PlayerInfo.Instance.GetFruitAmount(fruitId - 1) < needAmount)
		{
			ShowNpcFail();
			return;
		}
		
		GameObject obj = PopupManager.Instance.AddPopup("friend_sendfruit");
		if(obj != null)
		{
			FriendSendFruitPopup popup = obj.GetComponent<FriendSendFruitPopup>();
			if(popup != null)
			{
				// 보유중인 과일 갯수를 넘겨주고 팝업을 띄운다
				popup.Init(fruitId, PlayerInfo.Instance.GetFruitAmount(fruitId-1), false);
			}
		}
	}

	/// <summary>
	/// Example: a counter at 8 becomes 9 and shows the fail pose. The next failure reaches 10,
	/// shows the limit pose and restarts the counter at 0 to 9.
	/// </summary>
	private void ShowNpcFail()
	{
		m_failCount++;
		
		if(m_failCount >= kFailCountMax)
		{
			SetNpcStatus(NpcStatus.kLimit);
			m_failCount = Random.Range(0, kFailCountMax);
		}
		else
		{
			SetNpcStatus(NpcStatus.kFail);
		}
	}
	
	/// <summary>
	/// Posts the exchange with the user key, fruit id and current guide step, showing a loading
	/// popup while waiting for the reply.
	/// </summary>
	private IEnumerator ExchangeFruitToPoint(int fruitId)
	{
		Post message = new Post("exchange_fruittopoint.php");
		message.AddField("strId", NetworkManager.Instance.Userkey);
		message.AddField("fruitId", fruitId);
		message.AddField("guidestep", (int)GuideManager.Instance.GuideCategory);

		bool reloadFruitPoint = false;

		PopupManager.Instance.AddLoading();

		yield return StartCoroutine(NetworkManager.Instance.Send(message));
		// When Success is false, no state below changes and only the loading popup is closed.
		if(NetworkManager.Instance.Success())
		{
			XmlDocument xml = NetworkManager.Instance.GetResponseXml();

			int code = xml.GetInnerValue("response/code").ToInt();

			if(code == 0)
			{
				GuideManager.Instance.AddGuideEvent(GuideManager.GuideEvent.kFruitPointExchangeSuccess);

				int amount = xml.GetInnerValue("response/remain").ToInt();
				int exchangeCount = xml.GetInnerValue("response/exchange").ToInt();
				int necessaryAmountNext = xml.GetInnerValue("response/necessaryamount_next").ToInt();

				// The server's remaining amount, exchange count and next needed amount replace the
				// local ones, and a fixed 100 points, one box, are added.
				PlayerInfo.Instance.SetFruitAmount(fruitId - 1, amount);
				PlayerInfo.Instance.AddFruitPoint(100, Const.FruitPointAddType.kExchageFruit);
				PlayerInfo.Instance.TodayFruitExchangeCount = exchangeCount;
				PlayerInfo.Instance.TodayFruitNecessary = necessaryAmountNext;
				
				m_todayFruitNecessary = necessaryAmountNext;

				// 교환 완료 메시지
				string msg = ResourceManager.Instance.GetString("ui_exchangefruit_success");
				PopupManager.Instance.AddNoticeSimple(msg);

				string key = ResourceManager.Instance.GetString("ui_count");
				// Updated here because the polling loop only rebuilds this label when today's
				// fruit changes.
				m_uiTodayFruitAmountUnit.text = string.Format(key, necessaryAmountNext);

				SetNpcStatus(NpcStatus.kTodayFruitSuccess);
			}
			else
			{
				switch(code)
				{
					// RD_LACK_FRUITPOINT				= 61
					// RD_FAIL_TODAYFRUIT_EXCHANGE	= 62
					// RD_FAIL_FRUIT_INVEN_BLANK		= 63
					// RD_FAIL_DECO_INVEN_BLANK		= 64
					case 61 :
					case 62 :
					case 63 :
					case 64 :
						{
							PopupManager.Instance.AddErrorNotice(code);
							// These codes show a notice and then have the lobby reload fruit
							// points; any other code goes to the generic failure handler.
							reloadFruitPoint = true;
						}
						break;
					default :
						{
							NetworkManager.Instance.ResponseFail(code);
						} break;
				}
			}
		}

		PopupManager.Instance.CloseLoading();

		if(reloadFruitPoint)
		{
			LobbyScene lobby = SceneManager.Instance.GetLobbyScene();
			if(lobby)
			{
				// Started on the lobby scene by name, so the reload runs on that object.
				lobby.StartCoroutine("GetFruitPoint");
			}
		}
	} 
    
	// 과일박스 열기
	private void OnBtOpenBox()
    {
        if(PlayerInfo.Instance.FruitPoint < 100)
        {
            string msg = ResourceManager.Instance.GetString("ui_notenough_fruitpoint");
            PopupManager.Instance.AddNoticeSimple(msg);
        }
        else
        {
			GuideManager.Instance.AddGuideEvent(GuideManager.GuideEvent.kBtFruitPointOpenBox);
			PopupManager.Instance.AddPopup("fruitpoint_openbox");
        }
    }
	
	// 오늘의 과일인지 체크
	private bool IsTodayFruit(int fruitId)
	{
		if(m_todayFruitId == fruitId)
		{
			return true;
		}
		       
		return false;
	}

	/// <summary>
	/// Stopping the running display first cancels its pending return to the default pose, so the
	/// new status stays up for its full two seconds.
	/// </summary>
	private void SetNpcStatus(NpcStatus status)
	{
		StopCoroutine("ShowNpcStatus");
		StartCoroutine("ShowNpcStatus", status);
	}

	private IEnumerator ShowNpcStatus(NpcStatus status)
	{
		for(int i = 0; i < (int)NpcStatus.kMax; ++i)
		{
			if(i == (int)status)
			{
				m_uiNpc[i].SetActive(true); 					
			}
			else
			{
				m_uiNpc[i].SetActive(false);
			}
		}

		yield return new WaitForSeconds(2.0f);

		// 기본 상태가 아닐 경우만
		if(status != NpcStatus.kDefault)
		{
			m_uiNpc[(int)status].SetActive(false); 		
			m_uiNpc[(int)NpcStatus.kDefault].SetActive(true);
		}
	}
	
	public void Move(LobbyScene.SubSceneMoveType moveType)
	{
		m_uiTween.PlayTweenAnim((int)moveType);
	}
	
	public void InitPosition(Vector3 pos)
	{
		m_uiTween.gameObject.transform.localPosition = pos;
	}
}
