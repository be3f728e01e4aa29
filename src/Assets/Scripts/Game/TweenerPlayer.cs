/*
 * Exposes the open animation of its TweenController base as Play.
 */
using UnityEngine;

public class TweenerPlayer : TweenController
{
	public void Play()
	{
		PlayTweenOpenAnim();
	}
}
