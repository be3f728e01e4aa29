/*
 * Runs a rush variant of the normal mode as a small state machine. After a notice phase the player
 * plays until a friend is reached. The scene then switches to bonus mode, and when it returns to
 * the default mode the game ends as a success. Enemy creation and distance progress run only in
 * the play state.
 */
using System.Collections;
using UnityEngine;

public class ModeStrategyRushMode : ModeStrategyNormal {
	private enum Status {
		kInvalid = 0,
		kNotice,
		kPlay,
		kBonus,
		kSuccess,
		kFail,
	}
	private Status m_step;
	private Player m_player;

	const float kMoveLeftX = -100;
	const float kMoveRightX = 100;

	private void OnEnable() {
		// Reset on each enable, so SetMode starts the rush coroutine only once per activation.
		m_step = Status.kInvalid;
	}

	public override void SetMode( Player player ) {
		base.SetMode( player );

		m_player = player;
		if( m_step == Status.kInvalid ) {
			SetStatus( Status.kNotice );
			StartCoroutine( "UpdateRushMode" );
		}
	}

	public override bool IsCreateEnemy() {
		if( m_step != Status.kPlay ) {
			return( false );
		}
		return( base.IsCreateEnemy() );
	}
	public override float GetDistanceSpeed() {
		if( m_step != Status.kPlay ) {
			return( 0 );
		}
		return( base.GetDistanceSpeed() );
	}

	public override void UpdateMode() {
		base.UpdateMode();

		// While playing, a guide event is raised on every frame in which the player's HP is below
		// kMoveRightX (100).
		if( m_step == Status.kPlay && m_player.HP < kMoveRightX ) {
			GuideManager.Instance.AddGuideEvent( GuideManager.GuideEvent.kEmptyHPAndAddHP );
		}
	}

	private IEnumerator UpdateRushMode() {
		// HP does not drain during the opening pause and the friend tween, about 3 seconds in all.
		m_player.SetNoHpConsumption( true );

		yield return new WaitForSeconds( 1.0f );

		GameFriendInfo gameFriendInfo = GameFriendsInfo.Instance.GetFriendInfo( RushModeInfo.Instance.FriendUserKey );

		GameGlobalManager.Instance.GameScene.ShowFindFriendBoxTween( gameFriendInfo );
		yield return new WaitForSeconds( 2.0f );

		m_player.SetNoHpConsumption( false );

		SetStatus( Status.kPlay );
		while( true ) {
			if (m_player.HasFriend()) {
				SetStatus( Status.kBonus );
				break;
			}
			yield return( null );
		}

		// Bonus mode is entered with HP drain turned off. The loop below then waits until the
		// scene reports the default mode again.
		if( m_step == Status.kBonus ) {
			m_player.SetNoHpConsumption( true );
			yield return new WaitForSeconds( 2.0f );

			GameGlobalManager.Instance.GameScene.SetMode( Const.ModeType.kBonus );
		}
		while( m_step == Status.kBonus ) {
			if( GameGlobalManager.Instance.GameScene.IsDefaultMode() ) {
				SetStatus( Status.kSuccess );
				break;
			}
			yield return( null );
		}
		if( m_step == Status.kSuccess ) {
			GameGlobalManager.Instance.GameScene.ShowEscapeFriendTween( gameFriendInfo );
			yield return new WaitForSeconds( 2.0f );

			GameScene gameScene = SceneManager.Instance.GetGameScene();
			gameScene.SetGameEnd();
		}
	}

	private void SetStatus( Status status ) {
		m_step = status;
	}
}
