// Stand-in for the Unity Toolbag plug-in: its Me.BnKie9l.UnityToolbag namespace, which the scripts
// import (ChooseAvatarBox.cs) but take no type from, so it holds nothing for them.
namespace Me.BnKie9l.UnityToolbag
{
    internal static class NamespaceMarker
    {
    }
}
