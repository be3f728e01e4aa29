/*
 * Lists purchasable deco shop items in a scrolling grid that is built once and kept for later
 * openings. Init skips items with no deco info, sorts the rest with ShopItem.SortByOrderDesc and
 * adds one slot for each. m_init then blocks further rebuilds, so OnDisable only scrolls the panel
 * back to its Awake position.
 */
using UnityEngine;
using System.Collections.Generic;

public class DecoListPopup : Popup
{
    public UIDraggablePanel m_uiPanel;
    public UIGrid m_uiGrid;

    private Vector3 m_panelPosition;
    private GameObject m_prefabSlot;

    /// <summary>
    /// Set after the first build; slots are never destroyed, so later Init calls return at once.
    /// </summary>
    private bool m_init;

    void Awake()
    {
        m_panelPosition = m_uiPanel.transform.localPosition;
        m_prefabSlot = ResourceManager.Instance.GetSlotPrefab("decolist");
    }

    void OnDisable()
    {
        // Moves the panel by its offset from the saved position, undoing any scroll.
        m_uiPanel.MoveRelative(m_panelPosition - m_uiPanel.transform.localPosition);
        m_uiGrid.Reposition();
    }

    public override void Init()
    {
        if (m_init == true)
            return;

        Dictionary<int, ShopItem> shopItemList = ShopItemInfo.Instance.GetShopItemList(Const.ItemCategory.kDeco);
        
        // 정렬 할 리스트 추가 (데코 정보가 없는 아이템은 제외)
        List<ShopItem> sortedList = new List<ShopItem>();
        foreach (KeyValuePair<int, ShopItem> iter in shopItemList)
        {
            if (ResourceManager.Instance.GetDecoInfo(iter.Value.ItemId) == null)
                continue;

            sortedList.Add(iter.Value);
        }
        sortedList.Sort(ShopItem.SortByOrderDesc);

        for (int i = 0; i < sortedList.Count; ++i)
        {
            ShopItem item = sortedList[i];

            GameObject go = NGUITools.AddChild(m_uiGrid.gameObject, m_prefabSlot);
            DecoListSlot script = go.GetComponent<DecoListSlot>();
            if (script != null)
            {
                script.Init(item);
            }
        }

        m_uiGrid.Reposition();

        m_init = true;
    }

    public void OnBtMessage(GameObject go)
    {
        switch (go.name)
        {
            case "btn_close":
                ClosePopup();
                break;
            default:
                break;
        }
    }
}
