/*
 * Builds the scrollable friend ranking list. Update runs InitRankUI on the first frame and again
 * after each ResetUI. InitRankUI sorts friends by game point, adds favorites first with rank 0 and
 * then every friend with ranks 1 to N, so favorites appear twice. It then binds the virtualized
 * drag panel, shows a spinning loading object for one second and scrolls toward the player's row.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using System;
public class LobbyMainRank : MonoBehaviour
{
	#region Variable
	private const int kMaxFriendCount_ShowGuestFriendInRank = 30;

	public UIPanel m_uiRankPanel;
	public UIDraggablePanel2 m_uiRankPanelDrag;

	public UIGrid m_uiRankGrid;

	/// <summary>
	/// Saved once so each rebuild can scroll back to the starting position first.
	/// </summary>
	private Vector3 m_uiRankPanelDragPosition;

	/// <summary>
	/// Degrees per second around z, applied in Update while the loading object is active.
	/// </summary>
	private const float kLoadingRotationSpeed = -500.0f;
	public GameObject m_rankIgnoreInputLoading;

	private const int kRankSlotMaxInPanel = 3;

	bool m_init = false;
	bool m_moveToMyRank = true;

	List<FriendRank> m_rankFriendList = new List<FriendRank>();
	#endregion Variable

	#region Unity Callback Function
	private void Awake()
	{
		m_rankIgnoreInputLoading.SetActive(false);
		m_uiRankPanelDragPosition = m_uiRankPanelDrag.transform.localPosition;

		m_uiRankPanelDrag.TemplatePrefab = ResourceManager.Instance.GetSlotPrefab("rank");
	}

	public void Init()
	{
		m_rankIgnoreInputLoading.SetActive(false);
	}

	private IEnumerator InitRankUI()
	{
		// Waits one frame before building.
		yield return null;

		FriendInfo.Instance.SortByGamePointAtDesc();

		m_rankFriendList.Clear();
		// Favorite 들은 따로 추가한다
		for (int i = 0; i < FriendInfo.Instance.UserFriendList.Count; ++i)
		{
			if (FriendInfo.Instance.UserFriendList[i].Favorite == true)
			{
				m_rankFriendList.Add(new FriendRank(0, true, FriendInfo.Instance.UserFriendList[i]));
			}
		}

		// Favorite를 포함한 내 랭크 체크
		int myRank = m_rankFriendList.Count + FriendInfo.Instance.GetMyRank();
		for (int i = 0; i < FriendInfo.Instance.UserFriendList.Count; ++i)
		{
			m_rankFriendList.Add(new FriendRank(i + 1, false, FriendInfo.Instance.UserFriendList[i]));
		}

		m_uiRankPanelDrag.MoveRelative(m_uiRankPanelDragPosition - m_uiRankPanelDrag.transform.localPosition);
		m_uiRankPanelDrag.Init(
			m_rankFriendList.Count,
			(UIListItem item, int index) =>
			{
				RankSlot target = item.Target.GetComponent<RankSlot>();
				if (target == null)
				{
					return;
				}

				// Rows beyond the list are hidden instead of showing stale data.
				if (index < 0 || index >= m_rankFriendList.Count)
				{
					target.gameObject.SetActive(false);
				}
				else
				{
					FriendRank rank = m_rankFriendList[index];
					target.gameObject.SetActive(true);
					target.Init(rank);
				}
			});

		// Keeps the loading object active for one second before scrolling.
		m_rankIgnoreInputLoading.SetActive(true);
		yield return new WaitForSeconds(1.0f);
		m_rankIgnoreInputLoading.SetActive(false);

		if (m_moveToMyRank)
		{
			if (myRank > 3 && m_rankFriendList.Count > 3)
			{
				// Near the end of the list it scrolls to the bottom. With cellHeight 100, 20 rows
				// and a 300-high clip, y is 1700.
				if (myRank > m_rankFriendList.Count - 3)
				{	// 내 순위가 꼴찌일 경우
					float y = m_uiRankGrid.cellHeight * m_rankFriendList.Count - m_uiRankPanel.clipRange.w;
					Vector3 pos = Vector3.zero;
					pos.y = y;
					m_uiRankPanelDrag.MoveRelative(pos);
				}
				else
				{
					// Otherwise it leaves myRank - 2 rows above, e.g. rank 10 scrolls by 800 with
					// cellHeight 100.
					float y = m_uiRankGrid.cellHeight * (myRank - 2);
					Vector3 pos = Vector3.zero;
					pos.y = y;
					m_uiRankPanelDrag.MoveRelative(pos);
				}
			}
		}

		yield return null;
	}

	private void Update()
	{
		if (!m_init)
		{
			// Stopping first means a rebuild that is still running cannot overlap the new one.
			StopCoroutine("InitRankUI");
			StartCoroutine("InitRankUI");
			m_init = true;
		}

		if (m_rankIgnoreInputLoading.activeSelf)
		{
			m_rankIgnoreInputLoading.transform.Rotate(0, 0, kLoadingRotationSpeed * Time.deltaTime);
		}
	}

	public void ResetUI(bool moveToMyRank)
	{
		m_init = false;
		m_moveToMyRank = moveToMyRank;
	}
	#endregion Unity Callback Function
}
