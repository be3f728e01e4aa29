/*
 * Dispatches by the sender's name: Bt_Event opens the lobby event popup, and other names are
 * ignored.
 */
using UnityEngine;

public class EventLobbyButton : MonoBehaviour
{
    void OnBtMessage(GameObject go)
    {
        switch (go.name)
        {
            case "Bt_Event":
                MissionManager.Instance.ShowLobbyEventPopup();
                break;
        }
    }
}
