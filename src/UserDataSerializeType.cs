/// <summary>
/// What a user model is written for. Local is the device's save (user.db); ServerFull is the copy
/// sent to the game server. The other values name the storage kinds of single data models: a local
/// save holds the first of Local, LocalCache, Full and S3 that a model writes, and a server copy the
/// first of ServerFull and S3. Save is the kind of the promotion state kept in the local save.
/// </summary>
public enum UserDataSerializeType
{
    Local,
    ServerFull,
    LocalCache,     // kept only on this device, never sent to the server
    Full,           // written only as part of the whole local save
    S3,             // kept on the device and in the server copy
    Save            // state of the daily promotion held in the local save
}
