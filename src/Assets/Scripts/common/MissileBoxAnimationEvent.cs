/*
 * Forwards animation events to the assigned MissileBox, so animation clips can change its step and
 * animation; events are ignored when no box is set.
 */
using UnityEngine;

public class MissileBoxAnimationEvent : MonoBehaviour {
	public MissileBox m_missileBox;

	#region protected method
	private void OnAnimationEvent(MissileBox.Step step) {
		if (m_missileBox) {
			m_missileBox.SetStep(step);
		}
	}
	
	private void OnAnimationStep(MissileBox.AnimStep step) {
		if (m_missileBox) {
			m_missileBox.SetAnimation(step);
		}
	}
	#endregion
}
