// Stand-in for the Cinema Director plug-in: its CinemaDirector.Helpers namespace, which the scripts
// import but take no type from.
namespace CinemaDirector.Helpers
{
    internal static class NamespaceMarker
    {
    }
}
