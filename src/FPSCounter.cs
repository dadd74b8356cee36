/*
 * Keeps one counter alive across scenes that measures frame rate from Time.deltaTime and shows a
 * rolling summary in a UI Text on the same object. Each Update stores the current rate in a ring
 * buffer and recomputes its average, minimum and maximum. If an event recording is active, it also
 * counts frames, elapsed time and frames below the warn and error lines. LateUpdate writes the
 * rolling summary to the text.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FPSCounter : MonoBehaviour 
{
    public static FPSCounter Instance { get { return _instance; } }
	public static FPSCounter _instance;
	public Text _fps;
	
	[SerializeField]
	private int _cacheFPSCount = 60;            // 缓存 n 帧的FPS（如果此值小于1则不缓存）
	[SerializeField]
	private float _warnFPSLine = 1000f / 30;    // warn线： fps < _warnFPSLine 时，_eventWarnFPSCount+1
	[SerializeField]
	private float _errorFPSLine = 1f;           // error线： fps < _errorFPSLine 时，_eventErrorFPSCount+1

	public float CurrFPS { get { return _currFPS; } }
	public float CacheAverageFPS { get { return _cacheAverageFPS; } }
	public float CacheMinFPS { get { return _cacheMinFPS; } }
	public float CacheMaxFPS { get { return _cacheMaxFPS; } }
	public float EventTimeCount { get { return _eventTimeCount; } }
	public ulong EventFrameCount { get { return _eventFrameCount; } }
	public ulong EventWarnFPSCount { get { return _eventWarnFPSCount; } }
	public ulong EventErrorFPSCount { get { return _eventErrorFPSCount; } }

	private float _currFPS = 0f;
	private int _cacheIndex = 0;
	private List<float> _cacheFPS = new List<float>();
	private float _cacheAverageFPS = 0f;
	private float _cacheMinFPS = float.MaxValue;
	private float _cacheMaxFPS = 0f;

	private string _eventType = string.Empty;
	private float _eventTimeCount = 0;
	private ulong _eventFrameCount = 0;
	private ulong _eventWarnFPSCount = 0;
	private ulong _eventErrorFPSCount = 0;

	public static string EVENT_RECORD_FINISH = "FPSHelper_event_record_finish";

	public float EventAverageFPS()
	{
		if(IsEventRecord())
		{
			// For example, 120 frames recorded over 2.5 seconds gives 48 fps.
			return (float)_eventFrameCount / _eventTimeCount;
		}
		return 0f;
	}

	public bool IsEventRecord()
	{
		return !string.IsNullOrEmpty(_eventType);
	}

	public void StartEventRecord(string eventType)
	{
		// Any current recording is ended first so the counters restart from zero; a null or empty
		// type leaves recording off.
		EndEventRecord ();
		_eventType = eventType;
	}

	public void EndEventRecord()
	{
		if(!IsEventRecord())
		{
			return;
		}

		_eventType = string.Empty;
		_eventTimeCount = 0;
		_eventFrameCount = 0;
		_eventWarnFPSCount = 0;
		_eventErrorFPSCount = 0;
	}
	
	public void Awake() 
	{
		// A later duplicate, such as one in a reloaded scene, destroys its own object and keeps
		// the existing instance.
		if ( _instance != null && _instance != this ) {
			Destroy( gameObject );
			return;
		}
		
		_instance = this;
		DontDestroyOnLoad( gameObject );
		
		_fps = GetComponent<Text>();
	}

    private void Update()
    {
		// A deltaTime of 0.02 s gives 50 fps.
		_currFPS = 1f / Time.deltaTime;

		UpdateCacheFPSInfo ();
		UpdateEventFPSInfo ();
	}

	private void UpdateCacheFPSInfo()
	{
		if (_cacheFPSCount < 1) {
			return;
		}

		// The list grows until it holds _cacheFPSCount entries, then the oldest slot is
		// overwritten: with a size of 3 the index runs 0, 1, 2, 0, so the fourth sample replaces
		// the first.
		if (_cacheFPS.Count > _cacheIndex) {
			_cacheFPS[_cacheIndex] = _currFPS;
		} else {
			_cacheFPS.Add(_currFPS);
		}
		_cacheIndex = (_cacheIndex + 1) % _cacheFPSCount;

		_cacheAverageFPS = 0;
		_cacheMinFPS = float.MaxValue;
		_cacheMaxFPS = 0;
		foreach (float fps in _cacheFPS) {
			_cacheAverageFPS += fps;
			_cacheMinFPS = Mathf.Min(fps, _cacheMinFPS);
			_cacheMaxFPS = Mathf.Max(fps, _cacheMaxFPS);
		}
		// The divisor is the current list size, so before the buffer fills the average covers only
		// the samples taken so far.
		_cacheAverageFPS = _cacheAverageFPS / _cacheFPS.Count;
	}

	private void UpdateEventFPSInfo()
	{
		if (!IsEventRecord()) {
			return;
		}

		_eventFrameCount++;
		_eventTimeCount += Time.deltaTime;
		if (_currFPS < _warnFPSLine) {
			_eventWarnFPSCount++;
		}
		if (_currFPS < _errorFPSLine) {
			_eventErrorFPSCount++;
		}
	}

    private void LateUpdate()
    {
        _fps.text = string.Format("Avg: {0:f2}    Max: {1:f2}   Min: {2:f2}" , CacheAverageFPS , CacheMaxFPS , CacheMinFPS);
    }
}
