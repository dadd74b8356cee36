using System.IO;

namespace QuabeRex.Utils
{
    /// <summary>
    /// Locations of the game's files.
    /// </summary>
    public static class AssetManager
    {
        /// <summary>
        /// The URL to read a file through WWW: a path that is already a URL (jar:, http:, file: ...)
        /// is returned as it is, a file path as a file:// URL of its full path.
        /// </summary>
        public static string GetFileURL(string path)
        {
            if (path.Contains("://"))
            {
                return path;
            }
            string fullPath = Path.GetFullPath(path).Replace('\\', '/');
            return fullPath.StartsWith("/") ? "file://" + fullPath : "file:///" + fullPath;
        }
    }
}
