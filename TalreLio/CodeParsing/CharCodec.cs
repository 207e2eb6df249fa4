/*
 * Converts characters to integer codes. Characters below 0x80 map to themselves, and other
 * characters go through Encoding.Default. CharToInt and IntToChar convert directly between a char
 * and its 16-bit code unit.
 */
using System;
using System.Windows.Forms;
using System.Text;

namespace CodeParsing
{
    internal sealed class CharCodec
    {
        static Encoding CurrentEncoding()
        {
            return Encoding.Default;
        }
        public static int EncodeCharacter(char aChar)
        {
            var tmpOriginal = (int)aChar;
            // Values below 0x80 are returned without consulting the encoding, so 'A' gives 65.
            if (tmpOriginal < 0x80)
            {
                return tmpOriginal;
            }

            try
            {
                var bytes = (byte[])null;
                var aEncoding = CurrentEncoding();
                var charAsArr = new[] { aChar };

                // When the encoding may emit more than one byte per char, the result is written
                // into a two-byte buffer.
                if (aEncoding.GetMaxByteCount(1) != 1)
                {
                    bytes = new byte[2];
                    if (aEncoding.GetBytes(charAsArr, 0, 1, bytes, 0) != 1)
                    {
                        // The bytes are swapped on little-endian machines so that ToInt16 reads
                        // the first encoded byte as the high byte. For example, bytes 0x82, 0xA0
                        // give 0x82A0, which is negative because ToInt16 is signed.
                        if (BitConverter.IsLittleEndian)
                        {
                            var tmp = bytes[0];
                            bytes[0] = bytes[1];
                            bytes[1] = tmp;
                        }

                        return BitConverter.ToInt16(bytes, 0);
                    }

                    return bytes[0];
                }

                // A single-byte encoding always yields one byte, and that byte is returned as an
                // unsigned value.
                bytes = new byte[1];

                var converted = aEncoding.GetBytes(charAsArr, 0, 1, bytes, 0);
                return bytes[0];
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        public static int CharToInt(char aChar)
        {
            return aChar;
        }

        public static char IntToChar(int aInt)
        {
            // Only the low 16 bits are kept, so 0x10041 becomes 'A' (0x41).
            return (char)(aInt & 0xffff);
        }
    }
}
