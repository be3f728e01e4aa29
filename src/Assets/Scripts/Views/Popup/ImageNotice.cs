/*
 * Shows an image notice with an optional link. ImageNoticeParam carries the texture, the link and
 * a callback target and function. Init puts the texture on a new material, keeps the widget's
 * scale, and chooses between a URL button and a shortcut button from the link. The buttons close
 * the popup and then open an external URL or jump to a shop. ClosePopup sends the callback after
 * the base close.
 */
using UnityEngine;

public class ImageNoticeParam : PopupParam {
    public Texture Img;
    public GameObject GameObject;
    public string Function = string.Empty;

    public string LinkURL = string.Empty;

    public ImageNoticeParam(Texture img, string linkUrl, GameObject go, string function) {
        PopupType = Const.PopupType.kImageNotice;
        Img = img;
        LinkURL = linkUrl;
        GameObject = go;
        Function = function;
    }
}

public class ImageNotice : Popup {
    public UITexture m_uiTexture;

    string m_linkUrl;
    public GameObject m_btUrl;
    public GameObject m_btShortcut;

    public void Init(ImageNoticeParam param) {
        Vector3 beforeScale = m_uiTexture.transform.localScale;

        Material mat = null;

        // 메테리얼 만들기
        if (m_uiTexture.material == null) {
            mat = new Material(Shader.Find("Unlit/Transparent Colored"));
        } else {
            mat = new Material(m_uiTexture.material);
        }

        m_uiTexture.material = mat;

        mat.mainTexture = param.Img;
        m_uiTexture.MakePixelPerfect();
        // The scale from before MakePixelPerfect is put back, so only the size derived from the
        // texture changes.
        m_uiTexture.transform.localScale = beforeScale;

        m_linkUrl = param.LinkURL;

        // The values shop and cashshop are in-game destinations handled by Bt_Shortcut; any other
        // value is used as a URL format string.
        if (m_linkUrl == "shop" || m_linkUrl == "cashshop") {
            m_btUrl.SetActive(false);
            m_btShortcut.SetActive(true);
        } else {
            m_btUrl.SetActive(true);
            m_btShortcut.SetActive(false);
        }

        m_goMessage = param.GameObject;
        m_functionMessage = param.Function;
    }

    void OnBtMessage(GameObject go) {
        switch (go.name) {
            case "Bt_Ok":
            case "btn_close":
                ClosePopup();
                break;
            case "Bt_Url":
                if (!string.IsNullOrEmpty(m_linkUrl)) {
                    ClosePopup();

                    string strId = Encrypt.AESEnc(NetworkManager.Instance.Userkey);
                    string deviceId = Encrypt.AESEnc(DradevoPlugin.Instance.GetDeviceID());

                    // In the link format, {0} gets the encrypted user key and {1} the encrypted
                    // device ID.
                    string url = string.Format(m_linkUrl, strId, deviceId);
                    Application.OpenURL(url);

                    LobbyScene lobby = SceneManager.Instance.GetLobbyScene();

                    if (lobby) {
                        // After the browser opens, the lobby runs its WaitAndCheckPromotion
                        // coroutine.
                        lobby.StartCoroutine("WaitAndCheckPromotion");
                    }
                }
                break;
            case "Bt_Shortcut":
                if (!string.IsNullOrEmpty(m_linkUrl)) {
                    ClosePopup();

                    if (m_linkUrl == "cashshop") {
                        PopupManager.Instance.AddPopup("cashshop");
                    } else if (m_linkUrl == "shop") {
                        LobbyScene lobby = SceneManager.Instance.GetLobbyScene();

                        if (lobby) {
                            lobby.SetSubScene(LobbyScene.LobbySubScene.kShop);
                        }
                    }
                }
                break;
        }
    }

    public override void ClosePopup() {
        base.ClosePopup();

        if (m_goMessage) {
            m_goMessage.SendMessage(m_functionMessage);
        }
    }
}
