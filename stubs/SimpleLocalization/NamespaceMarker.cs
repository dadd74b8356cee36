// Stand-in for the Simple Localization plug-in: its SimpleLocalization namespace, which the scripts
// import (ChristmasSaleActivityController.cs) but take no type from, so it holds nothing for them.
namespace SimpleLocalization
{
    internal static class NamespaceMarker
    {
    }
}
