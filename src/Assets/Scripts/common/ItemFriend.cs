/*
 * Friend pickup that carries a friend's user key, a borrowed Character parented under it, and an
 * icon sprite. SetParam attaches the character and queues the icon, which Update applies on the
 * next frame. On collection or DestroyObject, the character is deactivated and moved back under
 * its previous parent. If the item is disabled while still holding it, the character object is
 * destroyed instead. The item falls with gravity -500 and sits at a fixed depth.
 */
using UnityEngine;

public class ItemFriend : Item {
	#region Define
	private const float kHelpIconBlinkTime = 0.1f;	// HELPアイコンの点滅時間
	#endregion
	
	#region private property
	private string m_friendUserKey;
	private string m_friendName;
	#endregion

	#region public property
	public SpriteRenderer m_friendIconSpriteRenderer;
	private Sprite m_friendIconSprite;
	public GameObject m_helpIcon01;
	public GameObject m_helpIcon02;
	
	private Character m_character;
	private Transform m_characterTransform;
	private Transform m_characterPreParent;
	#endregion

	#region property
	public string FriendUserKey {
		get { return m_friendUserKey; }
		set { m_friendUserKey = value; }
	}
	
	public string FriendName {
		get { return m_friendName; }
		set { m_friendName = value; }
	}
	#endregion

	#region protected method
	private void Awake() {
		// Caches the transform that Start uses to set depth.
		myTransform = transform;
	}

	public override void Start () {
		base.Start();
		Vector3 pos = transform.localPosition;
		// Overrides the depth chosen by base Start with a fixed value beyond its -400 to -499
		// range.
		pos.z = -700; // Zがカメラなので、奥のItemから見えなくしていく
		myTransform.localPosition = pos;
	}

	public override void OnEnable() {
		base.OnEnable();
		Gravity = -500f;
		// Reset each time the object is enabled, so a pooled item starts with both help icons
		// hidden.
		m_helpIcon01.SetActive(false);
		m_helpIcon02.SetActive(false);
	}

	private void OnDisable() {
		if (m_character) {
			// A character still attached at disable time is destroyed rather than returned.
			Destroy(m_character.gameObject);
			m_character = null;
		}
	}
	
	public override void Update() {
		base.Update();
		if (m_friendIconSprite) {
			m_friendIconSpriteRenderer.sprite = m_friendIconSprite;
			m_friendIconSprite = null;
		}
	}
	
	public override void Affect(Player player) {
		ReleaseCharacter();
		GameGlobalManager.Instance.GameScene.EatFriend(m_friendUserKey);
	}

	private void InitCharacter(Character character) {
		if (m_character != null) {
			// Releases any earlier character first, so it goes back under its own saved parent
			// before this one is taken.
			ReleaseCharacter();
		}
		m_character = character;
		m_characterTransform = character.transform;
		m_characterPreParent = character.transform.parent;
		m_characterTransform.parent = transform;
		// Placed 10 units further along -Z than the item, with unit scale and no rotation.
		m_characterTransform.localPosition = new Vector3(0f, 0f, -10f);
		m_characterTransform.localScale = Vector3.one;
		m_characterTransform.localRotation = Quaternion.identity;
		m_character.gameObject.SetActive(true);
	}

	private void ReleaseCharacter() {
		if (m_character != null) {
			m_character.gameObject.SetActive(false);
			// Restores the parent saved in InitCharacter, handing the character back to where it
			// came from.
			m_character.transform.parent = m_characterPreParent;
			m_character = null;
		}
	}

	public void SetParam(Character character, Sprite friendIconSprite) {
		InitCharacter(character);
		// Relies on InitCharacter having just set m_character, so character must not be null.
		m_character.SetStatus(Character.Status.kPlay);
		m_friendIconSprite = friendIconSprite;
	}

	protected override void DestroyObject() {
		base.DestroyObject();
		ReleaseCharacter();
	}

	public override void Init () {
		GuideManager.Instance.AddGuideEvent(GuideManager.GuideEvent.kCreateItemFriend);
	}
	#endregion
}
