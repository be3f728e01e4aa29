/*
 * Plays the game's sound effects. Each PlaySound method fires its clip once with
 * AudioSource.PlayClipAtPoint at the world origin, at the event volume from OptionInfo times a
 * fixed per-clip factor. The looping wave sound uses the AudioSource on this GameObject instead.
 * The first SoundManager to wake becomes Instance.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour {
	public AudioClip m_clipEnemyHit;
	public AudioClip m_clipEnemyBoom;
	public AudioClip m_clipEnemyBoom2;
	public AudioClip m_clipGold;
	public AudioClip m_clipFruit;
	public AudioClip m_clipPoint;
    public AudioClip m_clipDamaged;
	public AudioClip m_clipBye;
	public AudioClip m_clipSpecialItem;
	public AudioClip m_clipFriend;
	public AudioClip m_clipFever;
	public AudioClip m_clipCry;
	public AudioClip m_clipSkill;
	public AudioClip m_clipPunch;
	public AudioClip m_clipBomb;
	public AudioClip m_clipFireCracker;
	public AudioClip m_clipMissile;
	public AudioClip m_clipCloud;
	public AudioClip m_clipPong;
	public AudioClip m_clipPunchBell;
	public AudioClip m_clipShield;
	public AudioClip m_clipAlchemy;
	public AudioClip m_clipWaveStart;
	public AudioClip m_clipBtnDefault;
	public AudioClip m_clipUIRewardPopup;
	public AudioClip m_clipUIPetEgg;

	public static SoundManager Instance = null;

	/// <summary>
	/// Time of the last point sound, used to throttle PlaySoundPoint; it starts at 0.
	/// </summary>
	private float m_lastPointSoundTime;

	/// <summary>
	/// Read on every play, so a change to the option volume applies to the next sound.
	/// </summary>
	private float Volume { get { return OptionInfo.Instance.EventVolume; } }
	
	private void Awake() {
        // A later SoundManager leaves Instance on the first one, though it still overwrites the
        // default button clip below.
        if (Instance == null) {
            Instance = this;
        }

        // Sets the default clip that UIButtonMessage uses for button clicks.
        UIButtonMessage.audioClipDefault = m_clipBtnDefault;
	}

	private void OnDestory() {
		if (Instance == this) {
			Instance = null;
		}
	}

	private void Start() {
	}

	public void PlaySoundHit() {
		AudioSource.PlayClipAtPoint(m_clipEnemyHit, Vector3.zero, Volume * 1.0f);
	}

	public void PlaySoundBoom() {
		AudioSource.PlayClipAtPoint(m_clipEnemyBoom, Vector3.zero, Volume * 1.0f);
	}	
	
	public void PlaySoundBoom2() {
		AudioSource.PlayClipAtPoint(m_clipEnemyBoom2, Vector3.zero, Volume * 1.0f);
	}

	public void PlaySoundGold() {
		AudioSource.PlayClipAtPoint(m_clipGold, Vector3.zero, Volume * 0.8f);
	}
	
	public void PlaySoundFruit() {
		AudioSource.PlayClipAtPoint(m_clipFruit, Vector3.zero, Volume * 0.8f);
	}

	public void PlaySoundPoint() {
		// Drops point sounds that come closer than 0.03 s apart: a sound at 1.00 plays, one at
		// 1.02 is skipped and one at 1.04 plays. Since the timestamp starts at 0, calls in the
		// first 0.03 s of play are skipped too.
		if (Time.time - m_lastPointSoundTime < 0.03f) {
			return;
		}
		AudioSource.PlayClipAtPoint(m_clipPoint, Vector3.zero, Volume * 0.6f);
		m_lastPointSoundTime = Time.time;
	}

	public void PlaySoundFever() {
		AudioSource.PlayClipAtPoint(m_clipFever, Vector3.zero, Volume * 0.5f);
	}

	public void PlaySoundDamaged() {
		AudioSource.PlayClipAtPoint(m_clipDamaged, Vector3.zero, Volume * 1.0f);
	}

	public void PlaySoundBye() {
		AudioSource.PlayClipAtPoint(m_clipBye, Vector3.zero, Volume * 0.8f);
	}
	
	public void PlaySoundFriend() {
		AudioSource.PlayClipAtPoint(m_clipFriend, Vector3.zero, Volume * 1.0f);
	}

	public void PlaySoundSpecialItem() {
		AudioSource.PlayClipAtPoint(m_clipSpecialItem, Vector3.zero, Volume * 0.8f);
	}

	public void PlaySoundCry() {
		AudioSource.PlayClipAtPoint(m_clipCry, Vector3.zero, Volume * 0.8f);
	}
	
	public void PlaySoundSkill() {
		AudioSource.PlayClipAtPoint(m_clipSkill, Vector3.zero, Volume * 1.0f);
	}
	
	public void PlaySoundPunch() {
		AudioSource.PlayClipAtPoint(m_clipPunch, Vector3.zero, Volume * 0.7f);
	}
	
	public void PlaySoundBomb() {
		AudioSource.PlayClipAtPoint(m_clipBomb, Vector3.zero, Volume * 1.0f);
	}
	
	public void PlaySoundFireCracker() {
		AudioSource.PlayClipAtPoint(m_clipFireCracker, Vector3.zero, Volume * 1.0f);
	}
	
	public void PlaySoundMissile() {
		AudioSource.PlayClipAtPoint(m_clipMissile, Vector3.zero, Volume * 0.8f);
	}
	
	public void PlaySoundCloud() {
		AudioSource.PlayClipAtPoint(m_clipCloud, Vector3.zero, Volume * 0.4f);
	}
	
	public void PlaySoundPong() {
		AudioSource.PlayClipAtPoint(m_clipPong, Vector3.zero, Volume * 1.0f);
	}
	
	public void PlaySoundPunchBell() {
		AudioSource.PlayClipAtPoint(m_clipPunchBell, Vector3.zero, Volume * 0.6f);
	}

	
	public void PlaySoundRewardPopup() {
		AudioSource.PlayClipAtPoint(m_clipUIRewardPopup, Vector3.zero, Volume * 1.0f);
	}

	public void PlaySoundPetEgg() {
		AudioSource.PlayClipAtPoint(m_clipUIPetEgg, Vector3.zero, Volume * 1.0f);
	}
	
	public void PlaySoundShield() {
		AudioSource.PlayClipAtPoint(m_clipShield, Vector3.zero, Volume * 1.0f);
	}
	
	public void PlaySoundWaveStart() {
		AudioSource.PlayClipAtPoint(m_clipWaveStart, Vector3.zero, Volume * 1.0f);
	}
	
	public void PlaySoundWaveIng() {
		// Uses this GameObject's own AudioSource through the audio property, so one must be
		// attached; its volume is reapplied from the option each time the sound starts.
		audio.volume = Volume * 0.6f;
		audio.Play();
	}
	
	public void StopSoundWave() {
		// Stops that same AudioSource.
		audio.Stop();
	}

	public void PlaySoundAlchemy() {
		AudioSource.PlayClipAtPoint(m_clipAlchemy, Vector3.zero, Volume * 1.0f);
	}
}
