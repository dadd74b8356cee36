/// <summary>
/// Names the file that holds the diamond payment table.
/// </summary>
public enum DiamondPayEnumsFileEnum
{
	DiamondPay,
}
