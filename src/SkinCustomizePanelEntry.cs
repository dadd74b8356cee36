/// <summary>
/// Skin panel entry points with explicit values; None is -1, so the default value 0 means Task, not
/// None.
/// </summary>
public enum SkinCustomizePanelEntry
{
	None = -1,
	Task = 0,
	Edit = 1,
	LongPress = 2,
	OrderAction = 3,
	TimeLimitedDecorActivity = 4
}
