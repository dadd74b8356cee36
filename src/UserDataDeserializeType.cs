/// <summary>
/// What a user model is read from. Local is the device's save or another player's data for a
/// visit; ServerOverride is the server's copy replacing the local data. LocalCache, Full, S3 and
/// Serializable read back what was written as LocalCache, Full, S3 and Save.
/// </summary>
public enum UserDataDeserializeType
{
    Local,
    ServerOverride,
    LocalCache,
    Full,
    S3,
    Serializable
}
