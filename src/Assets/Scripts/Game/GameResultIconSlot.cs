/*
 * Manages one result icon. InitUI loads an item icon under the cape parent for capes and under the
 * general parent otherwise. InitUIEvent places an event prefab and passes it a percent. ShowEffect
 * resets the tween, then plays its open or close animation.
 */
using UnityEngine;

public class GameResultIconSlot : MonoBehaviour
{
	public GameObject m_uiIconParent;
	public GameObject m_uiIconCapeParent;
	public GameObject m_uiIconEvent;
	private GameObject m_icon;
	public TweenController m_tween;

	public void
	InitUI(Const.ItemCategory category, int itemId)
	{
		// The earlier icon is destroyed first, so calling either init again leaves a single icon
		// in the slot.
		if (m_icon) {
			NGUITools.DestroyImmediate(m_icon);
		}

		if (category == Const.ItemCategory.kCape) {
			m_icon = ItemCategoryInfo.Instance.LoadIcon(category, itemId, m_uiIconCapeParent);
		}
		else {
			m_icon = ItemCategoryInfo.Instance.LoadIcon(category, itemId, m_uiIconParent);
		}
	}

	public void
	InitUIEvent(GameObject prefab, int percent)
	{
		if (m_icon) {
			NGUITools.DestroyImmediate(m_icon);
		}

		m_icon = NGUITools.AddChild(m_uiIconEvent, prefab);

		IconEvent iconEvent = m_icon.GetComponent<IconEvent>();
		if (iconEvent != null) {
			iconEvent.Init(percent);
		}
	}

	public void
	ShowEffect(bool enable)
	{
		if (enable) {
			m_tween.ResetTween();
			m_tween.PlayTweenOpenAnim();

		} else {
			m_tween.ResetTween();
			m_tween.PlayTweenCloseAnim();
		}
	}
}
