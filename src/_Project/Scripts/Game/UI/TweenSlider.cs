/*
 * NGUI tweener that moves a UISlider's value in a straight line from from to to; at factor 0.25,
 * with from 0 and to 1, the value is 0.25.
 */
using UnityEngine;

public class TweenSlider : UITweener
{
	public UISlider sliderBar;
	public float from;
	public float to;

	protected override void OnUpdate (float factor, bool isFinished)
    {
        sliderBar.sliderValue = from * (1f - factor) + to * factor;
    }

    static public TweenSlider Begin (GameObject go, float duration, float val)
    {
        TweenSlider comp = UITweener.Begin<TweenSlider>(go, duration);
        // Uses the slider on go when none is assigned, and starts the tween from the slider's
        // current value.
        if (comp.sliderBar == null) comp.sliderBar = go.GetComponent<UISlider>();
        comp.from = comp.sliderBar.sliderValue;
        comp.to = val;
        return comp;
    }
}
