// Stand-in for the DOTween plug-in: its DG.Tweening namespace, which the scripts import
// (ChristmasSaleActivityController.cs, LevelQuit.cs, NPCView.cs and others) but take no type from,
// so it holds nothing for them.
namespace DG.Tweening
{
    internal static class NamespaceMarker
    {
    }
}
