/*
 * Tracks one user's progress in one level group: the current level number, play count, play time
 * and a pass flag. Saving stores the next level when the current one is passed, and loading a
 * different level number resets the counters, so a passed level advances on reload. Setting the
 * pass flag or resetting notifies bound views only for the current user.
 */
using UnityEngine;
using UnityEngine.UI;
using QuabeRex.Utils;
using QuabeRex;

public class LevelStatus
{
	public LevelGroupType type;

	public LevelStatus(UserModel user, int level, LevelGroupType type)
	{
		_user = user;
		_level = level;
		this.type = type;
	}
	
	private UserModel _user;
	
	private int _level;

	public void DeserializeFromJson (MTJSONObject curJson, UserDataDeserializeType type)
	{
		// E.g. level 10 saved as passed is written as 11; loading 11 into a status at level 10
		// resets it to level 11 with zero counts before the counts are read.
		int level = curJson.GetInt ("level", 1);
		if (level != _level)
		{
			this.Reset(level);
		}
		// A missing key keeps the current play count, and play time is read as a string and parsed
		// into a long.
		PlayCount = curJson.GetInt ("playCount", PlayCount);
		PlayTime = System.Convert.ToInt64(curJson.GetString("playTime", PlayTime.ToString()));
	}
	
	public MTJSONObject SerializeToJson(UserDataSerializeType type)
	{
		MTJSONObject data = MTJSONObject.CreateDict();
		data.Set("level", (_isPass? _level+1: _level), true);
		data.Set("playCount", PlayCount, true);
		// Full server saves omit play time.
		if(type == UserDataSerializeType.ServerFull) {
			return data;
		}
		data.Set("playTime", PlayTime, true);
		return data;
	}

	private int _playCount;

	public int PlayCount {
		get {
			return _playCount;
		}
		set{
			_playCount = value;
		}
	}

	private long _playTimeInSeconds;

	public long PlayTime {
		get {
			return _playTimeInSeconds;
		}
		set {
			_playTimeInSeconds = value;
		}
	}

	public int Level {
		get {
			return _level;
		}
	}

	private bool _isPass;

	public bool IsPass {
		get {
			return _isPass;
		}
		set{
			_isPass = value;
			// Only the current user's change marks data for sync and notifies bindings; _user must
			// not be null here or in Reset.
			if(_user.CurrUser) {
				GameManager.Instance.MarkUserDataSyncIsDirty();
				ModelBinder.OnPropChanged(ModelPropKey.UserLevel.ToString());
			}
		}
	}

	/// <summary>
	/// 指示该Level是不是本关卡组的最后一关。
	/// </summary>
	/// <value><c>true</c> if this instance is last pass; otherwise, <c>false</c>.</value>
	public bool IsLastPass {
		get;
		set;
	}

	
	public void Reset(int level)
	{
		_level = level;
		_playCount = 0;
		_playTimeInSeconds = 0;
		_isPass = false;
		// Reset notifies bindings but does not mark data for sync.
		if(_user.CurrUser) {
			ModelBinder.OnPropChanged(ModelPropKey.UserLevel.ToString());
		}
	}

	public bool IsBonusLevel() {
		return this.type == LevelGroupType.Bonus;
	}

	public bool IsMainLevel() {
		return this.type == LevelGroupType.Main;
	}

	public bool IsBeachActivityLevel() {
		return this.type == LevelGroupType.BeachActivity;
	}
	
	public bool IsHalloweenActivityLevel() {
		return this.type == LevelGroupType.HalloweenActivity;
	}
	
	public bool IsMainOrBonusLevel() {
		return this.type == LevelGroupType.Main || this.type == LevelGroupType.Bonus;	
	}

	public bool IsOtherLevel() {
		return this.type == LevelGroupType.Other;
	}
	
	public System.Type GetStartBoxType() {
		// Halloween levels use their own start box type, and every other group uses LevelStart.
		if (this.IsHalloweenActivityLevel()) {
			return typeof(LevelStartHalloween);
		}
		else {
			return typeof(LevelStart);
		}
	}

}
