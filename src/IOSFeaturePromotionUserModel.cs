/// <summary>
/// The iOS feature promotion keeps only the shared activity state of ActivityUserModel.
/// </summary>
public class IOSFeaturePromotionUserModel : ActivityUserModel
{
}
