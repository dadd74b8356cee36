// Stand-in for the Google2u plug-in: its Google2u namespace, which the scripts import
// (ConfirmBox.cs, DailyBonusRewardItem.cs) but take no type from, so it holds nothing for them.
namespace Google2u
{
    internal static class NamespaceMarker
    {
    }
}
