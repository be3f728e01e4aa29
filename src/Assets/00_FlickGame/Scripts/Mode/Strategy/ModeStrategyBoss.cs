/*
 * Boss mode on top of the normal strategy: one second in, it drops a friend box at a random x, and
 * the mode ends only once that box's object goes inactive, never by the timer.
 */
using UnityEngine;
using System.Collections;

/// ボス戦のモード戦略
public class ModeStrategyBoss : ModeStrategyNormal
{
	//==========================================
	// 変数
	//==========================================
	bool m_modeEnd;

	// モードセット
	public override void SetMode( Player player )
	{
		base.SetMode( player );
		m_modeEnd = false;
		StartCoroutine( "PlayBoss" );
	}
	// モード終了
	public override void SetModeEnd( Player player )
	{
		base.SetModeEnd( player );
		// The name matches the StartCoroutine call, so the watcher stops if the mode ends first.
		StopCoroutine( "PlayBoss" );
	}
	// モード終了
	public override bool IsModeEnd()
	{
		return m_modeEnd;
	}

	private IEnumerator PlayBoss()
	{
		yield return new WaitForSeconds( 1f );
		
		// 宝箱作成
		Vector3 pos = new Vector2( UnityEngine.Random.Range( -240, 240 ), 460 );
		GameGlobalManager.Instance.DropItemManager.CreateFriendBox( pos );

		// 宝箱を倒したら終了
		while ( true ){
			if ( !GameGlobalManager.Instance.FriendBox.gameObject.activeSelf ) {
				break;
			}
			yield return null;
		}
		
		m_modeEnd = true;
	}
}
