/*
 * Booster mode: speed and HP drain are both fixed at m_gameSpeed, every spawned enemy gets max HP
 * 1, and ending the mode stops the booster and removes all enemies.
 */
using UnityEngine;

/// Booster状態を扱うモード戦略
public class ModeStrategyBooster : ModeStrategy
{
	public override float GetCurrentSpeed( float distance )
	{
		return m_gameSpeed;
	}
	// HP減少量スピードを取得
	public override float GetHPConsumeSpeed( float distance )
	{
		return m_gameSpeed;
	}

	public override void SetMode( Player player )
	{
		base.SetMode( player );
		GameGlobalManager.Instance.GameScene.StartBooster();
	}
	public override void SetModeEnd( Player player )
	{
		base.SetModeEnd( player );
		GameGlobalManager.Instance.GameScene.EndBooster();
		//ブースターのときの敵はやっつけてしまう
		GameGlobalManager.Instance.GameScene.KillEnemyAll();
	}

	// ＵＦＯの属性をセット
	protected override void SetEnemyUfo( Enemy enemy, int line )
	{
		enemy.SetMaxHP( 1.0f );
	}
}
