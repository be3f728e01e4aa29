/*
 * Shows every pet from the shop list in a scrollable grid. Init builds the slots only once.
 * OnDisable scrolls the panel back to where Awake found it, so each opening starts at the same
 * position in the same list.
 */
using UnityEngine;
using System.Collections.Generic;

public class PetListPopup : Popup 
{
// Property
    public UIDraggablePanel m_uiPanel;
    public UIGrid m_uiGrid;

// Member
    private Vector3 m_panelPosition;
    GameObject m_prefabSlot;
    bool m_init = false;

    void Awake()
    {
        m_panelPosition = m_uiPanel.transform.localPosition;

        m_prefabSlot = ResourceManager.Instance.GetSlotPrefab("petlist");
    }

    void OnDisable()
    {
        // Moving by the difference between the saved and current positions undoes any scrolling
        // done while the popup was open.
        m_uiPanel.MoveRelative(m_panelPosition - m_uiPanel.transform.localPosition);
        m_uiGrid.Reposition();
        
    }

    public override void Init()
    {
        if (m_init)
            return;
        
        // 팻 아이템 리스트
        Dictionary<int, ShopItem> itemListDic = ShopItemInfo.Instance.GetShopItemList(Const.ItemCategory.kPet);
        List<ShopItem> itemList = new List<ShopItem>();

        foreach(KeyValuePair<int, ShopItem> item in itemListDic)
        {
            // Shop entries without pet resource info get no slot.
            if(ResourceManager.Instance.GetPetInfo(item.Value.ItemId) == null)
            	continue;
            
            itemList.Add(item.Value);
        }
        
        // Slots are created in the order SortByGradeDesc leaves the list, and the grid lays them
        // out in that order.
        itemList.Sort(ShopItem.SortByGradeDesc);

        for (int i = 0; i < itemList.Count; i++)
        {
            ShopItem shopItem = itemList[i];

            GameObject go = NGUITools.AddChild(m_uiGrid.gameObject, m_prefabSlot);
            PetListSlot slot = go.GetComponent<PetListSlot>();

            if (slot)
            {
                slot.Init(shopItem);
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
