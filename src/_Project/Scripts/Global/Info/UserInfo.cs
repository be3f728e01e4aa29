/// <summary>
/// Holds one user's profile (key, nickname, picture address, level, rank points, equipped
/// character, pet and cape ids) with a friend status and a sent-request flag. It has no logic
/// beyond getting and setting values.
/// </summary>
public class UserInfo
{
	/// <summary>
	/// The strings start empty, not null.
	/// </summary>
	string m_userkey = string.Empty;
	string m_nickname = string.Empty;
	string m_profileURL = string.Empty;

	int m_level;
	int m_rankGamePoint;

	int m_characterId;
	int m_petId;
	int m_capeId;

	/// <summary>
	/// A new user starts as kNoneFriend until Status is set.
	/// </summary>
	FriendStatus m_status = FriendStatus.kNoneFriend;
	bool m_requestFriendAlready;

	public string Userkey
	{
		get { return m_userkey; }
		set { m_userkey = value; }
	}

	public string Nickname
	{
		get { return m_nickname; }
		set { m_nickname = value; }
	}

	public string Name
	{
		// Name is read-only and returns the nickname, so setting Nickname changes both.
		get { return m_nickname; }
	}

	// 서버에서 사용자를 찾는 코드
	public string InviteCode
	{
		// This returns the same value as Userkey.
		get { return m_userkey; }
	}

	public string ProfileURL
	{
		get { return m_profileURL; }
		set { m_profileURL = value; }
	}

	public int Level
	{
		get { return m_level; }
		set { m_level = value; }
	}

	public int RankGamePoint
	{
		get { return m_rankGamePoint; }
		set { m_rankGamePoint = value; }
	}

	public int CharacterId
	{
		get { return m_characterId; }
		set { m_characterId = value; }
	}

	public int PetId
	{
		get { return m_petId; }
		set { m_petId = value; }
	}

	public int CapeId
	{
		get { return m_capeId; }
		set { m_capeId = value; }
	}

	public FriendStatus Status
	{
		get { return m_status; }
		set { m_status = value; }
	}

	// 친구 요청을 이미 보냄
	public bool RequestFriendAlready
	{
		get { return m_requestFriendAlready; }
		set { m_requestFriendAlready = value; }
	}
}
