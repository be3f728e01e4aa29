// Result codes of the game server ( see ResponseCode )
public class ErrorDef
{
	public enum Code
	{
		kSuccess = ResponseCode.Success,
		kNotSuchData = ResponseCode.InvalidID,
		kRequireAppUpdate = ResponseCode.BVersionChanged,
		kBlockedUser = ResponseCode.BlockedUser,
		kNicknameDuplicated = ResponseCode.DuplicationNickname,
		kNicknameCheck = ResponseCode.BadNickname,
	}
}
