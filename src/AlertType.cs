/// <summary>
/// Button layout of an alert box; the prefab loaded is "Popup/Alert_" plus the value's name.
/// </summary>
public enum AlertType
{
    OK,
    Close,
    CloseOK,
    YesAndNo,
}
