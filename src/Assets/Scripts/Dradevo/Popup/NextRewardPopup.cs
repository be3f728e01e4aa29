/*
 * Holds the reward for the next level and shows it in a popup. NextRewardPopup.Init loads the
 * item's icon and fills the name and message labels. The icon is destroyed on disable, and closing
 * the popup notifies the registered target object.
 */
using UnityEngine;

public class NextLevelUpRewardItem
{
    /// <summary>
    /// The defaults stay in place until Set is called. The category starts as kInvalid.
    /// </summary>
    private int m_nextLevel = 1;
    private Const.ItemCategory m_category = Const.ItemCategory.kInvalid;
    private int m_itemId = 1;
    private int m_amount = 1;

    public int NextLevel { get { return m_nextLevel; } }
    public Const.ItemCategory Category { get { return m_category; } }
    public int ItemId { get { return m_itemId; } }
    public int Amount { get { return m_amount; } }

    public void Set(int nextLevel, Const.ItemCategory category, int itemId, int amount)
    {
        m_nextLevel = nextLevel;
        m_category = category;
        m_itemId = itemId;
        m_amount = amount;
    }
}

public class NextRewardPopup : Popup
{
    public GameObject m_uiParent;
    public UILabel m_uiItemName;
    public UILabel m_uiMessage;
    private GameObject m_icon;

    public TweenController m_tweenController;

    protected override void OnEnable()
    {
        base.OnEnable();

        m_tweenController.PlayTweenOpenAnim();
    }

    private void OnDisable()
    {
        if (m_icon != null)
        {
            NGUITools.DestroyImmediate(m_icon);
            m_icon = null;
        }
    }

    public void Init(NextLevelUpRewardItem item)
    {
        // The icon is kept in a field so that OnDisable can destroy it. Without this, reopening
        // the popup would stack extra icons under m_uiParent.
        m_icon = ItemCategoryInfo.Instance.LoadIcon(item.Category, item.ItemId, m_uiParent);

        string msgTemp = ResourceManager.Instance.GetString("ui_nextrewarditem_message");
        string itemName = ItemCategoryInfo.Instance.GetItemName(item.Category, item.ItemId, item.Amount);
        m_uiItemName.text = itemName;
        // The template takes the level as {0} and the item name as {1}.
        m_uiMessage.text = string.Format(msgTemp, item.NextLevel, itemName);
    }

    public void OnBtMessage(GameObject go)
    {
        ClosePopup();
    }

    public override void ClosePopup()
    {
        base.ClosePopup();

        if (m_goMessage)
        {
            // The registered function is called with a null argument, because this popup has no
            // result to report.
            m_goMessage.SendMessage(m_functionMessage, null);
        }
    }
}
