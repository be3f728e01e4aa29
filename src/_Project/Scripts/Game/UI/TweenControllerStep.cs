/*
 * Plays one TweenAnimList at a time from an indexed array. PlayTweenAnim disables the step stored
 * in m_currentStep, then resets and plays the new one. Out-of-range steps and a null array are
 * ignored.
 */
using UnityEngine;

public class TweenControllerStep : MonoBehaviour
{
	public TweenAnimList[] tweenAnim;

	int m_currentStep = -1;

	public void PlayTweenAnim(int step)
	{
		if (tweenAnim == null)
		{
			return;
		}
		
		if (step < 0 || step >= tweenAnim.Length)
		{
			return;
		}

		if (m_currentStep != -1)
		{
			DisableAnim(m_currentStep);
		}

		tweenAnim[step].Reset();
		tweenAnim[step].Play();
		m_currentStep = step;
	}

	public void DisableAnim(int step)
	{
		if (tweenAnim == null)
		{
			return;
		}
		
		if (step < 0 || step >= tweenAnim.Length)
		{
			return;
		}

		tweenAnim[step].Disable();
	}

	public void Reset(int step)
	{
		if (tweenAnim == null)
		{
			return;
		}
		
		if (step < 0 || step >= tweenAnim.Length)
		{
			return;
		}
		
		tweenAnim[step].Reset();
	}

	void Update()
	{
		for (int i = 0; i < tweenAnim.Length; ++i)
		{
			// Inspector trigger: plays the set once without resetting it, then clears the flag.
			if (tweenAnim[i].play)
			{
				tweenAnim[i].play = false;
				tweenAnim[i].Play();
			}
		}
	}
}
