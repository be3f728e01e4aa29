/*
 * Tutorial on top of the normal strategy, driven by the UpdateGuide coroutine through the Status
 * steps. In kGuide no enemies spawn and no distance accrues; the coroutine waits for the player to
 * move past x -100 and +100, shows the HP explanation, then switches to kPlay, where the base
 * spawns enemies from the basic enemy list. After five fruits of index 0 are eaten it moves to
 * kEnd, which stops spawns and turns HP consumption off again.
 */
using UnityEngine;
using System.Collections;

/// ガイドを行うモード戦略
public class ModeStrategyGuide : ModeStrategyNormal
{
	//==========================================
	// 定数
	//==========================================
	private const float kMoveLeftX = -100f;
	private const float kMoveRightX = 100f;

	//==========================================
	// 変数
	//==========================================
	private Status m_step = Status.kInvalid;
	private Player m_player;

	//==========================================
	// メソッド
	//==========================================
	void OnEnable()
	{
		// Reset on enable, so the next SetMode starts the guide again.
		m_step = Status.kInvalid;
	}

	// モードセット
	public override void SetMode( Player player )
	{
		base.SetMode( player );
		m_player = player;
		// Only the first SetMode after enabling starts the coroutine, so re-entering the mode does
		// not restart the guide.
		if ( m_step == Status.kInvalid ) {
			m_step = Status.kGuide;
			StartCoroutine( "UpdateGuide" );
		}
	}
	// 実際の出現敵リストを取得する
	protected override string[] GetEnemyRandom( EnemyManager enemyManager, int distance, int enemyCount )
	{
		// ガイド用の敵リストを適用
		return enemyManager.GetEnemyRandomBasic( distance, enemyCount );
	}
	
	// 敵作成
	public override bool IsCreateEnemy()
	{
		if ( m_step == Status.kPlay ) {
			return base.IsCreateEnemy();
		}
		return false;
	}
	
	// 距離内算出スピードの取得
	public override float GetDistanceSpeed()
	{
		if ( m_step == Status.kPlay ) {
			return base.GetDistanceSpeed();
		}
		return 0;
	}

	// ガイドメッセージ管理
	public override void UpdateMode()
	{
		base.UpdateMode();
		if ( m_step == Status.kPlay ) {
			if ( m_player.HP < kMoveRightX ) {
				GuideManager.Instance.AddGuideEvent( GuideManager.GuideEvent.kEmptyHPAndAddHP );
			}
		}
	}
	// ガイド管理
	private IEnumerator UpdateGuide()
	{
		// とりあえずＨＰ消費を無くす
		m_player.SetNoHpConsumption( true );
		yield return new WaitForSeconds( 1f );
		GuideManager.Instance.AddGuideEvent( GuideManager.GuideEvent.kMoveLeftRight );
		// 左右移動が十分にあったかをチェック
		bool moveLeft = false;
		bool moveRight = false;
		while ( !moveLeft || !moveRight ){
			if ( m_player.myTransform.localPosition.x < kMoveLeftX ) {
				moveLeft = true;
			}
			if ( m_player.myTransform.localPosition.x > kMoveRightX ) {
				moveRight = true;
			}
			yield return null;
		}
		GuideManager.Instance.AddGuideEvent( GuideManager.GuideEvent.kMoveLeftRightNice );
		yield return new WaitForSeconds( 1.5f );
		GuideManager.Instance.AddGuideEvent( GuideManager.GuideEvent.kDescriptionHP );
		// Waits while the scene is paused before going on.
		while ( SceneManager.Instance.IsPause() ) {
			yield return null;
		}
		yield return new WaitForSeconds( 1f );
		
		// ここから敵が出現しはじめる
		m_player.SetNoHpConsumption( false );
		m_step = Status.kPlay;
		yield return new WaitForSeconds( 0.32f );
		GuideManager.Instance.AddGuideEvent( GuideManager.GuideEvent.kCreateEnemy );

		// ポーズが解除するまで待つ
		while ( SceneManager.Instance.IsPause() ) {
			yield return null;
		}

		// フルーツを食べた数を数える
		while ( m_step == Status.kPlay ) {
			// Index 1 minus 1 reads the eat count of fruit 0.
			int guideFruitIndex = 1;
			int fruitAmount = GameResultInfo.Instance.GetEatFruitCount( guideFruitIndex-1 );
			if ( fruitAmount >= 5 ) {
				GuideManager.Instance.AddGuideEvent( GuideManager.GuideEvent.kEatFruit01_05 );
				m_step = Status.kEnd;
				break;
			}
			yield return null;
		}

		m_player.SetNoHpConsumption( true );
	}

	private enum Status
	{
		kInvalid,
		kGuide,
		kPlay,
		kEnd,
	};
}
