/*
 * Serializable references to the left and right input buttons.
 */
using System;
using UnityEngine;

[Serializable]
public class InputUI
{
	public UIImageButton m_uiLeft;
	public UIImageButton m_uiRight;
}
