/*
 * Holds one activity's per-user timing and lifecycle flags and round-trips them through a JSON
 * dictionary. DeserializeFromJson keeps the given object as its backing store. SerializeToJson
 * writes the fields back into that same object, so keys written elsewhere stay in it unless clear
 * is true. A null input resets every field to its empty state.
 */
using UnityEngine;
using QuabeRex.Utils;

public abstract class ActivityUserModel
{
	protected ActivityUserModel()
	{}
	
	/// <summary>
	/// Backing dictionary shared by the two JSON methods; Reset replaces it with a fresh empty one.
	/// </summary>
	private MTJSONObject _data; // 持久化数据

	public long preStartTime;
	public double preStartTimeLeft;
	public long startTime;
	public double timeLeft;
	public long lastRefreshTime;
	public long timeUpTime;
	public bool isClosed;
	public bool isCompleted;
	
	public bool isOpenCutsceneTriggered;
	public bool isOpenCutsceneFinished;
	public bool isCloseCutsceneTriggered;
	public bool isCloseCutsceneFinished;
	
	public bool hasSentMail;
	public bool isServerCallClose;

	/// <summary>
	/// 活动倒计时，包括活动预开启时间
	/// </summary>
	/// <value>剩余时间</value>
	public double timeLeftForDisplay { get {
		// A running activity shows the main countdown; otherwise a set pre-start time shows the
		// pre-start countdown, and with neither the display is 0. E.g. startTime 0, preStartTime
		// 5000 and preStartTimeLeft 30 gives 30.
		if (startTime > 0) {
			return timeLeft;
		}
		else if (preStartTime > 0) {
			return preStartTimeLeft;
		}
		return 0.0;
	} }

	/// <summary>
	/// 重置数据，不同类型的活动根据需要覆盖这个方法
	/// </summary>
	public virtual void Reset()
	{
		_data = MTJSONObject.CreateDict();
		preStartTime = 0;
		preStartTimeLeft = 0;
		startTime = 0;
		timeLeft = 0;
		lastRefreshTime = 0;
		timeUpTime = 0;
		isClosed = false;
		isCompleted = false;

		isOpenCutsceneTriggered = false;
		isOpenCutsceneFinished = false;
		isCloseCutsceneTriggered = false;
		isCloseCutsceneFinished = false;

		hasSentMail = false;
		isServerCallClose = false;
	}

	/// <summary>
	/// 需要子类重写，不同类型的活动需要保存的数据不同
	/// </summary>
	/// <returns></returns>
	public virtual MTJSONObject SerializeToJson(bool clear = false)
	{
		// Created on demand, so serializing works before any reset or load.
		if (_data == null) {
			_data = MTJSONObject.CreateDict();
		}
		if (clear) {
			_data.dict.Clear();
		}
		
		// The returned object is the stored dictionary itself, so later changes made by the caller
		// reach this model's store.
		MTJSONObject data = _data;
		data.Add("preStartTime", preStartTime);
		data.Add("preStartTimeLeft", preStartTimeLeft);
		data.Add("startTime", startTime);
		data.Add("timeLeft", timeLeft);
		data.Add("lastRefreshTime", lastRefreshTime);
		data.Add("timeUpTime", timeUpTime);
		data.Add("isClosed", isClosed);
		data.Add("isCompleted", isCompleted);

		data.Add("isOpenCutsceneTriggered", isOpenCutsceneTriggered);
		data.Add("isOpenCutsceneFinished", isOpenCutsceneFinished);
		data.Add("isCloseCutsceneTriggered", isCloseCutsceneTriggered);
		data.Add("isCloseCutsceneFinished", isCloseCutsceneFinished);

		data.Add("hasSentMail", hasSentMail);
		data.Add("isServerCallClose", isServerCallClose);

		return data;
	}

	/// <summary>
	/// 不同类型的活动根据需要覆盖这个方法，解析对应服务器发送的数据
	/// </summary>
	/// <param name="data">JSON Data.</param>
	public virtual void DeserializeFromJson(MTJSONObject data)
	{
		if (data != null) {
			_data = data;
			// Each missing key falls back to 0 or false, the same values Reset sets.
			preStartTime = data.GetLong ("preStartTime", 0);
			preStartTimeLeft = data.GetDouble ("preStartTimeLeft", 0);
			startTime = data.GetLong ("startTime", 0);
			timeLeft = data.GetDouble ("timeLeft", 0);
			lastRefreshTime = data.GetLong ("lastRefreshTime", 0);
			timeUpTime = data.GetLong ("timeUpTime", 0);
			isClosed = data.GetBool ("isClosed", false);
			isCompleted = data.GetBool("isCompleted", false);

			isOpenCutsceneTriggered = data.GetBool("isOpenCutsceneTriggered", false);
			isOpenCutsceneFinished = data.GetBool("isOpenCutsceneFinished", false);
			isCloseCutsceneTriggered = data.GetBool("isCloseCutsceneTriggered", false);
			isCloseCutsceneFinished = data.GetBool("isCloseCutsceneFinished", false);
			hasSentMail = data.GetBool("hasSentMail", false);
			isServerCallClose = data.GetBool("isServerCallClose", false);
		}
		else {
			Reset();
		}
	}
}
