/*
 * Map button that stays visible while missing asset bundles are still downloading, and that shows
 * the network connection state. Awake subscribes to the download start, stop, failure and
 * completion events, and OnDestroy unsubscribes with the same names and handlers. Every handler
 * ignores its argument and reruns UpdateView.
 */
using UnityEngine;

using QuabeRex;
using QuabeRex.Actions;

public class HopUIDownloadStatusBoxEntry : MapButtonEntry {

	public GameObject connectStatus;
	public GameObject disconnectStatus;

	protected override void Awake ()
	{
		base.Awake ();
		EventManager.RegisterEvent<bool> ("AssetBundleManager.DownloadMissingAssetsStart", OnStart);
		EventManager.RegisterEvent<bool>("AssetBundleManager.DownloadMissingAssetsStopped", OnStop);
		EventManager.RegisterEvent<AssetDownloader.ErrorType>("AssetBundleManager.DownloadMissingAssetsFailed", OnFailed);
		EventManager.RegisterEvent<bool>("AssetBundleManager.DownloadMissingAssetsComplete", OnComplete);
		UpdateView ();
	}

	public override void OnClick ()
	{
		// Once downloads are complete, a click hides the button instead of opening the download
		// box.
		if (!Singleton<AssetBundleManager>.Instance.IsMissingAssetsDownloadComplete ())
		{
			base.OnClick ();
			PopupPanelManager.Current.ShowResourcesDownloadBox ();
		} else
		{
			Hide (false);
		}
	}

	void OnDestroy(){
		// The names and handler delegates must match the registrations exactly, or the handlers
		// are not removed.
		EventManager.UnregisterEvent<bool> ("AssetBundleManager.DownloadMissingAssetsStart", OnStart);
		EventManager.UnregisterEvent<bool>("AssetBundleManager.DownloadMissingAssetsStopped", OnStop);
		EventManager.UnregisterEvent<AssetDownloader.ErrorType>("AssetBundleManager.DownloadMissingAssetsFailed", OnFailed);
		EventManager.UnregisterEvent<bool>("AssetBundleManager.DownloadMissingAssetsComplete", OnComplete);
	}

	void UpdateView(){
		if (!Singleton<AssetBundleManager>.Instance.IsMissingAssetsDownloadComplete ()) {
			Show ();
		} else {
			Hide (false);
		}

		// Connectivity is read only in Awake and on these download events, so the indicator can
		// lag behind network changes between them.
		if (Singleton<NetworkStatus>.Instance.IsConnectivity) {
			connectStatus.SetActive (true);
			disconnectStatus.SetActive (false);
		} else {
			connectStatus.SetActive (false);
			disconnectStatus.SetActive (true);
		}
	}

	void OnStart(bool value){
		UpdateView ();
	}

	void OnComplete(bool value){
		UpdateView ();
	}

	void OnStop(bool value){
		UpdateView ();
	}

	void OnFailed(AssetDownloader.ErrorType error){
		UpdateView ();
	}

}
