/*
 * Base for item icons; Init does nothing unless a subclass overrides it.
 */
using UnityEngine;

public class IconBase : MonoBehaviour 
{	
	public virtual void Init(Const.ItemCategory category, int itemId)
	{
	}
}
