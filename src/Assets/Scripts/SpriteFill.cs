/*
 * Scales the object so its sprite spans the main UI camera's visible width, which is computed from
 * the orthographic size and the screen aspect ratio. Awake only caches the sprite components; the
 * scaling happens when Reset is called.
 */
using UnityEngine;

public class SpriteFill : MonoBehaviour {

	UISprite					m_sprite;
	UnityEngine.SpriteRenderer	m_spriteRenderer;

	void Awake()
	{
		m_sprite = GetComponent<UISprite> ();
		m_spriteRenderer = GetComponent<UnityEngine.SpriteRenderer> ();
	}

	public void Reset()
	{
		Camera cameraParam = SceneManager.Instance.GetScene().m_uiCameraMain;
		float cameraScaleHeight = cameraParam.orthographicSize * 2.0f;
		// Orthographic size is half the view height. For example, size 5 on a 16:9 screen gives a
		// height of 10 and a width of about 17.8.
		float cameraScaleWidth = ( (float)Screen.width / (float)Screen.height ) * cameraScaleHeight;
		
		FillByWidth (cameraScaleWidth);
	}

	void FillByWidth(float width)
	{
		if (m_sprite) {
			UIAtlas.Sprite sprite = m_sprite.GetAtlasSprite ();
			Rect rect = sprite.inner;
			float scale = width / rect.width;
			
			Vector3 scaleVec = this.transform.localScale;
			// The UISprite path multiplies onto the existing local scale, while the SpriteRenderer
			// path starts from a scale of one.
			scaleVec.x = scaleVec.x * scale;
			scaleVec.y = scaleVec.y * scale;
			this.transform.localScale = scaleVec;
		} else if (m_spriteRenderer) {
			UnityEngine.Rect rect = m_spriteRenderer.sprite.rect;
			float scale = width / rect.width;
			
			Vector3 scaleVec = UnityEngine.Vector3.one;
			scaleVec.x = scaleVec.x * scale;
			scaleVec.y = scaleVec.y * scale;
			this.transform.localScale = scaleVec;
		}
	}
}
