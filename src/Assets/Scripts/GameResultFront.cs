/*
 * Animates the result screen's front panel. On Awake it fills the labels with the base values from
 * GameResultInfo, builds one row of ability icons for experience and one for gold, and starts a
 * coroutine chain that counts points, experience and gold up to their final values. The private
 * m_gamePoint, m_exp and m_gold fields hold the numbers currently on screen, and the count-up
 * coroutines raise them in place. The count-ups run one after another: game points first, then
 * experience, then gold, each waiting on the one before through yield return StartCoroutine. Every
 * wait is multiplied by Time.timeScale, so it lasts the same number of real seconds whatever scale
 * the scene sets.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameResultFront : MonoBehaviour {

    /// <summary>
    /// When a row has more icons than this, the grid's cell width is shrunk so that the whole row
    /// keeps the span three icons would have.
    /// </summary>
    const int kIconSlotMax = 3;

    /// <summary>
    /// Values currently displayed. They start at the base values and are raised step by step toward
    /// the final values held in GameResultInfo.
    /// </summary>
    private int m_gamePoint;
    private int m_gold;
    private int m_exp;

    public UILabel m_uiGamePoint;
    public UILabel m_uiBonus;
    public GameObject m_uiNewRecord;
    public GameObject m_uiNewRecordEffect;
    public UILabel m_uiFruitCount;
    public UILabel m_uiFruitCountShadow;
    public GameObject m_uiExperience;
    public GameObject m_uiLevelBonus;
    public UILabel m_uiExp;
    public UILabel m_uiGold;
    public UILabel m_uiDistance;
    public UIGrid m_uiAbillityIconExp;
    public UIGrid m_uiAbillityIconGold;

    public GameObject m_prefabEventExp;
    public GameObject m_prefabEventGold;
    
    /// <summary>
    /// Slots in the order they were created. The count-up coroutines switch their effects on and
    /// off as a group, and the list's count sets each new slot's z.
    /// </summary>
    private	List<GameResultIconSlot> m_iconSlotExp = new List<GameResultIconSlot>();
    private List<GameResultIconSlot> m_iconSlotGold = new List<GameResultIconSlot>();

    void Awake() {
        InitUI();
    }

    void Update() {
    }

    void InitUI() {
    	//과일갯수
    	string format = ResourceManager.Instance.GetString("ui_count");
    	string fruitCount = string.Format(format, GameResultInfo.Instance.GetEatFruitCountAll());
        m_uiFruitCount.text = fruitCount;
        m_uiFruitCountShadow.text = fruitCount;

        m_uiNewRecord.SetActive(false);
        m_uiNewRecordEffect.SetActive(false);
        
        UpdateUI();
    }
    
    /// <summary>
    /// Shows the base values and starts the count-up. It is called once from InitUI; calling it
    /// again would add a second set of icons to both grids and start another ShowIncrease.
    /// </summary>
    void UpdateUI() {
        // 게임 포인트
        m_gamePoint = GameResultInfo.Instance.GamePointBase;
        string format = ResourceManager.Instance.GetString("ui_point");
        m_uiGamePoint.text = string.Format(format, m_gamePoint);

        // 레벨 보너스
        m_uiBonus.text = PlayerInfo.Instance.Level + "%";

        // 거리(미터)
        m_uiDistance.text = GameResultInfo.Instance.Distance.ToString() + " m";

        // 경험치
        m_exp = GameResultInfo.Instance.ExpBase;
        m_uiExp.text = m_exp.ToString();
        
        // 골드
        m_gold = GameResultInfo.Instance.GoldBase;
        m_uiGold.text = m_gold.ToString();
        
        // 경험치 슬롯
        {
        	UIGrid grid = m_uiAbillityIconExp;
        	List<GameResultIconSlot> slotList = m_iconSlotExp;
        	GameObject prefab = m_prefabEventExp;
	        // The event icon, when there is one, is added before the item icons, so it comes first
	        // in the row and gets z -1.
	        if (GameResultInfo.Instance.ExpEventPercent > 0) {
	            SetAbillityIconEvent(prefab, GameResultInfo.Instance.ExpEventPercent, grid, slotList);
	        }
	        List<KeyValuePair<int,int>> expBonusItemList = PlayerInfo.Instance.GetExpBonusItemList();
	        SetAbillityIcon(expBonusItemList, grid, slotList);
	        
	        // Squeeze example: with a cell width of 60 and five slots, the span 60 * 2 = 120 is
	        // split into 4 gaps of 30, so the first and last icons sit 120 apart, just as three
	        // icons do. The grid's cellWidth is overwritten and not restored.
	        if (slotList.Count > kIconSlotMax) {
        		float distMax = grid.cellWidth * 2.0f;
        		float delta = distMax / (slotList.Count - 1);
        		grid.cellWidth = delta;
        	}
        	grid.Reposition();
        }

        // 골드 슬롯
        {
        	UIGrid grid = m_uiAbillityIconGold;
        	List<GameResultIconSlot> slotList = m_iconSlotGold;
        	GameObject prefab = m_prefabEventGold;
	        if (GameResultInfo.Instance.GoldEventPercent > 0) {
	            SetAbillityIconEvent(prefab, GameResultInfo.Instance.GoldEventPercent, grid, slotList);
	        }
	        List<KeyValuePair<int,int>> goldBonusItemList = PlayerInfo.Instance.GetGoldBonusItemList();
	        SetAbillityIcon(goldBonusItemList, grid, slotList);

        	// Same squeeze as the experience row, applied to the gold grid's own cell width.
        	if (slotList.Count > kIconSlotMax) {
	        	float distMax = grid.cellWidth * 2.0f;
	        	float delta = distMax / (slotList.Count - 1);
	        	grid.cellWidth = delta;	
	        }
        	grid.Reposition();
        }

        // The player's Experience flag decides which one of the two panels is visible.
        if (PlayerInfo.Instance.Experience) {
            m_uiExperience.SetActive(true);
            m_uiLevelBonus.SetActive(false);
        }
        else {
            m_uiExperience.SetActive(false);
            m_uiLevelBonus.SetActive(true);
        }
        
        StartCoroutine("ShowIncrease");
    }

    /// <summary>
    /// Returns quietly at the first step that fails. If only the component lookup fails, the
    /// created child stays in the grid but is not counted in slotList.
    /// </summary>
    void SetAbillityIconEvent(GameObject prefab, int percent, UIGrid grid, List<GameResultIconSlot> slotList) {
        GameObject go = ResourceManager.Instance.GetSlotPrefab("gameresulticon");
        if (go == null) {
            return;
        }
        GameObject obj = NGUITools.AddChild(grid.gameObject, go);
        if (obj == null) {
            return;
        }
        GameResultIconSlot slot = obj.GetComponent("GameResultIconSlot") as GameResultIconSlot;
        if (slot == null) {
            return;
        }
        slot.InitUIEvent(prefab, percent);
        slotList.Add(slot);
        
        // z is minus the slot count after the add, so the first slot gets -1 and the second -2.
        // SetAbillityIcon continues the same numbering, so every slot in a row has its own z.
        Vector3 pos = obj.transform.localPosition;
        pos.z = -slotList.Count;
        obj.transform.localPosition = pos;
    }
    
    /// <summary>
    /// Each pair is read as (item category, item id). A missing prefab skips the whole list, while
    /// a failed child or component skips only that entry.
    /// </summary>
    void SetAbillityIcon(List<KeyValuePair<int, int>> list, UIGrid grid, List<GameResultIconSlot> slotList) {
        GameObject prefab = ResourceManager.Instance.GetSlotPrefab("gameresulticon");
        if (prefab == null) {
            return;
        }
        foreach (KeyValuePair<int, int> pair in list) {
            Const.ItemCategory category = (Const.ItemCategory)pair.Key;
            int id = pair.Value;
            GameObject obj = NGUITools.AddChild(grid.gameObject, prefab);
            if (obj == null) {
                continue;
            }
            GameResultIconSlot slot = obj.GetComponent("GameResultIconSlot") as GameResultIconSlot;
            if (slot == null) {
                continue;
            }
            slot.InitUI(category, id);
            slotList.Add(slot);
            
            Vector3 pos = obj.transform.localPosition;
            pos.z = -slotList.Count;
            obj.transform.localPosition = pos;
        }
    }

    /// <summary>
    /// When the base value already equals or exceeds the final value, the experience or gold
    /// count-up is skipped entirely, including its one-second lead-in and its icon effects.
    /// </summary>
    IEnumerator ShowIncrease() {
        yield return StartCoroutine("ShowGamePointIncrease");
        
        if (m_exp < GameResultInfo.Instance.Exp) {
            yield return StartCoroutine("ShowExpIncrease");
        }
        
        if (m_gold < GameResultInfo.Instance.Gold) {
            yield return StartCoroutine("ShowGoldIncrease");
        }
    }
    
    void SetNewRecord() {
        if (GameResultInfo.Instance.NewRecord) {
            m_uiNewRecord.SetActive(true);
            m_uiNewRecordEffect.SetActive(true);
        }
    }
    
    /// <summary>
    /// At timeScale 10 the first wait is 7 scaled seconds, which is 0.7 real seconds. The count
    /// then adds 1999 every 0.02 real seconds and clamps at the final value: going from 1000 to
    /// 5000, it shows 2999, then 4998, then 5000.
    /// </summary>
    IEnumerator ShowGamePointIncrease() {
        yield return new WaitForSeconds(0.7f * Time.timeScale);
        
        SetNewRecord();
        
        yield return new WaitForSeconds(0.3f * Time.timeScale);

        while (m_gamePoint < GameResultInfo.Instance.GamePoint) {
            m_gamePoint += 1999;
            if (m_gamePoint > GameResultInfo.Instance.GamePoint) {
                m_gamePoint = GameResultInfo.Instance.GamePoint;
            }
            
            string format = ResourceManager.Instance.GetString("ui_point");
            m_uiGamePoint.text = string.Format(format, m_gamePoint);
            
            yield return new WaitForSeconds(0.02f * Time.timeScale);
        }
    }

    /// <summary>
    /// Lights the gold icons' effect during the count and keeps it on for at least half a real
    /// second before turning it off.
    /// </summary>
    IEnumerator ShowGoldIncrease() {
        yield return new WaitForSeconds(1.0f * Time.timeScale);
        
        float startTime = Time.time;
        
        for (int i = 0; i < m_iconSlotGold.Count; i++) {
            m_iconSlotGold[i].ShowEffect(true);
        }

        int diff = GameResultInfo.Instance.Gold - m_gold;
        // The step is diff / 50, but never less than 33. A gap of 1000 gives steps of 33 and 31
        // ticks; a gap of 10000 gives steps of 200 and 50 ticks.
        int delta = (int)Mathf.Max(33.0f, diff / 50.0f);

        while (m_gold < GameResultInfo.Instance.Gold) {
            m_gold += delta;
            if (m_gold > GameResultInfo.Instance.Gold) {
                m_gold = GameResultInfo.Instance.Gold;
            }
            m_uiGold.text = m_gold.ToString();
            yield return new WaitForSeconds(0.02f * Time.timeScale);
        }

        // Elapsed scaled time divided by the scale gives real seconds. Whatever remains of the 0.5
        // real seconds is waited out, scaled back up again.
        float waitTime = (Time.time - startTime) / Time.timeScale;
        if (waitTime < 0.5f) {
            yield return new WaitForSeconds((0.5f - waitTime) * Time.timeScale);
        }

        for (int i = 0; i < m_iconSlotGold.Count; i++) {
            m_iconSlotGold[i].ShowEffect(false);
        }
    }

    /// <summary>
    /// Same sequence as ShowGoldIncrease, driven by the experience values and the experience icon
    /// row.
    /// </summary>
    IEnumerator ShowExpIncrease() {
        yield return new WaitForSeconds(1.0f * Time.timeScale);
        
        float startTime = Time.time;

        for (int i = 0; i < m_iconSlotExp.Count; i++) {
            m_iconSlotExp[i].ShowEffect(true);
        }

        int diff = GameResultInfo.Instance.Exp - m_exp;
        int delta = (int)Mathf.Max(33.0f, diff / 50.0f);

        while (m_exp < GameResultInfo.Instance.Exp) {
            m_exp += delta;
            if (m_exp > GameResultInfo.Instance.Exp) {
                m_exp = GameResultInfo.Instance.Exp;
            }
            m_uiExp.text = m_exp.ToString();
            yield return new WaitForSeconds(0.02f * Time.timeScale);
        }

        float waitTime = (Time.time - startTime) / Time.timeScale;
        if (waitTime < 0.5f) {
            yield return new WaitForSeconds((0.5f - waitTime) * Time.timeScale);
        }

        for (int i = 0; i < m_iconSlotExp.Count; i++) {
            m_iconSlotExp[i].ShowEffect(false);
        }
    }
}
