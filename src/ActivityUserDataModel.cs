using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Utils;

public class ActivityUserDataModel : IDataModel
{
	private UserModel _user = null;

	// -------------------------------------------------------------
	// Implement IDataModel

    /// <summary>
    /// Gets or sets the data.
    /// </summary>
    /// <value>
    /// The activities data.
    /// </value>
    public MTJSONObject Data { get; set; }

	/// <summary>
	/// Sets up user model.
	/// This method will be invoked by DataModelManager
	/// </summary>
	/// <param name="user">User.</param>
	public void SetUserModel(UserModel user)
	{
		_user = user;
	}

    public Dictionary<int, MTJSONObject> GetAllActivityDataOfType(ActivityType type)
    {
        if (Data != null)
        {
            Dictionary<int, MTJSONObject> ret = new Dictionary<int, MTJSONObject>();

            var allConfDict = Singleton<ActivityManager>.Instance.GetConfigDataModel().GetAllActivityConfOfType(type);
            // The saved data dictionary is keyed by activity id as a string; only ids that have a
            // config of this type are returned.
            var savedData = Data.dict;

            foreach (var conf in allConfDict)
            {
                var confId = conf.Key;
                var keyStr = confId.ToString();
                MTJSONObject obj = null;
                if (savedData.TryGetValue(keyStr, out obj))
                {
                    ret[confId] = obj;
                }
            }

            return ret;
        }

        // Null, not an empty dictionary, means no data has been loaded yet.
        return null;
    }

    /// <summary>
    /// Serializes the user model to json.
    /// </summary>
    /// <returns>The to json.</returns>
    /// <param name="type">Type.</param>
    public MTJSONObject SerializeToJson(UserDataSerializeType type)
    {
        if (type == UserDataSerializeType.LocalCache)
        {
            // Each controller's model is written under its config id, replacing older entries for
            // that id while data of other activities stays in place.
            foreach (var controller in Singleton<ActivityManager>.Instance.Controllers)
            {
                if (controller.Value != null)
                {
                    var json = controller.Value.GetUserModel().SerializeToJson(false);
                    Data.Add(controller.Value.GetConfig().Id.ToString(), json);
                }
            }

            return Data;
        }

        // Only the local cache holds activity data; every other serialize type gets an empty
        // dictionary.
        return MTJSONObject.CreateDict();
    }

    /// <summary>
    /// Deserializes from json to user model.
    /// </summary>
    /// <param name="jsonData">Json data.</param>
    /// <param name="type">Type.</param>
    public void DeserializeFromJson(MTJSONObject jsonData, UserDataDeserializeType type)
    {
        if (type == UserDataDeserializeType.LocalCache)
        {
            // Other deserialize types are ignored, so server data never overwrites the local
            // cache.
            Data = jsonData;
        }
    }

    /// <summary>
    /// Reset this instance.
    /// </summary>
    public void Reset()
    {
        // Data is cleared only for the current user.
        if (_user != null && _user.CurrUser)
        {
            Data = MTJSONObject.CreateDict();
        }
    }

    /// <summary>
    /// Gets the main key of this data model.
    /// </summary>
    /// <returns>The main key.</returns>
    public string GetMainKey()
    {
        return "activityData";
    }

    /// <summary>
    /// Gets the priority. When the value is the more lower, the more forward the this data model is handled
    /// in the chain.
    /// </summary>
    /// <returns>The priority.</returns>
    public DataModelPriority GetPriority()
    {
        return DataModelPriority.Low;
    }

    public void ChangeUID()
    {

    }

    public MTJSONObject GetActivityData(string activityId)
    {
        // Throws if nothing has been loaded yet, since Data is still null.
        return Data.Get(activityId);
    }
}
