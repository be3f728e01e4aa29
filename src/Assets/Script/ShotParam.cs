/*
 * Serializable settings classes for shots: ShotParam describes one projectile, and ShotTypeParam
 * groups several of them with a delay between shots.
 */
using System;
using UnityEngine;

[Serializable]
public class ShotParam
{
	public GameObject prefab;
	public Vector3 speed;
	public Const.ShotType shotType;
	public float damageScale = 1.0f;

	public ShotParam() {
	}
}

[Serializable]
public class ShotTypeParam
{
	public ShotParam[] shotParam;
	public float shotTimeDelay = 0.08f;

	int damageMin;
	int damageAddByLevel;
	
	public ShotTypeParam() {
	}
}
