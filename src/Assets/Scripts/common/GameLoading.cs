/*
 * Spins the loading sprite at a fixed rate every frame and shows a loading tip. Update calls Init
 * each frame until ResourceManager returns a non-empty tip.
 */
using UnityEngine;

public class GameLoading : MonoBehaviour {
	#region Define
	/// <summary>
	/// Degrees per second about Z, scaled by frame time in Update.
	/// </summary>
	private const float kLoadingRotationSpeed = -500f;
	#endregion



	#region public property
	public UISprite m_SPLoading;
	public UILabel m_LBLoading;
	#endregion

	
	#region private property
	private bool m_isInit = false;
	#endregion


	
	#region protected method
	// Use this for initialization
    private void Start () {
		m_LBLoading.text = string.Empty;
	}
   
	// Update is called once per frame
    private void Update () {
		if (!m_isInit) {
			Init();
		}
		m_SPLoading.transform.Rotate(0f, 0f, kLoadingRotationSpeed * Time.deltaTime);
	}

	private void Init() {
		// tipsを表示
		m_LBLoading.text = ResourceManager.Instance.GetLoadingTip();
		// The flag is set only for a non-empty tip; otherwise Init runs again next frame.
		if (m_LBLoading.text != string.Empty) {
			m_isInit = true;
		}
	}
	#endregion

}
