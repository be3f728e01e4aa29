/*
 * Serializable holder for a draggable shop panel and grid; Init records the panel's starting local
 * position.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class DragShop {
	public UIDraggablePanel	m_panel;
	public UIGrid			m_grid;

	[HideInInspector]
	public Vector3	m_positionBegin;
	[HideInInspector]
	public List<ShopSlot> m_shopSlot = new List<ShopSlot>();

	public void Init() {
		m_positionBegin = m_panel.transform.localPosition;
	}
}
