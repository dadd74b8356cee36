/// <summary>
/// Names the plant and plant skin configuration tables.
/// </summary>
public enum PlantsConfigConfEnumsFileEnum
{
	PlantConfig,
	PlantSkinConfig,
}
