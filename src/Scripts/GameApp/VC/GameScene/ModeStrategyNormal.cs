/*
 * Drives the normal play mode. It tracks enemies placed on five lanes, moves each formation onto
 * the screen and then down it, and spawns missile boxes and meteors as the scene distance grows.
 * UpdateMode runs each frame: it prunes the enemy list and, outside guide play, runs the box,
 * meteor and wave-warning updates. Enemy creation runs StartCreateEnemy, then SetEnemyUfo once per
 * lane, then EndCreateEnemy, which hands the filled lane slots to the StartEnemyMove coroutine. A
 * quiet period blocks enemy, box and meteor spawning through IsNoEnemy; it is set by time in
 * SetNoEnemyTime, or by distance when a wave starts or ends.
 */
using Scm.Common;
using Scm.Common.Utility;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ModeStrategyNormal : ModeStrategy {
	/// <summary>
	/// Spawn height for boxes, meteors and formation entry points. Formations entering during a
	/// wave start 300 higher.
	/// </summary>
	private const float kStartPosY = 520f;
	private const float kGoOutPosY = -460f;

	/// <summary>
	/// Margins added to the current distance when a wave starts (50) or ends (100). Until that
	/// distance is reached, IsNoEnemy reports true.
	/// </summary>
	private const int kDistanceNoEnemyWaveEnable = 50;
	private const int kDistanceNoEnemyWaveDisable = 100;

	private const int kMaxEnemyInPosition = 3;

	/// <summary>
	/// Time.time until which no enemies, boxes or meteors are spawned; see SetNoEnemyTime.
	/// </summary>
	private float m_timeNoEnemy;
	/// <summary>
	/// Distance until which the same quiet period holds; set by UpdateEnemyWaveWarning.
	/// </summary>
	private int m_distanceNoEnemy;

	/// <summary>
	/// Time.time of the last box forced by player inactivity; forced boxes come at least 6 seconds
	/// apart.
	/// </summary>
	private float m_lastNoInputCheckTime;

	/// <summary>
	/// Distance and interval of the last box and meteor spawns; the next spawn needs the distance
	/// to pass their sum.
	/// </summary>
	private int m_missileBoxDistanceLast;
	private int m_missileBoxIntervalLast;
	private int m_meteorDistanceLast;
	private int m_meteorIntervalLast;

	/// <summary>
	/// Wave flag from the stage table at the last check; a change shows or hides the warning and
	/// sets the distance quiet period.
	/// </summary>
	private bool m_enemyWave;

	/// <summary>
	/// Every enemy registered through SetEnemyUfo, pruned in UpdateMode.
	/// </summary>
	private List<Enemy> m_enemy = new List<Enemy>();
	private Enemy[] m_enemyCreated = new Enemy[5];

	/// <summary>
	/// Lane x positions, 110 apart, used by the entry patterns.
	/// </summary>
	private static float[] kEnemyPosX_5 = { -220, -110, 0, 110, 220 };

	//-----------------------------------------------------------
	// 敵機 登場パターン
	//-----------------------------------------------------------
	private Vector2[,] m_GoInPos = new Vector2[,] {
		{
			new Vector2(kEnemyPosX_5[0] * 1.0f, kStartPosY),
			new Vector2(kEnemyPosX_5[0] * 1.0f, kStartPosY),
			new Vector2(kEnemyPosX_5[2] * 1.0f, kStartPosY),
			new Vector2(kEnemyPosX_5[4] * 1.0f, kStartPosY),
			new Vector2(kEnemyPosX_5[4] * 1.0f, kStartPosY),
		},
		{
			new Vector2(kEnemyPosX_5[1] * 1.0f, kStartPosY),
			new Vector2(kEnemyPosX_5[0] * 1.0f, kStartPosY),
			new Vector2(kEnemyPosX_5[2] * 1.0f, kStartPosY),
			new Vector2(kEnemyPosX_5[4] * 1.0f, kStartPosY),
			new Vector2(kEnemyPosX_5[3] * 1.0f, kStartPosY),
		},
		{
			new Vector2(0.0f, kStartPosY),
			new Vector2(0.0f, kStartPosY),
			new Vector2(0.0f, kStartPosY),
			new Vector2(0.0f, kStartPosY),
			new Vector2(0.0f, kStartPosY),
		},
	};
	/// <summary>
	/// Entry points used when fewer than five lanes are filled: every enemy enters at the top
	/// centre. The m_GoInPos table above holds three patterns for full formations, indexed
	/// [pattern, lane], and one pattern is picked at random per formation.
	/// </summary>
	private Vector2[] m_GoInPosBase = new Vector2[] {
			new Vector2(0.0f, kStartPosY),
			new Vector2(0.0f, kStartPosY),
			new Vector2(0.0f, kStartPosY),
			new Vector2(0.0f, kStartPosY),
			new Vector2(0.0f, kStartPosY),
	};

	//-----------------------------------------------------------
	// 使用できなくなっているかどうか
	//-----------------------------------------------------------
	public override bool IsModeEnd() {
		// The normal mode never reports that it has ended or is ending.
		return false;
	}

	//-----------------------------------------------------------
	// 終了中かどうか
	//-----------------------------------------------------------
	public override bool IsModeEnding() {
		return false;
	}

	public override void SetMode( Player player ) {
		base.SetMode( player );
	}

	public override void SetModeEnd( Player player ) {
		// Only the references are dropped; the enemy objects are not deactivated here.
		m_enemy.Clear();
		for (int i = 0; i < 5; i++) {
			m_enemyCreated[i] = null;
		}
	}

	public override void UpdateMode() {
		// 表示状態チェックして，リストから消す
		for (int i = 0; i < m_enemy.Count; i++) {
			// The break stops the loop after the first removal, so at most one null or inactive
			// entry goes per call and any others go on later frames.
			if( m_enemy[i] == null ) {
				m_enemy.RemoveAt( i );
				break;
			}
			if (m_enemy[i].gameObject.activeSelf == false) {
				m_enemy.RemoveAt(i);
				break;
			}
		}

		// The wave warning is skipped too, so no distance quiet period is set during guide play.
		if( !GuideManager.Instance.GuideGameOn ) {	// チュートリアル時にはBox類は作らない
			UpdateMissileBox();
			UpdateMeteor();
			UpdateEnemyWaveWarning();
		}
	}

	protected override EnemyManager.EnemyPattern GetEnemyPattern(EnemyManager enemyManager) {
		EnemyManager.EnemyPattern data = base.GetEnemyPattern( enemyManager );
		//-----------------------------------
		// 生成
		//-----------------------------------
		EnemyManager.EnemyPattern result = new EnemyManager.EnemyPattern();
		// Builds a new array and copies the base pattern into it cell by cell, so changes to the
		// result leave the base data untouched.
		result.m_data = new int[ data.m_data.GetLength( 0 ), data.m_data.GetLength( 1 ) ];
		for( int x = 0; x < data.m_data.GetLength( 0 ); x++ ) {
			for( int y = 0; y < data.m_data.GetLength( 1 ); y++ ) {
				result.m_data[ x , y ] = data.m_data[ x, y ];
			}
		}
		//-----------------------------------
		// 返す
		//-----------------------------------
		return( result );
	}

	public override bool IsCreateEnemy() {
		// Creation is refused during any quiet period before the base rules are asked.
		if( IsNoEnemy() ) {
			return( false );
		}

		if( ! base.IsCreateEnemy() ) {
			return( false );
		}

		return( true );
	}

	protected override void SetEnemyUfo( Enemy enemy, int line ) {
		// The enemy goes into both the running list and its lane slot. line must be 0 to 4, and a
		// later enemy on the same line replaces the slot.
		m_enemy.Add( enemy );
		m_enemyCreated[ line ] = enemy;

		if (enemy.Category == Const.EnemyCategory.kBomb) {
			GuideManager.Instance.AddGuideEvent(GuideManager.GuideEvent.kCreateEnemyBomb);
		}
	}

	public override void SetNoEnemyTime( float duration ) {
		// In simulated play the quiet period is a tenth as long.
		if( GameGlobalManager.Instance.SimulatePlay ) {
			duration /= 10.0f;
		}
		// A zero duration ends any quiet period now; otherwise the end time only moves later.
		// Example: at Time.time 10 with the end at 15, a duration of 3 gives 13 and the end stays
		// 15, while a duration of 8 moves it to 18.
		if( duration == 0.0f || m_timeNoEnemy < Time.time + duration ) {
			m_timeNoEnemy = Time.time + duration;
		}
	}

	private void UpdateEnemyWaveWarning() {
		int distance = (int)GameGlobalManager.Instance.GameScene.Distance;
		StageEnemyInfo info = ResourceManager.Instance.GetStageEnemyInfo( distance );
		// Without stage data for this distance, the wave state is left as it was.
		if( info == null ) {
			return;
		}
		// Acts only when the wave flag changes, so the warning is shown or hidden once per
		// transition.
		if( m_enemyWave != info.Wave ) {
			if( info.Wave ) {
				m_distanceNoEnemy = distance + kDistanceNoEnemyWaveEnable;
				GameGlobalManager.Instance.GameScene.ShowEnemyWaveWarning( true );
			} else {
				m_distanceNoEnemy = distance + kDistanceNoEnemyWaveDisable;
				GameGlobalManager.Instance.GameScene.ShowEnemyWaveWarning( false );
			}
			m_enemyWave = info.Wave;
		}
	}

	private void UpdateMissileBox() {
		// While the scene blocks boxes, nothing is spawned, including the inactivity boxes below.
		if( GameGlobalManager.Instance.GameScene.IsNoMissileBox() ) {
			return;
		}

		int distance = (int)GameGlobalManager.Instance.GameScene.Distance;
		StageMissileBoxInfo info = ResourceManager.Instance.GetStageMissileBoxInfo( distance );
		// The threshold is the last spawn distance plus its interval scaled by booster speed; for
		// example, last 1000, interval 200 and scale 1.5 give 1300.
		int distanceLast = m_missileBoxDistanceLast + (int)(m_missileBoxIntervalLast * GameGlobalManager.Instance.GameScene.BoosterSpeedScale);
		if (distance > distanceLast) {
			// During a quiet period the threshold is not advanced, so a spawn follows as soon as
			// it ends. Without stage data the interval becomes 0, so the next check fires at the
			// next distance passed.
			if (IsNoEnemy() == false) {
				if (info != null && info.Count > 0) {
					StartCoroutine(CreateMissileBox(info, false));
				}
				m_missileBoxDistanceLast = distance;
				m_missileBoxIntervalLast = (info != null) ? info.Interval : 0;
			}
		}
		if( GameGlobalManager.Instance.Player.IsNoInput( 10.0f ) ) {	// 操作がないときに一定時間でBoxを発生させる
			// After 10 seconds without input, a single forced box appears at most every 6 seconds,
			// and only if stage data exists.
			if( info != null && Time.time - m_lastNoInputCheckTime > 6.0f ) {
				StartCoroutine( CreateMissileBox( info, true ) );
				m_lastNoInputCheckTime = Time.time;
			}
		}
	}

	private IEnumerator CreateMissileBox(StageMissileBoxInfo info, bool force ) {
		//-----------------------------
		// ミサイルBOX数取得
		//-----------------------------
		int missileNum = 0;
		// A forced box is always a single box. Missile mode uses the stage count as it is;
		// otherwise the count is random from 1 to Count, because the integer Random.Range excludes
		// its upper bound.
		if( force ) {
			missileNum = 1;
		} else if (info.MissileMode == true) {
			missileNum = info.Count;
		} else {
			missileNum = UnityEngine.Random.Range(1, info.Count+1);
		}

		Player player = GameGlobalManager.Instance.Player;
		float playerPosX = 0.0f;
		// Without a player, forced boxes are placed relative to x 0.
		if( player ) {
			playerPosX = player.myTransform.localPosition.x;	// プレイヤーの位置
		}

		//-----------------------------
		// BOX生成座標を決定
		//-----------------------------
		int randomDirection = UnityEngine.Random.Range( 0, 2 );	// 進行方向
		// ミサイルBOXの当たり外れを決定
		bool[] enableMissile = new bool[ missileNum ];
		if (info.MissileMode == true) {
			// In missile mode only missileNum/2.5, truncated, boxes carry a missile: 5 boxes give
			// 2 hits and 3 misses, and 2 boxes give none. The shuffle then puts the hits at random
			// positions.
			int countEnable = (int)(missileNum / 2.5f);
			for (int i = 0; i < missileNum; i++) {
				if (i < countEnable) {
					enableMissile[i] = true;
				} else {
					enableMissile[i] = false;
				}
			}
		} else {
			for (int i = 0; i < missileNum; i++) {
				enableMissile[i] = true;
			}
		}
		Help.ShuffleArray<bool>(enableMissile);
		for( int i = 0 ; i < missileNum ; i++ ) {
			//-------------------
			// オブジェクト生成
			//-------------------
			BoxInfo boxInfo = ResourceManager.Instance.GetBoxInfo("missileBox");
			// Each box is taken from the object pool under the object name of the missileBox
			// entry.
			var go = ObjectPoolManager.Instance.GetPoolObject( boxInfo.ObjectName );

			//-------------------
			// 表示位置
			//-------------------
			float x = UnityEngine.Random.Range( -230, 230 );
			float y = kStartPosY;
			// A forced box lands 60 to 160 units to one side of the player, the side picked by
			// randomDirection.
			if( force ) {
				if( i == 0 ) {	// 1個目は進行方向の前方に
					if( randomDirection == 0 ) {
						x = UnityEngine.Random.Range( playerPosX + 60.0f, playerPosX + 160.0f );
					} else {
						x = UnityEngine.Random.Range( playerPosX - 160.0f, playerPosX - 60.0f );
					}
				} else if( i == 1 ) {	// 2個目は反対側に
					if( randomDirection != 0 ) {
						x = UnityEngine.Random.Range( playerPosX + 60.0f, playerPosX + 160.0f );
					} else {
						x = UnityEngine.Random.Range( playerPosX - 160.0f, playerPosX - 60.0f );
					}
				}
			}
			// Clamped to ±230, so boxes placed relative to the player stay inside the play width.
			if( x < -230.0f ) {
				x = -230.0f;
			} else if( 230.0f < x ) {
				x = 230.0f;
			}
			go.transform.SetLocalPosition( x, y );

			//-------------------
			// Box設定
			//-------------------
			MissileBox missileBox = go.GetComponent< MissileBox >();
			missileBox.Init( info.MissileMode, enableMissile[ i ] );
			missileBox.SetChace( force );

			//-------------------
			// ウェイト
			//-------------------
			if( info.MissileMode == true ) {
				// Boxes drop 0.4 seconds apart in missile mode and 0.8 seconds apart otherwise.
				yield return new WaitForSeconds( 0.4f );
			} else {
				yield return new WaitForSeconds( 0.8f );
			}
		}

		yield return( null );
	}

	private void UpdateMeteor() {
		int distance = (int)GameGlobalManager.Instance.GameScene.Distance;
		StageMeteorInfo info = ResourceManager.Instance.GetStageMeteorInfo( distance );
		// Unlike the box threshold, the meteor threshold is not scaled by booster speed, and it
		// advances only when a batch actually starts.
		if( distance > m_meteorDistanceLast + m_meteorIntervalLast ) {
			if( IsNoEnemy() == false ) {
				if( info != null && info.Count > 0 ) {
					StartCoroutine( CreateMeteor( info ) );
					m_meteorDistanceLast = distance;
					m_meteorIntervalLast = info.Interval;
				}
			}
		}
	}

	private IEnumerator CreateMeteor(StageMeteorInfo info) {
		//-----------------------------
		// 数取得
		//-----------------------------
		int meteorNum = info.Count;

		//-----------------------------
		// 生成座標を決定
		//-----------------------------
		for( int i = 0 ; i < meteorNum ; i++ ) {
			//---------------------------------
			// オブジェクト生成
			//---------------------------------
			// 敵を生成
			float x = UnityEngine.Random.Range( -225.0f, 225.0f );
			float y = kStartPosY;

			// 敵のオブジェクト名
			string objectName = GameGlobalManager.Instance.EnemyManager.GetEnemyObjectName( Const.EnemyCategory.kMeteor, 0 );
			GameObject goEnemy = ObjectPoolManager.Instance.GetPoolObject( objectName );
			// Each meteor is a pooled enemy that is activated, reset and given a vertical speed
			// from the stage data. It is not added to m_enemy or to a lane slot.
			goEnemy.SetActive( true );
			goEnemy.transform.SetLocalPosition( x, y );

			Enemy enemy = goEnemy.GetComponent< Enemy >();
			enemy.Reset();
			Vector2 newSpeed = new Vector2( 0.0f, info.Speed );
			enemy.Speed = newSpeed;

			//---------------------------------
			// ウェイト
			//---------------------------------
			yield return new WaitForSeconds( 0.8f );
		}

		yield return( null );
	}

	public override void StartCreateEnemy() {
		// Empties the lane slots so that SetEnemyUfo fills a fresh formation.
		for( int i = 0; i < 5; i++ ) {
			m_enemyCreated[ i ] = null;
		}
	}

	public override void EndCreateEnemy() {
		base.EndCreateEnemy();

		// StartCoroutine runs StartEnemyMove at once up to its first yield, so the coroutine
		// copies the lane slots before the loop below clears them. Swapping these two steps would
		// hand it an empty formation.
		StartCoroutine( "StartEnemyMove" );
		for( int i = 0; i < 5; i++ ) {
			m_enemyCreated[ i ] = null;
		}
	}
	private IEnumerator StartEnemyMove() {
		// The descent speed is read once, when the formation starts, and kept for that formation.
		float enemyMoveSpeed =  GameGlobalManager.Instance.GameScene.GetCurrentEnemySpeed();

		// どのラインに登場する必要があるのかを判別
		int enemyCount = 0;
		// A local copy, so the lane slots can be cleared and refilled by the next formation while
		// this one is still moving.
		Enemy[] enemyCreated = new Enemy[ 5 ];
		for( int i = 0; i < 5; i++ ) {
			enemyCreated[ i ] = m_enemyCreated[ i ];
			if( enemyCreated[ i ] != null ) {
				enemyCount++;
			}
		}

		// それぞれの停止座標を決める
		Vector2[] posStop = new Vector2[ 5 ];
		for( int i = 0; i < 5; i++ ) {
			if( enemyCreated[ i ] == null ) {
				continue;
			}
			// Each enemy stops 200 units below where it was created, or 100 above it during a wave
			// (−200 + 300).
			posStop[ i ] = enemyCreated[ i ].transform.localPosition;
			posStop[ i ].y -= 200.0f;
			if (m_enemyWave) {
				posStop[i].y += 300.0f;
			}
		}

		// 登場場所をあらかじめ決める
        int randomIdx = UnityEngine.Random.Range( 0, 3);
		// randomIdx picks one of the three rows of m_GoInPos, and that row is used only when all
		// five lanes are filled.
		for( int i = 0; i < 5; i++ ) {
			if( enemyCreated[ i ] == null ) {
				continue;
			}
			Vector2 posGoIn;

			if( enemyCount == 5 ) {
				posGoIn = m_GoInPos[ randomIdx, i ];
			} else {
				posGoIn = m_GoInPosBase[ i ];
			}

			if (m_enemyWave) {
				posGoIn.y += 300.0f;
			}
			enemyCreated[i].transform.SetLocalPosition(posGoIn);
			// Sets a speed that covers the distance from entry point to stop point in 0.6 seconds.
			// Example: entry (0, 520) and stop (110, 320) give about (183, −333) per second.
			// Enemies cannot be damaged while entering.
			enemyCreated[ i ].Speed = ( posStop[ i ] - posGoIn ) * (1.0f / 0.6f);
			enemyCreated[ i ].SetNoDamage( true );
		}

		// 指定された位置に停止するまで待つ
		while( true ) {
			bool completeGoIn = true;
			for( int i = 0; i < 5; i++ ) {
				// Enemies that are gone, knocked out or already stopped are ignored. Once an enemy
				// passes below its stop height it is snapped there and stopped. The loop ends on
				// the first frame in which no enemy is still moving.
				if( enemyCreated[ i ] == null || enemyCreated[ i ].gameObject.activeSelf == false || enemyCreated[ i ].IsKnockOut() ) {
					continue;
				}
				if( enemyCreated[ i ].Speed == Vector2.zero ) {
					continue;
				}
				if( enemyCreated[ i ].transform.localPosition.y < posStop[ i ].y ) {
					enemyCreated[ i ].transform.SetLocalPosition( posStop[ i ] );
					enemyCreated[ i ].Speed = Vector2.zero;
				}
				completeGoIn = false;
			}
			if( completeGoIn ) {
				break;
			}
			yield return( null );
		}
		for( int i = 0; i < 5; i++ ) {
			if( enemyCreated[ i ] == null || enemyCreated[ i ].gameObject.activeSelf == false || enemyCreated[ i ].IsKnockOut() ) {
				continue;
			}
			// Damage is turned back on only for surviving enemies.
			enemyCreated[ i ].SetNoDamage( false );
		}
		yield return new WaitForSeconds( 0.3f );

		// 下方面に移動する
		for( int i = 0; i < 5; i++ ) {
			if( enemyCreated[ i ] == null || enemyCreated[ i ].gameObject.activeSelf == false || enemyCreated[ i ].IsKnockOut() ) {
				continue;
			}
			// Survivors move down at the stored speed with attack movement turned on.
			enemyCreated[ i ].Speed = new Vector2( 0.0f, enemyMoveSpeed );
			enemyCreated[ i ].MoveAttack = true;
		}
		yield return new WaitForSeconds( 100.0f );	// 100.0f秒後には新しい敵が出現するはずなので，いなくなるのを待つ

		// 1機も居なくなるまでループする
		while( true ) {
			// The coroutine then idles until every enemy of the formation is gone.
			bool enemyOn = false;
			for( int i = 0; i < 5; i++ ) {
				if( enemyCreated[ i ] == null || enemyCreated[ i ].gameObject.activeSelf == false || enemyCreated[ i ].IsKnockOut() ) {
					continue;
				}
				enemyOn = true;
				break;
			}
			if( ! enemyOn ) {
				break;
			}
			yield return( null );
		}
	}

	private bool IsNoEnemy() {
		// The quiet period holds while either the time limit or the distance limit has not yet
		// been reached.
		if( Time.time < m_timeNoEnemy ) {
			return( true );
		}
		int distance = (int)GameGlobalManager.Instance.GameScene.Distance;
		if( distance < m_distanceNoEnemy ) {
			return( true );
		}
		return( false );
	}
}
