/*
 * Shows, stacks and closes UI popups in a Unity scene through one static instance. Fixed popups
 * (notices, loading, image notice, nickname) are scene references that are switched on and off.
 * Named popups are loaded from a resource path once, cached by name and reactivated later. Each
 * shown popup is appended to a current list and raises a depth counter, which places later popups
 * further along negative Z. A request for a notice already on screen is dropped or queued, and
 * ClosePopup(Popup) removes a popup from the list and then tries the head of the queue.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PopupManager : MonoBehaviour {

	/// <summary>
	/// Set in Awake only while empty and cleared in OnDestroy only by the same instance, so a
	/// second PopupManager leaves the first one as the singleton.
	/// </summary>
	public static PopupManager Instance = null;

	public GameObject UIPopupParent;
	public Notice m_uiNotice;
	public NoticeSimple m_uiNoticeSimple;
	public Notice m_uiNoticeEscape;
	public Loading m_uiLoading;
	public ImageNotice m_uiImageNotice;
	public NicknamePopup m_uiNickname;
	public GameObject m_uiIgnoreInput;

	/// <summary>
	/// Keyed by the name passed to AddPopup; entries are never removed, so a named popup is
	/// instantiated once and reused on every later request.
	/// </summary>
	private Dictionary<string, Popup> m_alreadyLoadPopupList = new Dictionary<string, Popup>();	// 이미 로딩한 팝업

	/// <summary>
	/// Popup Z is kPopupPositionZ + m_popupPositionZ * kPopupPositionZ_delta; with the counter at 0
	/// that is -100, and at 2 it is -100 + 2 * -20 = -140.
	/// </summary>
	private const float kPopupPositionZ = -100.0f;
	private const float kPopupPositionZ_delta = -20.0f;
	/// <summary>
	/// Raised by AddPopupCount, AddNoticeEscape and SetIgnoreInput(true), and reset to 0 only in
	/// ClosePopupAll; closing a popup does not lower it.
	/// </summary>
	private float m_popupPositionZ = 0.0f;

	/// <summary>
	/// Popups counted as open, in opening order; the last element is the one ClosePopupAtLast acts
	/// on.
	/// </summary>
	private List<Popup> m_currentPopupList = new List<Popup>();
	/// <summary>
	/// FIFO queue of notice or guide requests that could not be shown; CheckWaitPopup only ever
	/// looks at the head.
	/// </summary>
	private List<PopupParam> m_wait = new List<PopupParam>();

	public bool PopupEmpty
	{
		get { return m_currentPopupList.Count == 0; }
	}

	/// <summary>
	/// The fixed popups start hidden so that their activeSelf flag can serve as the "already
	/// showing" test; m_uiIgnoreInput is left as the scene has it.
	/// </summary>
	void Awake() {
		if (Instance == null) {
			Instance = this;
		}

		m_uiNotice.gameObject.SetActive(false);
		m_uiNoticeSimple.gameObject.SetActive(false);
		m_uiNoticeEscape.gameObject.SetActive(false);
		m_uiLoading.gameObject.SetActive(false);
		m_uiImageNotice.gameObject.SetActive(false);
		m_uiNickname.gameObject.SetActive(false);
	}

	void OnDestroy() {
		if (Instance == this) {
			Instance = null;
		}
	}

	/// <summary>
	/// Android Back 키 동작
	/// </summary>
	public void ClosePopupAtLast() {
		// Only the topmost popup is considered; if it refuses back-button closing, nothing below
		// it is closed either.
		if (m_currentPopupList.Count > 0) {
			Popup popup = m_currentPopupList[m_currentPopupList.Count - 1];
			if (popup.IsAndroidBackButtonClose == false) {
				return;
			}

			popup.ClosePopup();
		}
	}

	/// <summary>
	/// 대기 중인 팝업을 대기열에 쌓는다
	/// </summary>
	public void AddWaitPopup(PopupParam param) {
		m_wait.Add(param);
	}

	/// <summary>
	/// 대기열에서 팝업을 꺼낸다
	/// </summary>
	PopupParam GetWaitPopup() {
		if (m_wait.Count == 0) {
			return null;
		}

		// Peeks without removing, so CheckWaitPopup can leave the entry queued while its target
		// popup is still busy.
		return m_wait[0];
	}

	/// <summary>
	/// 대기열에서 삭제
	/// </summary>
	void DeleteWaitPopup() {
		if (m_wait.Count == 0) {
			return;
		}

		m_wait.RemoveAt(0);
	}

	/// <summary>
	/// 공지 팝업을 띄운다
	/// </summary>
	/// <param name="type">공지 버튼 타입</param>
	/// <param name="title">공지 제목</param>
	/// <param name="msg">공지 내용</param>
	/// <param name="func">닫기 후 불려지는 함수</param>
	/// <param name="wait">팝업 동시 사용</param>
	public void AddNotice(Notice.Type type, string title, string msg, Popup.Callback func, bool wait) {
		NoticeParam param = new NoticeParam(type, title, msg, func);

		// There is only one Notice object, so while it is open a second request is queued when
		// wait is true and discarded otherwise.
		if (m_uiNotice.gameObject.activeSelf) {
			if (wait) {
				AddWaitPopup(param);
			}

			return;
		}

		m_uiNotice.gameObject.SetActive(true);
		// Z is set from the current counter before AddPopupCount raises it, so the next popup
		// lands one step further along.
		m_uiNotice.transform.SetPosZ(kPopupPositionZ + (m_popupPositionZ * kPopupPositionZ_delta));

		m_uiNotice.Init(param);

		AddPopupCount(m_uiNotice);
	}

	/// <summary>
	/// 공지 팝업을 띄운다
	/// </summary>
	/// <param name="type">공지 버튼 타입</param>
	/// <param name="title">공지 제목</param>
	/// <param name="msg">공지 내용</param>
	/// <param name="go">함수를 불러줄 오브젝트(팝업이 꺼지는 순간 불린다)</param>
	/// <param name="function">불러줄 함수</param>
	/// <param name="wait">팝업 동시 사용</param>
	public void AddNotice(Notice.Type type, string title, string msg, GameObject go, string function, bool wait) {
		NoticeParam param = new NoticeParam(type, title, msg, go, function);

		if (m_uiNotice.gameObject.activeSelf) {
			if (wait) {
				AddWaitPopup(param);
			}

			return;
		}

		m_uiNotice.gameObject.SetActive(true);
		m_uiNotice.transform.SetPosZ(kPopupPositionZ + (m_popupPositionZ * kPopupPositionZ_delta));

		m_uiNotice.Init(param);

		AddPopupCount(m_uiNotice);
	}

	/// <summary>
	/// 공지 팝업을 띄운다
	/// </summary>
	/// <param name="type">공지 버튼 타입</param>
	/// <param name="title">공지 제목</param>
	/// <param name="msg">공지 내용</param>
	/// <param name="wait">팝업 동시 사용</param>
	public void AddNotice(Notice.Type type, string title, string msg, bool wait) {
		// Delegates to the GameObject overload with a null object and an empty function name.
		AddNotice(type, title, msg, null, string.Empty, wait);
	}

	/// <summary>
	/// 공지 팝업(심플 버전)을 띄운다
	/// </summary>
	/// <param name="msg">공지 내용</param>
	/// <param name="wait">팝업 동시 사용</param>
	public void AddNoticeSimple(string msg, bool wait = false) {
		NoticeSimpleParam param = new NoticeSimpleParam(msg);

		if (m_uiNoticeSimple.gameObject.activeSelf) {
			if (wait) {
				AddWaitPopup(param);
			}

			return;
		}

		m_uiNoticeSimple.gameObject.SetActive(true);
		m_uiNoticeSimple.transform.SetPosZ(kPopupPositionZ + (m_popupPositionZ * kPopupPositionZ_delta));

		m_uiNoticeSimple.Init(param);

		AddPopupCount(m_uiNoticeSimple);
	}

	// 시크릿가챠 전용
	public void AddNoticeEscape(Notice.Type type, string title, string msg, GameObject go, string function) {
		NoticeParam param = new NoticeParam(type, title, msg, go, function);
		// When this popup is already open, its content is left unchanged and it is not added to
		// the list again; only the depth counter advances and the existing popup is moved to the
		// new Z.
		if (m_uiNoticeEscape.gameObject.activeSelf) {
			// 팝업이 여러개 생겨야 하므로...
			m_popupPositionZ++;

			m_uiNoticeEscape.transform.SetPosZ(kPopupPositionZ + (m_popupPositionZ * kPopupPositionZ_delta));

			return;
		}

		m_uiNoticeEscape.gameObject.SetActive(true);
		m_uiNoticeEscape.transform.SetPosZ(kPopupPositionZ + (m_popupPositionZ * kPopupPositionZ_delta));

		m_uiNoticeEscape.Init(param);

		AddPopupCount(m_uiNoticeEscape);
	}

	/// <summary>
	/// 로딩 팝업은 중복으로 쌓이 수 있게.
	/// </summary>
	public void AddLoading() {
		// No active check here, so each call appends another entry for the same m_uiLoading;
		// List.Remove in CloseLoading drops one entry per call.
		m_uiLoading.gameObject.SetActive(true);
		m_uiLoading.transform.SetPosZ(kPopupPositionZ + (m_popupPositionZ * kPopupPositionZ_delta));

		AddPopupCount(m_uiLoading);
	}

	public void CloseLoading() {
		// Unlike ClosePopup(Popup), this does not call CheckWaitPopup, so queued notices are not
		// shown when loading closes.
		MinusPopupCount(m_uiLoading);
		m_uiLoading.gameObject.SetActive(false);
	}

	/// <summary>
	/// 닉네임 팝업
	/// </summary>
	public void AddNickname(NicknamePopup.UseType useType) {
		m_uiNickname.gameObject.SetActive(true);
		m_uiNickname.useType = useType;

		AddPopupCount(m_uiNickname);
	}
	
	public void CloseNickname() {
		m_uiNickname.gameObject.SetActive(false);
		MinusPopupCount(m_uiNickname);
	}

	/// <summary>
	/// 이미지 팝업
	/// </summary>
	private Dictionary<string, Texture2D> m_imageNoticeCache = new Dictionary<string, Texture2D>();//캐시 꺼내쓰기.
	public void AddImageNotice(string imgUrl, string linkUrl) {
		StartCoroutine(DownloadNoticeImage(imgUrl, linkUrl, null, string.Empty));
	}

	public void AddImageNotice(string url, string linkUrl, GameObject go, string function) {
		StartCoroutine(DownloadNoticeImage(url, linkUrl, go, function));
	}

	/// <summary>
	/// Shows the loading popup while the image is fetched, or skips the network on a cache hit. On
	/// a WWW error nothing is shown, and the loading popup is closed at the end in both cases.
	/// </summary>
	IEnumerator DownloadNoticeImage(string url, string linkUrl, GameObject go, string function) {
		Instance.AddLoading();

		Texture2D texture = new Texture2D(0, 0);
		if (m_imageNoticeCache.ContainsKey(url))
		{
			texture = m_imageNoticeCache[url];
		}
		else
		{
			WWW www = new WWW(url);
			yield return www;

			if (www.error != null) {
				texture = null;
			}
			else {
				texture = www.texture;
				// Only successful results are cached, so a failed URL is requested again on the
				// next call.
				m_imageNoticeCache.Add(url, texture);
			}
		}
	
		if (texture != null) {
			ImageNoticeParam param = new ImageNoticeParam(texture, linkUrl, go, function);

			m_uiImageNotice.gameObject.SetActive(true);
			m_uiImageNotice.transform.SetPosZ(kPopupPositionZ + (m_popupPositionZ * kPopupPositionZ_delta));

			m_uiImageNotice.Init(param);

			AddPopupCount(m_uiImageNotice);
		}

		Instance.CloseLoading();
	}

	/// <summary>
	/// 일반 팝업 리소스를 로드해서 팝업을 붙인다.
	/// </summary>
	/// <param name="name">팝업 이름(PopupData.txt 참조)</param>
	public GameObject AddPopup(string name) {
		// Returns null when the name is unknown, when the cached popup is already visible or when
		// the resource fails to load; otherwise it returns the shown object.
		PopupInfo info = ResourceManager.Instance.GetPopupInfo(name);
		if (info == null) {
			return null;
		}

		// 이미 존재하는 팝업
		if (m_alreadyLoadPopupList.ContainsKey(name)) {
			Popup popup = m_alreadyLoadPopupList[name];
			if (popup.gameObject.activeSelf) {
				return null;
			}

			popup.gameObject.SetActive(true);
			popup.transform.SetPosZ(kPopupPositionZ + (m_popupPositionZ * kPopupPositionZ_delta));

			popup.Init();

			AddPopupCount(popup);

			return popup.gameObject;
		}
		
		GameObject obj = ResourceManager.Instance.LoadResource(info.Path, typeof(GameObject)) as GameObject;
		if (obj == null) {
			return null;
		}

		GameObject popupObj = Instantiate(obj) as GameObject;
		// Parented under UIPopupParent, with the local scale reset to one because assigning
		// transform.parent keeps world scale.
		popupObj.transform.parent = UIPopupParent.transform;
		popupObj.transform.localScale = Vector3.one;


		Popup p = popupObj.GetComponent<Popup>();
		// Cached before Init so that later calls with the same name reuse this instance instead of
		// loading it again.
		m_alreadyLoadPopupList.Add(name, p);
		p.transform.SetPosZ(kPopupPositionZ + (m_popupPositionZ * kPopupPositionZ_delta));

		p.Init();

		AddPopupCount(p);

		return popupObj;
	}

	/// <summary>
	/// 팝업이 켜져있는지 확인해준다
	/// </summary>
	/// <param name="name">팝업 이름</param>
	public bool IsActivePopup(string name) {
		// Only knows popups loaded through AddPopup; the fixed notice, loading and nickname popups
		// are not tracked here.
		if (m_alreadyLoadPopupList.ContainsKey(name)) {
			Popup p = m_alreadyLoadPopupList[name];
			if (p.gameObject.activeSelf) {
				return true;
			}
		}

		return false;
	}
	
	/// <summary>
	/// 해당 팝업을 화면에서 지운다
	/// </summary>
	/// <param name="name">팝업 이름</param>
	public void ClosePopup(string name) {
		// Unknown or already hidden names are ignored; the popup's own ClosePopup does the
		// closing.
		if (m_alreadyLoadPopupList.ContainsKey(name)) {
			Popup p = m_alreadyLoadPopupList[name];
			if (p.gameObject.activeSelf) {
				p.ClosePopup();
			}
		}
	}

	/// <summary>
	/// 해당 팝업을 화면에서 지운다
	/// </summary>
	/// <param name="popup"> 팝업</param>
	public void ClosePopup(Popup popup) {
		// Bookkeeping only: the popup is removed from the open list but not deactivated here, and
		// then the head of the wait queue gets a chance to show.
		MinusPopupCount(popup);
		CheckWaitPopup();
	}

	/// <summary>
	/// 활성화된 모든 팝업을 닫는다
	/// </summary>
	public void ClosePopupAll() {
		// The nickname popup is not among the objects hidden here.
		m_uiNotice.gameObject.SetActive(false);
		m_uiNoticeSimple.gameObject.SetActive(false);
		m_uiNoticeEscape.gameObject.SetActive(false);
		m_uiLoading.gameObject.SetActive(false);
		m_uiImageNotice.gameObject.SetActive(false);

		foreach (KeyValuePair<string, Popup> data in m_alreadyLoadPopupList) {
			Popup p = data.Value;
            // Unity's object truth test skips entries whose popup has been destroyed.
            if (p) {
                p.gameObject.SetActive(false);
            }
		}

		// Both lists are cleared without calling each popup's close, so queued notices are
		// dropped.
		m_currentPopupList.Clear();
		m_wait.Clear();

		m_popupPositionZ = 0;
		// 인풋도 막고 있으면 터치 안먹히는 버그가 발생한다.
		if (m_uiIgnoreInput.activeSelf) {
			SetIgnoreInput(true);
		}
	}

	void AddPopupCount(Popup popup) {
		m_currentPopupList.Add(popup);
		m_popupPositionZ++;
	}

	void MinusPopupCount(Popup popup) {
		// Remove on an absent popup is a no-op; the Count check only skips the empty list.
		if (m_currentPopupList.Count > 0) {
			m_currentPopupList.Remove(popup);
		}
	}

	/// <summary>
	/// Handles at most one queued entry per call. If its target popup is still active, the entry
	/// stays queued for a later close.
	/// </summary>
	void CheckWaitPopup() {
		PopupParam wait = GetWaitPopup();
		if (wait == null) {
			return;
		}

		switch (wait.PopupType) {
		case Const.PopupType.kNotice:
			if (m_uiNotice.gameObject.activeSelf == false) {
				DeleteWaitPopup();

				NoticeParam param = wait as NoticeParam;
				if (param == null) {
					return;
				}

				// A queued notice tied to a GameObject that has since been deactivated is dequeued
				// and dropped without being shown.
				if (param.GameObject == null) {
					AddNotice(param.Type, param.Title, param.Msg, param.onCallback, true);
				}
				else if (param.GameObject.activeSelf != false) {
					AddNotice(param.Type, param.Title, param.Msg, param.GameObject, param.Function, true);
				}
			}
			break;
			
		case Const.PopupType.kNoticeSimple:
			if (m_uiNoticeSimple.gameObject.activeSelf == false) {
				DeleteWaitPopup();

				NoticeSimpleParam param = wait as NoticeSimpleParam;
				if (param == null) {
					return;
				}

				AddNoticeSimple(param.Msg, true);
			}
			break;

		case Const.PopupType.kGuide:
			// For guides, AddPopup is tried first; when it returns null, for example because the
			// guide is still visible, the entry stays queued.
			GameObject guideObj = AddPopup("guide");
			if (guideObj == null) {
				return;
			}

			DeleteWaitPopup();
			GuidePopupParam guide = wait as GuidePopupParam;
			if (guide == null) {
				return;
			}

			GuidePopup guidePopup = guideObj.GetComponent<GuidePopup>();
			// Runs after AddPopup has already called the base Init, and passes the queued guide
			// data.
			guidePopup.Init(guide);

			break;
		}
	}

	// 에러 코드에 따른 기본 팝업 추가
	public void AddErrorNotice(string code) {
		// The message is a localized format looked up by key and filled with the code as {0}; code
		// "42" looks up "err_errormsg_42". It is queued if a notice is already open.
		string title = ResourceManager.Instance.GetString("ui_notice_title");

		string errorCode = string.Format("err_errormsg_{0}", code);
		string format = ResourceManager.Instance.GetString(errorCode);
		string msg = string.Format(format, code);

		AddNotice(Notice.Type.kOk, title, msg, true);
	}

	public void AddErrorNotice(int code) {
		AddErrorNotice(code.ToString());
	}

	/// <summary>
	/// Same lookup as the string overload, but the notice calls back function on go when it closes.
	/// </summary>
	public void AddErrorNotice(int code, GameObject go, string function) {
		string title = ResourceManager.Instance.GetString("ui_notice_title");
		
		string errorCode = string.Format("err_errormsg_{0}", code);
		string format = ResourceManager.Instance.GetString(errorCode);
		string msg = string.Format(format, code);
		
		AddNotice(Notice.Type.kOk, title, msg, go, function, true);
	}

	// 일시적으로 인풋을 막아준다, 팝업 있는건 그대로. 마지막에 인풋을 풀때에도 이 작업을 해야 확실
	public void SetIgnoreInput(bool enable) {
		// Enabling places the blocker at the current depth and then advances the counter so later
		// popups sit beyond it; disabling only hides it and leaves the counter as is.
		if (enable) {
			m_uiIgnoreInput.transform.SetPosZ(kPopupPositionZ + (m_popupPositionZ * kPopupPositionZ_delta));
			m_popupPositionZ++;
		}

		m_uiIgnoreInput.SetActive(enable);
	}

}
