/*
 * Shows the point-magic rainbow trail and star on an enemy while the game scene's PointMagicOn
 * flag is set. Init binds the enemy and hides both objects. OnEnable and each Update compare the
 * cached m_pointMagicOn with the scene flag and call SetPointMagicOn when the two differ.
 */
using UnityEngine;

public class EffectRainbow : MonoBehaviour
{
    public TrailRenderer m_uiPointMagicRainbowRenderer;
    GameObject m_trailGameObject;

    public GameObject m_uiPointMagicStar;
	
    bool m_pointMagicOn;
    Enemy m_enemy;

    /// <summary>
    /// Cached here because Init, OnEnable and SetPointMagicOn toggle the trail's GameObject rather
    /// than the TrailRenderer.
    /// </summary>
    void Awake()
    {
        m_trailGameObject = m_uiPointMagicRainbowRenderer.gameObject;
    }

    public void Init(Enemy enemy)
    {
        m_enemy = enemy;

        m_trailGameObject.SetActive(false);
        m_uiPointMagicStar.SetActive(false);
    }

    void OnEnable()
    {
        // A pooled instance enabled before Init has no enemy yet. After Init, it syncs with the
        // scene flag again on each enable.
        if (m_enemy == null)
        {
            return;
        }
        
        m_trailGameObject.SetActive(false);
        m_uiPointMagicStar.SetActive(false);
        SetPointMagicOn(GameGlobalManager.Instance.GameScene.PointMagicOn);
    }

    void Update()
    {
        UpdatePointMagic();
    }

    void UpdatePointMagic()
    {
        if (SceneManager.Instance.IsGameScene() == false)
        {
            return;
        }

        if (m_enemy == null)
        {
            return;
        }

        // 포인트 마법이 작동됐었던가?
        if (m_pointMagicOn != GameGlobalManager.Instance.GameScene.PointMagicOn)
        {
            SetPointMagicOn(GameGlobalManager.Instance.GameScene.PointMagicOn);            
        }
        else if (m_pointMagicOn)
        {
            // 나는 부딪칠때만 무지개를 쏴줌
            if (m_enemy.MoveAttack)
            {
                // While the magic is on, the trail is only ever switched on here. It stays active
                // until SetPointMagicOn(false) hides it, even if MoveAttack later turns false.
                m_trailGameObject.SetActive(true);
            }
        }
    }

    public void SetPointMagicOn(bool on)
    {
        if (m_enemy == null)
        {
            return;
        }

        if (on)
        {
            m_pointMagicOn = true;

            // 나는 부딪칠때만 무지개를 쏴줌
            if (m_enemy.MoveAttack)
            {
                m_trailGameObject.SetActive(true);
            }
            
            m_uiPointMagicStar.SetActive(true);
        }
        else
        {
            m_pointMagicOn = false;

            m_trailGameObject.SetActive(false);
            m_uiPointMagicStar.SetActive(false);
        }


    }
}
