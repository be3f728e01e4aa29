/*
 * Shows a guide popup in one of three layouts, item icon, character icon or text only, chosen by a
 * GuidePopupParam. The popup can also show a cover overlay that moves the content, an OK button
 * and an input blocker. Init stores the param, configures everything in InitUI and plays the open
 * tween. The popup closes from the OK button or from Update once the shared m_closeTime passes.
 * ClosePopup then calls the stored message target, reports kGuidePopupClose to GuideManager, and
 * runs the base close and the close tween.
 */
using UnityEngine;
using System;

public class GuidePopup : Popup
{
    public GameObject m_uiContents;
    public TweenController m_uiContentsTween;
    public GameObject  m_uiInputIgnore;

    public GameObject m_uiItem;           // 아이템 가이드
    public GameObject[] m_uiItemIcon;
    public UILabel    m_uiItemMessage;

    public GameObject m_uiCharacter;      // 캐릭터 가이드
    public GameObject[] m_uiCharacterIcon;
    public UILabel    m_uiCharacterMessage;

    public GameObject m_uiText;           // 텍스트만 팝업
    public UILabel    m_uiTextMessage;

    public GameObject m_uiOk;

    public GameObject[] m_uiCover;        // 커버 컨트롤 오브젝트들

    /// <summary>
    /// Absolute Time.time at which Update closes the popup; 0 turns the timer off.
    /// </summary>
    float m_closeTime = 0;                // 닫는 시간

    GuidePopupParam m_param = null;


    void Awake()
    {
    }

    public void Update()
    {
        if (m_closeTime > 0 && Time.time > m_closeTime)
        {
            // Cleared before closing so later frames do not call ClosePopup again.
            m_closeTime = 0;
            ClosePopup();
        }
    }

    // 뛰울때
    public void Init(GuidePopupParam param)
    {
        m_param = param;
        InitUI(m_param);

        m_uiContentsTween.PlayTweenOpenAnim();
    }

    void InitUI(GuidePopupParam param)
    {
        // Android back-button closing follows m_enableOk, so a popup without an OK button cannot
        // be dismissed that way.
        if (param.m_enableOk) m_isAndroidBackButtonClose = true;
        else m_isAndroidBackButtonClose = false;

        switch (param.m_type)
        {
            case GuidePopupParam.Type.kItem:        // 아이템 가이드
                m_uiItem.SetActive(true);
                m_uiCharacter.SetActive(false);
                m_uiText.SetActive(false);

                // All icons are hidden first so only the one indexed by m_itemType stays visible;
                // the enum value is used directly as the array index.
                for (uint i = 0; i < m_uiItemIcon.Length; ++i)
                {
                    m_uiItemIcon[i].SetActive(false);
                }

                m_uiItemIcon[(uint)param.m_itemType].SetActive(true);
                m_uiItemMessage.text = param.m_text;
                break;
            case GuidePopupParam.Type.kCharacter:   // 캐릭터 가이드
                m_uiItem.SetActive(false);
                m_uiCharacter.SetActive(true);
                m_uiText.SetActive(false);

                for (uint i = 0; i < m_uiCharacterIcon.Length; ++i)
                {
                    m_uiCharacterIcon[i].SetActive(false);
                }

                m_uiCharacterIcon[(uint)param.m_characterType].SetActive(true);
                m_uiCharacterMessage.text = param.m_text;
                break;
            case GuidePopupParam.Type.kText:       // 텍스트만 팝
                m_uiItem.SetActive(false);
                m_uiCharacter.SetActive(false);
                m_uiText.SetActive(true);

                
                m_uiTextMessage.text = param.m_text;
                break;
        }

        // The cover type is also the index into m_uiCover and GuidePopupParam.PopupPos; kNone
        // shows no cover and puts the content at the origin.
        for (uint i = 0; i < m_uiCover.Length; ++i)
        {
            m_uiCover[i].SetActive(false);
        }

        if (param.m_coverType != GuidePopupParam.CoverType.kNone)
        {
            m_uiCover[(uint)param.m_coverType].SetActive(true);
            m_uiContents.transform.localPosition = GuidePopupParam.PopupPos[(uint)param.m_coverType];
        }
        else m_uiContents.transform.localPosition = Vector3.zero;

        m_uiOk.SetActive(param.m_enableOk);
        m_uiInputIgnore.SetActive(param.m_enableInputIgnore);

        if (param.Message != null)
        {
            Set(param.Message, param.Function); // 메세지 sendignt
        }

        if (param.CloseTime > 0)
        {
            // For example, CloseTime 3 at Time.time 10 closes the popup on the first frame after
            // 13.
            m_closeTime = Time.time +  param.CloseTime;
        }
        else
        {
            // Reset so a timer left over from an earlier Init does not fire.
            m_closeTime = 0;
        }
    }

    // 버튼 메설지 처리
    void OnBtMessage(GameObject go)
    {
        switch (go.name)
        {
            case "btn_ok":
                ClosePopup();
                break;
        }
    }

   

    public override void ClosePopup()
    {
        // The callback fires before the guide event is added and before the base close.
        SendMessage();

        GuideManager.Instance.AddGuideEvent(GuideManager.GuideEvent.kGuidePopupClose);


        base.ClosePopup();
        m_uiContentsTween.PlayTweenCloseAnim();

    }

    public void SendMessage()
    {
        if (m_goMessage)
        {
            m_goMessage.SendMessage(m_functionMessage);
        }
    }
}
