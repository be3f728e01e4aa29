/*
 * Plain data: the friend's key and name, character and cape ids, levels, HP, damage, icon, and the
 * IsNPC and Rescued flags.
 */
using UnityEngine;

// 이번 게임에서 구출할 친구 한 명
public class GameFriendInfo
{
	public string FriendUserKey = string.Empty;
	public string FriendName = string.Empty;

	public int CharacterId = 1;
	public int CharacterLevel = 1;
	public int AttackLevel = 1;
	public int CapeId = -1;
	public int HP;
	public int Damage;

	public Character Character;
	public Sprite IconSprite;

	public bool IsNPC;
	public bool Rescued;
}
