/*
 * Inspector-serialized bonus UI: an effect icon, plus seven fruit sprites and their tweens.
 */
using System;
using UnityEngine;

[Serializable]
public class GameBonusUI
{
	public EffectIcon m_uiEffect;
	public UISprite[] m_uiFruit = new UISprite[7];

	[HideInInspector]
	public TweenController[] m_fruitTween = new TweenController[7];
}
