/// <summary>
/// An object that reacts to the device's back key. It tags itself "IEscape"; CanEscape returns
/// true when it handled the key.
/// </summary>
public interface IEscape
{
    bool CanEscape();
}
