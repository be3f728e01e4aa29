using UnityEngine;

public class LobbyHeart : MonoBehaviour 
{
	public GameObject[] m_uiHeartIcon;
	public UILabel m_uiHeartText;

	private void Update()
	{
		// The number of heart icons is the maximum; extra hearts show as +N, e.g. 7 hearts with 5
		// icons shows "+2".
		int maxHeart = m_uiHeartIcon.Length;
		int currentHeart = PlayerInfo.Instance.Heart;

		for(int i = 0; i < m_uiHeartIcon.Length; ++i)
		{
			if(i < currentHeart)
			{
				m_uiHeartIcon[i].SetActive(true);
			}
			else
			{
				m_uiHeartIcon[i].SetActive(false);
			}
		}
		
		// 최대 하트 미만이면 하트 충전 남은 시간 표시
		if(currentHeart < maxHeart)
		{
			m_uiHeartText.text = PlayerInfo.Instance.GetHeartRemainTimeString();
		}
		// 최대치면 Max 표시
		else if(currentHeart == maxHeart)
		{
			m_uiHeartText.text = "Max";
		}
		// 최대치 이상을 초과했으면 추가하트 갯수표시
		else
		{
			m_uiHeartText.text = string.Format ("+{0}",currentHeart - maxHeart);
		}
	}
}
