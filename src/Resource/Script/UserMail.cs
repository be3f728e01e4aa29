/*
 * Holds a serializable group of drag-panel references and the data for one mail entry.
 */
using UnityEngine;
[System.Serializable]
public class DragUI
{
	public GameObject m_parent;
	public UIDraggablePanel m_uiPanel;
	public UIGrid m_uiGrid;
}
public class UserMail 
{
	public int Id;                            //게시물 Id
	public Const.MailType MailType;		//게시물 타입
	public string Sender;	//발송 이름          
	public string Message;    //메시지           
	public Const.ItemCategory Category;	//카테고리          
	public int Amount;        //수량            
	public int ItemId;        //상품Id          
	public bool Recevied;     //수신여부
	/// <summary>
	/// The setter records the current unix time along with the value, and the getter passes both to
	/// Help.GetRemainUnixTime, so each read depends on when the value was set.
	/// </summary>
	public int LeftTime
	{
		get { return Help.GetRemainUnixTime(m_leftTime, m_leftTimeSetTime); }
		set
		{
			m_leftTimeSetTime = Help.GetUnixTimeNow();
			m_leftTime = value;
		}
	}
	public string ImgUrl;    //이미지 url        
	public string LinkUrl;   //링크 url
	private int m_leftTime;
	private int m_leftTimeSetTime;
}
