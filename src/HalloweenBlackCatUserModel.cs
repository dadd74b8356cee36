/// <summary>
/// The Halloween black cat keeps only the shared activity state of ActivityUserModel.
/// </summary>
public class HalloweenBlackCatUserModel : ActivityUserModel
{
}
