using System;
using System.IO;
using System.Text;

namespace Host
{
    /// <summary>
    /// Packs the config tables' JSON sources into the file GameConfig reads, as the editor's build
    /// does: per table a name length byte, the name, an int32 (little-endian) data length and the
    /// data in LZF form. Literal runs only: LZF readers take them as they are.
    /// </summary>
    public static class ConfigPacker
    {
        public static void Pack(string sourceDir, string target)
        {
            if (!Directory.Exists(sourceDir))
            {
                // GameConfig clears the folder above the packed file's when the file is missing.
                throw new DirectoryNotFoundException("no config sources at " + sourceDir);
            }
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            string[] files = Directory.GetFiles(sourceDir, "*.conf");
            Array.Sort(files, StringComparer.Ordinal);
            using (var output = new FileStream(target, FileMode.Create, FileAccess.Write))
            {
                foreach (string file in files)
                {
                    byte[] name = Encoding.UTF8.GetBytes(Path.GetFileNameWithoutExtension(file));
                    byte[] data = LiteralRuns(File.ReadAllBytes(file));
                    output.WriteByte((byte)name.Length);
                    output.Write(name, 0, name.Length);
                    output.Write(BitConverter.GetBytes(data.Length), 0, 4);
                    output.Write(data, 0, data.Length);
                }
            }
        }

        /// <summary>
        /// LZF literal runs: a control byte (run length - 1, at most 31) before up to 32 bytes.
        /// </summary>
        public static byte[] LiteralRuns(byte[] input)
        {
            var output = new MemoryStream(input.Length + input.Length / 32 + 1);
            for (int i = 0; i < input.Length; i += 32)
            {
                int run = Math.Min(32, input.Length - i);
                output.WriteByte((byte)(run - 1));
                output.Write(input, i, run);
            }
            return output.ToArray();
        }
    }
}
