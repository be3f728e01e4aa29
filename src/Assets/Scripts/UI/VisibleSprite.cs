/*
 * Shows or hides its own GameObject by the bool passed.
 */
using UnityEngine;

public class VisibleSprite : MonoBehaviour
{
	public void OnVisible(bool visible)
	{
		gameObject.SetActive(visible);
	}
}
