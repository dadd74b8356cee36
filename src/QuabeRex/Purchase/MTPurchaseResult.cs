namespace QuabeRex.Purchase
{
    /// <summary>
    /// Outcome of a purchase as its listener hears it. None asks for no forced outcome. Succ and
    /// Success are the same value under the two names the callers use.
    /// </summary>
    public enum MTPurchaseResult
    {
        None,
        Succ,
        Success = Succ,
        Cancel,
        Failed,
        ServerError,
        Invalid
    }
}
