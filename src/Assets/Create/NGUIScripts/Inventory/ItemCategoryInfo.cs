/*
 * Maps an item category and id to display text, icon prefabs, icon scales and data records, and
 * takes every lookup from ResourceManager. Text comes from string-table keys built from the
 * category prefix and the id padded to three digits. Icon loading picks a prefab and scale for one
 * of three views (inventory, shop list, shop preview). It then instantiates the prefab under a
 * parent, scales it, copies the parent's layer and calls IconBase.Init. The lazily created
 * singleton holds no state of its own, so Release only drops the instance.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemCategoryInfo 
{
	public ItemCategoryInfo() {}

	private static ItemCategoryInfo m_Instance = null;
	/// <summary>
	/// Created on first access; after Release, the next access builds a new instance.
	/// </summary>
	public static ItemCategoryInfo Instance
	{
		get
		{
			if (m_Instance == null)
				m_Instance = new ItemCategoryInfo();

			return m_Instance as ItemCategoryInfo;
		}
	}

	static public void Release()
	{
		m_Instance = null;
    }

	/// <summary>
	/// For gold, cash, heart, fruit point and fruit, this fills a format string from the table,
	/// with the name as {0} and the amount as {1}. Equipment-like categories return the plain name.
	/// Any category not listed, such as kGameItem, gives an empty string.
	/// </summary>
	public string GetItemName(Const.ItemCategory category, int itemId, int amount) 
	{
		// The plain name is looked up before the switch, even for categories that end up returning
		// an empty string.
		string name = GetItemName(category, itemId);
		switch(category) 
		{
			case Const.ItemCategory.kGold:
			{
				string format = ResourceManager.Instance.GetString("itemname_gold");
				return string.Format(format, name, amount);
			}
			case Const.ItemCategory.kCash:
			{
				string format = ResourceManager.Instance.GetString("itemname_cash");
				return string.Format(format, name, amount);
			}
			case Const.ItemCategory.kHeart:
			{
				string format = ResourceManager.Instance.GetString("itemname_heart");
				return string.Format(format, name, amount);
			}
			case Const.ItemCategory.kCharacter:
			case Const.ItemCategory.kPetEgg:
			case Const.ItemCategory.kPet:
			case Const.ItemCategory.kCape:
			case Const.ItemCategory.kDeco:
			case Const.ItemCategory.kBoostItem:
			case Const.ItemCategory.kSetItem:
				return name;
            case Const.ItemCategory.kFruitPoint:
                {
                    string format = ResourceManager.Instance.GetString("itemname_fruitpoint");
                    return string.Format(format, name, amount);
                }
			case Const.ItemCategory.kFruit:
			{
				string format = ResourceManager.Instance.GetString("itemname_fruit");
				return string.Format(format, name, amount);
			}
		}
		return string.Empty;
	}

	/// <summary>
	/// Only characters get a dedicated preview prefab; the other listed categories reuse their
	/// regular icon prefab. LoadIconShopView calls this only for kCharacter, kPetEgg and kPet.
	/// </summary>
	private GameObject GetIconShopViewPrefab(Const.ItemCategory category, int itemId)
	{
		switch(category)
		{
			case Const.ItemCategory.kCharacter:
			{
				IconInfo iconInfo = GetItemIconInfo(category, itemId);
				return iconInfo.IconShopViewPrefab;
			}
			case Const.ItemCategory.kGold:
			case Const.ItemCategory.kCash:
			case Const.ItemCategory.kHeart:
			case Const.ItemCategory.kPetEgg:
			case Const.ItemCategory.kPet:
			case Const.ItemCategory.kCape:
			case Const.ItemCategory.kDeco:
			case Const.ItemCategory.kBoostItem:
            case Const.ItemCategory.kGameItem:
			case Const.ItemCategory.kFruit:
            case Const.ItemCategory.kFruitPoint:
            case Const.ItemCategory.kDecoInvenExtend:
		    case Const.ItemCategory.kSetItem:
			{
				IconInfo iconInfo = GetItemIconInfo(category, itemId);
				return iconInfo.IconPrefab;
			}
		}
		return null;
	}

	
	/// <summary>
	/// Inventory icon prefab. An id with no icon record falls back to the record for id 1.
	/// Categories outside the lists, and non-character categories with no record for either id,
	/// give null.
	/// </summary>
	private GameObject GetIconPrefab(Const.ItemCategory category, int itemId)
	{
		switch(category)
		{
			case Const.ItemCategory.kCharacter:
			{
				IconInfo iconInfo = GetItemIconInfo(category, itemId);
				if (iconInfo == null)
				{
					// For example, a character id with no record loads the head prefab of
					// character 1.
					iconInfo = GetItemIconInfo(category, 1);
				}
				return iconInfo.IconHeadPrefab;
			}
			case Const.ItemCategory.kGold:
			case Const.ItemCategory.kCash:
			case Const.ItemCategory.kHeart:
			case Const.ItemCategory.kPetEgg:
			case Const.ItemCategory.kPet:
			case Const.ItemCategory.kCape:
			case Const.ItemCategory.kDeco:
			case Const.ItemCategory.kBoostItem:
            case Const.ItemCategory.kGameItem:
			case Const.ItemCategory.kFruit:
            case Const.ItemCategory.kFruitPoint:
            case Const.ItemCategory.kDecoInvenExtend:
		    case Const.ItemCategory.kSetItem:
			{
				IconInfo iconInfo = GetItemIconInfo(category, itemId);
				if (iconInfo == null)
				{
					iconInfo = GetItemIconInfo(category, 1);
				}
				if (iconInfo == null)
				{
					return null;
				}
				return iconInfo.IconPrefab;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Inventory icon scales: cape 0.55, deco and boost item 0.7, character, pet egg and pet 0.8,
	/// and 1.0 for every other category.
	/// </summary>
	private float GetIconScale(Const.ItemCategory category)
	{
		switch(category)
		{
			case Const.ItemCategory.kCash:
				return 1.0f;
			case Const.ItemCategory.kGold:
				return 1.0f;
			case Const.ItemCategory.kHeart:
				return 1.0f;
			case Const.ItemCategory.kCharacter:
			{
				return 0.8f;
			}
			case Const.ItemCategory.kPetEgg:
			{
				return 0.8f;
			}
			case Const.ItemCategory.kPet:
			{
				return 0.8f;
			}
			case Const.ItemCategory.kCape:
			{
				return 0.55f;
			}
			case Const.ItemCategory.kDeco:
			{
				return 0.7f;
			}
			case Const.ItemCategory.kBoostItem:
			{
				return 0.7f;
			}
			case Const.ItemCategory.kFruit:
            case Const.ItemCategory.kFruitPoint:
		    case Const.ItemCategory.kSetItem:
			{
				return 1.0f;
			}
		}
		return 1.0f;
	}

	/// <summary>
	/// Shop list prefab. Unlike GetIconPrefab, it has no fallback to id 1. kGameItem,
	/// kDecoInvenExtend and unlisted categories return null, so LoadIconShop creates nothing for
	/// them.
	/// </summary>
	private GameObject GetIconShopPrefab(Const.ItemCategory category, int itemId)
	{
		switch (category)
		{
			case Const.ItemCategory.kGold:
			case Const.ItemCategory.kCash:
			case Const.ItemCategory.kHeart:
			case Const.ItemCategory.kCharacter:
			case Const.ItemCategory.kPetEgg:
			case Const.ItemCategory.kPet:
			case Const.ItemCategory.kCape:
			case Const.ItemCategory.kDeco:
			case Const.ItemCategory.kBoostItem:
			case Const.ItemCategory.kFruit:
            case Const.ItemCategory.kFruitPoint:
		    case Const.ItemCategory.kSetItem:
			{
				IconInfo iconInfo = GetItemIconInfo(category, itemId);
				if (iconInfo == null)
				{
					return null;
				}
				return iconInfo.IconPrefab;
			}
		}
		return null;
	}

	/// <summary>
	/// Shop scales: pet 0.78, cape 0.55, deco 0.7, and 1.0 for everything else.
	/// </summary>
	private float GetIconShopScale(Const.ItemCategory category)
	{
		switch(category)
		{
			case Const.ItemCategory.kCharacter:
			{
				return 1.0f;
			}
			case Const.ItemCategory.kPetEgg:
			{
				return 1.0f;
			}
			case Const.ItemCategory.kPet:
			{
				return 0.78f;
			}
			case Const.ItemCategory.kCape:
			{
				return 0.55f;
			}
			case Const.ItemCategory.kDeco:
			{
				return 0.7f;
			}
			case Const.ItemCategory.kSetItem:
			{
				return 1.0f;
			}
		}
		return 1.0f;
	}

	/// <summary>
	/// Character, pet, cape and deco records come from their own ResourceManager tables and are
	/// returned as IconInfo. The other listed categories use the generic icon table keyed by
	/// category. kGameItem and kDecoInvenExtend are not listed and get null.
	/// </summary>
	public IconInfo GetItemIconInfo(Const.ItemCategory category, int itemId)
	{
		switch(category)
		{
			case Const.ItemCategory.kGold:
			case Const.ItemCategory.kCash:
			case Const.ItemCategory.kHeart:
			case Const.ItemCategory.kPetEgg:
			case Const.ItemCategory.kBoostItem:
			case Const.ItemCategory.kFruit:
            case Const.ItemCategory.kFruitPoint:
		    case Const.ItemCategory.kSetItem:
			{
				return ResourceManager.Instance.GetIconInfo(category, itemId);
			}
			case Const.ItemCategory.kCharacter:
			{
				return ResourceManager.Instance.GetCharacterInfo(itemId);
			}
			case Const.ItemCategory.kPet:
			{
				return ResourceManager.Instance.GetPetInfo(itemId);
			}
			case Const.ItemCategory.kCape:
			{
				return ResourceManager.Instance.GetCapeInfo(itemId);
			}
			case Const.ItemCategory.kDeco:
			{
				return ResourceManager.Instance.GetDecoInfo(itemId);
			}
		}
		return null;
	}

	/// <summary>
	/// Only characters, pets, capes and decos have ItemInfo records; any other category returns
	/// null.
	/// </summary>
	public ItemInfo GetItemInfo(Const.ItemCategory category, int itemId)
	{
		switch(category)
		{
			case Const.ItemCategory.kCharacter:
			{
				return ResourceManager.Instance.GetCharacterInfo(itemId);
			}
			case Const.ItemCategory.kPet:
			{
				return ResourceManager.Instance.GetPetInfo(itemId);
			}
			case Const.ItemCategory.kCape:
			{
				return ResourceManager.Instance.GetCapeInfo(itemId);
			}
			case Const.ItemCategory.kDeco:
			{
				return ResourceManager.Instance.GetDecoInfo(itemId);
			}
		}
		return null;
	}

	/// <summary>
	/// For a character, returns its non-null combination entries unchanged. For a pet, it scans
	/// every character and builds one new entry for each character whose list names this pet. That
	/// entry points back at the character (category kCharacter, the character's id) and keeps the
	/// skill type. Other categories return null, so callers must check.
	/// </summary>
	public List<CombinationInfo> GetCombinationItem(Const.ItemCategory category, int itemId)
	{
		if (category == Const.ItemCategory.kCharacter) 
		{
			List<CombinationInfo> result = new List<CombinationInfo>();
			
			CharInfo info = ResourceManager.Instance.GetCharacterInfo(itemId);
			for(int i = 0; i < info.CombinationInfoList.Count; i++)
			{
				CombinationInfo combination = info.CombinationInfoList[i];
				if (combination != null)
				{
					result.Add(combination);
				}
			}
			return result;
		}
		else if (category == Const.ItemCategory.kPet) 
		{
			List<CombinationInfo> result = new List<CombinationInfo>();
			
			Dictionary<int, CharInfo> infos = ResourceManager.Instance.GetCharacterInfoAll();
			foreach (KeyValuePair<int, CharInfo> pair in infos)
			{
				CharInfo info = pair.Value;
				for(int i = 0; i < info.CombinationInfoList.Count; i++)
				{
					CombinationInfo petCombination = info.CombinationInfoList[i];

					if (petCombination.Category == Const.ItemCategory.kPet &&
						petCombination.ItemId == itemId)
					{
						CombinationInfo combination = new CombinationInfo();
						combination.Category = Const.ItemCategory.kCharacter;
						combination.ItemId = info.ItemId;
						combination.SkillType = petCombination.SkillType;

						result.Add(combination);
					}
				}
			}
			return result;
		}
		return null;
	}

	
	/// <summary>
	/// Returns 0 for character, pet, cape and deco, and -1 for every other category.
	/// </summary>
	public int GetDefaultSkillType(Const.ItemCategory category)
	{
		switch(category)
		{
			case Const.ItemCategory.kCharacter:
			{
				return 0;
			}
			case Const.ItemCategory.kPet:
			case Const.ItemCategory.kCape:
			case Const.ItemCategory.kDeco:
			{
				return 0;
			}
		}
		return -1;
	}

	/// <summary>
	/// Compares the id with the player's current character, pet or cape id; decos are checked
	/// through PlayerInfo.IsSelectedDeco. Any other category is never selected.
	/// </summary>
	public bool IsSelected(Const.ItemCategory category, int itemId)
	{
		switch(category)
		{
			case Const.ItemCategory.kCharacter:
			{
				if (PlayerInfo.Instance.CharacterId == itemId)
				{
					return true;
				}
				break;
			}
			case Const.ItemCategory.kPet:
			{
				if (PlayerInfo.Instance.PetId == itemId)
				{
					return true;
				}
				break;
			}
			case Const.ItemCategory.kCape:
			{
				if (PlayerInfo.Instance.CapeId == itemId)
				{
					return true;
				}
				break;
			}
			case Const.ItemCategory.kDeco:
			{
				if (PlayerInfo.Instance.IsSelectedDeco(itemId))
				{
					return true;
				}
				break;
			}
		}
		return false;
	}
	
	// 캐릭터 부친다.
	public GameObject LoadIcon(Const.ItemCategory category, int itemId, GameObject parent)
	{
		GameObject prefab = GetIconPrefab(category, itemId);
		float scale = GetIconScale(category);
		
		// 오브젝트 생성한다.
		if (prefab != null)
		{
			GameObject obj = NGUITools.AddChild(parent, prefab);
			obj.transform.localScale = Vector3.one * scale;			
			obj.transform.ChangeLayersRecursively(parent.layer);
			
			IconBase icon = obj.GetComponent<IconBase>();
			if (icon)
			{
				// Init runs only when the prefab carries an IconBase; other objects are returned
				// without it.
				icon.Init(category, itemId);
			}
			return obj;
		}

		return null;
	}

	/// <summary>
	/// Same steps as LoadIcon but with the shop prefab and shop scale, so it returns null for
	/// categories that GetIconShopPrefab leaves out.
	/// </summary>
	public GameObject LoadIconShop(Const.ItemCategory category, int itemId, GameObject parent)
	{
		GameObject prefab = GetIconShopPrefab(category, itemId);
		float scale = GetIconShopScale(category);
		
		// 오브젝트 생성한다.
		if (prefab != null)
		{
			GameObject obj = NGUITools.AddChild(parent, prefab);
			obj.transform.localScale = Vector3.one * scale;			
			obj.transform.ChangeLayersRecursively(parent.layer);
			
			IconBase icon = obj.GetComponent<IconBase>();
			if (icon)
			{
				icon.Init(category, itemId);
			}
			return obj; 
		}
		
		return null;
	}

	/// <summary>
	/// Characters, pet eggs and pets get a preview icon. For pets, the first TweenPosition found on
	/// the object or its children is also switched on. A cape preview is instead a full Character
	/// built from the player's current character wearing that cape, set to kPlay. Other categories,
	/// or a missing prefab, return null.
	/// </summary>
	public GameObject LoadIconShopView(Const.ItemCategory category, int itemId, GameObject parent)
	{
		switch(category)
		{
			case Const.ItemCategory.kCharacter:
			case Const.ItemCategory.kPetEgg:
			case Const.ItemCategory.kPet:
			{
				GameObject prefab = GetIconShopViewPrefab(category, itemId);
				float scale = GetIconShopScale(category);
				
				// 오브젝트 생성한다.
				if (prefab != null)
				{
					GameObject obj = NGUITools.AddChild(parent, prefab);
					obj.transform.localScale = Vector3.one * scale;			
					obj.transform.ChangeLayersRecursively(parent.layer);
					
					IconBase icon = obj.GetComponent<IconBase>();
					if (icon)
					{
						icon.Init(category, itemId);
					}

					if (category == Const.ItemCategory.kPet)
					{
						TweenPosition anim = obj.GetComponentInChildren<TweenPosition>();
						if (anim)
						{
							anim.enabled = true;
						}
					}
					return obj; 
				}
				break;
			}
			case Const.ItemCategory.kCape:
			{
				Character character = Character.CreateCharacter(parent, PlayerInfo.Instance.CharacterId, itemId);
				character.SetStatus(Character.Status.kPlay);
				return character.gameObject;
			}
		}

		return null;
   }
    
	/// <summary>
	/// Characters, pets and capes cap at level 8; decos and all other categories cap at 1.
	/// </summary>
	public int GetMaxLevel(Const.ItemCategory category)
	{
		switch(category)
		{
			case Const.ItemCategory.kCharacter:
			{
				return 8;
			}
			case Const.ItemCategory.kPet:
			{
				return 8;
			}
			case Const.ItemCategory.kCape:
			{
				return 8;
			}
			case Const.ItemCategory.kDeco:
			{
				return 1;
			}
		}
		return 1;
	}

	// 아이템 이름 
	public string GetItemName(Const.ItemCategory category, int itemId)
	{
		if (category == Const.ItemCategory.kCash ||
			category == Const.ItemCategory.kGold ||
			category == Const.ItemCategory.kHeart ||
            category == Const.ItemCategory.kFruitPoint)
		{
			string resKey = Const.kItemCategoryString[(int)category] + "_Name";
			return ResourceManager.Instance.GetString(resKey);
		} 
		else if (category >= 0 &&
				category < Const.ItemCategory.kMax) 
		{
			string resKey = string.Format("{0}{1:000}_Name", Const.kItemCategoryString[(int)category], itemId);
			return ResourceManager.Instance.GetString(resKey);
		}
			
		return string.Empty;
	}
    
    /// <summary>
    /// Always uses the id-based key, even for the currency categories that GetItemName gives a
    /// shared name.
    /// </summary>
    public string GetShopItemName(Const.ItemCategory category, int itemId)
    {
		if (category >= 0 &&
				category < Const.ItemCategory.kMax) 
		{
			string resKey = string.Format("{0}{1:000}_Name", Const.kItemCategoryString[(int)category], itemId);
			return ResourceManager.Instance.GetString(resKey);
		}
			
		return string.Empty;
    }

	// 아이템 설명
	public string GetItemDescription(Const.ItemCategory category, int itemId)
	{
		if (category >= 0 &&
			category < Const.ItemCategory.kMax) 
		{
			string resKey = string.Format("{0}{1:000}_ItemDescription", Const.kItemCategoryString[(int)category], itemId);
			return ResourceManager.Instance.GetString(resKey);
		}
		return string.Empty;
	}

	// 아이템 스킬 이름
	public string GetSkillName(Const.ItemCategory category, int itemId)
	{
		if (category >= 0 &&
			category < Const.ItemCategory.kMax) 
		{
			string resKey = string.Format("{0}{1:000}_Skill", Const.kItemCategoryString[(int)category], itemId);
			return ResourceManager.Instance.GetString(resKey);
		}
		return string.Empty;
	}

	// 아이템 스킬 설명
	public string GetSkillDescription(Const.ItemCategory category, int itemId)
	{
		if (category >= 0 &&
			category < Const.ItemCategory.kMax) 
		{
			string resKey = string.Format("{0}{1:000}_SkillDescription", Const.kItemCategoryString[(int)category], itemId);
			return ResourceManager.Instance.GetString(resKey);
		}
		return string.Empty;
	}

	// 펫 스킬 짧은 이름
	public string GetSkillShortName(Const.ItemCategory category, int itemId)
	{
		if (category == Const.ItemCategory.kPet)
		{
			string resKey = string.Format("{0}{1:000}_SkillShort", Const.kItemCategoryString[(int)category], itemId);
			return ResourceManager.Instance.GetString(resKey);
		}
		return string.Empty;
	}

	// 조합할 때 표시될 문구
	public string GetCombinationString(int characterId, int petId)
	{
		string resKey = string.Format("Character{0:000}_Combination_{1:000}", characterId, petId);
		return ResourceManager.Instance.GetString(resKey);
	}

    // 캐릭터 잠금 해제 정보
    public string GetUnlockMissionString(int characterId)
    {
        // For example, character 5 gives the key "shop_char_unlockmission_005".
        string resKey = string.Format("shop_char_unlockmission_{0:000}", characterId);
        return ResourceManager.Instance.GetString(resKey);
    }
}
