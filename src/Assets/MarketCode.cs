// Store the build is made for ( NetworkManager.Market, "market" field of the requests )
public enum MarketCode
{
	GOOGLE = 1,
	APPLE = 2,
	NAVER = 3,
	TSTORE = 4,
}
