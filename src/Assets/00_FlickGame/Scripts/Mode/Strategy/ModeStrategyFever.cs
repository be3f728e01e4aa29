/*
 * Fever mode: speed is fixed at m_gameSpeed and HP drain at half of it, spawned enemies get max HP
 * 1, and ending the mode stops fever and removes all enemies.
 */
using UnityEngine;

/// フィーバー状態を扱うモード戦略
public class ModeStrategyFever : ModeStrategy
{
	public override float GetCurrentSpeed( float distance )
	{
		return m_gameSpeed;
	}
	// HP減少量スピードを取得
	public override float GetHPConsumeSpeed( float distance )
	{
		return m_gameSpeed/2f;
	}
	public override void SetMode( Player player )
	{
		base.SetMode( player );
		GameGlobalManager.Instance.GameScene.StartFeverMode();
	}
	public override void SetModeEnd( Player player )
	{
		base.SetModeEnd( player );
		GameGlobalManager.Instance.GameScene.EndFeverMode();
		//フィーバーのときの敵はやっつけてしまう
		GameGlobalManager.Instance.GameScene.KillEnemyAll();
	}
	// ＵＦＯの属性をセット
	protected override void SetEnemyUfo( Enemy enemy, int line )
	{
		enemy.SetMaxHP( 1.0f );
	}

	// 次の敵の出現を決める時間を作る
	public override void SetNextCreateEnemyTime( int prevLineCount )
	{
		// Unlike the base, there is no random jitter and no per-row gap; e.g. interval 2 at speed
		// 1 gives 1.4 seconds.
		int modeTime = (int)GameGlobalManager.Instance.GameScene.Distance;
		// 距離から敵パターンの情報を取得する
		StageEnemyInfo info = ResourceManager.Instance.GetStageEnemyInfo( modeTime );
		// インターバルに合わせる
		float interval = info.Interval;
		
		// フィーバー中はインターバルを短くする
		m_enemyCreateNextTime = Time.time + ((interval)/GetCurrentSpeed( modeTime ))*0.7f;
	}
}
