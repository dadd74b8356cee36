/// <summary>
/// Order in which UserModel handles its data models: a lower value is handled earlier.
/// </summary>
public enum DataModelPriority
{
    High,
    Normal,
    Low
}
