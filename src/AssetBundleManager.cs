/*
 * Loads and downloads asset bundles described by two per-policy JSON manifests. Init reads an
 * asset list (name, size, hash, pack flag) and a dependency map from local storage, checks each
 * bundle against its MD5, and deletes stray files from the download folder. While a download
 * session is active, Update drives a pool of downloaders each frame: priority and user-requested
 * bundles go before the full missing list, and progress, failures and completion are raised as
 * named events. Loading maps a short scene or resource name to a full path, then to a bundle,
 * loads that bundle's dependencies first, and tags every bundle it touches so it can later be
 * unloaded by tag. Every other public call reads collections that exist only after Init's
 * manifests have loaded.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using QuabeRex.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;
using UObject = UnityEngine.Object;

public class AssetBundleManager : QuabeRex.Singleton<AssetBundleManager>
{
	/// <summary>
	/// Path segment searched for in full asset paths. The text after it, with the extension
	/// removed, becomes the short resource key in _abResPaths, so
	/// "Assets/Game/AbResources/ui/icon.png" is reachable as "ui/icon".
	/// </summary>
	public const string BUNDLE_RESOURCES_FOLDER = "/AbResources/";
	/// <summary>
	/// DoInit prefixes both manifest names with the policy name and a dash, so policy "hd" reads
	/// "hd-assets.json.txt" and "hd-dependencies.json.txt" from the local or streaming assets
	/// folder.
	/// </summary>
	public const string ASSETS_JSON_FILE_NAME = "assets.json.txt";
	public const string DEPENDENCIES_JSON_FILE_NAME = "dependencies.json.txt";

	/// <summary>
	/// Session-wide events sent through QuabeRex.EventManager. Start, stopped and complete carry a
	/// bool (the only-user mode or the exclude flag), progress carries the fraction and the total
	/// byte count, and failed carries an AssetDownloader.ErrorType.
	/// </summary>
	public const string EVENT_DOWNLOAD_MISSING_ASSETS_START = "AssetBundleManager.DownloadMissingAssetsStart";
	public const string EVENT_DOWNLOAD_MISSING_ASSETS_STOPPED = "AssetBundleManager.DownloadMissingAssetsStopped";
	public const string EVENT_DOWNLOAD_MISSING_ASSETS_FAILED = "AssetBundleManager.DownloadMissingAssetsFailed";
	public const string EVENT_DOWNLOAD_MISSING_ASSETS_PROGRESS = "AssetBundleManager.DownloadMissingAssetsProgress";
	public const string EVENT_DOWNLOAD_MISSING_ASSETS_COMPLETE = "AssetBundleManager.DownloadMissingAssetsComplete";

	/// <summary>
	/// Per-bundle events, each carrying the AssetInfo. The failed event also carries the error type
	/// and the downloader's error message, and it is raised on every frame that a downloader stays
	/// in error.
	/// </summary>
	public const string EVENT_DOWNLOAD_MISSING_ASSET_START = "AssetBundleManager.DownloadMissingAssetStart";
	public const string EVENT_DOWNLOAD_MISSING_ASSET_PROGRESS = "AssetBundleManager.DownloadMissingAssetProgress";
	public const string EVENT_DOWNLOAD_MISSING_ASSET_COMPLETE = "AssetBundleManager.DownloadMissingAssetComplete";
	public const string EVENT_DOWNLOAD_MISSING_ASSET_FAILED = "AssetBundleManager.DownloadMissingAssetFailed";

	/// <summary>
	/// Fallback prefix. When "_policyName-name" is not a key in _assets, GetBundleName and
	/// UnloadBundle use "_defaultPolicyName-name" instead.
	/// </summary>
	private string _defaultPolicyName;
	private string _policyName;

	private string _serverAssetsUrl;
	private string _localAssetsPath;
	/// <summary>
	/// Set on the first GetCurrentAssetFile call to localAssetsPath/Current and never recomputed,
	/// so changing localAssetsPath after that has no effect on where files are read or written.
	/// </summary>
	private string _currentAssetsPath;

	/// <summary>
	/// Cleared by InvokeOnInited before it is called, so each Init reports its result at most once.
	/// </summary>
	private System.Action<int> _onInited;

	/// <summary>
	/// Keyed by bundle file name from the assets manifest. _packAssets holds names flagged "pack",
	/// which LocalAssetExists treats as present without checking any file.
	/// </summary>
	private Dictionary<string, AssetInfo> _assets;
	private HashSet<string> _packAssets;
	/// <summary>
	/// Parsed dependencies manifest. "bundles" maps a bundle to its dependency bundle names, while
	/// "scenes" and "assets" map full paths to the bundle that contains them.
	/// </summary>
	private MTJSONObject _dependencies;

	/// <summary>
	/// Short-name lookups built in DoInit: scene file name to full scene path, and resource key to
	/// full asset path. When two paths give the same short name, the later one overwrites the
	/// earlier.
	/// </summary>
	private Dictionary<string, string> _scenePaths;
	private Dictionary<string, string> _abResPaths;

	/// <summary>
	/// _missingAssets holds every bundle found missing at init, _userMissingAssets holds those
	/// requested through DownloadMissingAssets, and _priorMissingAssets holds those moved to the
	/// front. One bundle may sit in several lists. Finished items are taken out only of the
	/// priority list; the other two are cleared when a session completes.
	/// </summary>
	private List<AssetInfo> _missingAssets;
	private List<AssetInfo> _userMissingAssets;
	private List<AssetInfo> _priorMissingAssets;

	/// <summary>
	/// _downloadingAssets and _idleDownloaders are rebuilt from the downloaders' states at the
	/// start of every DownloadingMissingAssets pass.
	/// </summary>
	private List<AssetDownloader> _assetDownloaders;
	private HashSet<AssetInfo> _downloadingAssets;
	private HashSet<AssetDownloader> _idleDownloaders;

	/// <summary>
	/// Target pool size. The pool is grown or shrunk toward it gradually during Update, not when
	/// the property is set.
	/// </summary>
	private int _maxAssetDownloaders = 2;
	private bool _isDownloadingMissingAssets;
	/// <summary>
	/// _noDownloadTime counts unscaled seconds since the progress value last changed. If every
	/// downloader fails after more than 60 such seconds, _switchDownloader flips, which picks the
	/// other downloader class for the rebuilt pool.
	/// </summary>
	private float _noDownloadTime;
	private bool _switchDownloader;

	/// <summary>
	/// Bundles currently loaded, keyed by bundle name. Each one carries the tags of the loads that
	/// used it, for UnloadBundlesByTag.
	/// </summary>
	private Dictionary<string, LoadedAssetBundle> _loadedBundles
		= new Dictionary<string, LoadedAssetBundle>();
	/// <summary>
	/// Pending callbacks per scene path or asset path. A load coroutine starts only when the list
	/// is empty, so concurrent requests for the same path share one load.
	/// </summary>
	private Dictionary<string, List<System.Action<bool, AsyncOperation>>> _loadingScenes
		= new Dictionary<string, List<System.Action<bool, AsyncOperation>>>();
	private Dictionary<string, List<System.Action<UObject>>> _loadingAssets
		= new Dictionary<string, List<System.Action<UObject>>>();

	/// <summary>
	/// When true, a session downloads only _userMissingAssets. When false, it also works through
	/// every bundle found missing at init.
	/// </summary>
	private bool _onlyUserSpecified = true;
	/// <summary>
	/// Bytes-downloaded snapshot taken when a failure is first seen, or -1 for none. When the byte
	/// count later moves away from it, the failed downloaders are restarted.
	/// </summary>
	private int _bytesDownloadedWhenError = -1;
	/// <summary>
	/// Last progress in millionths. It is -1 at session start, so the first frame always raises a
	/// progress event without resetting _noDownloadTime.
	/// </summary>
	private int _lastDlProgressInt = -1;

	private AssetBundleManager()
	{
	}

	public string defaultPolicyName
	{
		get { return _defaultPolicyName; }
	}

	public string policyName
	{
		get { return _policyName; }
	}

	public string serverAssetsUrl
	{
		get { return _serverAssetsUrl; }
		// Null or empty values are ignored and a trailing slash is added, because
		// GetServerAssetFile appends file names directly. "host/Android" becomes "host/Android/".
		set
		{
			if (!string.IsNullOrEmpty(value))
			{
				if (!value.EndsWith("/"))
				{
					value += "/";
				}
				if (_serverAssetsUrl != value)
				{
					_serverAssetsUrl = value;
				}
			}
		}
	}

	public string localAssetsPath
	{
		get { return _localAssetsPath; }
		// Null or empty values are ignored. _currentAssetsPath is derived from this path only
		// once, so set it before anything calls GetCurrentAssetFile.
		set
		{
			if (!string.IsNullOrEmpty(value) && _localAssetsPath != value)
			{
				_localAssetsPath = value;
			}
		}
	}

	public int maxAssetDownloaders
	{
		get { return _maxAssetDownloaders; }
		set
		{
			value = Mathf.Max(1, value);
			if (_maxAssetDownloaders != value)
			{
				_maxAssetDownloaders = value;
			}
		}
	}

	public bool isDownloadingMissingAssets
	{
		get { return _isDownloadingMissingAssets; }
	}

	public bool onlyUserSpecified
	{
		get { return _onlyUserSpecified; }
		// Turning the mode on while a session runs quits downloaders busy with non-user bundles.
		// The session keeps running for user bundles, because StopDownloadMissingAssets(true)
		// leaves it active.
		set
		{
			if (value != _onlyUserSpecified)
			{
				_onlyUserSpecified = value;
				if (_onlyUserSpecified)
				{
					StopDownloadMissingAssets(true);
				}
			}
		}
	}

	#region MonoBehaviour

	/// <summary>
	/// Default server URL and local folder. Init replaces them only with non-empty values.
	/// </summary>
	private void Awake()
	{
		_serverAssetsUrl = "http://localhost:8000/" + platform + "/";
		_localAssetsPath = Path.Combine(Application.persistentDataPath, "Assets");
	}

	private void Update()
	{
		// The whole download session is advanced here once per frame; no other code path moves it
		// forward.
		if (_isDownloadingMissingAssets)
		{
			DownloadingMissingAssets();
		}
	}

	private void OnDestroy()
	{
		// Busy downloaders are quit before the singleton base teardown runs.
		if (_assetDownloaders != null)
		{
			foreach (var downloader in _assetDownloaders)
			{
				downloader.Quit();
			}
		}
		base.OnDestroy();
	}

	#endregion

	#region Public

	/// <summary>
	/// Null overrides keep the Awake defaults, because the setters ignore empty values. The
	/// callback gets 0 on success, 1 if the assets manifest did not load, and 2 if the dependencies
	/// manifest did not load. Without a callback, a no-op one is used.
	/// </summary>
	public void Init(string defaultPolicyName, string policyName,
		string serverAssetsUrl = null, string localAssetsPath = null,
		System.Action<int> onInited = null)
	{
		_defaultPolicyName = defaultPolicyName;
		_policyName = policyName;

		this.serverAssetsUrl = serverAssetsUrl;
		this.localAssetsPath = localAssetsPath;

		_onInited = onInited ?? new System.Action<int>(OnInitedDef);
		StartCoroutine(DoInit());
	}

	/// <summary>
	/// Returns true as soon as any named bundle, or one of its listed dependencies, is not present
	/// locally. Names that map to no bundle are skipped, and an empty argument list returns false.
	/// </summary>
	public bool HasMissingAssets(bool isBundle, params string[] assetNames)
	{
		if (assetNames.Length > 0)
		{
			for (int i = 0, iMax = assetNames.Length; i < iMax; i++)
			{
				var bundleName = GetBundleName(isBundle, assetNames[i]);
				if (bundleName != null)
				{
					var asset = TryGetAssetInfo(bundleName);
					if (!asset.exists)
					{
						return true;
					}

					// A bundle with no entry under "bundles" has no dependencies to check.
					var depNames = _dependencies["bundles"][bundleName];
					if (depNames != null)
					{
						for (int j = 0, jMax = depNames.count; j < jMax; j++)
						{
							var depAsset = TryGetAssetInfo(depNames[j].s);
							if (!depAsset.exists)
							{
								return true;
							}
						}
					}
				}
			}
		}

		return false;
	}

	/// <summary>
	/// isBundle picks how the name is resolved, as in GetBundleName: as a short bundle name with a
	/// policy prefix, or as an asset or scene path.
	/// </summary>
	public bool HasAssetInfo(bool isBundle, string assetName)
	{
		var bundleName = GetBundleName(isBundle, assetName);
		return bundleName != null && _assets.ContainsKey(bundleName);
	}

	/// <summary>
	/// Returns null when the name maps to no bundle.
	/// </summary>
	public AssetInfo GetAssetInfo(bool isBundle, string assetName)
	{
		var bundleName = GetBundleName(isBundle, assetName);
		if (bundleName != null)
		{
			return TryGetAssetInfo(bundleName);
		}
		return null;
	}

	/// <summary>
	/// Dependencies are gathered before the bundle itself, and all go into a set so a dependency
	/// shared by several names appears only once. The order of the returned array follows HashSet
	/// enumeration.
	/// </summary>
	public AssetInfo[] GetMissingAssets(bool isBundle, params string[] assetNames)
	{
		var assets = new HashSet<AssetInfo>();
		for (int i = 0, iMax = assetNames.Length; i < iMax; i++)
		{
			var bundleName = GetBundleName(isBundle, assetNames[i]);
			if (bundleName != null)
			{
				var depNames = _dependencies["bundles"][bundleName];
				if (depNames != null)
				{
					for (int j = 0, jMax = depNames.count; j < jMax; j++)
					{
						var depAsset = TryGetAssetInfo(depNames[j].s);
						if (!depAsset.exists)
						{
							assets.Add(depAsset);
						}
					}
				}

				var asset = TryGetAssetInfo(bundleName);
				if (!asset.exists)
				{
					assets.Add(asset);
				}
			}
		}
		var missingAssets = new AssetInfo[assets.Count];
		assets.CopyTo(missingAssets);
		return missingAssets;
	}

	/// <summary>
	/// Each missing bundle is removed first and then the whole batch is inserted at the front, so
	/// the latest call wins. With the list [A, B], a call whose missing set is B and C gives [B, C,
	/// A], with B and C in GetMissingAssets order.
	/// </summary>
	public void SetMissingAssetsHighestPriority(bool isBundle, params string[] assetNames)
	{
		var missingAssets = GetMissingAssets(isBundle, assetNames);
		if (missingAssets.Length > 0)
		{
			foreach (var asset in missingAssets)
			{
				_priorMissingAssets.Remove(asset);
			}
			_priorMissingAssets.InsertRange(0, missingAssets);
		}
	}

	/// <summary>
	/// Appends missing bundles to the user list without duplicates and starts a session in the
	/// current mode. Returns false, without starting anything, when nothing is missing.
	/// </summary>
	public bool DownloadMissingAssets(bool isBundle, params string[] assetNames)
	{
		var missingAssets = GetMissingAssets(isBundle, assetNames);
		if (missingAssets.Length > 0)
		{
			foreach (var asset in missingAssets)
			{
				if (!_userMissingAssets.Contains(asset))
				{
					_userMissingAssets.Add(asset);
				}
			}
			StartDownloadMissingAssets();
			return true;
		}
		return false;
	}

	/// <summary>
	/// The mode is set first, and that can stop non-user downloads. A running session is left
	/// alone. Otherwise a session starts only if the mode has work, and Update does the actual
	/// downloading.
	/// </summary>
	public void StartDownloadMissingAssets(bool onlyUserSpecified)
	{
		this.onlyUserSpecified = onlyUserSpecified;
		if (_isDownloadingMissingAssets)
		{
			return;
		}

		if (_userMissingAssets.Count > 0
			|| !_onlyUserSpecified && _missingAssets.Count > 0)
		{
			_isDownloadingMissingAssets = true;
			_lastDlProgressInt = -1;
			QuabeRex.EventManager.ExecuteEvent<bool>(
				EVENT_DOWNLOAD_MISSING_ASSETS_START, _onlyUserSpecified);
		}
	}

	public void StartDownloadMissingAssets()
	{
		StartDownloadMissingAssets(_onlyUserSpecified);
	}

	/// <summary>
	/// With excludeUserSpecified false, the session ends and every busy downloader is quit. With
	/// true, the session stays active and only downloaders working on non-user bundles are quit.
	/// </summary>
	public void StopDownloadMissingAssets(bool excludeUserSpecified)
	{
		if (!_isDownloadingMissingAssets)
		{
			return;
		}

		_isDownloadingMissingAssets = excludeUserSpecified;
		int errorCount = 0;
		for (int i = 0, iMax = _assetDownloaders.Count; i < iMax; i++)
		{
			var downloader = _assetDownloaders[i];
			var asset = downloader.Asset;
			if (asset != null)
			{
				if (!excludeUserSpecified || !_userMissingAssets.Contains(asset))
				{
					downloader.Quit();
					errorCount++;
				}
			}
		}

		// If nothing is left to download for the current mode, every downloader is quit, idle ones
		// included.
		if (_missingAssets.Count == 0
			|| _onlyUserSpecified && _userMissingAssets.Count == 0)
		{
			for (int i = 0, iMax = _assetDownloaders.Count; i < iMax; i++)
			{
				var downloader = _assetDownloaders[i];
				downloader.Quit();
			}
		}

		// The stopped event fires only when at least one busy downloader was quit. The error
		// snapshot is also cleared so a later session starts fresh.
		if (errorCount > 0)
		{
			_bytesDownloadedWhenError = -1;
			QuabeRex.EventManager.ExecuteEvent<bool>(
				EVENT_DOWNLOAD_MISSING_ASSETS_STOPPED, excludeUserSpecified);
		}
	}

	/// <summary>
	/// Counts only what is in the list. The lists are cleared only when a session completes, so
	/// finished bundles are still counted until then.
	/// </summary>
	public int GetMissingAssetsCount(bool onlyUserSpecified)
	{
		var missingAssets = onlyUserSpecified ? _userMissingAssets : _missingAssets;
		return missingAssets.Count;
	}

	public int GetMissingAssetsCount()
	{
		return GetMissingAssetsCount(_onlyUserSpecified);
	}

	/// <summary>
	/// Counts list entries whose exists flag is set, meaning they were already present or have been
	/// downloaded since init.
	/// </summary>
	public int GetMissingAssetsCountDownloaded(bool onlyUserSpecified)
	{
		var count = 0;

		var missingAssets = onlyUserSpecified ? _userMissingAssets : _missingAssets;
		for (int i = 0, iMax = missingAssets.Count; i < iMax; i++)
		{
			var asset = missingAssets[i];
			if (asset.exists)
			{
				count++;
			}
		}
		return count;
	}

	public int GetMissingAssetsCountDownloaded()
	{
		return GetMissingAssetsCountDownloaded(_onlyUserSpecified);
	}

	/// <summary>
	/// Sums the manifest sizes of every entry in the chosen list, including entries already
	/// downloaded.
	/// </summary>
	public int GetMissingAssetsBytesTotal(bool onlyUserSpecified)
	{
		var total = 0;

		var missingAssets = onlyUserSpecified ? _userMissingAssets : _missingAssets;
		for (int i = 0, iMax = missingAssets.Count; i < iMax; i++)
		{
			var asset = missingAssets[i];
			total += asset.size;
		}
		return total;
	}

	public int GetMissingAssetsBytesTotal()
	{
		return GetMissingAssetsBytesTotal(_onlyUserSpecified);
	}

	/// <summary>
	/// Finished bundles count their full size and unfinished ones count their partial
	/// bytesDownloaded. With sizes 100 and 300, where the first is done and the second has 150
	/// bytes, the result is 250.
	/// </summary>
	public int GetMissingAssetsBytesDownloaded(bool onlyUserSpecified)
	{
		var total = 0;

		var missingAssets = onlyUserSpecified ? _userMissingAssets : _missingAssets;
		for (int i = 0, iMax = missingAssets.Count; i < iMax; i++)
		{
			var asset = missingAssets[i];
			total += asset.exists ? asset.size : asset.bytesDownloaded;
		}
		return total;
	}

	public int GetMissingAssetsBytesDownloaded()
	{
		return GetMissingAssetsBytesDownloaded(_onlyUserSpecified);
	}

	/// <summary>
	/// Continuing that example, 250 / 400 = 0.625. An empty list, or one whose total is 0, reports
	/// 1.
	/// </summary>
	public float GetMissingAssetsDownloadProgress(bool onlyUserSpecified)
	{
		var total = GetMissingAssetsBytesTotal(onlyUserSpecified);
		var downloaded = GetMissingAssetsBytesDownloaded(onlyUserSpecified);
		return total > 0 ? ((float)downloaded / total) : 1f;
	}

	public float GetMissingAssetsDownloadProgress()
	{
		return GetMissingAssetsDownloadProgress(_onlyUserSpecified);
	}

	/// <summary>
	/// True only once the chosen list is empty. Because lists are cleared only at session
	/// completion, this stays false until then even if every entry already exists.
	/// </summary>
	public bool IsMissingAssetsDownloadComplete(bool onlyUserSpecified)
	{
		var missingAssets = onlyUserSpecified ? _userMissingAssets : _missingAssets;
		return missingAssets.Count == 0;
	}

	public bool IsMissingAssetsDownloadComplete()
	{
		return IsMissingAssetsDownloadComplete(_onlyUserSpecified);
	}

	/// <summary>
	/// A name counts if it resolves to a bundle through either the asset map or the scene map.
	/// </summary>
	public bool IsBundleAsset(string assetName)
	{
		return GetAssetBundleName(assetName) != null
			|| GetSceneBundleName(assetName) != null;
	}

	/// <summary>
	/// Resolves the scene name to a path and then to a bundle, loads the bundle and its
	/// dependencies synchronously, then loads the scene by path. The default tag is the scene path.
	/// Nothing happens if the name maps to no bundle or a bundle file fails to load.
	/// </summary>
	public void LoadScene(string sceneName, string tag = null)
	{
		var scenePath = GetBundleScenePath(sceneName);
		var bundleName = GetSceneBundleName(scenePath, true);
		if (bundleName != null)
		{
			if (string.IsNullOrEmpty(tag))
			{
				tag = scenePath;
			}
			var loadedBundle = LoadAssetBundle(bundleName, tag);
			if (loadedBundle != null)
			{
				SceneManager.LoadScene(scenePath);
			}
		}
	}

	/// <summary>
	/// Only the first request for a path starts the coroutine, so allowSceneActivation and tag come
	/// from that first request. Later requests only add their callback. The same delegate is not
	/// added twice, and null callbacks are stored but skipped on dispatch.
	/// </summary>
	public void LoadSceneAsync(string sceneName, bool allowSceneActivation = true,
		System.Action<bool, AsyncOperation> onLoadDone = null, string tag = null)
	{
		var scenePath = GetBundleScenePath(sceneName);
		List<System.Action<bool, AsyncOperation>> onLoaded = null;
		if (!_loadingScenes.TryGetValue(scenePath, out onLoaded))
		{
			onLoaded = new List<System.Action<bool, AsyncOperation>>();
			_loadingScenes.Add(scenePath, onLoaded);
		}

		if (onLoaded.Count == 0)
		{
			StartCoroutine(DoLoadSceneAsync(scenePath, allowSceneActivation, tag));
		}

		if (!onLoaded.Contains(onLoadDone))
		{
			onLoaded.Add(onLoadDone);
		}
	}

	/// <summary>
	/// Component types are loaded as a GameObject and then fetched with GetComponent. Texture2D
	/// types are loaded as a Sprite and return its texture. Other types are loaded directly. The
	/// default tag is the full asset path. A null result is logged and returned.
	/// </summary>
	public T LoadAsset<T>(string assetPath, string tag = null) where T : UObject
	{
		var assetFullPath = string.Empty;
		assetFullPath = GetBundleAssetFullPath(assetPath);

		T asset = null;

		var bundleName = GetAssetBundleName(assetFullPath, true);
		bool bundleLoaded = false;
		if (bundleName != null)
		{
			if (string.IsNullOrEmpty(tag))
			{
				tag = assetFullPath;
			}
			var loadedBundle = LoadAssetBundle(bundleName, tag);
			if (loadedBundle != null)
			{
				bundleLoaded = true;

				if (typeof(UnityEngine.Component).IsAssignableFrom(typeof(T)))
				{
					asset = loadedBundle.bundle.LoadAsset<GameObject>(assetFullPath)
						.GetComponent<T>();
				}
				else if (typeof(Texture2D).IsAssignableFrom(typeof(T)))
				{
					asset = loadedBundle.bundle.LoadAsset<Sprite>(assetFullPath)
						.texture as T;
				}
				else
				{
					asset = loadedBundle.bundle.LoadAsset<T>(assetFullPath);
				}
			}
		}

		if (asset == null)
		{
			MTDebug.LogErrorFormat("[ABM] Load asset failed!\n{0}({1}) : {2}", bundleName, bundleLoaded, assetFullPath);
		}
		return asset;
	}

	/// <summary>
	/// Shares one coroutine per full asset path in the same way as LoadSceneAsync. Callbacks
	/// receive the asset as UObject, so callers cast it to the type they asked for.
	/// </summary>
	public void LoadAssetAsync<T>(string assetPath,
		System.Action<UObject> onLoadDone = null, string tag = null) where T : UObject
	{
		var assetFullPath = GetBundleAssetFullPath(assetPath);
		List<System.Action<UObject>> onLoaded = null;
		if (!_loadingAssets.TryGetValue(assetFullPath, out onLoaded))
		{
			onLoaded = new List<System.Action<UObject>>();
			_loadingAssets.Add(assetFullPath, onLoaded);
		}

		if (onLoaded.Count == 0)
		{
			StartCoroutine(DoLoadAssetAsync<T>(assetFullPath, tag));
		}

		if (!onLoaded.Contains(onLoadDone))
		{
			onLoaded.Add(onLoadDone);
		}
	}

	/// <summary>
	/// The short name is resolved with the same policy-then-default prefix rule as GetBundleName.
	/// The bundle is unloaded whatever its tags, and its dependencies are left loaded.
	/// </summary>
	public void UnloadBundle(string bundleName, bool unloadAllLoadedObjects)
	{
		var shortName = bundleName;
		bundleName = _policyName + "-" + shortName;
		if (!_assets.ContainsKey(bundleName))
		{
			bundleName = _defaultPolicyName + "-" + shortName;
		}
		LoadedAssetBundle loadedBundle = null;
		if (_loadedBundles.TryGetValue(bundleName, out loadedBundle))
		{
			loadedBundle.bundle.Unload(unloadAllLoadedObjects);
			_loadedBundles.Remove(bundleName);
		}
	}

	/// <summary>
	/// A non-custom tag is resolved the way loads build their default tags: a resource key becomes
	/// the full asset path, and failing that, a scene name becomes the scene path. Bundles are
	/// unloaded only if RemoveTag reports true and the bundle is then unloadable.
	/// </summary>
	public void UnloadBundlesByTag(string tag, bool unloadAllLoadedObjects, bool isCustomTag = false)
	{
		if (!isCustomTag)
		{
			var assetFullPath = GetBundleAssetFullPath(tag);
			if (assetFullPath == tag)
			{
				assetFullPath = GetBundleScenePath(tag);
			}
			tag = assetFullPath;
		}

		var bundleNames = new List<string>(_loadedBundles.Count);
		foreach (var pair in _loadedBundles)
		{
			var bundleName = pair.Key;
			var loadedBundle = pair.Value;
			if (loadedBundle.RemoveTag(tag) && loadedBundle.unloadable)
			{
				loadedBundle.bundle.Unload(unloadAllLoadedObjects);
				bundleNames.Add(bundleName);
			}
		}
		// Removal happens after the loop because a Dictionary cannot be changed while it is being
		// enumerated.
		for (int i = 0, iMax = bundleNames.Count; i < iMax; i++)
		{
			_loadedBundles.Remove(bundleNames[i]);
		}
	}

	public void UnloadAssetsByTag(string tag, bool isCustomTag = false)
	{
		// Passes true so objects already loaded from the unloaded bundles are destroyed too.
		UnloadBundlesByTag(tag, true, isCustomTag);
	}

	#endregion

	#region Private

	/// <summary>
	/// Dependencies are loaded first, then the bundle itself, and each one gets the tag. If any
	/// file fails to load, the method returns null, but dependencies loaded before the failure stay
	/// loaded and tagged. GetLocalAssetFile prefers the download folder over streaming assets.
	/// </summary>
	private LoadedAssetBundle LoadAssetBundle(string bundleName, string tag)
	{
		var bundle = _dependencies["bundles"][bundleName];
		if (bundle != null)
		{
			for (int i = 0, iMax = bundle.count; i < iMax; i++)
			{
				var depName = bundle[i].s;
				LoadedAssetBundle dep = null;
				if (!_loadedBundles.TryGetValue(depName, out dep))
				{
					var depBundle = AssetBundle.LoadFromFile(
						GetLocalAssetFile(depName));
					if (depBundle == null)
					{
						return null;
					}

					dep = new LoadedAssetBundle(depName, depBundle, null);
					_loadedBundles.Add(depName, dep);
				}
				dep.AddTag(tag);
			}
		}

		LoadedAssetBundle loadedBundle = null;
		if (!_loadedBundles.TryGetValue(bundleName, out loadedBundle))
		{
			var assetBundle = AssetBundle.LoadFromFile(
				GetLocalAssetFile(bundleName));
			if (assetBundle == null)
			{
				return null;
			}

			loadedBundle = new LoadedAssetBundle(bundleName, assetBundle, null);
			_loadedBundles.Add(bundleName, loadedBundle);
		}
		loadedBundle.AddTag(tag);

		return loadedBundle;
	}

	/// <summary>
	/// After each yield, _loadedBundles is checked again, because another coroutine may have loaded
	/// the same bundle while this one waited. Without that check, Add would throw on a duplicate
	/// key. A failed load ends the coroutine silently, and callers detect it because the bundle is
	/// absent from _loadedBundles.
	/// </summary>
	private IEnumerator LoadAssetBundleAsync(string bundleName, string tag)
	{
		var depNames = _dependencies["bundles"][bundleName];
		if (depNames != null)
		{
			for (int i = 0, iMax = depNames.count; i < iMax; i++)
			{
				var depName = depNames[i].s;
				LoadedAssetBundle dep = null;
				if (!_loadedBundles.TryGetValue(depName, out dep))
				{
					var depBundleReq = AssetBundle.LoadFromFileAsync(
						GetLocalAssetFile(depName));

					yield return depBundleReq;

					if (!_loadedBundles.TryGetValue(depName, out dep))
					{
						var depBundle = depBundleReq.assetBundle;
						if (depBundle == null)
						{
							yield break;
						}

						dep = new LoadedAssetBundle(depName, depBundle, null);
						_loadedBundles.Add(depName, dep);
					}
				}
				dep.AddTag(tag);
			}
		}

		LoadedAssetBundle loadedBundle = null;
		if (!_loadedBundles.TryGetValue(bundleName, out loadedBundle))
		{
			var bundleReq = AssetBundle.LoadFromFileAsync(
				GetLocalAssetFile(bundleName));

			yield return bundleReq;

			if (!_loadedBundles.TryGetValue(bundleName, out loadedBundle))
			{
				var assetBundle = bundleReq.assetBundle;
				if (assetBundle == null)
				{
					yield break;
				}

				loadedBundle = new LoadedAssetBundle(bundleName, assetBundle, null);
				_loadedBundles.Add(bundleName, loadedBundle);
			}
		}
		loadedBundle.AddTag(tag);
	}

	/// <summary>
	/// With activation on, the coroutine waits for the scene and passes a null operation to
	/// callbacks. With it off, the coroutine passes the operation so the caller can activate the
	/// scene later. Both the success and failure paths wait one extra frame before dispatching.
	/// </summary>
	private IEnumerator DoLoadSceneAsync(string scenePath, bool allowSceneActivation = true, string tag = null)
	{
		var bundleName = GetSceneBundleName(scenePath, true);
		if (bundleName != null)
		{
			if (string.IsNullOrEmpty(tag))
			{
				tag = scenePath;
			}
			yield return LoadAssetBundleAsync(bundleName, tag);

			LoadedAssetBundle loadedBundle = null;
			if (_loadedBundles.TryGetValue(bundleName, out loadedBundle))
			{
				var async = SceneManager.LoadSceneAsync(scenePath);
				async.allowSceneActivation = allowSceneActivation;
				if (allowSceneActivation)
				{
					yield return async;
					async = null;
				}
				yield return null;
				// On success this coroutine ends here, so the fallback below does not run.
				OnLoadSceneAsyncDone(scenePath, true, async);
				yield break;
			}
		}
		yield return null;
		OnLoadSceneAsyncDone(scenePath, false, null);
	}

	/// <summary>
	/// Drains callbacks from the front, counting down from the original count, so callbacks added
	/// during dispatch stay queued. On failure the entry is removed. On success an empty list
	/// remains, and its zero Count lets the next request start a fresh load.
	/// </summary>
	private void OnLoadSceneAsyncDone(string scenePath, bool succ, AsyncOperation async)
	{
		List<System.Action<bool, AsyncOperation>> onLoaded = null;
		if (_loadingScenes.TryGetValue(scenePath, out onLoaded))
		{
			for (int i = onLoaded.Count; i > 0; i--)
			{
				var cb = onLoaded[0];
				onLoaded.RemoveAt(0);
				if (cb != null)
				{
					cb(succ, async);
				}
			}
			if (!succ)
			{
				_loadingScenes.Remove(scenePath);
			}
		}
	}

	/// <summary>
	/// Mirrors LoadAsset's three type cases, but loads asynchronously. A missing asset is passed on
	/// as null, and bundleLoaded is true whenever the bundle itself loaded.
	/// </summary>
	private IEnumerator DoLoadAssetAsync<T>(string assetFullPath, string tag = null) where T : UObject
	{
		string bundleName = GetAssetBundleName(assetFullPath, true);
		if (bundleName != null)
		{
			if (string.IsNullOrEmpty(tag))
			{
				tag = assetFullPath;
			}
			yield return LoadAssetBundleAsync(bundleName, tag);

			LoadedAssetBundle loadedBundle = null;
			if (_loadedBundles.TryGetValue(bundleName, out loadedBundle))
			{
				if (typeof(UnityEngine.Component).IsAssignableFrom(typeof(T)))
				{
					var assetReq = loadedBundle.bundle.LoadAssetAsync<GameObject>(assetFullPath);
					yield return assetReq;
					OnLoadAssetAsyncDone(assetFullPath,
						assetReq.asset != null ? (assetReq.asset as GameObject).GetComponent<T>() : null,
						bundleName, true);
				}
				else if (typeof(Texture2D).IsAssignableFrom(typeof(T)))
				{
					var assetReq = loadedBundle.bundle.LoadAssetAsync<Sprite>(assetFullPath);
					yield return assetReq;
					OnLoadAssetAsyncDone(assetFullPath,
						assetReq.asset != null ? (assetReq.asset as Sprite).texture : null,
						bundleName, true);
				}
				else
				{
					var assetReq = loadedBundle.bundle.LoadAssetAsync<T>(assetFullPath);
					yield return assetReq;
					OnLoadAssetAsyncDone(assetFullPath,
						assetReq.asset,
						bundleName, true);
				}
				yield break;
			}
		}
		yield return null;
		OnLoadAssetAsyncDone(assetFullPath, null, bundleName, false);
	}

	/// <summary>
	/// Logs a null result, then drains callbacks the same way as OnLoadSceneAsyncDone. The empty
	/// list is kept, so a later request starts a new load.
	/// </summary>
	private void OnLoadAssetAsyncDone(string assetFullPath,
		UObject asset, string bundleName = null, bool bundleLoaded = false)
	{
		if (asset == null)
		{
			MTDebug.LogErrorFormat("[ABM] Load asset async failed!\n{0}({1}) : {2}",
				bundleName, bundleLoaded, assetFullPath);
		}
		List<System.Action<UObject>> onLoaded = null;
		if (_loadingAssets.TryGetValue(assetFullPath, out onLoaded))
		{
			for (int i = onLoaded.Count; i > 0; i--)
			{
				var cb = onLoaded[0];
				onLoaded.RemoveAt(0);
				if (cb != null)
				{
					cb(asset);
				}
			}
		}
	}

	/// <summary>
	/// Step one reads the assets manifest. Every collection is created here, so a manifest that
	/// fails to load leaves them all null.
	/// </summary>
	private IEnumerator DoInit()
	{
		var jsonFile = GetLocalAssetFile(_policyName + "-" + ASSETS_JSON_FILE_NAME);
		yield return LoadLocalJsonFile(jsonFile, (MTJSONObject json) =>
		{
			if (json != null)
			{
				var jsonAssets = json["assets"].list;
				_assets = new Dictionary<string, AssetInfo>(jsonAssets.Count);
				_packAssets = new HashSet<string>();
				_missingAssets = new List<AssetInfo>();
				_userMissingAssets = new List<AssetInfo>();
				_priorMissingAssets = new List<AssetInfo>();
				_assetDownloaders = new List<AssetDownloader>();
				_downloadingAssets = new HashSet<AssetInfo>();
				_idleDownloaders = new HashSet<AssetDownloader>();

				// ReSharper disable once PossibleNullReferenceException
				var missingAssetNames = new HashSet<string>();
				// A missing bundle gets the server URL with its hash inserted in the name. Its
				// download target is that URL's last segment inside the Current folder. Present
				// bundles resolve to the download folder or streaming assets.
				foreach (var jsonAsset in jsonAssets)
				{
					var asset = new AssetInfo();
					asset.name = jsonAsset["name"].s;
					asset.size = jsonAsset["size"].i;
					asset.hash = jsonAsset["hash"].s;
					if (jsonAsset.GetBool("pack"))
					{
						_packAssets.Add(asset.name);
					}
					asset.exists = LocalAssetExists(asset.name, asset.hash);
					if (!asset.exists)
					{
						asset.localFile = GetCurrentAssetFile(asset.name);
						asset.serverFile = GetServerAssetFile(asset.name, asset.hash);
						var downloadFile = asset.serverFile.Substring(
							asset.serverFile.LastIndexOf('/') + 1);
						asset.downloadFile = GetCurrentAssetFile(downloadFile);
						asset.EnsureBytesDownloaded();
						_missingAssets.Add(asset);
						// The download file names are remembered so partial downloads already in
						// Current survive the cleanup below.
						missingAssetNames.Add(downloadFile);
					}
					else
					{
						asset.localFile = GetLocalAssetFile(asset.name);
					}
					_assets.Add(asset.name, asset);
				}

				// Files in Current that are not pending downloads are deleted when they are pack
				// assets, unknown to the manifest, or failed the hash check.
				var localDownloadedFiles = Directory.GetFiles(
					GetCurrentAssetFile(null));
				for (int i = 0, iMax = localDownloadedFiles.Length; i < iMax; i++)
				{
					var localFile = Path.GetFileName(localDownloadedFiles[i]);
					if (!missingAssetNames.Contains(localFile))
					{
						AssetInfo asset = null;
						if (_packAssets.Contains(localFile)
							|| !_assets.TryGetValue(localFile, out asset)
							|| !asset.exists)
						{
							File.Delete(localDownloadedFiles[i]);
						}
					}
				}
			}
		});

		// _assets is assigned only inside the callback, so null here means the assets manifest did
		// not load. Init then reports 1 and stops.
		if (_assets == null)
		{
			InvokeOnInited(1);
			yield break;
		}

		jsonFile = GetLocalAssetFile(_policyName + "-" + DEPENDENCIES_JSON_FILE_NAME);
		yield return LoadLocalJsonFile(jsonFile, (MTJSONObject json) =>
		{
			if (json != null)
			{
				_dependencies = json;

				// ReSharper disable once PossibleNullReferenceException
				_scenePaths = new Dictionary<string, string>(
					_dependencies["scenes"].count);
				// A scene's key is the text after the last '/', extension included, so
				// "Assets/Scenes/Main.unity" is looked up as "Main.unity".
				foreach (var scenePath in _dependencies["scenes"].dict.Keys)
				{
					var sceneName = scenePath.Substring(scenePath.LastIndexOf('/') + 1);
					_scenePaths[sceneName] = scenePath;
				}

				// ReSharper disable once PossibleNullReferenceException
				_abResPaths = new Dictionary<string, string>(
					_dependencies["assets"].count);
				foreach (var assetPath in _dependencies["assets"].dict.Keys)
				{
					var abResFolderIndex = assetPath.LastIndexOf(BUNDLE_RESOURCES_FOLDER);
					if (abResFolderIndex != -1)
					{
						abResFolderIndex += BUNDLE_RESOURCES_FOLDER.Length;
						// The key runs from just past the folder to the first dot in the file
						// name. "Assets/X/AbResources/ui/a.b.png" gives "ui/a", and a name without
						// a dot keeps its full remainder.
						var dotIndex = assetPath.IndexOf('.', assetPath.LastIndexOf('/') + 1);
						if (dotIndex == -1)
						{
							dotIndex = assetPath.Length;
						}
						var resPath = assetPath.Substring(abResFolderIndex, dotIndex - abResFolderIndex);
						_abResPaths[resPath] = assetPath;
					}
				}
			}
		});

		// Reports 2 if the dependencies manifest failed to load, otherwise 0.
		if (_dependencies == null)
		{
			InvokeOnInited(2);
		}
		else
		{
			InvokeOnInited(0);
		}
	}

	private void OnInitedDef(int retCode)
	{
	}

	/// <summary>
	/// The field is cleared before the callback runs, so an Init called from inside the callback
	/// keeps its new callback.
	/// </summary>
	private void InvokeOnInited(int retCode)
	{
		if (_onInited != null)
		{
			var onInited = _onInited;
			_onInited = null;
			onInited(retCode);
		}
	}

	/// <summary>
	/// Reads through WWW using the file URL from AssetManager.GetFileURL. onLoaded is called in
	/// every case, with null when the request reports an error.
	/// </summary>
	private IEnumerator LoadLocalJsonFile(string file, System.Action<MTJSONObject> onLoaded)
	{
		var url = QuabeRex.Utils.AssetManager.GetFileURL(file);
		var www = new WWW(url);
		yield return www;

		MTJSONObject json = null;
		if (string.IsNullOrEmpty(www.error))
		{
			json = MTJSON.Deserialize(www.text, true);
		}
		www.Dispose();
		onLoaded(json);
	}

	/// <summary>
	/// Same pattern as LoadLocalJsonFile, returning the raw bytes, or null on error.
	/// </summary>
	private IEnumerator LoadLocalFile(string file, System.Action<byte[]> onLoaded)
	{
		var url = QuabeRex.Utils.AssetManager.GetFileURL(file);
		var www = new WWW(url);
		yield return www;

		byte[] bytes = null;
		if (string.IsNullOrEmpty(www.error))
		{
			bytes = www.bytes;
		}
		www.Dispose();
		onLoaded(bytes);
	}

	/// <summary>
	/// Unknown names are returned unchanged, so a full scene path can also be passed in.
	/// </summary>
	private string GetBundleScenePath(string sceneName)
	{
		string scenePath = null;
		if (_scenePaths.TryGetValue(sceneName, out scenePath))
		{
			return scenePath;
		}
		return sceneName;
	}

	/// <summary>
	/// Returns null when the path is not in the "scenes" map.
	/// </summary>
	private string GetSceneBundleName(string sceneName, bool isPath = false)
	{
		var scenePath = isPath ? sceneName : GetBundleScenePath(sceneName);
		return _dependencies["scenes"].GetString(scenePath, null);
	}

	/// <summary>
	/// Unknown keys are returned unchanged, so full asset paths work as well.
	/// </summary>
	private string GetBundleAssetFullPath(string assetPath)
	{
		string assetFullPath = null;
		if (_abResPaths.TryGetValue(assetPath, out assetFullPath))
		{
			return assetFullPath;
		}
		return assetPath;
	}

	/// <summary>
	/// Returns null when the full path is not in the "assets" map.
	/// </summary>
	private string GetAssetBundleName(string assetPath, bool isFullPath = false)
	{
		var assetFullPath = isFullPath ? assetPath : GetBundleAssetFullPath(assetPath);
		return _dependencies["assets"].GetString(assetFullPath, null);
	}

	/// <summary>
	/// When isBundle is true, the default-prefixed name is returned even if it is not in _assets
	/// either. When it is false, the asset map is tried before the scene map.
	/// </summary>
	private string GetBundleName(bool isBundle, string assetName)
	{
		string bundleName = null;
		if (isBundle)
		{
			bundleName = _policyName + "-" + assetName;
			if (!_assets.ContainsKey(bundleName))
			{
				bundleName = _defaultPolicyName + "-" + assetName;
			}
		}
		else
		{
			bundleName = GetAssetBundleName(assetName) ?? GetSceneBundleName(assetName);
		}
		return bundleName;
	}

	/// <summary>
	/// One frame of a session. Stop when there is no work; update downloaders and report events;
	/// handle failures; report progress; detect completion; resize the pool; hand bundles to idle
	/// downloaders.
	/// </summary>
	private void DownloadingMissingAssets()
	{
		if (_userMissingAssets.Count == 0)
		{
			if (_onlyUserSpecified || _missingAssets.Count == 0)
			{
				StopDownloadMissingAssets(false);
				return;
			}
		}

		_noDownloadTime += Time.unscaledDeltaTime;

		// Rebuilt every pass from each downloader's Asset and IsIdle state.
		_downloadingAssets.Clear();
		_idleDownloaders.Clear();
		var downloadFailCount = 0;
		for (int i = 0, iMax = _assetDownloaders.Count; i < iMax; i++)
		{
			var downloader = _assetDownloaders[i];
			downloader.Update();

			var asset = downloader.Asset;
			var downloaderError = downloader.Error;
			if (downloaderError != AssetDownloader.ErrorType.None)
			{
				QuabeRex.EventManager.ExecuteEvent<
					AssetDownloader.ErrorType,
					AssetInfo,
					string>(
						EVENT_DOWNLOAD_MISSING_ASSET_FAILED,
						downloaderError, asset, downloader.ErrorMessage);

				downloadFailCount++;
				// A disk error ends the whole session at once, whatever the other downloaders are
				// doing.
				if (downloaderError == AssetDownloader.ErrorType.Disk)
				{
					StopDownloadMissingAssets(false);
					QuabeRex.EventManager.ExecuteEvent<AssetDownloader.ErrorType>(
						EVENT_DOWNLOAD_MISSING_ASSETS_FAILED, downloaderError);
					return;
				}
			}
			else if (downloader.IsComplete)
			{
				// Reset runs before the IsIdle check below, so a downloader finished this frame
				// can be given new work in the same pass.
				_priorMissingAssets.Remove(asset);
				downloader.Reset();

				QuabeRex.EventManager.ExecuteEvent<AssetInfo>(
					EVENT_DOWNLOAD_MISSING_ASSET_COMPLETE, asset);
			}
			else if (downloader.IsDownloading)
			{
				QuabeRex.EventManager.ExecuteEvent<AssetInfo>(
					EVENT_DOWNLOAD_MISSING_ASSET_PROGRESS, asset);
			}

			if (downloader.IsIdle)
			{
				_idleDownloaders.Add(downloader);
			}
			else if (asset != null)
			{
				_downloadingAssets.Add(asset);
			}
		}

		// If every downloader has either failed or is idle, the session ends with a Network
		// failure. In that case, after 60 seconds without progress, the pool is cleared so it is
		// rebuilt with the other downloader class.
		var bytesDownloaded = GetMissingAssetsBytesDownloaded();
		if (downloadFailCount > 0)
		{
			if (_idleDownloaders.Count + downloadFailCount == _assetDownloaders.Count)
			{
				StopDownloadMissingAssets(false);
				if (_noDownloadTime > 60f)
				{
					_noDownloadTime = 0f;
					_switchDownloader = !_switchDownloader;
					_assetDownloaders.Clear();
				}
				QuabeRex.EventManager.ExecuteEvent<AssetDownloader.ErrorType>(
					EVENT_DOWNLOAD_MISSING_ASSETS_FAILED,
					AssetDownloader.ErrorType.Network);
				return;
			}
			// Otherwise a byte snapshot is taken. Once the count moves, for example from 5000 to
			// 5200, the failed downloaders are restarted and the snapshot is cleared.
			if (_bytesDownloadedWhenError == -1)
			{
				_bytesDownloadedWhenError = bytesDownloaded;
			}
			else if (_bytesDownloadedWhenError != bytesDownloaded)
			{
				_bytesDownloadedWhenError = -1;
				for (int i = 0, iMax = _assetDownloaders.Count; i < iMax; i++)
				{
					var downloader = _assetDownloaders[i];
					if (downloader.Error != AssetDownloader.ErrorType.None)
					{
						downloader.Start();
					}
				}
			}
		}
		
		var missingAssetsBytesTotal = GetMissingAssetsBytesTotal();
		// Progress is compared in millionths, so 250 of 400 bytes gives 625000. Only a change
		// raises the event, and only a change after the first frame resets the idle timer.
		var downloadProgress = (float)bytesDownloaded / missingAssetsBytesTotal;
		var dlProgressInt = (int)(downloadProgress * 1000000);
		if (_lastDlProgressInt != dlProgressInt)
		{
			if (_lastDlProgressInt != -1)
			{
				_noDownloadTime = 0f;
			}
			_lastDlProgressInt = dlProgressInt;
			QuabeRex.EventManager.ExecuteEvent<float, int>(
				EVENT_DOWNLOAD_MISSING_ASSETS_PROGRESS, downloadProgress,
				missingAssetsBytesTotal);
		}

		// The session completes only when every byte is accounted for and every downloader is
		// idle. Only-user mode keeps _missingAssets, because other bundles may still be missing.
		if (bytesDownloaded == missingAssetsBytesTotal
			&& _idleDownloaders.Count == _assetDownloaders.Count)
		{
			_userMissingAssets.Clear();
			if (!_onlyUserSpecified)
			{
				_missingAssets.Clear();
			}
			 
			StopDownloadMissingAssets(false);
			QuabeRex.EventManager.ExecuteEvent<bool>(
				EVENT_DOWNLOAD_MISSING_ASSETS_COMPLETE, _onlyUserSpecified);
			return;
		}

		// Shrinking removes idle downloaders from the end until the size matches. Busy ones are
		// kept, so the pool can stay above the limit for a while.
		if (_assetDownloaders.Count > _maxAssetDownloaders)
		{
			for (int i = _assetDownloaders.Count - 1; i >= 0; i--)
			{
				var downloader = _assetDownloaders[i];
				if (_idleDownloaders.Contains(downloader))
				{
					_assetDownloaders.RemoveAt(i);
					if (_assetDownloaders.Count == _maxAssetDownloaders)
					{
						break;
					}
				}
			}
		}
		else if (_assetDownloaders.Count < _maxAssetDownloaders)
		{
			// New downloaders are not in _idleDownloaders, so they get their first bundle on the
			// next frame.
			for (int i = 0, iMax = _maxAssetDownloaders - _assetDownloaders.Count;
				i < iMax; i++)
			{
				if (_switchDownloader)
				{
					_assetDownloaders.Add(new UWRAssetDownloader(null, 15));
				}
				else
				{
					_assetDownloaders.Add(new ThreadAssetDownloader(null, 15));
				}
			}
		}

		// Each idle downloader takes the first bundle that is not present and not being
		// downloaded. The priority list is searched first (limited to user bundles in only-user
		// mode), then the user list, then the full list when not in only-user mode.
		for (int i = 0, iMax = _assetDownloaders.Count; i < iMax; i++)
		{
			var downloader = _assetDownloaders[i];
			if (_idleDownloaders.Contains(downloader))
			{
				AssetInfo downloadAsset = null;
				for (int j = 0, jMax = _priorMissingAssets.Count; j < jMax; j++)
				{
					var asset = _priorMissingAssets[j];
					if (!asset.exists)
					{
						if (!_downloadingAssets.Contains(asset))
						{
							if (!_onlyUserSpecified || _userMissingAssets.Contains(asset))
							{
								downloadAsset = asset;
								break;
							}
						}
					}
				}

				if (downloadAsset == null)
				{
					for (int j = 0, jMax = _userMissingAssets.Count; j < jMax; j++)
					{
						var asset = _userMissingAssets[j];
						if (!asset.exists)
						{
							if (!_downloadingAssets.Contains(asset))
							{
								downloadAsset = asset;
								break;
							}
						}
					}
				}

				if (downloadAsset == null && !_onlyUserSpecified)
				{
					for (int j = 0, jMax = _missingAssets.Count; j < jMax; j++)
					{
						var asset = _missingAssets[j];
						if (!asset.exists)
						{
							if (!_downloadingAssets.Contains(asset))
							{
								downloadAsset = asset;
								break;
							}
						}
					}
				}

				// If one idle downloader found nothing, the later ones would find nothing either,
				// so the loop stops.
				if (downloadAsset == null)
				{
					break;
				}

				downloader.StartNew(downloadAsset, 15);
				QuabeRex.EventManager.ExecuteEvent<AssetInfo>(
					EVENT_DOWNLOAD_MISSING_ASSET_START, downloadAsset);
				_downloadingAssets.Add(downloadAsset);
				_idleDownloaders.Remove(downloader);
			}
		}
	}

	/// <summary>
	/// Pack assets count as present without any file. Anything else needs a file in Current whose
	/// MD5 equals the hash, unless no hash was given.
	/// </summary>
	private bool LocalAssetExists(string assetName, string hash = null)
	{
		if (_packAssets.Contains(assetName))
		{
			return true;
		}
		var assetFile = GetCurrentAssetFile(assetName);
		if (File.Exists(assetFile))
		{
			if (string.IsNullOrEmpty(hash) || hash == QuabeRex.MTSecurity.Md5File(assetFile))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The hash goes before the last extension. "ui.bundle" with hash "abc" gives the URL plus
	/// "ui.abc.bundle", and "ui" gives "ui.abc".
	/// </summary>
	private string GetServerAssetFile(string assetName, string assetHash)
	{
		var dotIndex = assetName.LastIndexOf('.') + 1;
		if (dotIndex > 0)
		{
			return serverAssetsUrl + assetName.Substring(0, dotIndex)
				+ assetHash + assetName.Substring(dotIndex - 1);
		}
		return serverAssetsUrl + assetName + "." + assetHash;
	}

	/// <summary>
	/// Falls back to the streaming assets path without checking that the file exists there.
	/// </summary>
	private string GetLocalAssetFile(string assetName)
	{
		var assetFile = GetCurrentAssetFile(assetName);
		if (!File.Exists(assetFile))
		{
			assetFile = GetPackAssetFile(assetName);
		}
		return assetFile;
	}

	/// <summary>
	/// Creates the folder on first use. A null or empty name returns the folder itself, which
	/// DoInit lists for cleanup.
	/// </summary>
	private string GetCurrentAssetFile(string assetName)
	{
		if (_currentAssetsPath == null)
		{
			_currentAssetsPath = Path.Combine(localAssetsPath, "Current");
			if (!Directory.Exists(_currentAssetsPath))
			{
				Directory.CreateDirectory(_currentAssetsPath);
			}
		}
		return string.IsNullOrEmpty(assetName) ? _currentAssetsPath
			: Path.Combine(_currentAssetsPath, assetName);
	}

	private string GetPackAssetFile(string assetName)
	{
		return Path.Combine(Application.streamingAssetsPath, "AssetBundles/" + assetName);
	}

	/// <summary>
	/// Unknown names are logged and return null.
	/// </summary>
	private AssetInfo TryGetAssetInfo(string bundleName)
	{
		AssetInfo assetInfo = null;
		if (!_assets.TryGetValue(bundleName, out assetInfo))
		{
			MTDebug.LogError("[ABM] Missing asset in config: " + bundleName);
		}
		return assetInfo;
	}

	/// <summary>
	/// Supplies the platform segment of the default server URL built in Awake.
	/// </summary>
	private string platform
	{
		get
		{
			string platform = "null";
			platform = "Android";
			return platform;
		}
	}

	/// <summary>
	/// Calls to this method are compiled in only when UNITY_EDITOR is defined.
	/// </summary>
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	private void RecoverMissingShader<T>(ref T asset)
	{
		GameObject ui;
	}

	#endregion
}
