/*
 * Turns a stream that starts with a three-byte header into plain bytes. The first header byte,
 * bit-inverted, holds flags: bit 2 asks for DES decryption and bit 8 asks for Deflate
 * decompression. The two steps run in that order, so decompression reads the decrypted bytes. Both
 * stages write into two static MemoryStreams that every call reuses, so all of ReadPackedStream
 * runs under one static lock. When the embedded eight-byte key slot is all zeros, GetToken builds
 * the key from the public key token of the assembly that defines Bitmap.
 */
namespace DocumentationMaintenance
{
    using System;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.IO.Compression;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Security.Cryptography;

    /// <summary>
    /// Reads packed (encrypted and/or compressed) data streams.
    /// </summary>
    internal class PackedStreamReader
    {
        /// <summary>
        /// Serializes every call, because the two buffers below are shared by all callers.
        /// </summary>
        private static readonly object _sync;
        /// <summary>
        /// Scratch buffers reused across calls. Each use resets them to length zero first, and
        /// ToArray copies their contents into a new array while the lock is still held, so a
        /// returned array never aliases them.
        /// </summary>
        private static readonly MemoryStream _decryptedStream;
        private static readonly MemoryStream _decompressedStream;

        static PackedStreamReader()
        {
            _decryptedStream = new MemoryStream(0);
            _decompressedStream = new MemoryStream(0);
            _sync = new object();
        }

        /// <summary>
        /// Gets the token for a specified assembly.
        /// </summary>
        /// <param name="a"></param>
        /// <returns></returns>
        private static byte[] GetToken(Assembly a)
        {
            // Any exception while reading or parsing the full name ends in the catch below, and
            // the method returns null.
            try
            {
                // get a copy of the full name
                string s = a.FullName;

                // find the token
                int i = s.IndexOf("PublicKeyToken=");
                if (i < 0)
                {
                    // find the token in a lower-case spelling
                    i = s.IndexOf("publickeytoken=");
                }
                if (i < 0)
                {
                    // failed to find the token
                    return null;
                }

                // 15 is the length of "PublicKeyToken=", so i now points at the first character of
                // the token value. A value starting with n, as in null, is rejected next.
                i += 15;    // get past the '=' sign

                if ((s[i] == 'n') || (s[i] == 'N'))
                {
                    // the assembly has no public key token
                    return null;
                }

                // The token is read as exactly 16 hex characters. If fewer remain, Substring
                // throws and the method returns null.
                string h = s.Substring(i, 16);  // start with the token
                // HexNumber parses all 16 digits into the full 64-bit pattern, so a leading digit
                // of 8 or higher gives a negative long rather than an overflow. BitConverter then
                // emits the bytes in machine order: on little-endian hardware "0102030405060708"
                // becomes 08 07 06 05 04 03 02 01.
                long n = long.Parse(h, NumberStyles.HexNumber);
                byte[] data = BitConverter.GetBytes(n);
                GCHandle.Alloc(data);

                return data;
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Transforms a specified input.
        /// </summary>
        /// <param name="compatibilityModeVersion"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        internal static byte[] ReadPackedStream(sbyte compatibilityModeVersion, Stream data)
        {
            // Held for the whole method, because both static buffers are reset, filled and copied
            // out inside it.
            lock (_sync)
            {
                Stream inner = data;
                MemoryStream ms = null;

                // get the flags
                ushort flags = (ushort)data.ReadByte();
                // The complement runs in int and is cut back to 16 bits. A header byte of 0xF5
                // becomes 0xFF0A, which sets bits 2 and 8, so both steps run. At end of stream
                // ReadByte gives -1, which inverts to zero, so no step runs.
                flags = (ushort)~flags;

                // get past the remaining header bytes
                for (int i = 1; i < 3; i++)
                {
                    // The two remaining header bytes are read and discarded. After this, data is
                    // positioned just past the header.
                    int b = data.ReadByte();
                }

                if ((flags & 2) != 0)
                {
                    // Decryption

                    DESCryptoServiceProvider desKey = new DESCryptoServiceProvider();

                    // save the Initialization Vector
                    byte[] iv = new byte[8];
                    // After the header, an encrypted stream carries an eight-byte IV and then an
                    // eight-byte key slot. The return values of Read are not checked.
                    data.Read(iv, 0, 8);
                    desKey.IV = iv;    // assign the initialization vector

                    // save the compatibility mode
                    byte[] compatibilityModeTokenData = new byte[8];
                    data.Read(compatibilityModeTokenData, 0, 8);

                    bool isZero = true;
                    foreach (byte b in compatibilityModeTokenData)
                    {
                        if (b != 0)
                        {
                            isZero = false;
                            break;
                        }
                    }

                    // An all-zero key slot means the key comes from GetToken instead of from the
                    // stream.
                    if (isZero)
                    {
                        compatibilityModeTokenData = GetToken(typeof(Bitmap).Assembly);
                    }

                    desKey.Key = compatibilityModeTokenData;

                    // Clears the output left by an earlier call before this call writes to the
                    // shared buffer.
                    _decryptedStream.Position = 0;
                    _decryptedStream.SetLength(0);

                    ICryptoTransform transform = desKey.CreateDecryptor();

                    int blockSize = transform.InputBlockSize;
                    byte[] encryptedInput = new byte[transform.OutputBlockSize];
                    byte[] compressedInput = new byte[transform.InputBlockSize];
                    int start = (int)data.Position;
                    // The loop stops while at least one block remains, so the last 1 to blockSize
                    // bytes go through TransformFinalBlock, which removes padding. Example:
                    // blockSize 8, start 19, length 51 gives loop passes at 19, 27 and 35, then a
                    // final block of 8 bytes from 43. The stream must support Length and Position.
                    while (start + blockSize < data.Length)
                    {
                        // read the bytes of the input stream and decrypt each block
                        data.Read(compressedInput, 0, blockSize);
                        // TransformBlock may return fewer bytes than it consumed, so only
                        // bytesRead bytes are written.
                        int bytesRead = transform.TransformBlock(compressedInput, 0, blockSize, encryptedInput, 0);
                        _decryptedStream.Write(encryptedInput, 0, bytesRead);
                        start += blockSize;
                    }
                    data.Read(compressedInput, 0, (int)(data.Length - start));
                    byte[] compressedOutput = transform.TransformFinalBlock(compressedInput, 0, (int)(data.Length - start));
                    _decryptedStream.Write(compressedOutput, 0, compressedOutput.Length);
                    // Writing left the buffer at its end. Rewinding it lets the Deflate step, or
                    // ToArray, see the decrypted bytes from the start.
                    inner = _decryptedStream;   // use the decrypted data
                    inner.Position = 0;
                    ms = _decryptedStream;
                }

                if ((flags & 8) != 0)
                {
                    // Compression

                    try
                    {
                        // Resets the second shared buffer before this call fills it.
                        _decompressedStream.Position = 0;
                        _decompressedStream.SetLength(0);

                        DeflateStream stream = new DeflateStream(inner, CompressionMode.Decompress);
                        int bufferSize = 1000;

                        byte[] buffer = new byte[bufferSize];
                        int read;
                        // Reads in 1000-byte pieces until Read returns zero, which marks the end
                        // of the Deflate data.
                        do
                        {
                            read = stream.Read(buffer, 0, bufferSize);
                            if (read > 0)
                            {
                                _decompressedStream.Write(buffer, 0, read);
                            }
                        } while (read > 0);

                        // Set only after decompression finishes. If Deflate throws, the exception
                        // is swallowed and ms keeps its earlier value: the decrypted buffer, or
                        // null.
                        ms = _decompressedStream;
                    }
                    catch (Exception)
                    {
                    }
                }

                byte[] output;
                if (ms != null)
                {
                    output = ms.ToArray();
                }
                else
                {
                    // With neither flag set, the bytes after the three-byte header are returned
                    // unchanged.
                    byte[] buffer = new byte[data.Length - data.Position];
                    data.Read(buffer, 0, buffer.Length);
                    output = buffer;
                }

                return output;
            }
        }
    }
}
