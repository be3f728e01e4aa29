/*
 * Moves a sprite each frame according to its movement type: a fixed velocity, a velocity scaled by
 * scene speed, a gravity arc with spin, or no motion. A magnet pull toward the player can be added
 * on top. Horizontal speed flips at the side edges, and the object is pooled or deactivated once
 * it falls off the bottom. Subclasses set magnetism, spin, pooling and size through the protected
 * members.
 */
using UnityEngine;


public class MovingObject : MonoBehaviour {
	/// <summary>
	/// Holds a Const.MovingType stored as an int.
	/// </summary>
	private int m_movingType;
	/// <summary>
	/// Margin added to the x edge test, so the object's edge, not its centre, triggers the bounce.
	/// </summary>
	private int m_sizeCorrection;

	protected float m_magnetPower = 0.0f;	// プレイヤーに吸い寄せられる力 0.0f以上にすると吸い寄せられる
	protected bool m_magnetism = false;		// プレイヤ-に引き寄せられるフラグ
	protected bool m_magnetRangeIn = false;	// プレイヤーの磁力の影響を受ける位置に居るかのフラグ
	protected bool m_loadOnObjectPool = false;
	protected float m_rotationForce = 0.0f;

	//------------------------------------------------
	//D&D対応variables
	//------------------------------------------------
	[SerializeField]
	private Const.MovingType m_defaultMovingType = Const.MovingType.kStop;
	[SerializeField]
	private Vector2 m_initialSpeed = new Vector2(0.0f, 0.0f);
	[SerializeField]
	protected bool m_rotation = true;


	//------------------------------------------------
	//speed and gravity variables
	//------------------------------------------------
	private Vector2 m_speed = new Vector2(0.0f, 0.0f);
	private float m_gravity = -981.0f; // 重力加速度


	//------------------------------------
	// setter And getter
	//------------------------------------
	public Const.MovingType MovingType {
		get { return (Const.MovingType)m_movingType; }
		set { m_movingType = (int)value; }
	}

	public Vector2 Speed {
		get { return m_speed; }
		set { m_speed = value; }
	}

	protected float Gravity {
		get { return m_gravity; }
		set { m_gravity = value; }
	}


	protected int SizeCorrection {
		get { return m_sizeCorrection;}
		set { m_sizeCorrection = value;}
	}

	//-----------------------------------------------
	//          自分専用関数
	//-----------------------------------------------
	public virtual void OnEnable () {
		//初期値設定
		m_movingType = (int)m_defaultMovingType;
		// Pooled objects restart from the inspector's type and speed each time they are enabled.
		m_speed = m_initialSpeed;
		transform.localRotation = Quaternion.identity;
	}



	public virtual void Update () {

		if (GameGlobalManager.Instance.GameScene == null) {
			return;
		}

		float moveX = 0.0f;
		float moveY = 0.0f;

		switch((Const.MovingType)m_movingType) {
		case Const.MovingType.kZigzag:
			//ジグザズに移動する動き、bullet用。
			moveX = Time.deltaTime * m_speed.x;
			// In zigzag mode a positive y speed moves the object down.
			moveY = Time.deltaTime * -m_speed.y;
			break;

		case Const.MovingType.kStraight:
			moveX = m_speed.x * Time.deltaTime;
			moveY = m_speed.y * Time.deltaTime;
			if ( GameGlobalManager.Instance.GameScene ) {
				if (( ! m_magnetism ) || ( ! m_magnetRangeIn ) ) {	// 磁石スキルでプレイヤーに引き寄せられている場合は移動量の補正はしない
					moveX *= GameGlobalManager.Instance.GameScene.GetCurrentSpeed();
					moveY *= GameGlobalManager.Instance.GameScene.GetCurrentSpeed();
					moveX *= GameGlobalManager.Instance.GameScene.SpeedTemporary;
					moveY *= GameGlobalManager.Instance.GameScene.SpeedTemporary;
				}
			}
			break;

		case Const.MovingType.kDrop:
			//放物線
			// y * time + 0.5 * a * t^2

			m_speed.y += m_gravity * Time.deltaTime;
			moveX = m_speed.x * Time.deltaTime;
			moveY = m_speed.y * Time.deltaTime;

			// Spins m_rotationForce degrees per second around z.
			transform.rotation *= Quaternion.Euler( new Vector3( 0.0f, 0.0f, m_rotationForce * Time.deltaTime ) );
			break;

		case Const.MovingType.kStop:
			moveX = 0.0f;
			moveY = 0.0f;
			break;

		case Const.MovingType.kCustom:
			moveX = m_speed.x * Time.deltaTime;
			moveY = m_speed.y * Time.deltaTime;
			break;
		case Const.MovingType.kHeli:
			break;

		default:
			break;
		}


		// The pull adds m_magnetPower units per second in the direction of the player, on top of
		// any motion from the movement type.
		if (m_magnetism && m_magnetRangeIn) {
			Player player = GameGlobalManager.Instance.Player;
			if (player && player.gameObject.activeSelf && GameGlobalManager.Instance.GameScene.IsPlaying) {
				Vector3 dir = ( player.myTransform.position - this.transform.position ).normalized;
				moveX += dir.x * m_magnetPower * Time.deltaTime;
				moveY += dir.y * m_magnetPower * Time.deltaTime;
				// Below y −380, vertical motion comes from the pull alone, and the stored y speed
				// is set to 100.
				if( this.transform.localPosition.y < -380 ) {
					m_speed.y = 100.0f;
					moveY = dir.y * m_magnetPower * Time.deltaTime;
				}
			}
		}

		if( GameGlobalManager.Instance.SimulatePlay ) {
			// Simulated play moves objects five times as far each frame.
			moveX *= 5.0f;
			moveY *= 5.0f;
		}

		transform.Translate(moveX, moveY, 0.0f, Space.World);//上記のmovingtypeの設定によって移動量を使いわける。

		Vector3 pos = transform.position;
		// Flips only when moving outward, so an object still past the edge after a flip is not
		// flipped back. Example: x 235 with a margin of 10 and positive speed gives 245 > 240, so
		// speed.x turns negative.
		if ((pos.x + m_sizeCorrection > 240.0f && m_speed.x > 0.0f) || (pos.x - m_sizeCorrection < -240.0f && m_speed.x < 0.0f)) {
			if (m_movingType == (int)Const.MovingType.kZigzag) {
				m_speed.x *= -1.0f;
			} else {
				m_speed.x = -m_speed.x;
			}
		}

		if (transform.localPosition.y < -580.0f) {
			DestroyObject();
		}
	}

	//-------------------------------------
	// 削除判定
	//-------------------------------------
	protected virtual void DestroyObject() {
		// Pooled objects go back to the pool; others are only deactivated.
		if( m_loadOnObjectPool ) {
			ObjectPoolManager.Instance.ReturnPoolObject( gameObject );
		} else {
			gameObject.SetActive( false );
		}
	}

	public void SetSpeed( float speedX, float speedY ) {
		m_speed.x = speedX;
		m_speed.y = speedY;
	}

	public void SetAdditionalSpeed( float additionalSpeedX, float additionalSpeedY ) {
		m_speed.x += additionalSpeedX;
		m_speed.y += additionalSpeedY;
	}
}
