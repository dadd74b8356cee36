/// <summary>
/// Downloads one missing asset at a time, resuming a partial download, and verifies it against its
/// hash. AssetBundleManager drives it by polling its state each frame.
/// </summary>
public abstract class AssetDownloader
{
    public enum ErrorType
    {
        None,
        Network,
        Disk
    }

    protected enum State
    {
        Idle,
        Ready,
        Downloading,
        Complete,
        Error
    }

    protected AssetInfo _asset;
    protected int _timeout;
    protected State _state = State.Idle;
    protected ErrorType _error = ErrorType.None;
    protected string _errorMessage;

    public AssetInfo Asset
    {
        get { return _asset; }
    }

    public string ErrorMessage
    {
        get { return _errorMessage; }
    }

    public virtual ErrorType Error
    {
        get { return _state == State.Error ? _error : ErrorType.None; }
    }

    public virtual bool IsDownloading
    {
        get { return _state == State.Downloading; }
    }

    public virtual bool IsComplete
    {
        get { return _state == State.Complete; }
    }

    public virtual bool IsIdle
    {
        get { return _state == State.Idle; }
    }

    /// <summary>
    /// Takes a new asset when idle and starts downloading it.
    /// </summary>
    public abstract void StartNew(AssetInfo asset, int timeout = 15);

    /// <summary>
    /// Starts (again, after an error) the current asset's download.
    /// </summary>
    public abstract void Start();

    public abstract void Update();

    /// <summary>
    /// Interrupts the download, keeping what was downloaded; the asset can be started again.
    /// </summary>
    public abstract void Stop();

    /// <summary>
    /// Stops and lets go of the asset: the downloader is idle again.
    /// </summary>
    public abstract void Reset();

    public abstract void Quit();
}
