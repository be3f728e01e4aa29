/*
 * Converts positions and scales between the NGUI UI camera and the main camera; both camera fields
 * must be set before any method is called.
 */
using UnityEngine;

public class Scene : MonoBehaviour
{
    [HideInInspector]
    public UIRoot m_uiRootNGUI;
    [HideInInspector]
    public Camera m_uiCameraNGUI;
    [HideInInspector]
    public Camera m_uiCameraMain;

    /// <summary>
    /// Goes through viewport and then screen space, so the point lands on the same screen spot
    /// under the other camera; z is then zeroed.
    /// </summary>
    public Vector3 GetPositionFromNGUIToMain(Vector3 position)
    {
        Vector3 viewport = m_uiCameraNGUI.WorldToViewportPoint(position);
        Vector3 screen = m_uiCameraMain.ViewportToScreenPoint(viewport);
        Vector3 world = m_uiCameraMain.ScreenToWorldPoint(screen);
        world.z = 0.0f;

        return world;
    }

    public Vector3 GetPositionFromMainToNGUI(Vector3 position)
    {
        Vector3 viewport = m_uiCameraMain.WorldToViewportPoint(position);
        Vector3 screen = m_uiCameraNGUI.ViewportToScreenPoint(viewport);
        Vector3 world = m_uiCameraNGUI.ScreenToWorldPoint(screen);
        world.z = 0.0f;

        return world;
    }

    /// <summary>
    /// Ratio of orthographic sizes, e.g. an NGUI size of 1 and a main size of 5 give 0.2; the next
    /// method returns the inverse.
    /// </summary>
    public float GetScaleFromMainToNGUI()
    {
        return m_uiCameraNGUI.orthographicSize / m_uiCameraMain.orthographicSize;
    }

    public float GetScaleFromNGUIToMain()
    {
        return m_uiCameraMain.orthographicSize / m_uiCameraNGUI.orthographicSize;
    }
}
