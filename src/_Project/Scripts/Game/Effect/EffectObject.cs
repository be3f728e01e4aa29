/*
 * Base for pooled effect objects: it carries a name and a parameter string, and EndEffect hands
 * the GameObject back to ObjectPoolManager instead of destroying it.
 */
using UnityEngine;

public class EffectObject : MonoBehaviour
{
    string m_name;
    string m_param;

    public string Name
    {
        get { return m_name; }
        set { m_name = value; }
    }
    public string Param
    {
        get { return m_param; }
        set { m_param = value; }
    }

    void Start()
    {

    }

    protected void EndEffect()
    {
        ObjectPoolManager.Instance.ReturnPoolObject(gameObject);
    }
}
