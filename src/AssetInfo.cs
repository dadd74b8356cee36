using System.IO;

/// <summary>
/// One file of the asset manifest: its name, size and hash, whether it is present locally, and
/// for a missing one where it is downloaded from and to, and how much of it is there already.
/// </summary>
public class AssetInfo
{
    public string name;
    public int size;
    public string hash;
    public bool exists;
    public string localFile;
    public string serverFile;
    public string downloadFile;
    public int bytesDownloaded;

    /// <summary>
    /// Takes the downloaded byte count from the partial download file on disk.
    /// </summary>
    public void EnsureBytesDownloaded()
    {
        if (!string.IsNullOrEmpty(downloadFile) && File.Exists(downloadFile))
        {
            bytesDownloaded = (int)new FileInfo(downloadFile).Length;
        }
        else
        {
            bytesDownloaded = 0;
        }
    }
}
