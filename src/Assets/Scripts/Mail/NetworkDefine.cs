// Result codes of the game server ( see ResponseCode )
public class NetworkDefine
{
	public enum ResultCode
	{
		kSuccess = ResponseCode.Success,
		F00037 = ResponseCode.PetFullAtPetEgg,
	}
}
