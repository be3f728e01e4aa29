/*
 * Caches one profile texture per user key, downloading it by coroutine and falling back to a
 * default texture. Requests for a cached key are skipped unless update is set, and an empty or
 * "null" URL stores the default at once. Downloads try up to three times, skip URLs containing
 * ".gif", and run a one-shot callback taken from a shared field once a texture arrives.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ProfileManager : MonoBehaviour {
	public delegate void onResponse();
	
	public static ProfileManager Instance = null;

	private Dictionary<string, Texture> m_profile = new Dictionary<string, Texture>();

	public Texture m_profileDefault;

	/// <summary>
	/// Shared slot; DownLoadProfile copies and clears it before its first yield, which runs inside
	/// StartCoroutine, so each request takes the callback set just before it.
	/// </summary>
	public onResponse OnResponseTexture = null;
	// Use this for initialization
	void Awake () {
		if( Instance == null ) {
			Instance = this;
		}
	}
	
	void OnDestroy() {
		if( Instance == this ) {
			Instance = null;
		}
	}
	
	void Add( string userKey , Texture texture ) {
		Add(userKey, texture, false);
	}

	/// <summary>
	/// Without update an existing entry is kept; with update it is replaced.
	/// </summary>
	void Add( string userKey , Texture texture, bool update) {
		if (m_profile.ContainsKey(userKey)) {
			// 새로 등록된 데이터라면 삭제 후 다시 추가.
			if (update) {
				m_profile.Remove(userKey);
				m_profile.Add(userKey, texture);
			}
			return;
		}
		else {
			m_profile.Add(userKey, texture);
		}
	}
	
	public bool IsExist( string userKey ) {
		return m_profile.ContainsKey( userKey );
	}
	
	public Texture GetTexture( string userKey ) {
		if( IsExist( userKey ) == false ) {
			return null;
		}
		return m_profile[ userKey ];
	}

	public void RequestDownload (string userKey, string profileURL) {
		RequestDownload(userKey, profileURL, false,null);
	}

	// update가 true면 프로필 새로 다운로드.
	public void RequestDownload(string userKey , string profileURL , bool update, ProfileManager.onResponse callback ) {
		if( !update )
			if( IsExist( userKey ) == true ) {
				return;
			}

		// Stored without update, so when update is true an existing entry is kept rather than
		// reset to the default.
		if( profileURL.Length == 0 || profileURL == "null") {
			Add( userKey , m_profileDefault );
			return;
		}

		if ( callback != null ) {
			OnResponseTexture = callback;
		}
		
		StartCoroutine( DownLoadProfile(userKey, profileURL, update ) );
	}
	
	IEnumerator DownLoadProfile( string userKey , string profileURL, bool update  ) 
	{	
		onResponse callback = OnResponseTexture;
		OnResponseTexture = null;
		if (profileURL.LastIndexOf(".gif") == -1) {	// 이미지 변환이 지원이 안 된다.
			int tryCount = 3;
			// At most three attempts. The loop stops at the first response without an error even
			// if it has no texture, and the callback runs only when a texture was stored.
			while (tryCount > 0) {
				tryCount--;
				WWW www = new WWW(profileURL);
				yield return www;
				
				if( www.error == null ) {
					if( www.texture != null) {
						Add( userKey , www.texture, update );
						
						if ( callback != null ) {
							callback();
						}
					}
					break;
				}
			}
		}

		// After a failure or a ".gif" URL the default fills the slot; when an entry already exists
		// it is kept.
		if( IsExist( userKey ) == false ) {
			Add( userKey , m_profileDefault );
		}
	}
	
}
