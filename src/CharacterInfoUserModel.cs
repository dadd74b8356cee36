/*
 * Keeps the player's unlocked characters and, under each one, the ids of the fun facts unlocked
 * for it. The data is stored as a dictionary keyed by character id under "characterInfos". Loading
 * first strips three marker keys from the incoming dictionary and reads every remaining key as a
 * character. Each marker found then triggers a replay pass: re-unlocking from finished tasks, from
 * events whose conditions are active, or a correction of listed fun facts. Both serialization
 * directions do nothing unless _userModel.CurrUser is true, so SetUserModel must be called first.
 */
using UnityEngine;
using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// 角色資訊 (解鎖項目) 的 UserModel (子資料結構)
/// </summary>
public class CharacterInfoUserModel : IDataModel
{
    private UserModel _userModel;
    public const string SERIALIZE_KEY_MAIN = "characterInfos";
    private const string SERIALIZE_KEY_NEW_INFO = "infoChecked";
    private const string SERIALIZE_KEY_FUN_FACTS = "UFF";
    /// <summary>
    /// Marker key: when it is present in loaded data, the unlocks of every finished task are
    /// re-applied after loading.
    /// </summary>
    public static string UPDATE_JSON_TAG = "updateJson";
    /// <summary>
    /// Marker key: when it is present, the unlocks of events whose conditions are all active are
    /// re-applied.
    /// </summary>
    public static string UPDATE_EVENT_JSON_TAG = "update_event_json_tag";
    /// <summary>
    /// Marker key: when it is present, the correction pass over _r20FixedErrorData and
    /// _r20FixedErrorTask runs.
    /// </summary>
    public static string UPDATE_JSON_CORRECT_DATA = "update_event_correct_tag";
    /// <summary>
    /// Fun fact ids checked by the correction pass; any of them stored under a character other than
    /// its configured owner is removed.
    /// </summary>
    private string[] _r20FixedErrorData = new string[]
    {
        "FF138",
        "FF139",
        "FF140",
        "FF141",
        "FF142",
        "FF143",
        "FF144",
        "FF145",
        "FF146",
        "FF147",
        "FF148",
        "FF149",
    };
    /// <summary>
    /// Task ids whose unlocks are re-applied, if the player has finished them, after the correction
    /// pass removes something.
    /// </summary>
    private string[] _r20FixedErrorTask = new string[]{
        "T_IMEntranceInvestigateMysteriousFigure",
        "T_IMEntranceGreetBosworth",
        "T_IMEntranceCleanMansionEntrance",
        "T_IMEntranceFollowWilliam",
        "T_IWilliamsRoomCleanRoom",
        "T_IWilliamsRoomClearRunway",
        "T_IWilliamsRoomGatherParts3",
    };
    /// <summary>
    /// 已經解鎖的角色清單
    /// </summary>
    private Dictionary<string, CharacterItemModel> _unlockedCharacters = new Dictionary<string, CharacterItemModel>();
    public Dictionary<string, CharacterItemModel> unlockedCharacters
    {
        get { return _unlockedCharacters; }
    }
    /// <summary>
    /// Returns null for a character that has not been unlocked, because TryGetValue leaves item at
    /// its default.
    /// </summary>
    public CharacterItemModel GetCharacterById(string cId)
    {
        CharacterItemModel item = null;
        _unlockedCharacters.TryGetValue(cId, out item);
        return item;
    }


    public void ChangeUID()
    {
    }

    /// <summary>
    /// Returns null when the model is not the current user. Otherwise each character id maps to
    /// that character's own dictionary of fun facts and new-info flag.
    /// </summary>
    public MTJSONObject SerializeToJson(UserDataSerializeType type)
    {
        if(!_userModel.CurrUser)
            return null;
        
        MTJSONObject jsonData = MTJSONObject.CreateDict();
        foreach (string id in _unlockedCharacters.Keys)
        {
            CharacterItemModel item = _unlockedCharacters[id];
            jsonData.Add(id, item.SerializeToJson(type));
        }
        
        return jsonData;
    }
    public void DeserializeFromJson(MTJSONObject jsonData, UserDataDeserializeType type)
    {
        if(!_userModel.CurrUser)
            return;

        if (jsonData != null)
        {
            // The marker keys must be removed before the loop at 274, which would otherwise read
            // them as character ids.
            bool checkedUpdate = jsonData.dict.ContainsKey(UPDATE_JSON_TAG);
            if (checkedUpdate)
            {
                jsonData.dict.Remove(UPDATE_JSON_TAG);
            }
            
            bool checkedEventUpdate = jsonData.dict.ContainsKey(UPDATE_EVENT_JSON_TAG);
            if (checkedEventUpdate)
            {
                jsonData.dict.Remove(UPDATE_EVENT_JSON_TAG);
            }

            bool checkedCorrectData = jsonData.dict.ContainsKey(UPDATE_JSON_CORRECT_DATA);
            if (checkedCorrectData)
            {
                jsonData.dict.Remove(UPDATE_JSON_CORRECT_DATA);
            }

            // Only a server override clears existing entries. For other load types Dictionary.Add
            // at 280 throws if a loaded id is already present.
            if (type == UserDataDeserializeType.ServerOverride)
            {
                Reset();
            }
            
            var enumerator = jsonData.dict.GetEnumerator();
            while (enumerator.MoveNext())
            {
                string cId = enumerator.Current.Key;
                // The item starts with its new-info flag false; DeserializeFromJson then reads the
                // stored flag and keeps false as the fallback.
                CharacterItemModel item = new CharacterItemModel(_userModel, cId, false);
                item.DeserializeFromJson(enumerator.Current.Value, type);
                _unlockedCharacters.Add(cId, item);
            }

            // This replay passes false, so characters and fun facts restored from finished tasks
            // are not flagged as new info.
            if (checkedUpdate)
            {
                //取的所有已經完成的任務，然後解開他們的角色
                List<string> tasks = _userModel.GetTasks(TaskStatus.Finish);
                foreach (string taskId in tasks)
                {
                    // GetItem is null-checked here, as in the correction pass below, so an
                    // unknown finished task id is skipped.
                    TaskItem task = TaskConfig.Current.GetItem(taskId);

                    if (task != null)
                    {
                        UnlockCharactorsWithCheck(false, task.UnLockCharactors);
                        UnlockFunFactsWithCheck(false, task.UnlockFunFacts);
                    }
                }
            }
            if (checkedEventUpdate)
            {
                List<EventConfigItem> eventList = EventConfig.Current.Items;
                for (var j = 0; j < eventList.Count; j++)
                {
                    // The public unlock methods used in this pass pass true, so unlike the task
                    // replay, new characters and fun facts from events are flagged as new info.
                    if (_userModel.IsAllActive(eventList[j].conditions, new List<string>()))
                    {
                        //如果有的話，用新的機制去處理 ( 解開角色清單、解開 FF 清單 )
                        if (eventList[j].unlockCharactors.Length > 0)
                        {
                            if (!string.IsNullOrEmpty(eventList[j].unlockCharactors[0]))
                            {
                                UnlockCharactors(eventList[j].unlockCharactors);
                            }
                        }
                        if (eventList[j].unlockFacts.Length > 0)
                        {
                            if (!string.IsNullOrEmpty(eventList[j].unlockFacts[0]))
                            {
                                UnlockFunFacts(eventList[j].unlockFacts);
                            }
                        }
                    }
                }
            }

            if (checkedCorrectData)
            {
                bool correctChange = false;
                foreach (var c in _unlockedCharacters.Values)
                {
                    // The removal below changes c.unlockedFunFacts, not
                    // _unlockedCharacters.Values, so the outer enumeration is not disturbed.
                    if (c != null
                        && c.unlockedFunFacts != null
                        && c.unlockedFunFacts.Count > 0)
                    {
                        foreach (var ffId in _r20FixedErrorData)
                        {
                            if (c.unlockedFunFacts.Contains(ffId))
                            {
                                FunFactItem item = null;
                                CharacterInfoConfig.Current.funfacts.TryGetValue(ffId, out item);
                                if (item != null)
                                {
                                    // For example, if "FF140" is stored under character A but the
                                    // config gives B as its owner, it is removed from A. Fun facts
                                    // missing from the config are left alone.
                                    if (item.characterId != c.charactorId)
                                    {
                                        //不是上正確的角色，這筆資料是錯誤的 ~ 識別為BUG引起 ~ 移除
                                        c.unlockedFunFacts.Remove(ffId);
                                        correctChange = true;
                                    }
                                }
                            }
                        }    
                    }
                }

                // The re-application runs only when something was removed. Because
                // UnlockFunFactsWithCheck adds each fun fact to its configured character, the
                // removed facts land on the right owner.
                if (correctChange)
                {
                    List<string> tasks = _userModel.GetTasks(TaskStatus.Finish);
                    foreach (var t in _r20FixedErrorTask)
                    {
                        if (tasks.Contains(t))
                        {
                            //重新將正確的資料 OVER WRITE 進來 ~ 希望可以修正錯誤
                            TaskItem task = TaskConfig.Current.GetItem(t);
                            if (task != null)
                            {
                                UnlockCharactorsWithCheck(false, task.UnLockCharactors);
                                UnlockFunFactsWithCheck(false, task.UnlockFunFacts);
                            }
                        }
                    }
                }
            }
        }
    }
    public string GetMainKey()
    {
        return SERIALIZE_KEY_MAIN;
    }

    public DataModelPriority GetPriority()
    {
        return DataModelPriority.Low;
    }
    /// <summary>
    /// Clears only the character dictionary; the user model reference is kept.
    /// </summary>
    public void Reset()
    {
        _unlockedCharacters.Clear();
    }
    public void SetUserModel(UserModel user)
    {
        this._userModel = user;
    }
    /// <summary>
    /// 解鎖角色 ( 參數為角色代號清單 )
    /// </summary>
    /// <param name="charactorIds"></param>
    public void UnlockCharactors(params string[] charactorIds)
    {
        UnlockCharactorsWithCheck(true, charactorIds);
    }

    /// <summary>
    /// Ids that are already unlocked are skipped, so repeated or duplicate ids are harmless. Only
    /// newly created entries take checkedInfo as their new-info flag; existing entries keep theirs.
    /// </summary>
    private void UnlockCharactorsWithCheck(bool checkedInfo, params string[] charactorIds)
    {
        if (charactorIds == null || charactorIds.Length == 0)
            return;

        for (int i = 0; i < charactorIds.Length; i++)
        {
            if (!_unlockedCharacters.ContainsKey(charactorIds[i]))
            {
                _unlockedCharacters.Add(charactorIds[i], new CharacterItemModel(_userModel, charactorIds[i], checkedInfo));
            }
        }
    }
    /// <summary>
    /// 解鎖 FunFact ( 參數為 FunFactId清單 )
    /// </summary>
    /// <param name="funFactIds"></param>
    public void UnlockFunFacts(params string[] funFactIds)
    {
        UnlockFunFactsWithCheck(true, funFactIds);
    }

    /// <summary>
    /// Fun fact ids that are not in CharacterInfoConfig are skipped without an error. For a known
    /// id, the owning character is unlocked first, so the lookup at 437 finds it.
    /// </summary>
    private void UnlockFunFactsWithCheck(bool checkedInfo, params string[] funFactIds)
    {
        if (funFactIds == null)
            return;
        if (funFactIds.Length == 0)
            return;

        for (int i = 0; i < funFactIds.Length; i++)
        {
            FunFactItem item = null;
            if (CharacterInfoConfig.Current.funfacts.TryGetValue(funFactIds[i], out item))
            {
                UnlockCharactors(item.characterId);
                CharacterItemModel charItem = null;
                if (_unlockedCharacters.TryGetValue(item.characterId, out charItem))
                {
                    charItem.UnlockFunFact(item.funFactId, checkedInfo);
                }
            }
        }
    }


    /// <summary>
    /// One character's entry: the fun fact ids unlocked for it, in unlock order, and a flag telling
    /// whether it has new info still to check.
    /// </summary>
    public class CharacterItemModel
    {
        private UserModel _userModel;
        private string _charactorId = string.Empty;
        public string charactorId
        {
            get { return _charactorId; }
        }
        /// <summary>
        /// 已經解鎖的FunFacts的ID清單
        /// </summary>
        private List<string> _unlockedFunFacts = new List<string>();
        public List<string> unlockedFunFacts
        {
            get { return _unlockedFunFacts; }
        }
        private bool _newInfoToCheck = false;
        public bool NewInfoToCheck
        {
            get { return _newInfoToCheck; }
            set { _newInfoToCheck = value; }
        }
        public CharacterItemModel(UserModel user, string id, bool showNitice)
        {
            _userModel = user;
            _charactorId = id;
            _newInfoToCheck = showNitice;
            _unlockedFunFacts = new List<string>();
        }


        /// <summary>
        /// A duplicate id is ignored. The flag is OR-ed, so a later unlock with false never clears
        /// a true flag; only the NewInfoToCheck setter lowers it.
        /// </summary>
        public void UnlockFunFact(string funFactId, bool checkedInfo)
        {
            if (!_unlockedFunFacts.Contains(funFactId))
            {
                _newInfoToCheck |= checkedInfo;
                _unlockedFunFacts.Add(funFactId);
            }
        }



        /// <summary>
        /// Produces a dictionary with "UFF" holding the list of fun fact ids and "infoChecked"
        /// holding the new-info flag.
        /// </summary>
        public MTJSONObject SerializeToJson(UserDataSerializeType type)
        {
            MTJSONObject jsonData = MTJSONObject.CreateDict();

            MTJSONObject list = MTJSONObject.CreateList();
            foreach (string ffId in unlockedFunFacts)
            {
                list.Add(ffId);
            }
            jsonData.Add(SERIALIZE_KEY_FUN_FACTS, list);
            jsonData.Add(SERIALIZE_KEY_NEW_INFO, _newInfoToCheck);
            return jsonData;
        }
        /// <summary>
        /// Ids are appended to the existing list without a duplicate check. When "infoChecked" is
        /// absent, the current flag is passed as the fallback.
        /// </summary>
        public void DeserializeFromJson(MTJSONObject jsonData, UserDataDeserializeType type)
        {
            MTJSONObject list = null;
            if (jsonData.TryGet(SERIALIZE_KEY_FUN_FACTS, out list))
            {
                for (int i = 0; i < list.count; i++)
                {
                    string id = list[i].s;
                    _unlockedFunFacts.Add(id);
                }
            }
            _newInfoToCheck = jsonData.GetBool(SERIALIZE_KEY_NEW_INFO, _newInfoToCheck);
        }

    }
}
