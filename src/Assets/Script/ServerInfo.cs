// Server the billing service reports the purchases to
public class ServerInfo
{
	public override string ToString()
	{
		return NetworkManager.Instance.BillingURL;
	}
}
