/*
 * Keeps one shared, lazily created list of ExperienceItem entries and answers queries on it by
 * category and item id, always filtering through each entry's IsValid check. Callers fill it with
 * AddItem and flag completion with SetInitList. Reset empties it and clears that flag, while
 * Release drops the instance so the next Instance access builds a new, empty one.
 */
using System.Collections.Generic;

public class ExperienceItemInfo
{
    private static ExperienceItemInfo m_Instance = null;
    public static ExperienceItemInfo Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new ExperienceItemInfo();
            }

            return m_Instance;
        }
    }

    /// <summary>
    /// Only SetInitList sets this and only Reset clears it; it is not derived from m_list, so an
    /// empty list can still report as initialised.
    /// </summary>
    bool m_init;
    List<ExperienceItem> m_list = new List<ExperienceItem>();

    public static void Release()
    {
        m_Instance = null;
    }

    public void SetInitList()
    {
        m_init = true;
    }

    public bool IsInitList()
    {
        return m_init;
    }

    /// <summary>
    /// Builds a new list on each call, in insertion order, so callers may sort or change it without
    /// touching m_list.
    /// </summary>
    public List<ExperienceItem> GetValidList(Const.ItemCategory category)
    {
        List<ExperienceItem> list = new List<ExperienceItem>();

        for (int i = 0; i < m_list.Count; ++i)
        {
            if (m_list[i].Category == category && m_list[i].IsValid)
            {
                list.Add(m_list[i]);
            }
        }

        return list;
    }

    public void Reset()
    {
        m_init = false;
        m_list.Clear();
    }

    public void AddItem(ExperienceItem item)
    {
        m_list.Add(item);
    }

    /// <summary>
    /// Marks every valid entry that matches both category and id, so duplicates are all marked;
    /// invalid matches are skipped.
    /// </summary>
    public void SetExperience(Const.ItemCategory category, int itemId)
    {
        for (int i = 0; i < m_list.Count; ++i)
        {
            if (m_list[i].Category == category &&
                m_list[i].ItemId == itemId &&
                m_list[i].IsValid)
            {
                m_list[i].SetExperience();
            }
        }
    }

    public bool IsValidItem(Const.ItemCategory category, int itemId)
    {
        for (int i = 0; i < m_list.Count; ++i)
        {
            if (m_list[i].Category == category &&
                m_list[i].ItemId == itemId &&
                m_list[i].IsValid)
            {
                return true;
            }
        }        

        return false;
    }
}
