/*
 * Shows the first pet egg shop item that is enumerated, or leaves the view unchanged when there is
 * none.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShopViewPetEgg : ShopView
{
	public void InitUI()
	{
		Dictionary<int, ShopItem> shopList = ShopItemInfo.Instance.GetShopItemList(Const.ItemCategory.kPetEgg);
		foreach (KeyValuePair<int, ShopItem> pair in shopList)
		{
			SetItem(pair.Value);
			break;
		}
	}
}
