/*
 * Downloads one asset file with UnityWebRequest, driven from the caller's Update calls instead of
 * a thread. Start sends a request for the bytes not yet on disk. Update tracks progress and a
 * stall timeout, and when the request ends it writes the received bytes into the download file at
 * the resume offset, checks the MD5 hash and moves the file into place. Received data stays in the
 * request's memory buffer until the request finishes or is stopped, and only then reaches disk.
 */
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

public class UWRAssetDownloader : AssetDownloader
{
    private UnityWebRequest _loader = null;

    /// <summary>
    /// Offset in the download file where this request's data begins. It is set from the bytes on
    /// disk at Start and reset to 0 when the server answers 200 with the whole file.
    /// </summary>
    private int _bytesStart;
    /// <summary>
    /// Seconds of frame time that have passed with no new bytes; any progress sets it back to 0.
    /// </summary>
    private float _timeCount;

    public UWRAssetDownloader(AssetInfo asset = null, int timeout = 15)
    {
        StartNew(asset, timeout);
    }

    public override void StartNew(AssetInfo asset, int timeout = 15)
    {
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
        if (_state == State.Ready || _state == State.Error)
        {
            _error = ErrorType.None;
            _timeCount = 0;

            _state = State.Downloading;

            _asset.EnsureBytesDownloaded();
            _bytesStart = _asset.bytesDownloaded;

            // When the file is already fully present, no request is sent and the next Update goes
            // straight to the hash check.
            if (_bytesStart < _asset.size)
            {
                _loader = UnityWebRequest.Get(_asset.serverFile);

                if (_bytesStart > 0)
                {
                    // Example: with 4000 bytes on disk this sends "bytes=4000-"; with nothing on
                    // disk no header is sent.
                    _loader.SetRequestHeader("RANGE", "bytes=" + _bytesStart + "-");
                }

                _loader.Send();
            }
        }
    }

    public override void Update()
    {
        if (_state == State.Downloading)
        {
            if (_loader != null)
            {
                if (_loader.isDone == false)
                {
                    int bytesRead = _asset.bytesDownloaded;

                    // Progress is the offset plus the bytes this request has received so far, e.g.
                    // 4000 + 1500 = 5500.
                    _asset.bytesDownloaded = _bytesStart + (int)_loader.downloadedBytes;

                    if (_timeout > 0)
                    {
                        if (bytesRead == _asset.bytesDownloaded)
                        {
                            _timeCount += Time.deltaTime;

                            // With a timeout of 15, about 15 seconds of frames without progress
                            // trigger this. Stop saves the partial data and sets Ready, which is
                            // then overwritten with Error so a later Start can resume.
                            if (_timeCount > _timeout)
                            {
                                Stop();

                                _error = ErrorType.Network;
                                _state = State.Error;
                            }
                        }
                        else
                        {
                            _timeCount = 0;
                        }
                    }

                    return;
                }
                else
                {
                    if (_loader.isError || (_loader.responseCode != 200 && _loader.responseCode != 206))
                    {
                        _error = ErrorType.Network;
                        _errorMessage = "[UAD] " + _loader.responseCode + " : " + _loader.error;
                        _state = State.Error;
                        _asset.EnsureBytesDownloaded();
                    }
                    else
                    {
                        // A 200 means the whole file came back, so it is written from the start of
                        // the file instead of at the resume offset.
                        if (_loader.responseCode == 200) _bytesStart = 0;
                        SaveCurDataDownloaded(false);
                    }

                    _loader.Dispose();
                    _loader = null;
                }
            }

            // Reached in the same Update call right after saving, and also after a Start that sent
            // no request.
            if (_asset.bytesDownloaded >= _asset.size)
            {
                try
                {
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
                        _state = State.Complete;
                    }
                }
                catch (System.Exception e)
                {
                    _error = ErrorType.Disk;
                    _errorMessage = "[UAD] " + e.Message;
                    _state = State.Error;
                }
            }
        }
    }

    public override void Stop()
    {
        if (IsDownloading)
        {
            if (_loader != null)
            {
                _loader.Abort();
                // Aborted data is still saved so the next Start resumes after it. Disk errors are
                // ignored here so the stop still ends in Ready.
                SaveCurDataDownloaded(true);

                _loader.Dispose();
                _loader = null;
            }

            _error = ErrorType.None;
            _state = State.Ready;
        }
    }

    public override void Reset()
    {
        if (_state != State.Idle)
        {
            // Stop runs first so partially received bytes reach disk before the asset is dropped.
            Stop();

            _timeCount = 0;
            _bytesStart = 0;
            _asset = null;
            _timeout = 0;
            _error = ErrorType.None;
            _state = State.Idle;
        }
    }

    public override void Quit()
    {
        Reset();
    }

    private void SaveCurDataDownloaded(bool ignoreError)
    {
        byte[] bytes = _loader.downloadHandler.data;

        if (bytes != null && bytes.Length > 0)
        {
            FileStream fileStream = null;

            try
            {
                fileStream = new FileStream(_asset.downloadFile, FileMode.OpenOrCreate, FileAccess.Write);
                // OpenOrCreate keeps existing bytes, so writing at _bytesStart extends what
                // earlier requests saved.
                fileStream.Seek(_bytesStart, SeekOrigin.Begin);
                fileStream.Write(bytes, 0, bytes.Length);
            }
            catch (System.Exception e)
            {
                if (ignoreError == false)
                {
                    _error = ErrorType.Disk;
                    _errorMessage = "[UAD] " + e.Message;
                    _state = State.Error;
                }
            }
            finally
            {
                if (fileStream != null)
                {
                    fileStream.Close();
                    fileStream = null;
                }
            }

            _asset.EnsureBytesDownloaded();
        }
    }
}
