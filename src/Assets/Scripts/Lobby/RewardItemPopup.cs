/*
 * Shows a received reward with its icon and name, and may offer to select the item right away.
 * Load records the category and item id that both the select button and ClosePopup depend on.
 * Closing also reports a guide event. For a pet egg with a pending result, it then opens the pet
 * egg opening popup with the hatched pet's grade, id and new flag.
 */
using UnityEngine;

public class RewardItemPopup : Popup 
{
	#region Property

	public UILabel m_uiMessage;
	public GameObject m_uiIconParent;
	public UnityEngine.GameObject m_uiBtOk;
	public UnityEngine.GameObject m_uiBtOkSelect;

	private GameObject m_icon;
	private Const.ItemCategory m_category;
	private int m_itemId;

	#endregion	// Property
	
	#region Method

	public void Load(Const.ItemCategory category, int itemId, int amount, string msg)
	{
		m_category = category;
		m_itemId = itemId;
		InitIconUI(category, itemId, amount, msg);

        // 아이템 리워드 화면을 띄워줍니다.
        SoundManager.Instance.PlaySoundRewardPopup();
    }

    private void InitIconUI(Const.ItemCategory category, int itemId, int amount, string msg)
    {
        // Character, pet and cape rewards can be selected when not already selected, and
        // decorations when PlayerInfo allows it. Every other category, pet eggs included, only
        // gets OK.
        bool enableSelect = false;
        switch (category)
        {
		case Const.ItemCategory.kCharacter:
		case Const.ItemCategory.kPet:
		case Const.ItemCategory.kCape:
            if (!ItemCategoryInfo.Instance.IsSelected(category, itemId))
            {
                enableSelect = true;
            }
            break;
		case Const.ItemCategory.kDeco:
            if (PlayerInfo.Instance.IsEnableSelectDeco(itemId))
            {
                enableSelect = true;
            }
            break;
        default:
            enableSelect = false;
            break;
        }

        if (enableSelect)
        {
            m_uiBtOk.SetActive(false);
            m_uiBtOkSelect.SetActive(true);
        }
        else
        {
            m_uiBtOk.SetActive(true);
            m_uiBtOkSelect.SetActive(false);
        }
		
		// The previous icon is destroyed before a new one is loaded, so a reused popup does not
		// stack icons.
		if (m_icon)
		{
			NGUITools.DestroyImmediate(m_icon);
		}
		
		m_icon = ItemCategoryInfo.Instance.LoadIcon(category, itemId, m_uiIconParent);
		
		string name = ItemCategoryInfo.Instance.GetItemName(category, itemId, amount);
		// The item name goes on its own line in brackets: message Reward and name Gem give Reward,
		// a line break, then [Gem].
		m_uiMessage.text = msg + "\n[" + name + "]";
	}
	
	public void OnBtMessage(GameObject go)
	{
		switch (go.name)
		{
		case "Bt_Ok":
		case "Bt_Close":
			ClosePopup();
			break;
		case "Bt_Select":
            {
                LobbyScene scene = SceneManager.Instance.GetLobbyScene();
                
                if (scene)
                {
                    scene.SelectItem(m_category, m_itemId);
                }
                ClosePopup();
            }
			break;
		}
	}
    
    public override void ClosePopup()
    {
        // The base close runs first, so the pet egg popup below is added after this one has been
        // deactivated and reported closed.
        base.ClosePopup();

        // 메시지 팝업에서 OK로 닫음.
        GuideManager.Instance.AddGuideEvent(GuideManager.GuideEvent.kBtRewardPopupClose);

        if (m_category == Const.ItemCategory.kPetEgg)
        {
            // A result id above 0 means an egg result is waiting to be shown.
            if (PlayerInfo.Instance.PetEggOpenResultPetId > 0)
            {   
				string msg = ItemCategoryInfo.Instance.GetItemName(Const.ItemCategory.kPet, PlayerInfo.Instance.PetEggOpenResultPetId);
				GameObject go = PopupManager.Instance.AddPopup("peteggopen");

				if (go != null)
				{
					PetEggOpenPopup popup = go.GetComponent<PetEggOpenPopup>();
					if (popup != null)
					{
						Const.PetEggGradeType grade = (Const.PetEggGradeType)PlayerInfo.Instance.PetEggOpenResultPetEggGrade;
						int itemId = PlayerInfo.Instance.PetEggOpenResultPetId;
						bool isNew = false;

                        InvenItem item = PlayerInfo.Instance.GetInvenItem(Const.ItemCategory.kPet, PlayerInfo.Instance.PetEggOpenResultPetId);
                        // A pet with no inventory entry counts as new. Otherwise the egg popup
                        // shows it as an upgrade.
                        if (item == null)
                        {
                            isNew = true;
                        }

                        popup.Load(grade, itemId, isNew);
					}
				}

				// The result is reset to -1 even when the egg popup could not be created, so it is
				// shown at most once.
				PlayerInfo.Instance.PetEggOpenResultPetId = -1;
            }    
        }
    }

	#endregion	// Method
}
