/*
 * Singleton that reports connectivity from TimeManager and tracks the connection type from Unity's
 * internet reachability. It raises ConnectTypeChange only when the type differs from the last
 * recorded one.
 */
using QuabeRex;

public class NetworkStatus : QuabeRex.Singleton<NetworkStatus>
{
	public static string ConnectivityChange = "NetworkStatusConnectivityChange";
	public static string ConnectTypeChange = "NetworkStatusConnectTypeChange";
	
	public bool IsConnectivity
	{
		get
		{
			return TimeManager.Instance.IsConnectActive;
		}
	}
	
	public bool IsConnectivityWithFailedNotice()
	{
		if(IsConnectivity) return true;
		// Callers get false after the disconnection popup has been shown.
		PopupPanelManager.Current.ShowNetworkDisconnectivityBox();
		return false;
	}
	
	private NetworkStatusConnectType _currNetConnType = NetworkStatusConnectType.Unknow;
	public NetworkStatusConnectType ConnectType
	{
		get
		{
			return _currNetConnType;
		}
	}
	
	public void UpdateConnectType()
    {
		// NotReachable falls through as Unknow.
		NetworkStatusConnectType currNetConnType = NetworkStatusConnectType.Unknow;
		if (UnityEngine.Application.internetReachability == UnityEngine.NetworkReachability.ReachableViaLocalAreaNetwork)
		{
			currNetConnType = NetworkStatusConnectType.Wifi;
		}
		else if (UnityEngine.Application.internetReachability == UnityEngine.NetworkReachability.ReachableViaCarrierDataNetwork)
		{
			currNetConnType = NetworkStatusConnectType.CarrierData;
		}
		
		// The stored type starts as Unknow, so calling this with no reachability raises no event.
		if (currNetConnType != _currNetConnType)
		{
			_currNetConnType = currNetConnType;
			EventManager.ExecuteEvent(ConnectTypeChange);
		}
	}

}
