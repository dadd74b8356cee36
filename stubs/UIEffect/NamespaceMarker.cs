// Stand-in for the UIEffect (Coffee.UIExtensions) plug-in: its Coffee.UIExtensions namespace, which
// the scripts import (ActivityConfig.cs) but take no type from, so it holds nothing for them.
namespace Coffee.UIExtensions
{
    internal static class NamespaceMarker
    {
    }
}
