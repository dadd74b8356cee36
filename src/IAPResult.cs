/// <summary>
/// Purchase result codes as the promotions compare PurchaseResult.code with them.
/// </summary>
public static class IAPResult
{
    public const int Success = (int)QuabeRex.PurchaseResultCode.SUCCESS;
}
