// Stand-in for the Full Serializer plug-in: its FullSerializer namespace, which the scripts import
// (HalloweenBlackCatController.cs, GuitarStreakActivityController.cs) but take no type from, so it
// holds nothing for them.
namespace FullSerializer
{
    internal static class NamespaceMarker
    {
    }
}
