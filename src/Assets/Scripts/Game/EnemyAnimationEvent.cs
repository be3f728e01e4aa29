/*
 * Forwards an animation event's status to the linked enemy's SetStatus.
 */
using UnityEngine;

public class EnemyAnimationEvent : MonoBehaviour
{
  public Enemy m_enemy;
  
  private void OnAnimationEvent(Enemy.AnimStatus status)
  {
    if (m_enemy)
    {
      m_enemy.SetStatus(status);
    }
  }
}
