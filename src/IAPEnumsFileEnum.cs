/// <summary>
/// Config file names for in-app purchase data; one member, IAP.
/// </summary>
public enum IAPEnumsFileEnum
{
	IAP,
}
