/*
 * Shows the new level and its cash and gold rewards; on close, it sends the message named by the
 * inherited m_functionMessage to m_goMessage, if that object is set.
 */
using UnityEngine;

public class LevelUpPopup : Popup 
{
	public UILabel m_uiLevel;
	public UILabel m_uiRewardCash;
	public UILabel m_uiRewardGold;
	
	public void Init(int level, int rewardCash, int rewardGold)
	{
		m_uiLevel.text = level.ToString();
		m_uiRewardCash.text = rewardCash.ToString();
		m_uiRewardGold.text = rewardGold.ToString();
	}

	private void OnBtMessage(GameObject go)
	{
		switch(go.name)
		{
		case "Bt_Ok":
			ClosePopup();
			break;
		}
	}

	public override void ClosePopup()
	{
		base.ClosePopup();
		
		if(m_goMessage)
		{
			m_goMessage.SendMessage(m_functionMessage);
		}
	}
}
