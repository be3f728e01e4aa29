/*
 * Loading screen that spins a sprite, shows a loading tip, and displays one randomly chosen
 * character icon. Init runs each frame until ResourceManager returns a non-empty tip. Each retry
 * also draws the icon again.
 */
using UnityEngine;

public class LoadingUI : MonoBehaviour {
	#region Define
	private const float kLoadingRotationSpeed = -500f;
	#endregion

	
	#region public property
	public UISprite m_SPLoading;
	public UILabel m_LBLoading;
	#endregion
	
	
	#region private property
	private bool m_isInit = false;
	#endregion
	
	public GameObject[] m_iconCharacter;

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
		if (m_LBLoading.text != string.Empty) {
			m_isInit = true;
		}
		// The integer Random.Range excludes its upper bound, so index is 0 to Length - 1 and
		// exactly one icon is active.
		int index = Random.Range(0, m_iconCharacter.Length);
		for (int i = 0; i < m_iconCharacter.Length; i++) {
			m_iconCharacter[i].SetActive(i == index);
		}
	}
	#endregion

}
