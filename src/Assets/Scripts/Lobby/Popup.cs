/*
 * Base for lobby popups. It holds a message target or callback, closes by deactivating itself and
 * notifying PopupManager, and offers an empty Init hook.
 */
using UnityEngine;


public class Popup : MonoBehaviour {

	protected GameObject m_goMessage;
	protected string m_functionMessage = string.Empty;
    public Callback m_onCallback;
	protected bool m_isAndroidBackButtonClose = true;
    public delegate void Callback(Notice.Return ret);

    public bool IsAndroidBackButtonClose
    {
        get { return m_isAndroidBackButtonClose; }
    }

    protected virtual void OnEnable()
    {
        // Clearing these on each enable stops a reused popup from reporting to the target set for
        // its previous showing. m_onCallback is not cleared.
        m_goMessage = null;
        m_functionMessage = string.Empty;
    }

    public void Set(GameObject go, string function)
    {
        m_goMessage = go;
        m_functionMessage = function;
    }

    public void Set(Callback func)
    {
        m_onCallback = func;
    }

    public virtual void ClosePopup()
    {    
        gameObject.SetActive(false);
        PopupManager.Instance.ClosePopup(this);
    }

    public virtual void Init()
    {
        
    }
}
