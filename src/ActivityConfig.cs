/*
 * Holds one activity's schedule, level gates, task list and unlock lists, and converts them to and
 * from an MTJSONObject dictionary. DeserializeFromJson reads each key with a default and keeps the
 * source object in _data. SerializeToJson then adds into that same object, or into a new
 * dictionary if nothing was read, so it rewrites the stored data. On the JSON side the lists are
 * comma-joined strings, and here they are string arrays. IsNeedPreOpen is derived from the three
 * preview fields rather than stored.
 */
using UnityEngine;
using UnityEngine.UI;
using Coffee.UIExtensions;
using QuabeRex.Utils;


/// 活动的配置类
public class ActivityConfig
{
	/// <summary>
	/// The JSON object last read or written; SerializeToJson adds into it instead of building a new
	/// one.
	/// </summary>
	private MTJSONObject _data;
	public string Type
	{
		get;
		set;
	}
	
	
	public int Id 
	{	
		get;
		protected set;
	}
	
	public long PreOpenTime
	{	
		get; 
		protected set;
	}

	public int PreStartLevel
	{
		get;
		protected set;
	}
	
	public string[] PreStartTasks
	{
		get;
		protected set;
	}

	public bool IsGrayScaleTest 
	{
		get; 
		protected set;
	}
	
	public bool IsNeedPreOpen 
	{
		// True if any preview gate is set: a positive preview time, a positive preview level, or
		// at least one preview task. E.g. PreOpenTime 0, PreStartLevel 0 and PreStartTasks {"a"}
		// give true.
		get { return PreOpenTime > 0 || PreStartLevel > 0 || (PreStartTasks != null && PreStartTasks.Length > 0); }
	}
	
	public long OpenTime 
	{ 
		get;
		protected set;
	}
	
	public long CloseTime 
	{
		get;
		protected set;
	}
	
	public int Duration
	{ 
		get;
		protected set;
	}
	
	public int Level 
	{ 
		get;
		protected set;
	}

	public MTJSONObject Furnitures 
	{ 
		get;
		protected set;
	}

	public string[] Tasks
	{ 
		get;
		protected set;
	}


	public string[] UnlockCharacters
	{ 
		get;
		protected set;
	}

	public string[] UnlockFunFacts
	{
		get;
		protected set;
	}
	public string[] UnlockHouseIds
	{
		get;
		protected set;
	}
	#region 营销活动促销信息
	public string PromotionSaleIAPKey{
		get;
		protected set;
	}
	public string PromotionSaleTitleKey{
		get;
		protected set;
	}
	#endregion

	public virtual MTJSONObject SerializeToJson() {
		if (_data == null) {
			_data = MTJSONObject.CreateDict();
		}

		MTJSONObject data = _data;
		data.Add("activityID", Id);
		data.Add("type", Type);
		data.Add("previewLevel", PreStartLevel);
		data.Add("level", Level);
		data.Add("previewStartAt", PreOpenTime);
		data.Add("startAt", OpenTime);
		data.Add("endAt", CloseTime);
		data.Add("duration", Duration);
		data.Add("furniture",Furnitures);
		// Arrays are written comma-joined and split again on reading, so an entry that itself
		// holds a comma comes back as two entries.
		data.Add("previewTask", string.Join(",", PreStartTasks));
		data.Add("task", string.Join(",", Tasks));
		data.Add("unlockCharacters", string.Join(",", UnlockCharacters));
		data.Add("unlockFunFacts", string.Join(",", UnlockFunFacts));
		data.Add("inTestCountry", IsGrayScaleTest);
		// House ids are written only when there are some, while the other lists are always
		// written, possibly as an empty string.
		if (UnlockHouseIds != null && UnlockHouseIds.Length > 0) {
			data.Add("unlockHouseIds", string.Join(",", UnlockHouseIds));
		}
		//促销信息
		if (!string.IsNullOrEmpty (PromotionSaleIAPKey)) {
			data.Add ("discountIAP", PromotionSaleIAPKey);
		}
		if (!string.IsNullOrEmpty (PromotionSaleTitleKey)) {
			data.Add ("discountTitle", PromotionSaleTitleKey);
		}
		return data;
	}
	public virtual void DeserializeFromJson(MTJSONObject data) {
		// A null argument leaves every property unchanged.
		if (data != null)
		{
			_data = data;
			Id = data.GetInt("activityID", 0);
			Type = data.GetString("type", string.Empty);
			PreOpenTime = data.GetLong("previewStartAt", 0);
			OpenTime = data.GetLong("startAt", 0);
			CloseTime = data.GetLong("endAt", 0);
			Duration = data.GetInt("duration", 0);
			PreStartLevel = data.GetInt("previewLevel", 0);
			Level = data.GetInt("level", 0);
			Furnitures = data.Get("furniture");
			string tasks = data.GetString("previewTask", string.Empty);
			// An empty or missing value gives a zero-length array, where a plain Split would give
			// {""}.
			if (string.IsNullOrEmpty(tasks)) {
				PreStartTasks = new string[0];
			} else {
				PreStartTasks = tasks.Split(',');
			}
			tasks = data.GetString("task", string.Empty);
			if (string.IsNullOrEmpty(tasks)) {
				Tasks = new string[0];
			} else {
				Tasks = tasks.Split(',');
			}
			string unlockCharacters = data.GetString("unlockCharacters", string.Empty);
			UnlockCharacters = string.IsNullOrEmpty(unlockCharacters) ? new string[0] : unlockCharacters.Split(',');

			string unlockFunFacts = data.GetString("unlockFunFacts", string.Empty);
			UnlockFunFacts = string.IsNullOrEmpty(unlockFunFacts) ? new string[0] : unlockFunFacts.Split(',');

			IsGrayScaleTest = data.GetBool("inTestCountry", false);
			string unlockHouseIds = data.GetString ("unlockHouseIds", string.Empty);
			if (unlockHouseIds != null) {
				// Unlike the other lists, empty entries are dropped here, so "a,,b" gives
				// {"a","b"}.
				UnlockHouseIds = unlockHouseIds.Split (new char[]{ ',' }, System.StringSplitOptions.RemoveEmptyEntries);
			}
			// Ensures the property is never left null after a read, even when no string came back.
			if (UnlockHouseIds == null) {
				UnlockHouseIds = new string[0];
			}

			PromotionSaleIAPKey = data.GetString ("discountIAP", string.Empty);
			PromotionSaleTitleKey = data.GetString ("discountTitle", string.Empty);
		}
	}
}
