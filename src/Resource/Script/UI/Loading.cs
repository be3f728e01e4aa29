/*
 * Spinning loading indicator that the Android back button cannot close.
 */
using UnityEngine;

public class Loading : Popup
{
	private const float kLoadingRotationSpeed = -500f;
	public GameObject m_uiLoading;

	private void Awake()
	{
		m_isAndroidBackButtonClose = false;
	}
	
	private void Update()
	{
		// Unscaled time keeps the spin at 500 degrees per second even when the time scale is zero.
		m_uiLoading.transform.Rotate(0, 0, kLoadingRotationSpeed * Time.unscaledDeltaTime);
	}
}
