using QuabeRex.Utils;

/// <summary>
/// A part of the player's save that UserModel keeps under its own main key. UserModel creates one
/// of each type listed in ReflectionType.InterfaceTypes, hands it the owning user, resets it and
/// then loads it from the save; GetDataModel returns it.
/// </summary>
public interface IDataModel
{
    void SetUserModel(UserModel user);

    /// <summary>
    /// Returns null (or an empty dict) when the model keeps nothing for this kind of save.
    /// </summary>
    MTJSONObject SerializeToJson(UserDataSerializeType type);

    void DeserializeFromJson(MTJSONObject jsonData, UserDataDeserializeType type);

    void Reset();

    string GetMainKey();

    DataModelPriority GetPriority();

    /// <summary>
    /// Called after the owning user's device id has changed.
    /// </summary>
    void ChangeUID();
}
