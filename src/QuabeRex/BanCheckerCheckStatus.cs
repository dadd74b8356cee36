namespace QuabeRex
{
    /// <summary>
    /// State of BanChecker's country check.
    /// </summary>
    public enum BanCheckerCheckStatus
    {
        Init,
        Checking,
        Pass,
        Ban
    }
}
