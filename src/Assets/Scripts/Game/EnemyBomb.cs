/*
 * A bomb enemy whose contents swell with each damaging hit and return to the normal animation
 * shortly after the hits stop; Reset restores the original scale.
 */
using UnityEngine;
using System.Collections;

public class EnemyBomb : Enemy
{
  public GameObject m_uiContents;
  private Transform m_contentsTransform;
  private Vector3 m_localScale;
  
  private float m_scale = 1f;
  
  protected override void Awake()
  {
    base.Awake();
    
    m_contentsTransform = m_uiContents.transform;
    m_localScale = m_contentsTransform.localScale;
    
    m_scale = 1f;
  }
  
  public override void Reset()
  {
    base.Reset();
    m_contentsTransform.localScale = m_localScale;
    m_scale = 1f;
  }
  
  protected override void SetDamage()
  {
    base.SetDamage();
    
    if (!gameObject.activeSelf)
    {
      return;
    }
    

    m_scale += 0.1f;
    m_contentsTransform.localScale = m_localScale * m_scale;
  
    // Restarting the named coroutine resets its 0.1 s timer, so the normal animation returns 0.1 s
    // after the last hit.
    StopCoroutine("SetDamageTweenEnd");
    StartCoroutine("SetDamageTweenEnd");
  }

  // _[\¦čI¹
  private IEnumerator SetDamageTweenEnd()
  {
    yield return new WaitForSeconds(0.1f);
    SetStatus(AnimStatus.kNormal);
  }
}
