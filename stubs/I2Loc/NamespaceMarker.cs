// Stand-in for the I2 Localization plug-in: its I2.Loc namespace, which the scripts import
// (MailLetterPaper.cs) but take no type from, so it holds nothing for them.
namespace I2.Loc
{
    internal static class NamespaceMarker
    {
    }
}
