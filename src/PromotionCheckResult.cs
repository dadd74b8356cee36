/// <summary>
/// Pairs whether a promotion is open with whether it auto-showed a popup.
/// </summary>
public struct PromotionCheckResult
{
	public bool IsOpen;
	public bool HasPopup;

	public PromotionCheckResult(bool isOpen, bool hasPopup)
	{
		IsOpen = isOpen;
		HasPopup = hasPopup;
	}
}
