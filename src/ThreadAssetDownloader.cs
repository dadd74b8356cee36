/*
 * Downloads one asset file at a time on a background thread, resuming from the bytes already on
 * disk, checking the MD5 hash and then moving the file into place. The caller's thread only sets
 * _state and the three request flags, through StartNew, Start, Stop, Reset and Quit. The worker
 * loop in ThreadRun does the transfer, publishes the outcome and clears the flags in
 * DoResetOrStop. The public status properties hide the state while a stop is pending, so callers
 * do not see a result that is about to be discarded. Update is empty because the worker writes
 * progress straight into the asset.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;

public class ThreadAssetDownloader : AssetDownloader
{
    private Thread _loadingThread = null;
    private byte[] _loadingBuffer = null;

    /// <summary>
    /// Requests set by the caller and cleared by the worker. A stop returns to Ready, a reset also
    /// drops the asset and returns to Idle, and a quit also ends the thread.
    /// </summary>
    private bool _isStopping = false;
    private bool _isResetting = false;
    private bool _isQuitting = false;

    public ThreadAssetDownloader(AssetInfo asset = null, int timeout = 15)
    {
        StartNew(asset, timeout);
    }

    public override AssetDownloader.ErrorType Error
    {
        get {
            return (_state == State.Error && _isStopping == false) ?
                                                 _error : ErrorType.None;
        }
    }

    public override bool IsDownloading
    {
        get{ return (_state == State.Downloading && _isStopping == false); }
    }

    public override bool IsComplete
    {
        get {return (_state == State.Complete && _isStopping == false); }
    }

    public override bool IsIdle
    {
        // Reports not idle while a quit is pending, so StartNew cannot hand an asset to a thread
        // that is about to exit.
        get {return (_state == State.Idle && _isQuitting == false); }
    }

    public override void StartNew(AssetInfo asset, int timeout = 15)
    {
        DebugLogState("StartNew", asset);

        if (IsIdle && asset != null)
        {
            _asset = asset;
            _timeout = timeout;

            _state = State.Ready;

            Start();
        }
    }

    public override void Start()
    {
        DebugLogState("Start");

        if (_state == State.Ready || _state == State.Error)
        {
            if (_isQuitting == false)
            {
                _error = ErrorType.None;

                _state = State.Downloading;

                // The thread is created once and keeps polling. After that, setting _state to
                // Downloading is what makes the existing worker begin. The worker sets this field
                // back to null when it quits, so a later Start creates a new thread.
                if (_loadingThread == null)
                {
                    _loadingThread = new Thread(new ThreadStart(ThreadRun));
                    _loadingThread.Start();
                }
            }
        }
    }

    public override void Update()
    {
        // thread related states will update itself, require no updates here
    }

    public override void Stop()
    {
        DebugLogState("Stop");

        // Only a running download can be stopped. The worker checks the flag between 4096-byte
        // reads, so the stop takes effect once the current read returns.
        if (IsDownloading)
        {
            _isStopping = true;
        }
    }

    public override void Reset()
    {
        DebugLogState("Reset");

        if (_state != State.Idle && _isResetting == false)
        {
            _isStopping = true;
            _isResetting = true;
        }
    }

    public override void Quit()
    {
        DebugLogState("Quit");

        if (_loadingThread != null && _isQuitting == false)
        {
            _isStopping = true;
            _isResetting = true;
            _isQuitting = true;
        }
    }

    private void ThreadRun()
    {
        while (_isQuitting == false)
        {
            if (_state == State.Downloading)
            {
                State asLocalState = _state;
                // Local copies that are written back only if no stop was requested meanwhile, so a
                // stopped download ends as Ready rather than as Error or Complete.
                ErrorType asLocalError = _error;

                Stream stream = null;
                FileStream fileStream = null;

                try
                {
                    // asLocalError follows the phase in progress, Disk around file work and
                    // Network around the request and reads, so an exception is reported with the
                    // kind of step that raised it.
                    asLocalError = ErrorType.Disk;

                    _asset.EnsureBytesDownloaded();

                    if (_asset.bytesDownloaded < _asset.size)
                    {
                        fileStream = new FileStream(_asset.downloadFile, FileMode.OpenOrCreate, FileAccess.Write);
                        fileStream.Seek(_asset.bytesDownloaded, SeekOrigin.Begin);

                        asLocalError = ErrorType.Network;

                        HttpWebRequest request = WebRequest.Create(_asset.serverFile) as HttpWebRequest;
                        request.CachePolicy = new System.Net.Cache.HttpRequestCachePolicy(System.Net.Cache.HttpRequestCacheLevel.NoCacheNoStore);
                        // Resume example: with 3000 of 10000 bytes on disk, the file is positioned
                        // at 3000 and the request asks for bytes 3000 onward; a 206 reply is
                        // appended there.
                        request.AddRange(_asset.bytesDownloaded);

                        if (_timeout > 0)
                        {
                            request.Timeout = _timeout * 1000;
                            request.ReadWriteTimeout = request.Timeout;
                        }

                        HttpWebResponse response = request.GetResponse() as HttpWebResponse;
                        // A server that ignores the range sends the whole file, which is then
                        // written from the start.
                        if (response.StatusCode == HttpStatusCode.OK)
                        {
                            fileStream.Seek(0, SeekOrigin.Begin);
                            _asset.bytesDownloaded = 0;
                        }
                        stream = response.GetResponseStream();

                        if (_loadingBuffer == null)
                        {
                            _loadingBuffer = new byte[4096];
                        }

                        int bytesRead = 0;

                        while (!_isStopping && (bytesRead = stream.Read(_loadingBuffer, 0, _loadingBuffer.Length)) > 0)
                        {
                            asLocalError = ErrorType.Disk;
                            fileStream.Write(_loadingBuffer, 0, bytesRead);
                            _asset.bytesDownloaded += bytesRead;
                            asLocalError = ErrorType.Network;
                        }
                    }

                    // Also reached when the file was already complete before any request; in that
                    // case fileStream is null and only the hash check runs.
                    if (_asset.bytesDownloaded >= _asset.size)
                    {
                        asLocalError = ErrorType.Disk;

                        if (fileStream != null)
                        {
                            fileStream.Close();
                            fileStream = null;

                            _asset.EnsureBytesDownloaded();
                            if (_asset.bytesDownloaded < _asset.size)
                            {
                                Thread.Sleep(1000);
                            }
                        }

                        // Md5File returns uppercase hex without dashes and this comparison is
                        // case-sensitive, so the stored hash must use the same form to match. On a
                        // mismatch the downloaded file is deleted before the error is reported.
                        if (_asset.hash != QuabeRex.MTSecurity.Md5File(_asset.downloadFile))
                        {
                            File.Delete(_asset.downloadFile);

                            throw new System.Exception("Checksum failed!");
                        }
                        else
                        {
                            if (File.Exists(_asset.localFile)) File.Delete(_asset.localFile);
                            File.Move(_asset.downloadFile, _asset.localFile);

                            _asset.exists = true;
                            asLocalState = State.Complete;
                        }
                    }
                    else if (_isStopping == false)
                    {
                        // this shouldn't happen, try again
                        continue;
                    }
                }
                catch (System.Exception e)
                {
                    asLocalState = State.Error;
                    _errorMessage = "[TAD] " + e.Message;
                }
                finally
                {
                    if (stream != null)
                    {
                        stream.Close();
                        stream = null;
                    }

                    if (fileStream != null)
                    {
                        fileStream.Close();
                        fileStream = null;
                    }
                }

                // The outcome is published only after the finally block has closed both streams.
                if (_isStopping == false)
                {
                    _error = asLocalError;
                    _state = asLocalState;
                }

                DebugLogState("Finish downloading");
            }

            // Runs on every pass, whether or not a download ran, so a Stop or Reset issued in
            // another state is also carried out here.
            DoResetOrStop();
        }

        DebugLogState("Will Quit");

        DoResetOrStop();

        // Clearing _isQuitting after the thread reference makes IsIdle true again only once this
        // worker is finished.
        _loadingThread = null;
        _isQuitting = false;
    }

    private void DoResetOrStop()
    {
        if (_isResetting)
        {
            DebugLogState("Will Reset");

            _asset = null;
            _timeout = 0;
            _error = ErrorType.None;
            _state = State.Idle;
            _isStopping = false;
            _isResetting = false;
        }
        else if (_isStopping)
        {
            DebugLogState("Will Stop");

            _error = ErrorType.None;
            _state = State.Ready;
            _isStopping = false;
        }
    }

    private void DebugLogState(string title, AssetInfo asset = null)
    {
        string threadID = _loadingThread == null ? "null" : _loadingThread.ManagedThreadId.ToString();

        if (asset == null)
        {
            asset = _asset;
        }

        string assetName = asset != null ? asset.name : "null";
    }
}
