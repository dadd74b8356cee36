// Stand-in for the PathologicalGames PoolManager plug-in: its PathologicalGames namespace, which
// the scripts import (LevelTopBar.cs) but take no type from, so it holds nothing for them.
namespace PathologicalGames
{
    internal static class NamespaceMarker
    {
    }
}
