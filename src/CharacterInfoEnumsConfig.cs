/*
 * Loads character profiles and fun facts from two game config files into lookup tables, and checks
 * them against the task table. Init must run before any lookup. It reads fileNames[0] into
 * CharacterInfoItem objects and fileNames[1] into FunFactItem objects, building each item from one
 * JSON entry through a key enum. Both readers expect a config whose root holds a single object
 * whose values are the items. CheckTaskUnlock needs TaskConfig loaded and only logs errors: it
 * reports any character or fun fact whose task is missing or does not list it among the things
 * that task unlocks.
 */
using System.Collections.Generic;

public class CharacterInfoItem
{
	public string characterId;
	public string name;
	public string fullName;
	public string relationship;
	public string biography;
	public int screenIndex;

	public string taskId;

	/// <summary>
	/// Each field is read using the enum member's name as the JSON key, so the file's keys must
	/// spell those names exactly. index is the item's position in read order, not a value from the
	/// file.
	/// </summary>
	public CharacterInfoItem(Dictionary<string, QuabeRex.Utils.MTJSONObject> v, int index)
	{
		characterId = v[KeyCharacterInfoEnum.CharacterId.ToString()].s;
		name = v[KeyCharacterInfoEnum.Name.ToString()].s;
		fullName = v[KeyCharacterInfoEnum.FullName.ToString()].s;
		relationship = v[KeyCharacterInfoEnum.Relationship.ToString()].s;
		biography = v[KeyCharacterInfoEnum.Biography.ToString()].s;
		taskId = v[KeyCharacterInfoEnum.TaskID.ToString()].s;
		screenIndex = index;
	}

	public override string ToString ()
	{
		return string.Format ("[CharacterInfoItem]{0}", characterId);
	}
}

public class FunFactItem
{
	public string funFactId;
	public string characterId;
	public string text;
	public string taskId;

	/// <summary>
	/// Reads the same way as CharacterInfoItem, with keys taken from KeyFunFactsEnum member names.
	/// </summary>
	public FunFactItem(Dictionary<string, QuabeRex.Utils.MTJSONObject> v)
	{
		funFactId = v[KeyFunFactsEnum.FunFactID.ToString()].s;
		characterId = v[KeyFunFactsEnum.CharacterID.ToString()].s;
		text = v[KeyFunFactsEnum.Text.ToString()].s;
		taskId = v[KeyFunFactsEnum.TaskID.ToString()].s;
	}
}

public class CharacterInfoConfig
{
	public Dictionary<string, CharacterInfoItem> characterInfos;
	/// <summary>
	/// Holds the same items as characterInfos in read order, so after one Init
	/// characterList[i].screenIndex equals i.
	/// </summary>
	public List<CharacterInfoItem> characterList = new List<CharacterInfoItem>();
	public Dictionary<string, FunFactItem> funfacts;

	static CharacterInfoConfig _instance = null;
	/// <summary>
	/// Created lazily on first access; the instance stays empty until Init is called on it.
	/// </summary>
	public static CharacterInfoConfig Current
	{
		get
		{
			if(_instance == null)
			{
				_instance = new CharacterInfoConfig();
			}
			return _instance;
		}
	}

	public CharacterInfoConfig()
	{
		characterInfos = new Dictionary<string, CharacterInfoItem>();
		funfacts = new Dictionary<string, FunFactItem>();
	}

	public void Init()
	{
		ReadCharacterInfo (CharacterInfoEnums.fileNames[0]);
		ReadFunFacts (CharacterInfoEnums.fileNames [1]);
	}

	void ReadCharacterInfo(string conf)
	{
		this.characterInfos = new Dictionary<string, CharacterInfoItem>();
		var config = QuabeRex.Singleton<GameConfig>.Instance.GetConfig(conf);
		var dicts = config.dict;
		if (dicts != null)
		{
			// Extra root objects are logged but not rejected: only the first one the enumerator
			// yields is read.
			if (dicts.Count != 1)
			{
				MTDebug.LogError("CharacterInfoConfig::Init: Config should has only one object.");
			}
			var enumsDict = dicts.GetEnumerator();
			enumsDict.MoveNext();
			Dictionary<string, QuabeRex.Utils.MTJSONObject> infos = enumsDict.Current.Value.dict;
			// An empty item set is only logged, and the tables stay empty.
			if (infos.Count > 0)
			{
				enumsDict = infos.GetEnumerator();
				int index = 0;
				// Each value is one item and its key is not used; the item's own characterId
				// becomes the dictionary key, so two items with the same id make Add throw.
				while (enumsDict.MoveNext())
				{
					CharacterInfoItem item = new CharacterInfoItem(enumsDict.Current.Value.dict, index);
					this.characterInfos.Add(item.characterId, item);
					this.characterList.Add(item);
					index++;
				}
			}
			else
			{
				MTDebug.LogError("CharacterInfoConfig::Init: Config has no items.");
			}
		}
		else
		{
			MTDebug.LogError("CharacterInfoConfig::Init: Config is null.");
		}
	}

	void ReadFunFacts(string conf)
	{
		this.funfacts = new Dictionary<string, FunFactItem>();
		var config = QuabeRex.Singleton<GameConfig>.Instance.GetConfig(conf);
		var dicts = config.dict;
		if (dicts != null)
		{
			if (dicts.Count != 1)
			{
				MTDebug.LogError("FunFactConfig::Init: Config should has only one object.");
			}
			var enumsDict = dicts.GetEnumerator();
			enumsDict.MoveNext();
			Dictionary<string, QuabeRex.Utils.MTJSONObject> infos = enumsDict.Current.Value.dict;
			if (infos.Count > 0)
			{
				enumsDict = infos.GetEnumerator();
				while (enumsDict.MoveNext())
				{
					FunFactItem item = new FunFactItem(enumsDict.Current.Value.dict);
					// Keyed by the item's funFactId; a repeated id makes Add throw.
					this.funfacts.Add(item.funFactId, item);
				}
			}
			else
			{
				MTDebug.LogError("FunFactConfig::Init: Config has no items.");
			}
		}
		else
		{
			MTDebug.LogError("FunFactConfig::Init: Config is null.");
		}
	}

	/// <summary>
	/// Validation only: nothing is changed, and each problem is logged with the item key and its
	/// task id.
	/// </summary>
	public void CheckTaskUnlock()
	{
		foreach (var kvp in characterInfos)
		{
			TaskItem task = TaskConfig.Current.GetItem (kvp.Value.taskId);
			if (task == null)
			{
				MTDebug.LogError("人物解锁人物配置错误(找不到Task)：" + kvp.Key + " " + kvp.Value.taskId);
				continue;
			}
			// A task with no unlock list cannot unlock this character, so it is reported and the
			// name search is skipped.
			if (task.UnLockCharactors == null || task.UnLockCharactors.Length == 0)
			{
				MTDebug.LogError("人物解锁人物配置错误(Task未配置解锁)：" + kvp.Key + " " + kvp.Value.taskId);
				continue;
			}
			bool valid = false;
			// Exact, case-sensitive match of the character key against each name the task unlocks.
			foreach (var name in task.UnLockCharactors)
			{
				if (name == kvp.Key)
				{
					valid = true;
					break;
				}
			}
			if (!valid)
			{
				MTDebug.LogError("人物解锁人物配置错误(Task未配置解锁)：" + kvp.Key + " " + kvp.Value.taskId);
			}
		}
		// Same three checks for fun facts, against the task's UnlockFunFacts list.
		foreach (var kvp in funfacts)
		{
			TaskItem task = TaskConfig.Current.GetItem (kvp.Value.taskId);
			if (task == null)
			{
				MTDebug.LogError("人物解锁趣事配置错误(找不到Task)：" + kvp.Key + " " + kvp.Value.taskId);
				continue;
			}
			if (task.UnlockFunFacts == null || task.UnlockFunFacts.Length == 0)
			{
				MTDebug.LogError("人物解锁趣事配置错误(找不到Task)：" + kvp.Key + " " + kvp.Value.taskId);
				continue;
			}
			bool valid = false;
			foreach (var name in task.UnlockFunFacts)
			{
				if (name == kvp.Key)
				{
					valid = true;
					break;
				}
			}
			if (!valid)
			{
				MTDebug.LogError("人物解锁趣事配置错误(Task未配置解锁)：" + kvp.Key + " " + kvp.Value.taskId);
			}
		}
	}
}
