/*
 * Puts a friend's profile picture on this object's UITexture. LoadProfile uses a texture
 * ProfileManager already holds, or asks it to download one. Update then polls each frame until the
 * texture exists and has been applied.
 */
using UnityEngine;

public class IconFriend : MonoBehaviour 
{
	private UITexture m_uiUserIcon;

	private string m_userKey;
	private string m_profileURL;

	private bool m_loadProfile;
	private bool m_init;

	private void Awake()
	{
		m_uiUserIcon = GetComponent<UITexture>();
	}

	/// <summary>
	/// Passing false makes Update apply the stored texture again on its next pass; passing true
	/// stops that polling.
	/// </summary>
	private void IconFriendBrodcast(bool update)
	{
		m_loadProfile = update;
	}

	public void LoadProfile(string userKey, string profileURL)
	{
		m_userKey = userKey;
		m_profileURL = profileURL;
		m_init = false;
		m_loadProfile = false;
		LoadProfile();
	}

	private void LoadProfile()
	{
		// 프로파일이 이미 존재할때
		if(ProfileManager.Instance.IsExist(m_userKey))
		{
			// 이미지 씌우기에 성공하면
			if(InitProfile(ProfileManager.Instance.GetTexture(m_userKey)))
			{
				m_loadProfile = true;
			}
		}
		// 다운로드를 해야 하는 경우
		else
		{
			ProfileManager.Instance.RequestDownload(m_userKey, m_profileURL);
		}

		// Only after this does Update begin polling, so a texture requested above is applied once
		// ProfileManager reports it exists.
		m_init = true;
	}

	private void Update()
	{
		// IconFriendBrodcast 가 먼저 불러지면 LoadProfile 안에서 초기화가 되버림
		if(!m_init) 
		{
			return;
		}

		if(!m_loadProfile && 
			ProfileManager.Instance.IsExist(m_userKey) && 
			InitProfile(ProfileManager.Instance.GetTexture(m_userKey)))
		{
			m_loadProfile = true;
		}
	}

   	/// <summary>
   	/// Returns false when either the UITexture or the texture is missing, leaving m_loadProfile
   	/// false so Update keeps retrying.
   	/// </summary>
   	private bool InitProfile(Texture texture)
	{
		if(m_uiUserIcon == null)
		{
			return false;
		}

		if(texture == null)
		{ 
			return false;
		}

		// 이미지 초기화 할 때 스케일과 포지션이 원복되므로 따로 저장함
		Vector3 scale = m_uiUserIcon.transform.localScale;
		Vector3 pos = m_uiUserIcon.transform.localPosition;

		m_uiUserIcon.mainTexture = texture;
		m_uiUserIcon.MakePixelPerfect();

		// 저장했던거 원복!
		m_uiUserIcon.transform.localScale = scale;
		m_uiUserIcon.transform.localPosition = pos;

		return true;
	}
}
