/*
 * Shows a short message that closes itself after a set time. Init stores the text and the end
 * time, and Update closes the popup once that time has passed.
 */
using UnityEngine;

public class NoticeSimpleParam : PopupParam
{
    public string Msg;

    public NoticeSimpleParam(string msg) : base()
    {
        PopupType = Const.PopupType.kNoticeSimple;

        Msg = msg;
    }
}

public class NoticeSimple : Popup
{
    public UILabel m_LbMessage;

    public TweenController m_tweenController;

    public float kEndTime;
    private float m_endTime = 0.0f;

    private void Awake()
    {
        m_isAndroidBackButtonClose = false;
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        m_tweenController.PlayTweenOpenAnim();
    }

    public void Init(NoticeSimpleParam param)
    {
        m_LbMessage.text = param.Msg;
        // The delay is scaled by timeScale. For example, kEndTime 2 with timeScale 0.5 sets the
        // end 1 unit of Time.time later.
        m_endTime = Time.time + (kEndTime * Time.timeScale);
    }

    private void Update()
    {
        if (Time.time > m_endTime)
        {
            ClosePopup();
        }
    }
}
