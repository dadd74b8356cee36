using System;
using System.IO;
using System.Text;

namespace QuabeRex.Utils
{
    /// <summary>
    /// File reads and writes that report failure instead of throwing. The Safe writes go through a
    /// temporary file beside the target, so an interrupted write never leaves a half-written file.
    /// </summary>
    public static class FileUtil
    {
        public static readonly UTF8Encoding utf8NoBOM = new UTF8Encoding(false);

        /// <summary>
        /// The file's bytes, or null if it is missing or cannot be read.
        /// </summary>
        public static byte[] SafeReadAllBytes(string path)
        {
            try
            {
                if (!File.Exists(path))
                {
                    return null;
                }
                return File.ReadAllBytes(path);
            }
            catch (Exception e)
            {
                MTDebug.LogError("[FileUtil] SafeReadAllBytes " + path + ": " + e.Message);
                return null;
            }
        }

        public static bool SafeWriteAllBytes(string path, byte[] bytes)
        {
            string tempPath = path + ".tmp";
            if (!WriteAllBytes(tempPath, bytes))
            {
                return false;
            }
            try
            {
                File.Move(tempPath, path, true);
                return true;
            }
            catch (Exception e)
            {
                MTDebug.LogError("[FileUtil] SafeWriteAllBytes " + path + ": " + e.Message);
                return false;
            }
        }

        public static bool SafeWriteAllText(string path, string text)
        {
            return SafeWriteAllBytes(path, utf8NoBOM.GetBytes(text));
        }

        public static bool WriteAllBytes(string path, byte[] bytes)
        {
            try
            {
                string directory = Path.GetDirectoryName(path);
                if (!string.IsNullOrEmpty(directory))
                {
                    Directory.CreateDirectory(directory);
                }
                File.WriteAllBytes(path, bytes);
                return true;
            }
            catch (Exception e)
            {
                MTDebug.LogError("[FileUtil] WriteAllBytes " + path + ": " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// The file's text (UTF-8 without BOM when encoding is null), or null if it is missing or
        /// cannot be read.
        /// </summary>
        public static string ReadAllText(string path, Encoding encoding)
        {
            byte[] bytes = SafeReadAllBytes(path);
            if (bytes == null)
            {
                return null;
            }
            return (encoding ?? utf8NoBOM).GetString(bytes);
        }

        /// <summary>
        /// Writes text in encoding (UTF-8 without BOM when null).
        /// </summary>
        public static bool WriteAllText(string path, string text, Encoding encoding)
        {
            return WriteAllBytes(path, (encoding ?? utf8NoBOM).GetBytes(text));
        }

        /// <summary>
        /// Renames the file at path to newName in the same folder, replacing a file of that name.
        /// </summary>
        public static bool RenameFile(string path, string newName)
        {
            try
            {
                string newPath = Path.Combine(Path.GetDirectoryName(path), newName);
                File.Move(path, newPath, true);
                return true;
            }
            catch (Exception e)
            {
                MTDebug.LogError("[FileUtil] RenameFile " + path + " to " + newName + ": " + e.Message);
                return false;
            }
        }
    }
}
