using System;
using System.IO;

namespace QuabeRex.Utils
{
    /// <summary>
    /// LZF decompression (the liblzf stream format). Each run starts with a control byte:
    /// below 32 it is followed by (control + 1) literal bytes; otherwise its top 3 bits are the match
    /// length - 2 (7 means an extra length byte follows and is added) and its low 5 bits with the next
    /// byte are the distance - 1 back into the output from which the match is copied.
    /// </summary>
    public class LZF
    {
        /// <summary>
        /// Decompresses the first length bytes of data. Throws InvalidDataException if they are not
        /// valid LZF.
        /// </summary>
        public byte[] DecompressBytes(byte[] data, int length)
        {
            byte[] output = new byte[Math.Max(length * 2, 64)];
            int ip = 0;
            int op = 0;
            while (ip < length)
            {
                int ctrl = data[ip++];
                if (ctrl < 32)
                {
                    int count = ctrl + 1;
                    if (ip + count > length)
                    {
                        throw new InvalidDataException("Invalid LZF data");
                    }
                    output = Reserve(output, op + count);
                    Buffer.BlockCopy(data, ip, output, op, count);
                    ip += count;
                    op += count;
                }
                else
                {
                    int count = ctrl >> 5;
                    if (count == 7)
                    {
                        if (ip >= length)
                        {
                            throw new InvalidDataException("Invalid LZF data");
                        }
                        count += data[ip++];
                    }
                    count += 2;
                    if (ip >= length)
                    {
                        throw new InvalidDataException("Invalid LZF data");
                    }
                    int reference = op - ((ctrl & 0x1f) << 8) - data[ip++] - 1;
                    if (reference < 0)
                    {
                        throw new InvalidDataException("Invalid LZF data");
                    }
                    output = Reserve(output, op + count);
                    // The match may overlap the bytes it produces, so it is copied byte by byte.
                    for (int i = 0; i < count; i++)
                    {
                        output[op++] = output[reference++];
                    }
                }
            }
            byte[] result = new byte[op];
            Buffer.BlockCopy(output, 0, result, 0, op);
            return result;
        }

        private static byte[] Reserve(byte[] buffer, int size)
        {
            if (size <= buffer.Length)
            {
                return buffer;
            }
            byte[] larger = new byte[Math.Max(size, buffer.Length * 2)];
            Buffer.BlockCopy(buffer, 0, larger, 0, buffer.Length);
            return larger;
        }
    }
}
