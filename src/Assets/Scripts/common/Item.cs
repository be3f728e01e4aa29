/*
 * Base for collectable items built on MovingObject. Start turns on magnetism with power 2400,
 * picks a random spin force when rotation is enabled, and gives each item its own depth. Trigger
 * contacts set m_magnetRangeIn and call the OnMagnetRange hook for magnet ranges, and pass the
 * item to Player.CollideItem on contact with the player. Subclasses override Affect and Init for
 * their effect. A sprite passed to InitSprite is applied on the next Update rather than at once.
 */
using UnityEngine;

public class Item : MovingObject {
	#region Define
	private const int kPositionMax = 100;
	#endregion

	#region private property
	[SerializeField] private string m_name;
	[SerializeField] protected Const.GameItemCategory m_category;
	private SpriteRenderer m_spriteRenderer;
	private Sprite m_itemSprite;
	protected Transform myTransform;
	/// <summary>
	/// Static, so every item shares this counter. Each Start uses it, then adds 3 and wraps at 100,
	/// giving depths from -400 to -499.
	/// </summary>
	private static int m_positionZ = 0;
	#endregion

	#region public property
	public string Name {
		get { return m_name; }
		set { m_name = value; }
	}

	//カテゴリによって当たった時に行う処理が変わる
	public Const.GameItemCategory Category {
		get { return m_category; }
		set { m_category = value; }
	}
	#endregion

	#region protected method
    private void Awake() {
		myTransform = transform;
	}
	
	// Virtual method
	public virtual void Start () {
		m_magnetism = true;
		m_magnetPower = 2400;
		m_loadOnObjectPool = true;
		m_spriteRenderer = GetComponent<SpriteRenderer>();
		if (m_rotation) {
			m_rotationForce = Random.Range(-200f, 200f);
		}

		// Zがカメラなので、奥のItemから見えなくしていく
		Vector3 pos = transform.localPosition;
		// For example, the third item started after a wrap gets z = -400 - 6 = -406.
		pos.z = -400 - m_positionZ;
		myTransform.localPosition = pos;
		m_positionZ += 3;
		if (m_positionZ >= kPositionMax) {
			m_positionZ = 0;
		}
	}

	// Virtual method
	public override void Update() {
		base.Update();
		// The deferred sprite is cleared after use so it is assigned only once.
		if (m_itemSprite) {
			m_spriteRenderer.sprite = m_itemSprite;
			m_itemSprite = null;
		}
		// Outside active play the magnet flag is cleared every frame, so range contacts made
		// earlier do not carry over.
		if (GameGlobalManager.Instance.GameScene == null || !GameGlobalManager.Instance.GameScene.IsPlaying) {
			m_magnetRangeIn = false;
		}
	}
	
	public virtual void Init () {
	}

	public virtual void OnMagnetRange() {
	}

	public void InitSprite(Sprite itemSprite) {
		m_itemSprite = itemSprite;
	}

	public override void OnEnable () {
		base.OnEnable();
		m_magnetRangeIn = false;
	}

	// Virtual method
	public virtual void Affect(Player player) {
	}

	private void OnTriggerEnter2D(Collider2D other) {
		if(other && other.tag == "MagnetRange") {
			m_magnetRangeIn = true;
			OnMagnetRange();
		} else if (other && other.tag == "GoldMagnetRange") {
			// The gold magnet range affects only items in the gold category.
			if (Category == Const.GameItemCategory.kGold) {
				m_magnetRangeIn = true;
				OnMagnetRange();
			}
		} else if (other && other.tag == "Player") {
			GameGlobalManager.Instance.Player.CollideItem(this);
		}
	}
	#endregion
}
