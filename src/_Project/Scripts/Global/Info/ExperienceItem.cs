/*
 * Describes one trial ("experience") offer for a shop item and decides whether it may still be
 * shown. IsValid requires the shop item to exist and not be owned, LeftTime to be above zero, and
 * no mark for today in PlayerPrefs. SetExperience writes that mark, so the item drops out until
 * the date changes.
 */
using System;

using UnityEngine;

public class ExperienceItem
{
    private Const.ItemCategory m_category;

    int m_itemId = -1;
    int m_level = 1;
    int m_order;

    int m_leftTime;
    int m_leftTimeSetTime;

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

    public int Order
    {
        get { return m_order; }
        set { m_order = value; }
    }

    /// <summary>
    /// The setter stores the value together with the current Unix time. The getter passes both
    /// stored values to Help.GetRemainUnixTime.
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

    string PlayerPrefKey
    {
        get
        {
            // The key uses the category as an integer and the id padded to two digits: category 2
            // with id 7 gives Experience_2_07.
            return string.Format("Experience_{0}_{1:00}", (int)Category, ItemId);
        }
    }

    int PlayerPreValue
    {
        get
        {            
            // Packs today's local date as year*10000 + month*100 + day, so a stored value matches
            // only on the same calendar day.
            return System.DateTime.Now.Year * 10000 + System.DateTime.Now.Month * 100 + System.DateTime.Now.Day;
        }
    }

    public bool IsValid
    {
        get
        {
            ShopItem item = ShopItemInfo.Instance.GetItem(Category, ItemId);
            if (item == null)
            {
                return false;
            }

            // 구매한 아이템이면 체험판에 보여주지 않는다.
            if (item.Owned)
            {
                return false;
            }

            if (LeftTime <= 0)
            {
                return false;
            }

            // Any stored value other than today's, such as a mark left on an earlier day, lets the
            // item show again.
            string key = PlayerPrefKey;
            if (PlayerPrefs.HasKey(key))
            {
                int localValue = PlayerPrefs.GetInt(key);
                if (PlayerPreValue == localValue)
                {
                    return false;
                }
            }

            return true;
        }
    }

    public void SetExperience()
    {
        PlayerPrefs.SetInt(PlayerPrefKey, PlayerPreValue);
        PlayerPrefs.Save();
    }

    public override string ToString()
    {        
        return "ExperienceItem : " + Category + " ItemId : " + ItemId + " Level : " + Level + " LeftTime : " + LeftTime + " Order : " + Order + " IsValid : " + IsValid;
    }

    /// <summary>
    /// Comparison for List.Sort: ascending by Order, ties broken by ascending ItemId, and 0 only
    /// when both are equal.
    /// </summary>
    public static int SortByOrder(ExperienceItem item1, ExperienceItem item2)
    {
        if (item1.Order > item2.Order)
            return 1;
        else if (item1.Order < item2.Order)
            return -1;
        else
        {
            if (item1.ItemId > item2.ItemId)
            {
                return 1;
            }
            else if (item1.ItemId < item2.ItemId)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }
    }
}
