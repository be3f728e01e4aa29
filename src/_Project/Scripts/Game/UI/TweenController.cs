/*
 * Groups NGUI tweeners into named animation sets and plays each set as one unit. TweenAnimList
 * holds one set and can reset all its tweeners to their start, enable them all or disable them
 * all. TweenController pairs an open set with a close set. TweenControllerStep keeps an array of
 * sets. Both reset a set before playing it, so it starts from its from values.
 */
using UnityEngine;

[System.Serializable]
public class TweenAnimList
{
    /// <summary>
    /// Inspector flag read by TweenControllerStep.Update, which plays this set once and then clears
    /// the flag.
    /// </summary>
    public bool play;
	public string name;
	public TweenPosition[] tweenPositionList;
	public TweenScale[] tweenScaleList;
	public TweenAlpha[] tweenAlphaList;
	public TweenColor[] tweenColorList;
    public TweenSlider[] tweenSliderList;
    public TweenRotation[] tweenRotationList;

	/// <summary>
	/// Works in two passes. First each tweener runs its own Reset. Then every tweener with no delay
	/// has its from value written straight to its target, so the start state shows before its first
	/// update. Tweeners with a delay keep whatever value they already had.
	/// </summary>
	public void Reset()
	{
		for (int i = 0; i < tweenPositionList.Length; ++i)
		{
			tweenPositionList[i].Reset();
		}

		for (int i = 0; i < tweenScaleList.Length; ++i)
		{
			tweenScaleList[i].Reset();
		}

		for (int i = 0; i < tweenAlphaList.Length; ++i)
		{
			tweenAlphaList[i].Reset();
		}

		for (int i = 0; i < tweenColorList.Length; ++i)
		{
			tweenColorList[i].Reset();
		}

        for (int i = 0; i < tweenSliderList.Length; ++i)
        {
            tweenSliderList[i].Reset();
        }

        for (int i = 0; i < tweenRotationList.Length; ++i)
        {
            tweenRotationList[i].Reset();
        }

		for (int i = 0; i < tweenPositionList.Length; ++i)
		{
			if (tweenPositionList[i].delay == 0.0f)
			{
				tweenPositionList[i].position = tweenPositionList[i].from;
			}
		}

		for (int i = 0; i < tweenScaleList.Length; ++i)
		{
			if (tweenScaleList[i].delay == 0.0f)
			{
				tweenScaleList[i].scale = tweenScaleList[i].from;
			}
		}

		for (int i = 0; i < tweenAlphaList.Length; ++i)
		{
			if (tweenAlphaList[i].delay == 0.0f)
			{
				tweenAlphaList[i].alpha = tweenAlphaList[i].from;
			}
		}

		for (int i = 0; i < tweenColorList.Length; ++i)
		{
			if (tweenColorList[i].delay == 0.0f)
			{
				tweenColorList[i].color = tweenColorList[i].from;
			}
		}

        for (int i = 0; i < tweenSliderList.Length; ++i)
        {  
            if (tweenSliderList[i].delay == 0.0f)
            {
                // Slider tweens write through their UISlider, because their from value is a slider
                // position rather than a transform or widget property.
                tweenSliderList[i].sliderBar.sliderValue = tweenSliderList[i].from;
            }
        }

        for (int i = 0; i < tweenRotationList.Length; ++i)
        {
            if (tweenRotationList[i].delay == 0.0f)
            {
                // The rotation's from value is stored as Euler angles and converted to a
                // Quaternion here.
                tweenRotationList[i].rotation = Quaternion.Euler(tweenRotationList[i].from);
            }
        }
	}

	/// <summary>
	/// Enabling a tweener is what starts it running. Play does not reset, so callers reset first
	/// when they want the set to run from the beginning.
	/// </summary>
	public void Play()
	{
		for (int i = 0; i < tweenPositionList.Length; ++i)
		{
			tweenPositionList[i].enabled = true;
		}
		
		for (int i = 0; i < tweenScaleList.Length; ++i)
		{
			tweenScaleList[i].enabled = true;
		}
		
		for (int i = 0; i < tweenAlphaList.Length; ++i)
		{
			tweenAlphaList[i].enabled = true;
		}
		
		for (int i = 0; i < tweenColorList.Length; ++i)
		{
			tweenColorList[i].enabled = true;
		}

        for (int i = 0; i < tweenSliderList.Length; ++i)
        {
            tweenSliderList[i].enabled = true;
        }

        for (int i = 0; i < tweenRotationList.Length; ++i)
        {
            tweenRotationList[i].enabled = true;
        }
	}

	public void Disable()
	{
		for (int i = 0; i < tweenPositionList.Length; ++i)
		{
			tweenPositionList[i].enabled = false;
		}
		
		for (int i = 0; i < tweenScaleList.Length; ++i)
		{
			tweenScaleList[i].enabled = false;
		}
		
		for (int i = 0; i < tweenAlphaList.Length; ++i)
		{
			tweenAlphaList[i].enabled = false;
		}
		
		for (int i = 0; i < tweenColorList.Length; ++i)
		{
			tweenColorList[i].enabled = false;
		}

        for (int i = 0; i < tweenSliderList.Length; ++i)
        {
            tweenSliderList[i].enabled = false;
        }

        for (int i = 0; i < tweenRotationList.Length; ++i)
        {
            tweenRotationList[i].enabled = false;
        }
	}
}

public class TweenController : MonoBehaviour
{
	public TweenAnimList tweenOpenAnim;
	public TweenAnimList tweenCloseAnim;

	/// <summary>
	/// Returns the open set to its start and stops both sets; the close set is not reset.
	/// </summary>
	public void ResetTween()
	{
		tweenOpenAnim.Reset();
		DisableOpenAnim();
		DisableCloseAnim();
	}

	/// <summary>
	/// Both sets are reset, then only the open set is enabled.
	/// </summary>
	public void PlayTweenOpenAnim()
	{
		tweenOpenAnim.Reset();
		tweenCloseAnim.Reset();
		tweenOpenAnim.Play();
	}
	
	public void PlayTweenCloseAnim()
	{
		tweenOpenAnim.Reset();
		tweenCloseAnim.Reset();
		tweenCloseAnim.Play();
	}
	
	public void DisableOpenAnim()
	{
		tweenOpenAnim.Disable();
	}
	
	public void DisableCloseAnim()
	{
		tweenCloseAnim.Disable();
	}
}
