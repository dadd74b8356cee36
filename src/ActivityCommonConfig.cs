/*
 * Loads the activity map-item table from the game configuration into a list of ActivityMapItem
 * entries and answers lookups by ActivityType against that list. A lazily created component on its
 * own GameObject holds the list and survives scene loads. Init must run before the lookups; until
 * then mapItems is empty unless something else fills it. Each lookup scans the list for the first
 * entry whose activityEnums string equals the enum's name, and otherwise logs an error and returns
 * null. BalloonStaticItem is a serializable struct of cutscene attachment paths that the balloon
 * activity config fills.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Utils;

/// <summary>
/// 活动通用表格配置 
/// </summary>
public class ActivityCommonConfig : MonoBehaviour
{
	//活动地图对象配置
	public List<ActivityMapItem> mapItems = new List<ActivityMapItem>();
	private static ActivityCommonConfig _instance = null;
	public static ActivityCommonConfig Instance{
		get{
			// The component is created on first access. Unity's overloaded null check means a
			// destroyed instance is recreated on a later access.
			if (_instance == null)
			{
				GameObject go = new GameObject("ActivityCommonConfig");
				_instance = go.AddComponent<ActivityCommonConfig>();
				DontDestroyOnLoad(go);
			}
			
			return _instance;
		}
	}

	/// <summary>
	/// Each call clears mapItems and reloads it, so calling it again replaces the entries rather
	/// than duplicating them.
	/// </summary>
	public void Init(){
		InitActivityMapItemSheet ();
	}

    /// <summary>
    /// 通过活动类型 获取活动地图图标的路径
    /// </summary>
    public string GetActivityMapItemPath(ActivityType activityTypeValue){
		string mapItemPath = null;
		foreach(ActivityMapItem item in mapItems){
			// Matching compares against the enum member's name, and the first match wins, so later
			// duplicates of the same type are never reached.
			if(item.activityEnums.Equals(activityTypeValue.ToString())){
				mapItemPath = item.mapItemPath;
				// mapItemPath is used as a format string with mapItemName as argument {0}; for
				// example "UI/{0}" with name "Balloon" yields "UI/Balloon", and a path without a
				// placeholder comes back unchanged.
				return string.Format(mapItemPath,item.mapItemName); 
			}
		}
		MTDebug.LogError("当前活动类型: " + activityTypeValue.ToString()+ " 在活动通用表格中，并没有配置场景对象路径等信息，请检查配置");
		return mapItemPath; //没有匹配
	}

	/// <summary>
	/// 通过活动类型 获取活动地图图标的名字
	/// </summary>
	public string GetActivityMapItemName(ActivityType activityTypeValue){
		string mapItemName = null;
		foreach(ActivityMapItem item in mapItems){
			if(item.activityEnums.Equals(activityTypeValue.ToString())){
				mapItemName = item.mapItemName;
				return mapItemName;
			}
		}
		MTDebug.LogError("当前活动类型: " + activityTypeValue.ToString()+ " 在活动通用表格中，并没有配置场景对象名字等信息，请检查配置");
		return mapItemName; //没有匹配
	}

	//初始化配置通用表格  
	private void InitActivityMapItemSheet(){
		string tableName = ActivityCommonConfigEnumsFileEnum.ActivityMapItem.ToString();
		Dictionary<string, MTJSONObject> dict = Singleton<GameConfig>.Instance.GetConfig(tableName).dict;
		mapItems.Clear();
		if (dict != null) {
			// A count other than one is only logged, and reading continues with whichever entry
			// the enumeration yields first.
			if (dict.Count != 1) {
				MTDebug.LogError (tableName + "::Init: Config should has only one object.");
			}
			
			// Only the first top-level entry is read; its value's dictionary holds the rows.
			var ie = dict.GetEnumerator();
			ie.MoveNext();
			var obj = ie.Current.Value.dict;
			if (obj.Count > 0) {
				ie = obj.GetEnumerator ();
				while (ie.MoveNext ()) {
                   
					var row = ie.Current.Value.dict;
					// The rows are indexed directly, so a row missing name, mapItemPath or
					// mapItemName throws KeyNotFoundException and stops the load partway.
					string nameValue = row ["name"].s;
					string mapItemPathValue = row ["mapItemPath"].s;
					string mapItemNameValue = row ["mapItemName"].s;
					
					ActivityMapItem a = new ActivityMapItem(nameValue,mapItemPathValue,mapItemNameValue);
					mapItems.Add (a);
				}
			} else {
				MTDebug.LogError (tableName + "::Init: Config has no items.");
			}
		} else {
			MTDebug.LogError (tableName + "::Init: Config is null");
		}
	
	
		
	}
}

//活动通用表格一级页签 配置 BalloonStaticConf 活动配置结构体
//key是不可以改变说， Enum文件引用的是这个key
[Serializable]
public struct BalloonStaticItem{
	public string beginCutscenePath_House;//开场动画挂点在家园
	public string beginCutscenePath_Island;//开场动画挂点在海岛
	public string beginCutscenePath_Downtown;//开场动画挂点在繁华纽本
	
	public string perion2EndCutscenePath_House;//2阶段结束动画挂点在家园
	public string perion2EndCutscenePath_Island;//2阶段结束动画挂点在海岛
	public string perion2EndCutscenePath_Downtown;//2阶段结束动画挂点在繁华纽本
	
	public string perion0EndCutscenePath_House;//0阶段结束动画挂点在家园
	public string perion0EndCutscenePath_Island;//0阶段结束动画挂点在海岛
	public string perion0EndCutscenePath_Downtown;//0阶段结束动画挂点在繁华纽本

	/// <summary>
	/// All nine arguments are strings taken by position: begin, period-2 end, then period-0 end,
	/// each in House, Island, Downtown order, so swapping two compiles but misassigns paths.
	/// </summary>
	public BalloonStaticItem(string beginHouseValue,string beginIslandValue, string beginDowntownValue,string period2EndHouseValue,
		string period2EndIslandValue,string perion2EndDowntownValue,string period0EndHouseValue,string period0EndIslandValue,string perion0EndDowntownValue){
		this.beginCutscenePath_House = beginHouseValue;
		this.beginCutscenePath_Island = beginIslandValue;
		this.beginCutscenePath_Downtown = beginDowntownValue;
		this.perion2EndCutscenePath_House = period2EndHouseValue;
		this.perion2EndCutscenePath_Island = period2EndIslandValue;
		this.perion2EndCutscenePath_Downtown = perion2EndDowntownValue;
		this.perion0EndCutscenePath_House = period0EndHouseValue;
		this.perion0EndCutscenePath_Island = period0EndIslandValue;
		this.perion0EndCutscenePath_Downtown = perion0EndDowntownValue;
	}
}
