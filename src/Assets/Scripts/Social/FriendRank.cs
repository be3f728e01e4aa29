/// <summary>
/// Holds a friend together with a rank and a favorite flag, fixed in the constructor and exposed
/// through getter-only properties.
/// </summary>
public class FriendRank
{
	private int m_rank;
	private bool m_favorite;
	private UserFriend m_userFriend;

	public FriendRank(int rank, bool favorite, UserFriend userFriend)
	{
		m_rank = rank;
		m_favorite = favorite;
		m_userFriend = userFriend;
	}
	
	public int Rank
	{
		get {
			return m_rank;
		}
	}

	public bool favorite
	{
		get {
			return m_favorite;
		}
	}
	
	public UserFriend UserFriend
	{
		get {
			return m_userFriend;
		}
	}
}
