/*
 * Base game-mode behaviour: a MonoBehaviour whose virtual hooks let subclasses change mode timing,
 * speed, HP drain and enemy spawning. SetMode must run first. It turns m_modeTime into absolute
 * end and ending times and clears the fruit schedule and the per-group counters. CreateEnemy lays
 * one enemy pattern on screen as a numbered group and picks which random slots carry fruit. The
 * pattern count that the fruit schedule reads only advances in EndCreateEnemy. IsCreateEnemy and
 * SetNextCreateEnemyTime pace spawns against the clock, scaled by GetCurrentSpeed, which grows
 * with distance up to m_speedScaleMax.
 */
using UnityEngine;
using System;

// モードの戦略
public class ModeStrategy : MonoBehaviour
{
	// 画面内最大敵位置数
	public const int kMaxEnemeyPos = 5;
	// モード終了猶予時間
	private const float kModeEndingTime = 1.5f;
	// 最大敵グループ数
	private const int kMaxEnemyGroupIndex = 20;

	//==========================================
	// 変数
	//==========================================
	// モード時間
	public float		m_modeTime;
	// モード終了時間
	private	float		m_modeEndTime;
	// モード終了猶予時間
	private float		m_modeEndingTime;
	// 次の敵出現時刻
	protected float		m_enemyCreateNextTime;
	// 敵の数
	protected int		m_enemyCount;
	// 出現回数のカウント
	private int			m_patternCount;
	// 次のフルーツの種類が出現するカウント
	private int			m_nextFruitAtPatternCount;
	// 次のフルーツの出現を決め直すカウント
	private int			m_nextFruitInterval;
	// 敵グループ管理
	private int			m_enemyGroupIndex;
	// グループ内の生存数を管理
	private int[]		m_enemySurvivorCount = new int[kMaxEnemyGroupIndex];
	// 出現した数を管理
	private int[]		m_enemyCreateCount = new int[kMaxEnemyGroupIndex];
	// スピード設定
	public float		m_speedScaleMax = 2.5f;
	/// <summary>
	/// Speed gained per 1000 distance units: with m_gameSpeed 1 and 0.1 here, distance 5000 gives
	/// 1.5, and the 2.5 cap is reached at 15000.
	/// </summary>
	public float		m_speedScalePerKm = 0.1f;
	public float		m_gameSpeed = 1f;

	//==========================================
	// プロパティ
	//==========================================
	// モード終了時間
	public float ModeEndTime{ get{return m_modeEndTime;}set{m_modeEndTime = value;} }
	// 敵の生存数
	public int[] SurvivorCount{ get{return m_enemySurvivorCount;} set{m_enemySurvivorCount = value;} }
	// 敵の生成数
	public int[] CreateCount{ get{return m_enemyCreateCount;} set{m_enemyCreateCount = value;} }

	//==========================================
	// メソッド
	//==========================================
	// モードセット
	public virtual void SetMode( Player player )
	{
		// Both times are absolute Time.time values, so IsModeEnd and IsModeEnding compare them
		// with the clock directly; e.g. m_modeTime 10 at Time.time 100 gives end 110 and ending
		// 108.5.
		m_modeEndTime = Time.time + m_modeTime;
		m_modeEndingTime = m_modeEndTime - kModeEndingTime;
		// For a mode shorter than the grace time, the ending point would fall before the mode
		// started, so it is clamped to the end time instead.
		if ( m_modeTime < kModeEndingTime ){
			m_modeEndingTime = m_modeEndTime;
		}
		// Zero lets IsCreateEnemy pass at once, so the first spawn waits only for the distance
		// threshold.
		m_enemyCreateNextTime = 0;
		m_patternCount = 0;
		m_nextFruitInterval = 0;
		// With both fruit counters at zero, the first CreateEnemy that has random slots calls
		// SetNextFruit.
		m_nextFruitAtPatternCount = 0;
		m_enemyGroupIndex = 0;
		// Clears every group slot, so IsGroupKill reads zero survivors until new groups are
		// spawned.
		for ( int i = 0; i < kMaxEnemyGroupIndex; i++ ){
			m_enemySurvivorCount[i] = 0;
			m_enemyCreateCount[i] = 0;
		}
    }
	// モード終了
	public virtual bool IsModeEnd()
	{
		// The comparison is strictly greater, so the mode still runs on the exact end instant.
		if ( Time.time > m_modeEndTime )
		{
			return true;
		}
		return false;
	}
	// モード終了
	public virtual void SetModeEnd( Player player )
	{
	}
	// 更新
	public virtual void UpdateMode()
	{
	}
	// スピードのセット
	public virtual void SetSpeed( float speed )
	{
		m_gameSpeed = speed;
	}
	// 走行スピードを取得
	public virtual float GetCurrentSpeed( float distance )
	{
		//距離に応じてスピードが上がる
		float currentSpeed = m_gameSpeed + (distance*1.0f)/1000f * m_speedScalePerKm;
		// The cap applies before the simulate and booster multipliers, so the returned value can
		// exceed m_speedScaleMax.
		if ( currentSpeed > m_speedScaleMax ){
			currentSpeed = m_speedScaleMax;
		}
		// 実行中は10倍速にする
		if ( GameGlobalManager.Instance.SimulatePlay ){
			currentSpeed *= 10;
		}
		return currentSpeed*GameGlobalManager.Instance.GameScene.BoosterSpeedScale;
	}
	// 距離内算出スピードの取得
	public virtual float GetDistanceSpeed()
	{
		return 1f;
	}
	// HP減少時間スピードを取得
	public virtual float GetHPConsumeSpeed( float distance )
	{
		float currentSpeed = m_gameSpeed + (distance*1.0f)/1000f * m_speedScalePerKm;
		if ( currentSpeed > m_speedScaleMax ){
			currentSpeed = m_speedScaleMax;
		}
		// Only a boost above 1 changes HP drain, and then at 60% of its scale; e.g. scale 2 makes
		// drain 1.2 times faster.
		if ( GameGlobalManager.Instance.GameScene.BoosterSpeedScale > 1f ){
			currentSpeed *= GameGlobalManager.Instance.GameScene.BoosterSpeedScale*0.6f;
		}
		// 実行中は10倍速にする
		if ( GameGlobalManager.Instance.SimulatePlay ){
			currentSpeed *= 10;
		}
		return currentSpeed;
	}
	// 敵作成開始
	public virtual void StartCreateEnemy()
	{
	}
	// 敵作成終了
	public virtual void EndCreateEnemy()
	{
		// This is the only place m_patternCount moves, and the fruit window in CreateEnemy and
		// SetNextFruit is measured in these steps.
		m_patternCount++;
	}
	// 敵作成
	public int CreateEnemy( int distance, float speed )
	{
		// 敵作成
		EnemyManager enemyManager = GameGlobalManager.Instance.EnemyManager;
		// m_data is indexed [row i, line j]: GetLength(0) counts rows and GetLength(1) counts
		// lines.
		EnemyManager.EnemyPattern pattern = GetEnemyPattern( enemyManager );
		// 行数
		int lineLength = pattern.m_data.GetLength( 1 );
		// 列数
		int rowLength = pattern.m_data.GetLength( 0 );
		// 敵数
		string[] enemyNameArray = null;
		bool[] eatFruitEnableArray = null;
		int enemyRandomCount = 0;
		// The first pass only counts kRandom cells, so one batch of names can be requested for all
		// of them.
		for ( int i = 0; i < rowLength; i++ ){
			for ( int j = 0; j < lineLength; j++ ){
				if ( pattern.m_data[i,j] == (int)EnemyManager.EnemyPatternType.kRandom ){
					enemyRandomCount++;
				}
			}
		}
		if ( enemyRandomCount > 0 ){
			enemyNameArray = GetEnemyRandom( enemyManager, distance, enemyRandomCount );
			if ( enemyNameArray == null ){
				return 0;
			}
			// A missing list, or one of the wrong length, aborts the whole pattern and returns 0,
			// so nothing is spawned.
			if ( enemyRandomCount != enemyNameArray.Length ){
				return 0;
			}
			if ( enemyNameArray.Length > 0 ){
				eatFruitEnableArray = new bool[enemyNameArray.Length];
				for ( int i = 0; i < eatFruitEnableArray.Length; i++ ){
					eatFruitEnableArray[i] = false;
				}
				// Once the pattern count reaches the end of the current window, a new window and
				// fruit position are chosen.
				if ( m_patternCount >= m_nextFruitInterval ){
					SetNextFruit();
				}
				int fruitCount = 0;
				// Fruit is granted only on the exact chosen count; if the pattern at that count
				// has no random slots, the window passes without fruit.
				if ( m_patternCount == m_nextFruitAtPatternCount ){
					// 90% of the time there is one carrier, otherwise two, and never more than the
					// number of random slots.
					if ( UnityEngine.Random.Range( 0, 100 ) < 90 ){
						fruitCount = Mathf.Min( 1, enemyNameArray.Length );
					}
					else{
						fruitCount	 = Mathf.Min( 2, enemyNameArray.Length );
					}
				}
				for ( int i = 0; i < fruitCount; i++ ){
					eatFruitEnableArray[i] = true;
				}
				// True entries fill the front of the array before Help.ShuffleArray is applied to
				// it.
				Help.ShuffleArray<bool>(eatFruitEnableArray);
			}
		}
		// ベースのY位置
		int baseY = GetEnemyDeltaY();
		// pattern.Count selects the row of Const.kEnemyPosX used for x positions, so it must be at
		// least 1 whenever an enemy is placed.
		m_enemyCount = pattern.Count;
		float[,] posXTable = Const.kEnemyPosX;
		int forIndex = 0;
		int eatFruitIndex = 0;
		// Reuses the current ring slot, discarding whatever counts an older group left there.
		m_enemySurvivorCount[m_enemyGroupIndex] = 0;
		m_enemyCreateCount[m_enemyGroupIndex] = 0;
		// Lines form the outer loop, so random names and fruit flags are consumed line by line in
		// that order.
		for ( int j = 0; j < lineLength; j++ ){
			for ( int i = 0; i < rowLength; i++ ){
				// Rows are 60 apart and offset by GetEnemyDeltaY; the final y adds 520, e.g. row 2
				// with delta 0 sits at 640.
				float localY = baseY + 60f*i;
				// 生成する敵
				string name = string.Empty;
				int eatFruitId = 0;

				int data = pattern.m_data[i,j];
				switch ( data ){
				case (int)EnemyManager.EnemyPatternType.kEmpty:
					continue;
				case (int)EnemyManager.EnemyPatternType.kEnemyWhite:
					name = enemyManager.GetEnemyObjectName( Const.EnemyCategory.kNormal, 0 );
					break;
				case (int)EnemyManager.EnemyPatternType.kEnemyApple:
					name = enemyManager.GetEnemyObjectName( Const.EnemyCategory.kApple, 0 );
					break;
				case (int)EnemyManager.EnemyPatternType.kEnemyDonut:
					name = enemyManager.GetEnemyObjectName( Const.EnemyCategory.kDonut, 0 );
					break;
				case (int)EnemyManager.EnemyPatternType.kEnemyPotion:
					name = enemyManager.GetEnemyObjectName( Const.EnemyCategory.kPotion, 0 );
					break;
				case (int)EnemyManager.EnemyPatternType.kRandom:
					if ( enemyNameArray != null ){
						name = enemyNameArray[forIndex];
						// eatFruitIndex always equals forIndex, since both step through the random
						// slots together.
						if ( eatFruitEnableArray[eatFruitIndex] ){
							eatFruitId = GameGlobalManager.Instance.GameScene.GetRandomFruitId();
						}
						forIndex++;
						eatFruitIndex++;
					}
					break;
				}
				if ( name != string.Empty ){
						// 敵を作る
						GameObject obj = ObjectPoolManager.Instance.GetPoolObject( name );
						obj.SetActive( true );
						
					// x comes from the table row for this pattern's enemy count and the column for
					// line j.
					obj.transform.SetLocalPosition( posXTable[m_enemyCount-1,j], 520+localY );

						Enemy enemy = obj.GetComponent<Enemy>();
						enemy.Reset();
						// Bombs and event enemies never carry fruit, even when their slot was
						// flagged.
						if ( eatFruitId > 0 ) {
							if ( enemy.Category != Const.EnemyCategory.kBomb
							    && enemy.Category != Const.EnemyCategory.kEvent ) {
								// フルーツを取得できる敵の状態を更新
								enemy.SetHasFruit( eatFruitId );
							}
						}
						Vector2 moveSpeed = new Vector2( 0, speed );
						enemy.Speed = moveSpeed;
						// ＵＦＯ属性を決める
						SetEnemyUfo( enemy, j );
						// Bombs count as created but not as survivors and get no GroupIndex, so a
						// group can read as wiped out while its bombs remain.
						m_enemyCreateCount[m_enemyGroupIndex]++;
						if ( enemy.Category != Const.EnemyCategory.kBomb ) {
							enemy.GroupIndex = m_enemyGroupIndex;
							m_enemySurvivorCount[m_enemyGroupIndex]++;
						}
				}
			}
		}
		// The 20 group slots form a ring: the 21st group reuses slot 0.
		m_enemyGroupIndex++;
		if ( m_enemyGroupIndex >= kMaxEnemyGroupIndex ){
			m_enemyGroupIndex = 0;
		}

		// Returns the pattern's row count; 0 also comes back when the random list fails above.
		return rowLength;
	}

	// 次のフルーツ出現の距離を決める
	private void SetNextFruit()
	{
		int distance = (int)GameGlobalManager.Instance.GameScene.Distance;
		// 距離から敵パターンの情報を取得する
		StageEnemyInfo info = ResourceManager.Instance.GetStageEnemyInfo( distance );
		// インターバルに合わせる
		int interval = info.FruitInterval;
		// レベル１はチュートリアル的な意味合いも含めて２回に１回出現する
		if ( PlayerInfo.Instance.Level == 1 ) {
			// Level 1 always uses a window of two patterns.
			interval = 2;
		}
		else if ( PlayerInfo.Instance.Level <= 5 ){
			// レベル５くらいまではフルーツの出現率を高くする		
			interval = interval-1;
		}
		// Opens a window of interval patterns starting now, and fruit lands on a count drawn from
		// [start, start+interval); e.g. count 4 with interval 3 resets at 7 and puts fruit at 4, 5
		// or 6.
		m_nextFruitInterval = m_patternCount+interval;
		// インターバルの中で出現位置を決める
		m_nextFruitAtPatternCount = m_patternCount+UnityEngine.Random.Range( 0, interval );
	}

	// 実際の出現敵リストを取得する
	protected virtual string[] GetEnemyRandom( EnemyManager enemyManager, int distance, int enemyCount )
	{
		// Subclasses override this to swap the random enemy pool.
		return enemyManager.GetEnemyRandom( distance, enemyCount );
	}
	
	// 出現する敵のパターンを取得する
	protected virtual EnemyManager.EnemyPattern GetEnemyPattern( EnemyManager enemyManager )
	{
		return enemyManager.GetEnemyPatternRandom();
	}
	
	
	// 敵作成するか
	public virtual bool IsCreateEnemy()
	{
		// The distance travelled gates spawning: nothing spawns before 50.
		int modeTime = (int)GameGlobalManager.Instance.GameScene.Distance;
		// 最初はまだ作成しない
		if ( modeTime < 50 ){
			return false;
		}
		// 終了間近で終了
		if ( IsModeEnding() ){
			return false;
		}
		// Past the distance and grace-period checks, a spawn is due once the clock passes the time
		// set by SetNextCreateEnemyTime.
		if ( Time.time > m_enemyCreateNextTime ){
			return true;
		}
		return false;
	}
	// 次の敵の出現を決める時間を作る
	public virtual void SetNextCreateEnemyTime( int prevLineCount )
	{
		int modeTime = (int)GameGlobalManager.Instance.GameScene.Distance;
		// 距離から敵パターンの情報を取得する
		StageEnemyInfo info = ResourceManager.Instance.GetStageEnemyInfo( modeTime );
		// While the tutorial guide is on, the spawn info for distance 0 is used whatever the
		// distance.
		if ( GuideManager.Instance.GuideGameOn ){
			// チュートリアル用
			info = ResourceManager.Instance.GetStageEnemyInfo( 0 );
		}
		// インターバルに合わせる
		float interval = info.Interval*(1.0f+UnityEngine.Random.Range(-0.6f,0.6f) );

		// The base interval above is jittered to between 0.4 and 1.6 times its value, and each row
		// of the previous pattern adds 0.2.
		float appleInterval = prevLineCount*0.2f;

		// Dividing by the current speed shortens gaps as speed rises; e.g. interval 2.2 plus 3
		// rows (0.6) at speed 1.4 gives 2 seconds.
		m_enemyCreateNextTime = Time.time + ((interval+appleInterval)/GetCurrentSpeed( modeTime ));
	}
	// モード終了間近か
	public virtual bool IsModeEnding()
	{
		// Same test as IsModeEnd, but against the earlier ending time.
		if ( Time.time > m_modeEndingTime ){
			return true;
		}
		return false;
	}
	// ＵＦＯの属性をセット
	protected virtual void SetEnemyUfo( Enemy enemy, int line )
	{
	}
	/// <summary>
	/// Base y offset that CreateEnemy adds to every row.
	/// </summary>
	protected virtual int GetEnemyDeltaY()
	{
		return 0;
	}
	// 敵が出現しない時間をセット
	public virtual void SetNoEnemyTime( float time )
	{
	}

	// 全滅したか
	public bool IsGroupKill( int groupIndex )
	{
		// True when the slot's survivor count is zero; a slot that was cleared and never filled
		// also reads as killed.
		return ( m_enemySurvivorCount[groupIndex] == 0 );
	}
}
