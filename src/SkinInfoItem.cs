/*
 * A serializable record for one skin, identified by an id plus an index. It builds the combined
 * key "id_index", looks up localized names from that key, and parses such keys back apart.
 */
using UnityEngine;

[System.Serializable]
public class SkinInfoItem {
	
	public string id;
	
	public int index;
	
	public int unlockByVisit;
	
	public bool initFree;
	
	public int coinCost;
	
	public string icon;
	
	public string[] cutsceneIds;
	
	public string location;
	
	public string editorIcon;
	
	public string furnitureType;

    public SkinInfoItem(string id_, int index_)
    {
        id = id_;
        index = index_;
    }
	
	public string Name {
		get{
			return LangConfig.Current.GetLangByKey("skin.name." + GetKey());
		}
	}
	
	public string FurnitureTypeName {
		get{
			return LangConfig.Current.GetLangByKey("furnitureType.name." + furnitureType);
		}
	}
	
	public string CutsceneId {
		get{
			if (cutsceneIds.Length > 0)
			{
				// The integer Random.Range excludes its upper bound, so every entry can be picked.
				// An empty array gives an empty string.
				return cutsceneIds[Random.Range(0, cutsceneIds.Length)];
			}
			
			return string.Empty;
		}
	}
	
	public bool CanUnlockByVisit()
	{
		// Only the value 1 counts as unlockable; any other value returns false.
		return unlockByVisit == 1;
	}
	
	public string GetKey()
	{
		return string.Format("{0}_{1}", id, index);
	}

    public static void GetIdAndIndex(string key, out string id, out int index)
    {
        // Example: "sofa_3" gives id "sofa" and index 3. A key with no underscore, or with more
        // than one such as "red_sofa_3", yields an empty id and 0. int.Parse throws if the second
        // part is not a number.
        string[] arr = key.Split('_');
        if (arr.Length != 2) {
            id = string.Empty;
            index = 0;
            return;
        }
        
        id = arr[0];
        index = int.Parse(arr[1]);
    }
    
    public static void GetItemKeyByKey (string key, out string id, out int index) {
        // Unlike GetIdAndIndex, there is no part count check here. A key with no underscore
        // throws, and any parts after the second are ignored.
        string[] arr=key.Split ('_');
        id = arr[0];
        index = int.Parse(arr[1]);
    }
	
	public override string ToString ()
	{
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		
		sb.AppendFormat("[SkinItem] ToString index = {0}, initFree = {1}, coinCost = {2}, id = {3}, cutsceneId = {4}, unlockByVisit = {5}", 
		index,
		initFree,
		coinCost,
		id,
		cutsceneIds.Length,
		unlockByVisit);
		
		return sb.ToString();
	}
}
