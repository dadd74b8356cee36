// Stand-in for the Google Play OBB downloader plug-in (GooglePlayObbDownloadManager and
// IGooglePlayObbDownloader). The expansion file of a split build holds the streaming assets; here
// they are installed with the game, so the main OBB path is that folder when it is present. Only a
// test's own call takes the expansion file off the device (ExpansionFileAbsent); a fetch brings it
// back from the installed folder.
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

    /// <summary>True while the expansion file is not on the device; only a test's own call sets it.</summary>
    public static bool ExpansionFileAbsent;

    static GooglePlayObbDownloadManager()
    {
        EngineHost.Initializing += () =>
        {
            s_Downloader = null;
            ExpansionFileAbsent = false;
        };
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
            return !ExpansionFileAbsent && Directory.Exists(path) ? path : null;
        }

        public void FetchOBB()
        {
            ExpansionFileAbsent = false;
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
