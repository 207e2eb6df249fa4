/*
 * Turns a resource stream into a byte array by reading a three-byte header, then optionally
 * DES-decrypting and Deflate-inflating the rest. ReadProtectedPayload drives the path. The flag
 * byte picks the stages, and decryption fills a static buffer. Inflation then reads from that
 * buffer, or straight from the resource, into a second static buffer, and the last stage to finish
 * is copied out. GetPublicKeyToken supplies a fallback DES key. Both buffers are shared by every
 * call, hence the single lock.
 */
namespace AssemblyResources
{
    /// <summary>Reads embedded resource payloads that may be encrypted and/or compressed.</summary>
    /// <remarks>
    /// <para>Internal type. An empty key in the payload is replaced by the public key token of the executing assembly.</para>
    /// <para>Calls are serialized by a lock. Thread-safe.</para>
    /// </remarks>
    internal sealed class ResourceDecoder
    {
        /// <summary>
        /// Guards both static buffers; concurrent calls would otherwise clear and overwrite each
        /// other's data.
        /// </summary>
        private static readonly object SyncRoot;
        /// <summary>
        /// Like UnpackedBuffer, emptied with SetLength(0) at the start of its stage and copied out
        /// with ToArray, so callers get a fresh array rather than this reused buffer.
        /// </summary>
        private static readonly global::System.IO.MemoryStream DecryptedBuffer;
        private static readonly global::System.IO.MemoryStream UnpackedBuffer;

        static ResourceDecoder()
        {
            DecryptedBuffer = new global::System.IO.MemoryStream(0);
            UnpackedBuffer = new global::System.IO.MemoryStream(0);
            SyncRoot = new object();
        }

        public ResourceDecoder()
        {
        }

        /// <summary>The public key token taken from the assembly's full name.</summary>
        /// <remarks><c>null</c> indicates a lookup error or a missing token.</remarks>
        private static byte[] GetPublicKeyToken(global::System.Reflection.Assembly assembly)
        {
            string name;
            int index;
            string hex;
            long value;
            byte[] bytes;
            try
            {
                name = assembly.FullName;
                index = name.IndexOf("PublicKeyToken=");
                if (index < 0)
                {
                    // Sometimes lowercase!?
                    index = name.IndexOf("publickeytoken=");
                }
                if (index < 0)
                    return null;

                const int pkCharCount = 16; // Public key token length.
                index += "PublicKeyToken=".Length;

                // No public key token is specified.
                if (name[index] == 'n' || name[index] == 'N')
                    return null;

                // look for a .NET-style public key token (8 bytes represented in hexadecimal).
                hex = name.Substring(index, pkCharCount);
                // Example: "0123456789abcdef" parses to 0x0123456789ABCDEF. BitConverter then
                // gives the bytes in machine order, and the reverse turns them into 01 23 45 67 89
                // AB CD EF on a little-endian machine. Too few characters or a non-hex one throws
                // and ends in the null below.
                value = long.Parse(hex, global::System.Globalization.NumberStyles.HexNumber);
                bytes = global::System.BitConverter.GetBytes(value);
                global::System.Array.Reverse(bytes);
                return bytes;
            }
            catch
            {
            }

            return null;
        }

        internal static byte[] ReadProtectedPayload(sbyte reserved, global::System.IO.Stream resource)
        {
            global::System.IO.Stream stream;
            global::System.IO.MemoryStream unpacked;
            ushort flags;
            int i;
            global::System.Security.Cryptography.DESCryptoServiceProvider sec;
            byte[] iv;
            byte[] key;
            bool unassigned;
            global::System.Security.Cryptography.ICryptoTransform transform;
            int blockLength;
            int blockLen;
            byte[] block;
            byte[] temp;
            byte[] temp2;
            int offset;
            global::System.IO.Compression.DeflateStream zip;
            int bufferLength;
            int bufferBytes;
            byte[] buffer;
            lock (SyncRoot)
            {
                stream = resource;
                unpacked = null;
                // The flag byte is stored complemented: a stored 0xF5 becomes 0xFF0A, which has
                // both the 2 (decrypt) and 8 (inflate) bits set. The next two bytes are skipped.
                flags = (ushort)resource.ReadByte();
                flags = (ushort)~flags;
                for (i = 1; i < 3; i++)
                {
                    resource.ReadByte();
                }

                if ((flags & 2) != 0)
                {
                    sec = new global::System.Security.Cryptography.DESCryptoServiceProvider();
                    iv = new byte[8];
                    resource.Read(iv, 0, 8);
                    sec.IV = iv;
                    key = new byte[8];
                    resource.Read(key, 0, 8);
                    unassigned = true;
                    foreach (byte b in key)
                    {
                        if (b != 0)
                        {
                            unassigned = false;
                            break;
                        }
                    }

                    if (unassigned)
                        key = GetPublicKeyToken(global::System.Reflection.Assembly.GetExecutingAssembly());

                    sec.Key = key;
                    DecryptedBuffer.SetLength(0);
                    transform = sec.CreateDecryptor();
                    blockLength = transform.InputBlockSize;
                    block = new byte[transform.OutputBlockSize];
                    temp = new byte[transform.InputBlockSize];
                    offset = (int)resource.Position;
                    // Only full blocks with more data after them go through TransformBlock, so the
                    // last 1 to blockLength bytes reach TransformFinalBlock, which strips padding.
                    // Example: with Length 43, data starting at 19 and block size 8, offsets 19
                    // and 27 are processed here, then the last 8 bytes from 35 are handled below.
                    while (offset + blockLength < resource.Length)
                    {
                        resource.Read(temp, 0, blockLength);
                        blockLen = transform.TransformBlock(temp, 0, blockLength, block, 0);
                        // The returned count is written because a decryptor may hold bytes back
                        // until the final block.
                        DecryptedBuffer.Write(block, 0, blockLen);
                        offset += blockLength;
                    }

                    resource.Read(temp, 0, (int)(resource.Length - offset));
                    temp2 = transform.TransformFinalBlock(temp, 0, (int)(resource.Length - offset));
                    DecryptedBuffer.Write(temp2, 0, temp2.Length);
                    // Rewound so inflation reads the plaintext; it is also the result if inflation
                    // is off or fails.
                    stream = DecryptedBuffer;
                    stream.Position = 0;
                    unpacked = DecryptedBuffer;
                }

                if ((flags & 8) != 0)
                {
                    try
                    {
                        UnpackedBuffer.SetLength(0);
                        zip = new global::System.IO.Compression.DeflateStream(stream, global::System.IO.Compression.CompressionMode.Decompress);
                        bufferLength = 1000;
                        buffer = new byte[bufferLength];
                        // Stops on the first read returning fewer bytes than the 1000-byte buffer
                        // size.
                        do
                        {
                            bufferBytes = zip.Read(buffer, 0, bufferLength);
                            if (bufferBytes > 0)
                                UnpackedBuffer.Write(buffer, 0, bufferBytes);
                        }
                        while (bufferBytes >= bufferLength);
                        // Set only once inflation completes; an exception is swallowed and leaves
                        // unpacked as the decrypted buffer or null.
                        unpacked = UnpackedBuffer;
                    }
                    catch (global::System.Exception)
                    {
                    }
                }

                if (unpacked != null)
                    return unpacked.ToArray();

                // Reached only when nothing was decrypted and inflation did not complete: the rest
                // of the resource from its current position is returned as-is.
                byte[] outBlockBuffer = new byte[resource.Length - resource.Position];
                resource.Read(outBlockBuffer, 0, outBlockBuffer.Length);
                return outBlockBuffer;
            }
        }
    }
}
