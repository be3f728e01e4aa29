/*
 * Steps each listed particle system by hand every frame with the unscaled delta time, so the
 * particles keep moving while Time.timeScale is zero or reduced.
 */
using UnityEngine;

public class EffectParticle : MonoBehaviour
{
    public ParticleSystem[] m_uiParticle;
    float m_awakeTime = 1f;

    void Awake()
    {

    }

    void OnEnable()
    {
        m_awakeTime = Time.time;
    }

    void Update()
    {
        float _deltaTime = Time.unscaledDeltaTime;

        for (int i = 0; i < m_uiParticle.Length; ++i)
        {
            m_uiParticle[i].Simulate(_deltaTime, true, false);
        }
    }
}
