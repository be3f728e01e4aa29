/*
 * Serializable references to the HP-warning animators and their label.
 */
using System;
using UnityEngine;

[Serializable]
public class GameHPWarningUI
{
	public Animator[] m_uiAnim;
	public UILabel m_uiLabel;
}
