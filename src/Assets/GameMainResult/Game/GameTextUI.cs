/*
 * Serializable label arrays for the distance, gold and game-point readouts.
 */
using System;
using UnityEngine;

[Serializable]
public class GameTextUI
{
	public UILabel[] m_uiDistance;
	public UILabel[] m_uiGold;
	public UILabel[] m_uiGamePoint;
}
