/*
 * Bonus mode: no enemies, no distance or HP drain, while treasure boxes, pairs of gold and
 * grid-drawn formations of bonus items fall from the top. SetMode adjusts the mode length by an
 * ability bonus, clears enemies, disables HP damage, starts this object's BGM and builds the five
 * formations once. UpdateMode runs three independent drop timers until the ending grace period
 * begins. SetModeEnd restores HP damage and starts ChangeBgm, which fades this BGM out and resumes
 * the normal one partway through.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// アイテムを躍らせながら降らせて得点を得るモードの戦略
public class ModeStrategyBonus : ModeStrategy
{
	//==========================================
	// 定数
	//==========================================
	private const float	kCreateBonusItemInterval = 0.8f;// ボーナスアイテム群出現作成間隔
	private const float	kCreateTreasureInterval = 10f;// 宝箱作成間隔
	private const float	kCreateGoldInterval = 0.3f;// ゴールド作成間隔
	/// <summary>
	/// Every formation item falls straight down at this rate.
	/// </summary>
	private const float	kBonusItemSpeedY = -250f;// ボーナスアイテムスピード下方向

	private const string kNoneItemName = "";

	//==========================================
	// 変数
	//==========================================
	private float m_createBonusItemTime;
	private float m_createTreasureTime;
	private float m_createGoldTime;

	/// <summary>
	/// Filled once by Init and cycled in order through m_patternIndex.
	/// </summary>
	private List<BonusItemPattern> m_patternList = new List<BonusItemPattern>();
	/// <summary>
	/// Five spawn anchors at y 600; UpdateMode picks one at random for each formation and shifts it
	/// left by half the formation width.
	/// </summary>
	private Vector3[] m_startPos = new Vector3[]{ new Vector3( -120, 600, 0 ), 
												new Vector3( -50, 600, 0 ), 
												new Vector3( 0, 600, 0 ) , 
												new Vector3( 50, 600, 0 ) , 
												new Vector3( 150, 600, 0 ) };
	private int m_patternIndex;

	/// <summary>
	/// Ensures Init adds the formations only on the first SetMode.
	/// </summary>
	private bool m_isInit;
	/// <summary>
	/// Holds the ability bonus added last time, so it can be removed before the next one is
	/// applied.
	/// </summary>
	private float m_addedBonusTime;// 能力で加算中のボーナス時間

	/// <summary>
	/// One formation: each character of an m_itemPattern row is a digit that indexes m_itemName,
	/// spaces are gaps, and m_posDiff is the cell spacing.
	/// </summary>
	public class BonusItemPattern
	{
		public List<string> m_itemName = new List<string>();
		public List<string> m_itemPattern = new List<string>();
		public Vector2 m_posDiff = new Vector2();
	};

	/// <summary>
	/// Builds five formations, all with 35 by 40 spacing and drawn only with digit 3, which selects
	/// "pointbonus"; the empty name at index 0 would make a 0 a gap.
	/// </summary>
	private void Init()
	{
		BonusItemPattern pattern = new BonusItemPattern();
		pattern.m_posDiff.x = 35f;
		pattern.m_posDiff.y = 40f;
		pattern.m_itemName.Add( string.Empty );
		pattern.m_itemName.Add( "gold2" );
		pattern.m_itemName.Add( "gold1" );
		pattern.m_itemName.Add( "pointbonus" );
		pattern.m_itemPattern.Add( "333333  " );
		pattern.m_itemPattern.Add( "33   33 " );
		pattern.m_itemPattern.Add( "33   33 " );
		pattern.m_itemPattern.Add( "333333  " );
		pattern.m_itemPattern.Add( "33   33 " );
		pattern.m_itemPattern.Add( "33   33 " );
		pattern.m_itemPattern.Add( "33   33 " );
		pattern.m_itemPattern.Add( "333333  " );
		m_patternList.Add( pattern );

		pattern = new BonusItemPattern();
		pattern.m_posDiff.x = 35f;
		pattern.m_posDiff.y = 40f;
		pattern.m_itemName.Add( string.Empty );
		pattern.m_itemName.Add( "gold2" );
		pattern.m_itemName.Add( "gold1" );
		pattern.m_itemName.Add( "pointbonus" );
		pattern.m_itemPattern.Add( "  3333   " );
		pattern.m_itemPattern.Add( " 33  33  " );
		pattern.m_itemPattern.Add( "33    33 " );
		pattern.m_itemPattern.Add( "33    33 " );
		pattern.m_itemPattern.Add( "33    33 " );
		pattern.m_itemPattern.Add( "33    33 " );
		pattern.m_itemPattern.Add( " 33  33  " );
		pattern.m_itemPattern.Add( "  3333   " );
		m_patternList.Add( pattern );

		pattern = new BonusItemPattern();
		pattern.m_posDiff.x = 35f;
		pattern.m_posDiff.y = 40f;
		pattern.m_itemName.Add( string.Empty );
		pattern.m_itemName.Add( "gold2" );
		pattern.m_itemName.Add( "gold1" );
		pattern.m_itemName.Add( "pointbonus" );
		pattern.m_itemPattern.Add( "33   33 " );
		pattern.m_itemPattern.Add( "333  33 " );
		pattern.m_itemPattern.Add( "333  33 " );
		pattern.m_itemPattern.Add( "3333 33 " );
		pattern.m_itemPattern.Add( "33 3333 " );
		pattern.m_itemPattern.Add( "33  333 " );
		pattern.m_itemPattern.Add( "33  333 " );
		pattern.m_itemPattern.Add( "33   33 " );
		m_patternList.Add( pattern );

		pattern = new BonusItemPattern();
		pattern.m_posDiff.x = 35f;
		pattern.m_posDiff.y = 40f;
		pattern.m_itemName.Add( string.Empty );
		pattern.m_itemName.Add( "gold2" );
		pattern.m_itemName.Add( "gold1" );
		pattern.m_itemName.Add( "pointbonus" );
		pattern.m_itemPattern.Add( "33   33 " );
		pattern.m_itemPattern.Add( "33   33 " );
		pattern.m_itemPattern.Add( "33   33 " );
		pattern.m_itemPattern.Add( "33   33 " );
		pattern.m_itemPattern.Add( "33   33 " );
		pattern.m_itemPattern.Add( "33   33 " );
		pattern.m_itemPattern.Add( "33   33 " );
		pattern.m_itemPattern.Add( " 33333  " );
		m_patternList.Add( pattern );

		pattern = new BonusItemPattern();
		pattern.m_posDiff.x = 35f;
		pattern.m_posDiff.y = 40f;
		pattern.m_itemName.Add( string.Empty );
		pattern.m_itemName.Add( "gold2" );
		pattern.m_itemName.Add( "gold1" );
		pattern.m_itemName.Add( "pointbonus" );
		pattern.m_itemPattern.Add( " 333333  " );
		pattern.m_itemPattern.Add( "33    33 " );
		pattern.m_itemPattern.Add( "33    33 " );
		pattern.m_itemPattern.Add( " 3333    " );
		pattern.m_itemPattern.Add( "   3333  " );
		pattern.m_itemPattern.Add( "33    33 " );
		pattern.m_itemPattern.Add( "33    33 " );
		pattern.m_itemPattern.Add( " 333333  " );
		m_patternList.Add( pattern );

		m_isInit = true;
	}

	public override void SetMode( Player player )
	{		
		float bonusTime = 0;
		bool isDecrementCount = false;
		// Removes the previous bonus before adding the new one, so repeated bonus modes do not
		// stack; e.g. base 10 with bonus 3 gives 13 every time, not 16.
		this.m_modeTime = this.m_modeTime - m_addedBonusTime;
		m_addedBonusTime = 0;
		if ( PlayerInfo.Instance.TryGetAbilityParam( Const.AbilitySkillType.kIncreaseBonusTime, out bonusTime, out isDecrementCount) ) {
			// A counted ability use is reported through the pet, and only when a pet exists.
			if ( isDecrementCount && GameGlobalManager.Instance.Pet ) {
				GameGlobalManager.Instance.Pet.UseSkill();
			}
			this.m_modeTime = this.m_modeTime + bonusTime;
			m_addedBonusTime = bonusTime;
		}
		
		// Called after the length adjustment, because the base reads m_modeTime to set the end
		// time.
		base.SetMode( player );

		GameGlobalManager.Instance.GameScene.KillEnemyAll();

		// Setting these to now makes the first treasure box and gold drop on the first update
		// after this frame.
		m_createTreasureTime = Time.time;
		m_createGoldTime = Time.time;
		player.SetNoHpDamage( true );
		m_patternIndex = 0;

		// Bonus用のＢＧＭを再生
		this.audio.volume = OptionInfo.Instance.BGMVolume;
		// Plays the AudioSource on this object at the option BGM volume.
		this.audio.Play();

		// パターンの初期化
		if ( !m_isInit ) {
			Init();
		}
	}
	// モード終了
	public override void SetModeEnd( Player player )
	{
		base.SetModeEnd( player );
		GameGlobalManager.Instance.GameScene.ResetBonusUI();
		player.SetNoHpDamage( false );

		// The string must match the ChangeBgm method name for StartCoroutine to find it.
		StartCoroutine( "ChangeBgm" );
		GameGlobalManager.Instance.GameScene.ChangeBackground( false, false );

	}
	
	// ボーナスモードから通常モードのＢＧＭに戻す
	private IEnumerator ChangeBgm()
	{
		// 100 steps of 0.01 volume, 0.01 s apart; after 40 steps (count 60) the normal BGM resumes
		// while this one keeps fading.
		int count = 100;
		while ( count-- > 0 ) {
			this.audio.volume -= 0.01f;
			if ( count == 60 ) {
				GameGlobalManager.Instance.GameScene.ResumeBgm();
			}
			yield return new WaitForSeconds( 0.01f );
		}
		yield return null;
	}
	
	// 走行スピードを取得
	public override float GetCurrentSpeed( float distance )
	{
		// Stays at m_gameSpeed, with no distance scaling or booster factor.
		return m_gameSpeed;
	}
	// 距離内算出スピードの取得
	public override float GetDistanceSpeed()
	{
		return 0f;
	}
	// HP減少量スピードを取得
	public override float GetHPConsumeSpeed( float distance )
	{
		return 0;
	}
	// 更新
	public override void UpdateMode()
	{
		// Nothing new drops once the ending grace period starts.
		if ( IsModeEnding() ){
			return;
		}
		// 宝箱作成
		if ( Time.time > m_createTreasureTime ){
			// The next box comes 10 seconds later, at a random integer x in [-240, 240) and y 460.
			m_createTreasureTime = Time.time+kCreateTreasureInterval;
			Vector3 pos = new Vector2( UnityEngine.Random.Range( -240, 240 ), 460 );
			GameGlobalManager.Instance.DropItemManager.CreateTreasureBox( pos );
		}

		// ゴールド
		if ( Time.time > m_createGoldTime ){
			m_createGoldTime = Time.time+kCreateGoldInterval;
			Vector3 pos = new Vector2( UnityEngine.Random.Range( -240, 240 ), 460.0f );
			// Two golds per drop, every 0.3 seconds.
			GameGlobalManager.Instance.DropItemManager.CreateRandomGolds( 2, pos );
		}

		// ボーナスアイテム
		if ( Time.time > m_createBonusItemTime ){
			BonusItemPattern pattern = m_patternList[m_patternIndex];
			int posIndex = UnityEngine.Random.Range( 0, m_startPos.Length );
			Vector3 startPos = m_startPos[posIndex];
			if ( pattern.m_itemPattern.Count > 0 ) {
				// パターン生成の初期位置取得
				int length = pattern.m_itemPattern[0].Length;
				// Centres the formation on the anchor: an 8-character row at 35 spacing moves the
				// start 140 left, so anchor -50 starts at -190.
				startPos.x += -length*pattern.m_posDiff.x/2;
			}
			else {
				// A formation with no rows returns before the index or the timer advance.
				return;
			}
			int itemNo = 0;
			for ( int i = 0; i < pattern.m_itemPattern.Count; i++ ){
				string s = pattern.m_itemPattern[i];
				for ( int j = 0; j < s.Length; j++ ){
					char c = s[j];
					if ( c == ' ' ){
						continue;
					}
					// Digits map to m_itemName indices; any other character falls outside the
					// range and is skipped.
					int number = c-'0';
					if ( number >= 0 && number < pattern.m_itemName.Count ){
						string name = pattern.m_itemName[number];
						if ( name == string.Empty ){
							continue ;
						}
						itemNo++;
						GameItemInfo item = ResourceManager.Instance.GetGameItemInfo( name );
						// パターン毎にルートが決まっているストレート
						GameObject obj = ObjectPoolManager.Instance.GetPoolObject( item.ObjectName );
						Vector3 itemPos = startPos;
						itemPos.x += pattern.m_posDiff.x*j;
						// The first string is the top row: with 8 rows, row 0 sits 280 above the
						// anchor and the last row sits on it.
						itemPos.y += pattern.m_posDiff.y*(pattern.m_itemPattern.Count-i-1);
						// Each placed item gets its own small z step, and later items go further
						// negative.
						itemPos.z = -itemNo*0.001f;
						obj.transform.localPosition = itemPos;
						MovingObject moving = obj.GetComponent<MovingObject>();
						moving.MovingType = Const.MovingType.kStraight;
						moving.Speed = (Vector2)( new Vector3( 0, kBonusItemSpeedY, 0 ) );
					}
				}
			}
			m_patternIndex++;
			if ( m_patternIndex >= m_patternList.Count ){
				m_patternIndex = 0;
			}
			// The next formation follows 0.8 seconds later.
			m_createBonusItemTime = Time.time+kCreateBonusItemInterval;
		}
	}
	
	// 敵作成
	public override bool IsCreateEnemy()
	{
		// Bonus mode never spawns enemies.
		return false;
	}
}
