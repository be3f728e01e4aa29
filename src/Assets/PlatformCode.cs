// Platform of the notices and of "device_type" ( 0 : every platform )
public enum PlatformCode
{
	kAll = 0,
	kGoogle = 1,
	kApple = 2,
	kTStore = 3,
	kNaver = 4,
}
