/*
 * Fills a scrolling daily ranking list. ResetUI clears the init flag, and the next Update restarts
 * the InitDailyRankUI coroutine. That coroutine has DailyRankInfo sort its list and binds slots
 * through the draggable panel's callback. It then shows a spinning overlay that blocks input for
 * one second, and can scroll so the player's rank is visible.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LobbyDailyRank : MonoBehaviour 
{
	private const float kLoadingRotationSpeed = -500.0f;
	private const int kRankSlotMaxInPanel = 3;

	// 드레그 판넬
	public UIPanel m_uiRankPanel;
	public UIDraggablePanel2 m_uiRankPanelDrag;
	public UIGrid m_uiRankGrid;

	// 드레그 판넬 초기 포지션
	private Vector3 m_uiRankPanelDragPosition;

    public GameObject m_rankIgnoreInputLoading;
   
	// Ui Setting Flag
	private bool m_init;

	// 랭킹 불러오기 종료 후 마이 랭킹으로 이동할지말지
	private bool m_moveToMyRank = true;

	/// <summary>
	/// Copy of the rank list used for its count; the slot callback reads DailyRankInfo directly.
	/// </summary>
	private List<DailyRank> m_list = new List<DailyRank>(); 

	private void Awake()
    {
		m_rankIgnoreInputLoading.SetActive(false);

		// Saved so each rebuild can scroll back to this starting position.
		m_uiRankPanelDragPosition = m_uiRankPanelDrag.transform.localPosition;
		m_uiRankPanelDrag.TemplatePrefab = ResourceManager.Instance.GetSlotPrefab("dailyrank");
    }

	public void Init()
	{
		m_rankIgnoreInputLoading.SetActive(false);
	}

	private IEnumerator InitDailyRankUI()
	{
		yield return null;

		DailyRankInfo.Instance.SortByGamePointAtDesc();

		m_list.Clear();

		// 내 랭크
		int myRank = DailyRankInfo.Instance.GetMyRank();


		int i = 0;
		while(i < DailyRankInfo.Instance.DailyRankList.Count)
		{
			m_list.Add(DailyRankInfo.Instance.DailyRankList[i]);
			i++;
		}

		// 현재 위치에서 시작!
		m_uiRankPanelDrag.MoveRelative(m_uiRankPanelDragPosition - m_uiRankPanelDrag.transform.localPosition);

		// Runs per reused slot; indexes outside the rank list hide the slot, and displayed ranks
		// are one-based.
		m_uiRankPanelDrag.Init(m_list.Count,
								(item, index) =>
								{
									DailyRankSlot slot = item.Target.GetComponent<DailyRankSlot>();
									if(slot == null)
									{
										return;
									}

									if( index < 0 ||
										index >= DailyRankInfo.Instance.DailyRankList.Count)
									{
										slot.gameObject.SetActive(false);
										return;
									}
									
									DailyRank rankInfo = DailyRankInfo.Instance.DailyRankList[index];

									slot.gameObject.SetActive(true);
									slot.Init(index + 1, rankInfo);
								}
							);
		
		m_rankIgnoreInputLoading.SetActive(true);
		yield return new WaitForSeconds(1.0f);
		m_rankIgnoreInputLoading.SetActive(false);
		
		// 내 랭크로 이동
		if(m_moveToMyRank)
		{
			// 내 등수가 중앙보다 위라면 스크롤을 옮길필요가 없음
			// 전체 리스트가 3개 이하면 스킵
			if(myRank > 3 && m_list.Count > 3)
			{
				// 내 랭크가 마지막 하단 근처라면 바닥으로
				if(myRank > m_list.Count - 3)
				{
					// Bottom case, e.g. 20 rows, cell height 100 and clip height 300 move the
					// panel by 1700.
					float posY = m_uiRankGrid.cellHeight * m_list.Count - m_uiRankPanel.clipRange.w;
					Vector3 pos = Vector3.zero;
					pos.y = posY;

					m_uiRankPanelDrag.MoveRelative(pos);
				}
				// 중앙으로
				else
				{
					// Example: rank 10 with cell height 100 moves by 800, putting row 9 at the
					// top, one row above the player's.
					float posY = m_uiRankGrid.cellHeight * (myRank - 2);
					Vector3 pos = Vector3.zero;
					pos.y = posY;

					m_uiRankPanelDrag.MoveRelative(pos);
				}
			}
		}

		yield return null;
	}

	private void Update()
	{
		if(!m_init)
		{
			// Stopping first means a reset during a running build does not leave two builds
			// running on the panel.
			StopCoroutine("InitDailyRankUI");
			StartCoroutine("InitDailyRankUI");
			m_init = true;
		}

		if(m_rankIgnoreInputLoading.activeSelf)
		{
			m_rankIgnoreInputLoading.transform.Rotate(0.0f, 0.0f, kLoadingRotationSpeed * Time.deltaTime);
		}
	}

	public void ResetUI(bool moveToMyRank)
	{
		m_init = false;
		m_moveToMyRank = moveToMyRank;
	}	
}
