/*
 * Persistent singleton component that measures FPS from unscaled frame time on each Update. It
 * then updates a rolling window of recent values (average, min, max) and, while a named event is
 * recording, per-event counters. StartEventRecord closes any running record first. Closing raises
 * EVENT_RECORD_FINISH with the event name before the counters reset.
 */
using System.Collections.Generic;
using UnityEngine;

public class FPSHelper : MonoBehaviour
{
    public static string EVENT_RECORD_FINISH = "FPSHelper_event_record_finish";
    

    // 当前FPS
    private float _currFPS;
    public float CurrFPS { get { return _currFPS; } }

    // FPS缓存值
    [SerializeField]
    private int _cacheFPSCount = 60;

    private List<float> _cacheFPS = new List<float>();
    private int _cacheIndex = 0;
    private float _cacheAverageFPS;
    public float CacheAverageFPS { get { return _cacheAverageFPS; } }
    private float _cacheMinFPS = float.MaxValue;
    public float CacheMinFPS { get { return _cacheMinFPS; } }
    private float _cacheMaxFPS;
    public float CacheMaxFPS { get { return _cacheMaxFPS; } }
    

    // Event
    [SerializeField]
    private float _warnFPSLine = 60.0f / 1.8f;

    [SerializeField]
    private float _errorFPSLine = 1.0f;

    private string _eventType = string.Empty;

    private float _eventTimeCount;
    public float EventTimeCount { get { return _eventTimeCount; } }

    private ulong _eventFrameCount;
    public ulong EventFrameCount { get { return _eventFrameCount; } }

    private ulong _eventWarnFPSCount;
    public ulong EventWarnFPSCount { get { return _eventWarnFPSCount; } }

    private ulong _eventErrorFPSCount;
    public ulong EventErrorFPSCount { get { return _eventErrorFPSCount; } }

    /// <summary>
    /// Frames divided by accumulated unscaled seconds: for example, 120 frames over 2.0 s gives 60.
    /// Returns 0 when no event is recording.
    /// </summary>
    public float EventAverageFPS()
    {
        if (IsEventRecord())
        {
            return _eventFrameCount / _eventTimeCount;
        }
        return 0;
    }

    public bool IsEventRecord()
    {
        // A null or empty event type means no recording, so StartEventRecord with an empty string
        // starts nothing.
        return !string.IsNullOrEmpty(_eventType);
    }

    public void StartEventRecord(string eventType)
    {
        EndEventRecord();

        _eventType = eventType;
    }

    public void EndEventRecord()
    {
        if (!IsEventRecord())
        {
            return;
        }

        QuabeRex.EventManager.ExecuteEvent<string>(EVENT_RECORD_FINISH, _eventType);

        _eventType = string.Empty;
        _eventTimeCount = 0f;
        _eventFrameCount = 0;
        _eventWarnFPSCount = 0;
        _eventErrorFPSCount = 0;
    }

    // Instance data
    public static FPSHelper _instance;
    public static FPSHelper Instance
    {
        get
        {
            return _instance;
        }
    }

    public void Awake()
    {
        // Later copies destroy their own GameObject, so the first instance survives scene loads
        // and stays in Instance.
        if (_instance != null && _instance != this)
        {
            Destroy(gameObject);
            return;
        }

        // 持久
        _instance = this;
        DontDestroyOnLoad(gameObject);
    }

    void Update()
    {
        _currFPS = 1.0f / Time.unscaledDeltaTime;
        UpdateCacheFPSInfo();
        UpdateEventFPSInfo();
    }

    private void UpdateCacheFPSInfo()
    {
        // A window size below 1 turns off the rolling statistics.
        if (_cacheFPSCount < 1)
        {
            return;
        }

        // 更新帧率数组
        if (_cacheFPS.Count > _cacheIndex)
        {
            _cacheFPS[_cacheIndex] = _currFPS;
        }
        else
        {
            _cacheFPS.Add(_currFPS);
        }
        _cacheIndex = (_cacheIndex + 1) % _cacheFPSCount;

        // 更新帧率缓存信息
        _cacheAverageFPS = 0;
        // Average, min and max are recomputed over all stored values every frame.
        _cacheMinFPS = float.MaxValue;
        _cacheMaxFPS = 0;
        foreach (float currCacheFPS in _cacheFPS)
        {
            _cacheAverageFPS += currCacheFPS;
            _cacheMinFPS = Mathf.Min(currCacheFPS, _cacheMinFPS);
            _cacheMaxFPS = Mathf.Max(currCacheFPS, _cacheMaxFPS);
        }
        _cacheAverageFPS = _cacheAverageFPS / _cacheFPS.Count;
    }

    private void UpdateEventFPSInfo()
    {
        if (!IsEventRecord())
        {
            return;
        }

        _eventFrameCount++;
        _eventTimeCount += Time.unscaledDeltaTime;
        if (_currFPS < _warnFPSLine)
        {
            _eventWarnFPSCount++;
        }
        if (_currFPS < _errorFPSLine)
        {
            _eventErrorFPSCount++;
        }
    }
}
