/// <summary>
/// Network connection kinds with explicit codes: Wifi is 1, CarrierData is 2 and Unknow is 9.
/// </summary>
public enum NetworkStatusConnectType
{
	Wifi = 1,
	CarrierData = 2,
	Unknow = 9
}
