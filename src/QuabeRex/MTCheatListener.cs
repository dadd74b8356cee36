namespace QuabeRex
{
    /// <summary>
    /// Told by MTCheat when the cheat authorisation changes.
    /// </summary>
    public interface MTCheatListener
    {
        void OnAuthorChanged(bool beforeAuthorized, bool newAuthorized);
    }
}
