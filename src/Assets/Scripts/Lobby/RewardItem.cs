/*
 * Holds one reward: its category, item id, level, amount, message and whether a popup should be
 * shown for it. Every property is a plain get and set over its field. ToString lists all of them
 * on one line for logging.
 */
using UnityEngine;


public class RewardItem
{
	#region Property
    
	private Const.ItemCategory m_category;
	private int m_itemId;
	private int m_level;
	private int m_amount;
	private string m_message;
	private bool m_showPopup;

	public Const.ItemCategory Category
	{
		get { return m_category; }
		set { m_category = value; }
	}

	public int ItemId
	{
		get { return m_itemId; }
		set { m_itemId = value; }
	}

	public int Level
	{
		get { return m_level; }
		set { m_level = value; }
	}

	public int Amount
	{
		get { return m_amount; }
		set { m_amount = value; }
	}

	public string Message
	{
		get { return m_message; }
		set { m_message = value; }
	}

	public bool ShowPopup
	{
		get { return m_showPopup; }
		set { m_showPopup = value; }
	}
	
	public override string ToString()
	{
		return "Reward Item : " + Category + " ItemId : " + ItemId + " Level : " + Level + " Amount : " + Amount + " Message : " + Message + " ShowPopup : " + ShowPopup;
	}
	
	#endregion	// Property
}
