/*
 * Keeps app-wide clocks in one persistent instance: two second counts since 1970, one from the UTC
 * utility and one from the local wall clock, advanced each frame by unscaled time and resynced at
 * startup and after pauses, plus a scaled foreground time.
 */
using UnityEngine;
using QuabeRex;
using System;

public class Timmer : MonoBehaviour
{
  public static Timmer instance;

  public static float gameForegroundTime = 0;

  public static double localTimeStamp = QuabeRex.Utils.TimeUtil.GetUTCTimestamp();
  /// <summary>
  /// Subtracting the local-kind epoch from DateTime.Now gives local wall-clock seconds, so at UTC+8
  /// it runs about 28800 ahead of a UTC count.
  /// </summary>
  public static double localTimeStampLocal =
    (DateTime.Now.Subtract(new DateTime(1970, 1, 1, 0, 0, 0,
        DateTimeKind.Local))).TotalSeconds;

  private float realtimeSeconds = -1f;
  private float realTimeBeginPoint = -1f;
  private const float GET_SERVER_TIME_INTERNAL = 30f;
  private float _getServerTimeDelay = 0f;

  void Awake()
  {
    // A second copy, such as one in a reloaded scene, destroys itself and the first stays.
    if (instance != null)
    {
      Destroy(gameObject);
      return;
    }

    instance = this;

    gameForegroundTime = 0;

    DontDestroyOnLoad(gameObject);

    localTimeStamp =  QuabeRex.Utils.TimeUtil.GetUTCTimestamp();
    localTimeStampLocal = System.DateTime.Now.Subtract(new System.DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Local)).TotalSeconds;
  }

  void Update()
  {
    if (_firstFrameAfterPause)
    {
      _firstFrameAfterPause = false;
      localTimeStamp =  QuabeRex.Utils.TimeUtil.GetUTCTimestamp();
      localTimeStampLocal = System.DateTime.Now.Subtract(new System.DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Local)).TotalSeconds;
    }
    else
    {
      // Unscaled time keeps these counts moving when Time.timeScale is 0 or changed.
      localTimeStamp += Time.unscaledDeltaTime;
      localTimeStampLocal += Time.unscaledDeltaTime;
    }

    gameForegroundTime += Time.deltaTime;

    _getServerTimeDelay -= Time.deltaTime;

    // realtimeSeconds only advances once a server time is held and scaled time is moving.
    if (realtimeSeconds > 0 && Time.deltaTime > 0)
    {
      realtimeSeconds += Time.deltaTime;
    }

    if (_getServerTimeDelay <= 0)
    {
      _getServerTimeDelay = GET_SERVER_TIME_INTERNAL;
    }
  }

  private bool _firstFrameAfterPause = false;

  void OnApplicationPause(bool pauseStatus)
  {
    // Set on both pause and resume, so the first frame afterwards resyncs from the system clock
    // instead of adding a frame delta.
    _firstFrameAfterPause = true;
    _getServerTimeDelay = 0;

    if (pauseStatus == false)
    {
      localTimeStamp =  QuabeRex.Utils.TimeUtil.GetUTCTimestamp();
      localTimeStampLocal = System.DateTime.Now.Subtract(new System.DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Local)).TotalSeconds;
    }
  }

  void GetServerTime()
  {
    GameServerHelper.Instance.GetRealTime(
      (www) =>
      {
        int ret;
        if (string.IsNullOrEmpty(www.error) && int.TryParse(www.text, out ret))
        {
          this.realtimeSeconds = ret;
          // MaxValue keeps the delay from reaching zero after a success; on failure the delay is
          // back to 30 seconds and -1 marks that no server time is held.
          this._getServerTimeDelay = float.MaxValue;
          this.realTimeBeginPoint = Time.realtimeSinceStartup;
        }
        else
        {
          this._getServerTimeDelay = GET_SERVER_TIME_INTERNAL;
          this.realTimeBeginPoint = -1f;
          this.realtimeSeconds = -1f;
        }
      });
  }
}
