/*
 * Runs the result scene. Awake speeds scaled time up tenfold, loads the resource tables, plays the
 * scene's audio and starts dropping fruit objects, and Start instantiates the main and front
 * panels. GotoLobby, which the Android back key also calls when no popup is open, adds the game's
 * experience and gold to the player, checks the ranking, and may ask the server for a rank-up
 * reward before level-up handling begins. Level-up handling is a small state machine polled in
 * Update: kCheck asks whether the player can level up, a level-up request moves the state to
 * kWaiting, and returning from the level-up popup sets kCheck again. Level-ups are therefore
 * handled one at a time until the scene switches to the lobby.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

public class GameResultScene : Scene {

    /// <summary>
    /// Interval between successive fruits after the first ten, in scaled seconds. At timeScale 10
    /// the default of 0.5 is 0.05 real seconds.
    /// </summary>
    public float kTimer = 0.5f;

    private enum CheckLevelUpStep {
        kNoCheck = 0,
        kCheck,
        kWaiting,
    };
    
    public GameObject m_uiParentMain;
    public GameObject m_uiParentFront;
    public GameObject m_prefabMain;
    public GameObject m_prefabFront;
    public GameObject[] m_prefabFruit;

    /// <summary>
    /// Scaled time after which the next fruit may be activated.
    /// </summary>
    private float m_timerLast = 0.0f;
    /// <summary>
    /// Shuffled fruit objects created at the scene root. Update hides those that fall below y =
    /// -580, and OnDestroy destroys them.
    /// </summary>
    private GameObject[] m_goFruitList;
    /// <summary>
    /// Starts at kNoCheck, the enum's zero value, so nothing is polled until GotoLobby or
    /// RequestRankUp sets kCheck.
    /// </summary>
    private CheckLevelUpStep m_checkLevelUpStep;
    /// <summary>
    /// Set once a server response reports a level-up. It decides whether RequestLevelUp shows the
    /// popup or moves to the lobby.
    /// </summary>
    private bool m_levelUpSuccess;

    void Awake() {
        // Waits in this scene and in the front panel multiply their durations by Time.timeScale. A
        // scale of 10 therefore speeds up physics and the Time.time-based fruit timer without
        // lengthening those waits in real time.
        Time.timeScale = 10.0f;
        ResourceManager.Instance.Load(ResourceManager.ResourceType.kGameItemInfo);
        ResourceManager.Instance.Load(ResourceManager.ResourceType.kPopupInfo);
        ResourceManager.Instance.Load(ResourceManager.ResourceType.kStringInfo);
        ResourceManager.Instance.Load(ResourceManager.ResourceType.kIconInfo);
        ResourceManager.Instance.Load(ResourceManager.ResourceType.kCharacterInfo);
        ResourceManager.Instance.Load(ResourceManager.ResourceType.kPetInfo);
        ResourceManager.Instance.Load(ResourceManager.ResourceType.kCapeInfo);
        ResourceManager.Instance.Load(ResourceManager.ResourceType.kDecoInfo);

        audio.volume = OptionInfo.Instance.EventVolume;
        audio.Play();  

        m_levelUpSuccess = false;
        ResetUI();

        StartCoroutine("ShowFruitItem");
    }

    void Start() {
        NGUITools.AddChild(m_uiParentMain, m_prefabMain);
        NGUITools.AddChild(m_uiParentFront, m_prefabFront);
    }

    void OnDestroy() {
        // The fruits are instantiated without a parent, so they are not removed along with this
        // object and are destroyed explicitly here.
        if (m_goFruitList != null) {
            for (int i = 0; i < m_goFruitList.Length; i++) {
                Destroy(m_goFruitList[i]);
            }
        }
    }

    void Update() {
        // On Android the back key closes the most recent popup, or leaves for the lobby when no
        // popup is open.
        if (Application.platform == RuntimePlatform.Android) {
            if (Input.GetKeyDown(KeyCode.Escape)) {
                if (PopupManager.Instance.PopupEmpty) {
                    GotoLobby();
                }
                else {
                    PopupManager.Instance.ClosePopupAtLast();
                }
            }
        }

        switch (m_checkLevelUpStep) {
        case CheckLevelUpStep.kNoCheck:
            break;
            
        case CheckLevelUpStep.kCheck:
            if (LevelInfo.Instance.IsLevelUp(PlayerInfo.Instance.Level, PlayerInfo.Instance.Exp)) {
                // StartCoroutine runs RequestLevelUp up to its first yield, and the coroutine sets
                // kWaiting before that yield, so the next Update does not start a second request.
                StartCoroutine("RequestLevelUp");
            }
            else {
                // No level-up ends the flow: the guide event is queued, the lobby is set as the
                // next scene and polling stops.
                GuideManager.Instance.AddGuideEvent(GuideManager.GuideEvent.kMoveToLobby);
                SceneManager.Instance.SetNextScene(Const.SceneType.kLobbyScene);
                m_checkLevelUpStep = CheckLevelUpStep.kNoCheck;
            }
            break;
            
        case CheckLevelUpStep.kWaiting:
            break;
        }
        
        // Fruits that have fallen below y = -580 are deactivated.
        if (m_goFruitList != null) {
        	for (int i = 0; i < m_goFruitList.Length; i++) {
        		if (m_goFruitList[i].activeSelf) {
	        		Vector3 pos = m_goFruitList[i].transform.localPosition;
	        		if (pos.y < -580.0f) {
		        		m_goFruitList[i].SetActive(false);
	        		}
        		}
        	}
        }
    }

    private void ResetUI() {
    }

    /// <summary>
    /// For normal games the ranking is updated. A better rank, meaning a smaller number such as 4
    /// becoming 2, sends the rank-up request, and that request sets kCheck when it finishes; in
    /// every other case kCheck is set at once.
    /// </summary>
    public void GotoLobby() {
        PlayerInfo.Instance.AddExp(GameResultInfo.Instance.Exp);
        PlayerInfo.Instance.AddGold(GameResultInfo.Instance.Gold);
        
        if (PlayerInfo.Instance.RushMode) {
            PlayerInfo.Instance.ResetRushModeGameData();
        }

        if (PlayerInfo.Instance.Experience) {
            PlayerInfo.Instance.ResetExperienceGameData();
        }
        else {
	        // ランキングチェック
	        int rankOld = FriendInfo.Instance.GetMyRank();
	        // A true result is treated as a change to the ranking, so the list is re-sorted by
	        // points, highest first, before the new rank is read.
	        if (FriendInfo.Instance.UpdateMyRank(GameResultInfo.Instance.GamePoint, GameResultInfo.Instance.Distance)) {
	            FriendInfo.Instance.SortByGamePointAtDesc();
	
	            int rankNew = FriendInfo.Instance.GetMyRank();
	            if (rankNew < rankOld) {
	                StartCoroutine(RequestRankUp(rankOld, rankNew));
	                return;
	            }
	        } 
        }

        m_checkLevelUpStep = CheckLevelUpStep.kCheck;
    }

    /// <summary>
    /// Posts the old and new rank with the score. A server error code is reported through
    /// ResponseFail and ends the retries, while code 0 reads the fruit-point reward.
    /// </summary>
    private IEnumerator RequestRankUp(int rankOld, int rankNew) {
        Post message = new Post("req_rankup.php");
        
        message.AddField("strId", NetworkManager.Instance.Userkey);
        message.AddField("rankold", rankOld);
        message.AddField("ranknew", rankNew);
        message.AddField("gamepoint", GameResultInfo.Instance.GamePoint);

        int addFruitPoint = 0;
        
        PopupManager.Instance.AddLoading();
        
        // tryCount-- > 0 runs the body with 3, 2 and 1, so there are at most three sends.
        int tryCount = 3;
        while (tryCount-- > 0) {
            yield return StartCoroutine(NetworkManager.Instance.Send(message));
            
            if (NetworkManager.Instance.Success()) {
                XmlDocument xml = NetworkManager.Instance.GetResponseXml();

                int code = xml.GetInnerValue("response/code").ToInt();
                if (code == 0) {
                    XmlNode noteFruitPoint = xml.SelectSingleNode("response/fruitpoint");
                    addFruitPoint = noteFruitPoint.GetAttrValue("point").ToInt();
                    break;
                }
                else {                    
                    NetworkManager.Instance.ResponseFail(code);
                    break;
                }
            }
            else {
                // This wait is not multiplied by Time.timeScale, so at scale 10 it lasts about 0.2
                // real seconds.
                yield return new WaitForSeconds(2.0f);            
            }
        }
 
        PopupManager.Instance.CloseLoading();

        // Only a positive reward grants fruit points and shows the rank-up popup. The coroutine
        // then polls every frame until that popup closes, and only then moves on to the level-up
        // check.
        if (addFruitPoint > 0) {
            PlayerInfo.Instance.AddFruitPoint(addFruitPoint, Const.FruitPointAddType.kRankUp);
            
            GameObject go = PopupManager.Instance.AddPopup("rankup");
            RankUpPopup popup = go.GetComponent<RankUpPopup>() as RankUpPopup;
            if (popup != null) {
                popup.Init(rankOld, rankNew, GameResultInfo.Instance.GamePoint, addFruitPoint);
            }
            
            while(true) {
                if (!PopupManager.Instance.IsActivePopup("rankup")) {
                    break;
                }
                yield return null;
            }
        }

        m_checkLevelUpStep = CheckLevelUpStep.kCheck;
    }

    // レベルアップ
    private IEnumerator RequestLevelUp() {
        // Blocks Update from starting another request while this one runs. The request sends only
        // the user key and retries up to three times, just as RequestRankUp does.
        m_checkLevelUpStep = CheckLevelUpStep.kWaiting;
        
        int rewardCash = 0;
        int rewardGold = 0;
        
        Post message = new Post("req_levelup.php");
        
        message.AddField("strId", NetworkManager.Instance.Userkey);
        
        PopupManager.Instance.AddLoading();
        
        int tryCount = 3;
        while (tryCount-- > 0) {
            yield return StartCoroutine(NetworkManager.Instance.Send(message));
            if (NetworkManager.Instance.Success()) {
                XmlDocument xml = NetworkManager.Instance.GetResponseXml();
                
                int code = xml.GetInnerValue("response/code").ToInt();
                if (code == 0) {
                    int levelup = xml.GetAttrValue("response/data", "levelup").ToInt();
                    int level = xml.GetAttrValue("response/data", "level").ToInt();
                    int exp = xml.GetAttrValue("response/data", "exp").ToInt();
                    
                    // The server's level and exp replace the local values even when levelup is 0.
                    PlayerInfo.Instance.Level = level;
                    PlayerInfo.Instance.Exp = exp;
                    
                    if (levelup != 0) {
                        m_levelUpSuccess = true;

                        // A level-up raises hearts to at least 5; any count above 5 is kept.
                        if (PlayerInfo.Instance.Heart < 5) {
                            PlayerInfo.Instance.Heart = 5;
                        }
                    
                        XmlNodeList nodeList = xml.SelectNodes("response/item");
                        foreach (XmlNode node in nodeList) {
                            int category     = node.GetAttrValue("category").ToInt();
                            int itemId    	 = node.GetAttrValue("id").ToInt();
                            int amount       = node.GetAttrValue("amount").ToInt();
                            int rewardLevel  = node.GetAttrValue("level").ToInt();
                            bool invenfull   = node.GetAttrValue("inven_full").ToBool();
                            string notice    = node.GetAttrValue("notice");
                            bool isDefault   = node.GetAttrValue("default").ToBool();

                            string name = ItemCategoryInfo.Instance.GetItemName((Const.ItemCategory)category, itemId, amount);
                            
                            // Items flagged inventory-full start ShowInvenFull instead of being
                            // pushed as rewards. The default-item accounting below still applies
                            // to them.
                            if (invenfull) {
                                StartCoroutine("ShowInvenFull");        
                            }
                            else {
                                string msg = string.Empty;
                                
                                // Friend-point rewards get the mailbox line appended to their
                                // message and raise the mailbox count by one. Other categories get
                                // only the level-up message.
                                if (category == (int)Const.ItemCategory.kFriendPoint) {	//우정 포인트
								    string format = ResourceManager.Instance.GetString("ui_reward_levelup");
								    msg = string.Format(format, level, name);
								    msg += "\n";
								    msg += ResourceManager.Instance.GetString("ui_reward_to_mailbox");
								    PlayerInfo.Instance.PushRewardItem((Const.ItemCategory)category, itemId, rewardLevel, amount, msg, !isDefault);
								    PlayerInfo.Instance.MailBoxCount++;
								}
                                else {
								    string format = ResourceManager.Instance.GetString("ui_reward_levelup");
								    msg = string.Format(format, level, name);
							    	PlayerInfo.Instance.PushRewardItem((Const.ItemCategory)category, itemId, rewardLevel, amount, msg, !isDefault);
								}
                            }
                            
                            // Default cash and gold amounts are kept for the level-up popup. If
                            // several such items arrive, the last amount of each category is the
                            // one kept.
                            if (isDefault) {
                                if (category == (int)Const.ItemCategory.kCash) {
                                    rewardCash = amount;
                                }
                                else if (category == (int)Const.ItemCategory.kGold) {
                                    rewardGold = amount;
                                }
                            }
                        }

                        // 추가보상
                        nodeList = xml.SelectNodes("response/nextitem");
                        // Rewards announced for coming levels are queued on the player together
                        // with their level.
                        foreach (XmlNode node in nodeList) {
                            int nextLevel	 = node.GetAttrValue("level").ToInt();
                            int category     = node.GetAttrValue("category").ToInt();
                            int itemId    	 = node.GetAttrValue("id").ToInt();
                            int amount       = node.GetAttrValue("amount").ToInt();
                            PlayerInfo.Instance.PushNextLevelUpRewardItem(nextLevel, (Const.ItemCategory)category, itemId, amount);
                        }
                        
                        // 상점 보상 체크
                        ShopUnlockManager.Instance.AddEvent(Const.UnlockMissionType.kUserLevel);
                    }
                    break;
                }
                else {
                    NetworkManager.Instance.ResponseFail(code);
                    break;
                }
            }
            else {
                yield return new WaitForSeconds(2.0f);    
            }
        }

        PopupManager.Instance.CloseLoading();

        // Without a reported level-up the scene moves to the lobby. With one, the popup is given
        // this object and the name OnReturnLevelUp, and that method sets kCheck so Update checks
        // for a further level-up.
        if (!m_levelUpSuccess) {
            GuideManager.Instance.AddGuideEvent(GuideManager.GuideEvent.kMoveToLobby);
            SceneManager.Instance.SetNextScene(Const.SceneType.kLobbyScene);
        }
        else {
            GameObject go = PopupManager.Instance.AddPopup("levelup");
            LevelUpPopup popup = go.GetComponent("LevelUpPopup") as LevelUpPopup;
            if (popup) {
                popup.Init(PlayerInfo.Instance.Level, rewardCash, rewardGold);
                popup.Set(gameObject, "OnReturnLevelUp");
            }

            // nStore CPA
            if (PlayerInfo.Instance.Level == 5 && NetworkManager.Instance.Market == (int)Const.MarketType.kNStore) {
                // A confirmation notice appears at level 5 on the matching market, but only when
                // the string table's flag equals "1". Choosing OK sends the CPA request through
                // BillingManager.
                if (ResourceManager.Instance.GetString("nstore_cpa") == "1") {
                    string title = ResourceManager.Instance.GetString("lb_notice_title");
                    string msg = ResourceManager.Instance.GetString("nstore_cpa_msg");
                    PopupManager.Instance.AddNotice(Notice.Type.kOkCancel, title, msg, this.gameObject, "OnRequestNStroeCPA", false);
                }
            }
        }
    }

    private void OnRequestNStroeCPA(Notice.Return ret) {
        if (ret == Notice.Return.kOk) {
            BillingManager.Instance.RequestNStoreCPA();
        }
    }

    private void OnReturnLevelUp() {
        m_checkLevelUpStep = CheckLevelUpStep.kCheck;
    }

    private IEnumerator ShowFruitItem() {
    	// Drops a thinned set of fruit objects. Each type's eaten count is reduced by diff, the
    	// first ten shuffled fruits appear at once, and the rest appear one per kTimer until index
    	// 75 or one before the end of the list. One more fruit is then released after two real
    	// seconds.
    	int countAll = GameResultInfo.Instance.GetEatFruitCountAll();
    	if (countAll > 0) {
        	// Example with a total of 150: (75 / 7) - 1 = 9, so a type eaten 20 times shows 11
        	// fruits. Example with a total of 20: integer division truncates -55 / 7 to -7, so
        	// diff is -8, and every type shows its count plus 8, including types that were not
        	// eaten.
        	int diff = (countAll - 75) / 7 - 1;
        	
        	// 과일별 갯수 구함
        	List<int> fruitCount = new List<int>();
        	for (int i = 0; i < 7; i++) {
	            int eatFruitCount = GameResultInfo.Instance.GetEatFruitCount(i);
	            int count = Mathf.Max(0, eatFruitCount - diff);
	            fruitCount.Add(count);
        	}
        	
        	// 과일 오브젝트 만들기
        	List<GameObject> fruitList = new List<GameObject>();
        	for (int i = 0; i < 7; i++) {
        		int count = fruitCount[i];
        		for (int j = 0; j < count; j++) {	
			        // Each fruit starts inactive at a random x from -100 to 100 and y from 520 to
			        // 570, turned by a random whole number of degrees from 0 to 359, with a
			        // downward velocity of 100.
			        GameObject go = Instantiate(m_prefabFruit[i]) as GameObject;
			        float x = UnityEngine.Random.Range(-100.0f, 100.0f);
			        float y = UnityEngine.Random.Range(0f, 50.0f);
			        go.transform.localPosition = new Vector3(x, 520+y,0.0f);
			        float rotateZ = UnityEngine.Random.Range(0, 360);
				    go.transform.Rotate(new Vector3(0.0f, 0.0f, rotateZ));
				    Rigidbody2D rigidbody = go.GetComponent<Rigidbody2D>();
				    rigidbody.velocity = new Vector2(0.0f, -100.0f);
				    go.SetActive(false);			        
			        fruitList.Add(go);
        		}
        	}
        
        	// 과일오브젝트 즉각표시 (선입력)
        	yield return null;
            
            // After one frame the objects are shuffled so that the drop order mixes the fruit
            // types.
            m_goFruitList = fruitList.ToArray();
            Help.ShuffleArray(m_goFruitList); // 순서를 섞는다.
            
            int index = 0;
            // Up to ten fruits are activated at once; the break stops the loop early when fewer
            // exist.
            for (int i = 0; i < 10; i++) {
            	m_goFruitList[index].SetActive(true);
            	index++;
            	if (index >= m_goFruitList.Length) {
            		break;
            	}
            }
            
            // The loop stops at index 75, or at the last element without activating it. After the
            // two-second wait, the element at index is activated: either that last element or the
            // one at index 75.
            while (index < m_goFruitList.Length-1) {
	            if (Time.time > m_timerLast) {
	                m_timerLast = Time.time + kTimer;
	            	m_goFruitList[index].SetActive(true);
	            	index++;
	            	if (index == (75)) {
	            		break;
	            	}
	            }
	            yield return null;
            }
            
	        yield return new WaitForSeconds(2.0f * Time.timeScale);
            if (index < m_goFruitList.Length) {
            	m_goFruitList[index].SetActive(true);
            	index++;
            }
        }

        yield return null;
    }
}
