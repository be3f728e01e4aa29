/*
 * Shakes the object sideways by stepping through one of three offset tables, one entry every 0.02
 * s. SetTweenSimple picks the table and stores a scaled copy of it. Each table's offsets sum to
 * zero, so the object ends where it started. While a shake is running, further requests are
 * ignored.
 */
using UnityEngine;

public class TweenSimple : MonoBehaviour {

	private int m_zigzagCount;
	private int m_zigzagIndex;
	private Vector3[] m_zigzagPosition;
	/// <summary>
	/// Starts at 0 and is not reset between shakes, so the first step of a new shake runs on the
	/// next Update.
	/// </summary>
	private float m_nextTweentime;
	
	readonly Vector3[] kZigzagPosition_1 =
	{
		new Vector3 ( 1.6f, 0.0f,    0.0f),
		new Vector3 (-3.2f, 0.0f,    0.0f),
		new Vector3 ( 3.2f, 0.0f,    0.0f),
		new Vector3 (-3.2f, 0.0f,    0.0f),
		new Vector3 ( 2.6f, 0.0f,    0.0f),
		new Vector3 (-2.0f, 0.0f,    0.0f),
		new Vector3 ( 2.0f, 0.0f,    0.0f),		
		new Vector3 (-2.0f, 0.0f,    0.0f),		
		new Vector3 ( 1.4f, 0.0f,    0.0f),		
		new Vector3 (-0.8f, 0.0f,    0.0f),		
		new Vector3 ( 0.8f, 0.0f,    0.0f),		
		new Vector3 (-0.8f, 0.0f,    0.0f),
		new Vector3 ( 0.4f, 0.0f,    0.0f),
	};

	readonly Vector3[] kZigzagPosition_2 =
	{
		new Vector3 ( 1.0f, 0.0f,    0.0f),
		new Vector3 (-2.0f, 0.0f,    0.0f),
		new Vector3 ( 1.5f, 0.0f,    0.0f),
		new Vector3 (-1.0f, 0.0f,    0.0f),
		new Vector3 ( 0.5f, 0.0f,    0.0f),
	};

	readonly Vector3[] kZigzagPosition_3 =
	{
		new Vector3 ( 5.0f, 0.0f,    0.0f),
		new Vector3 (-10.0f, 0.0f,   0.0f),
		new Vector3 ( 10.0f, 0.0f,   0.0f),
		new Vector3 (-10.0f, 0.0f,   0.0f),
		new Vector3 ( 8.0f, 0.0f,   0.0f),
		new Vector3 (-6.0f, 0.0f,   0.0f),
		new Vector3 ( 6.0f, 0.0f,   0.0f),		
		new Vector3 (-6.0f, 0.0f,   0.0f),		
		new Vector3 ( 5.0f, 0.0f,    0.0f),		
		new Vector3 (-4.0f, 0.0f,    0.0f),		
		new Vector3 ( 4.0f, 0.0f,    0.0f),		
		new Vector3 (-4.0f, 0.0f,    0.0f),
		new Vector3 ( 2.0f, 0.0f,    0.0f),
	};

	void Start () {
	
	}

	void Awake () {
		m_zigzagCount = 0;
		m_zigzagIndex = 0;
	}
	
	void Update () {
		// Once every step has been applied, the else branch zeroes the count, which lets
		// SetTweenSimple accept a new shake.
		if (m_zigzagIndex < m_zigzagCount) {
			if (Time.time > m_nextTweentime) {
				this.transform.Translate (m_zigzagPosition [m_zigzagIndex]);

				m_zigzagIndex++;
				m_nextTweentime = Time.time + 0.02f;
			}
		} else {
			m_zigzagCount = 0;
			m_zigzagIndex = 0;
		}
	}

	public void SetTweenSimple(float scale, int count)
	{
		if (m_zigzagCount > 0) {
			return;
		}

		Vector3[] zigzag = null;
		switch (count) {
		case 1:
			zigzag = kZigzagPosition_1;
			break;
		case 2:
			zigzag = kZigzagPosition_2;
			break;
		case 3:
			zigzag = kZigzagPosition_3;
			break;
		// Counts other than 1, 2 and 3 leave the object untouched.
		default:
			return;
		}

		m_zigzagPosition = null;
		m_zigzagPosition = new Vector3[zigzag.Length];
		for (int i = 0; i < zigzag.Length; ++i) {
			// Scale multiplies each offset. For example, scale 0.5 with table 1 makes the first
			// step 0.8.
			m_zigzagPosition[i] = zigzag[i] * scale;
		}
		m_zigzagCount = zigzag.Length;
		m_zigzagIndex = 0;
	}
}
