/*
 * Moves the effect to its target's world position every frame once Init supplies a target; until
 * then it stays where it is.
 */
using UnityEngine;

public class EffectRevive : MonoBehaviour
{
    Transform m_targetTransform;

    void Disable()
    {
        m_targetTransform = null;
    }

    public void Init(GameObject go)
    {
        m_targetTransform = go.transform;
    }

    void Update()
    {
        if (m_targetTransform != null)
        {
            transform.position = m_targetTransform.position;
        }
    }
}
