// 서버의 isfriend 값
public enum FriendStatus
{
	kNoneFriend = 0,
	kFriend = 1,
	kRequestFriend = 2,
	kGuestFriend = 3,
	kDeleteFriend = 4,
}
