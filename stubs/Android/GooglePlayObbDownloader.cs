// Stand-in for the Google Play OBB downloader plug-in (GooglePlayObbDownloadManager and
// IGooglePlayObbDownloader). The expansion file of a split build holds the streaming assets; here
// they are installed with the game, so the main OBB path is that folder when it is present, and a
// fetch has nothing to download.
using System.IO;
using UnityEngine;

public interface IGooglePlayObbDownloader
{
    string PublicKey { get; set; }

    /// <summary>The main expansion file, or null when it is not on the device.</summary>
    string GetMainOBBPath();

    void FetchOBB();

    /// <summary>The fetch's progress, 0 to 1.</summary>
    float GetDownloadProgress();
}

public static class GooglePlayObbDownloadManager
{
    private static IGooglePlayObbDownloader s_Downloader;

    static GooglePlayObbDownloadManager()
    {
        EngineHost.Initializing += () => s_Downloader = null;
    }

    public static IGooglePlayObbDownloader GetGooglePlayObbDownloader()
    {
        if (s_Downloader == null)
        {
            s_Downloader = new InstalledObbDownloader();
        }
        return s_Downloader;
    }

    private class InstalledObbDownloader : IGooglePlayObbDownloader
    {
        public string PublicKey { get; set; }

        public string GetMainOBBPath()
        {
            string path = Application.streamingAssetsPath;
            return Directory.Exists(path) ? path : null;
        }

        public void FetchOBB()
        {
            if (GetMainOBBPath() == null)
            {
                Debug.LogError("[GooglePlayObbDownloader] The expansion files are missing: " + Application.streamingAssetsPath + " does not exist, and there is no store to fetch them from.");
            }
        }

        public float GetDownloadProgress()
        {
            return GetMainOBBPath() != null ? 1f : 0f;
        }
    }
}
