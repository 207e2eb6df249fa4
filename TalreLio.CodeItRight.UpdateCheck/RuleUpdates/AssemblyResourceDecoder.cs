/*
 * Turns a resource stream into a byte array, optionally decrypting it with DES and then inflating
 * it with Deflate, as chosen by bits in its first header byte. DecodeResource reads a three-byte
 * header and, for encrypted data, an 8-byte IV and an 8-byte key. It decrypts the rest into one
 * shared static MemoryStream, then feeds that stream (or the raw input) to a DeflateStream whose
 * output goes into a second shared MemoryStream. GetPublicKeyToken supplies the key when the
 * stored key is all zeros. Both buffers are reused across calls, so all decoding runs under a
 * single lock.
 */
namespace RuleUpdates {
    using System;
    using System.IO;
    using System.IO.Compression;
    using System.Reflection;
    using System.Security.Cryptography;
    
    
    /// <summary>
    /// Decodes resource data that may be encrypted and compressed.
    /// </summary>
    internal sealed class AssemblyResourceDecoder {
        private static readonly object syncRoot;
        
        /// <summary>
        /// Compared against int.MaxValue as a sentinel meaning no preset capacity for the decrypt
        /// buffer.
        /// </summary>
        private static readonly int decryptCapacity;
        
        /// <summary>
        /// Compared against int.MinValue as a sentinel meaning no preset capacity for the inflate
        /// buffer.
        /// </summary>
        private static readonly int inflateCapacity;
        
        private static readonly MemoryStream decryptStream;
        
        private static readonly MemoryStream inflateStream;
        static AssemblyResourceDecoder() {
            AssemblyResourceDecoder.decryptStream = null;
            AssemblyResourceDecoder.inflateStream = null;
            AssemblyResourceDecoder.decryptCapacity = int.MaxValue;
            AssemblyResourceDecoder.inflateCapacity = int.MinValue;
            // Both buffers start empty and are reset, not recreated, by each DecodeResource call.
            AssemblyResourceDecoder.decryptStream = new MemoryStream(0);
            AssemblyResourceDecoder.inflateStream = new MemoryStream(0);
            AssemblyResourceDecoder.syncRoot = new object();
        }

        /// <summary>
        /// Returns the simple name, the text before the first comma of FullName, or the whole
        /// FullName if it has no comma.
        /// </summary>
        private static string GetAssemblyName(Assembly assembly) {
            string name = assembly.FullName;
            int index = name.IndexOf(',');
            if ((index >= 0)) {
                name = name.Substring(0, index);
            }
            return name;
        }
        
        /// <summary>
        /// Returns the 8-byte public key token from the assembly's display name, or null when there
        /// is no token, it is "null", or parsing fails for any reason.
        /// </summary>
        private static byte[] GetPublicKeyToken(Assembly assembly) {
            try {
                string name = assembly.FullName;
                int index = name.IndexOf("PublicKeyToken=");
                if ((index < 0)) {
                    index = name.IndexOf("publickeytoken=");
                }
                if ((index < 0)) {
                    return null;
                }
                // Skips the 15 characters of "PublicKeyToken=" to reach the hex digits.
                index = (index + 15);
                if (((name[index] == 'n') 
                            || (name[index] == 'N'))) {
                    return null;
                }
                string tokenText = name.Substring(index, 16);
                long token = long.Parse(tokenText, System.Globalization.NumberStyles.HexNumber);
                // GetBytes gives host byte order; on a little-endian host the reverse puts bytes
                // in text order, e.g. "0102030405060708" becomes 01 02 03 04 05 06 07 08.
                byte[] tokenBytes = BitConverter.GetBytes(token);
                Array.Reverse(tokenBytes);
                return tokenBytes;
            }
            catch {
            }
            return null;
        }
        
        internal static byte[] DecodeResource(sbyte marker, Stream input) {
            // Serialises callers because decryptStream and inflateStream are shared static
            // buffers.
            lock (AssemblyResourceDecoder.syncRoot) {
                Stream source = input;
                MemoryStream result = null;
                ushort flags = unchecked((ushort)input.ReadByte());
                // The stored byte is inverted before testing; e.g. a stored 0xF5 becomes 0xFF0A,
                // which has both bit 2 (decrypt) and bit 8 (inflate) set.
                flags = unchecked(((ushort)(~flags)));
                // Skips the other two header bytes, leaving the stream just past a three-byte
                // header.
                for (int index = 1; (index < 3); index++) {
                    input.ReadByte();
                }
                if ((flags & 2) != 0) {
                    DESCryptoServiceProvider des = new DESCryptoServiceProvider();
                    byte[] iv = new byte[8];
                    input.Read(iv, 0, 8);
                    des.IV = iv;
                    byte[] key = new byte[8];
                    input.Read(key, 0, 8);
                    bool emptyKey = true;
                    foreach (byte value in key) {
                        if ((value != 0)) {
                            emptyKey = false;
                            break;
                        }
                    }
                    if (emptyKey) {
                        // An all-zero stored key is replaced by the executing assembly's public
                        // key token.
                        key = AssemblyResourceDecoder.GetPublicKeyToken(Assembly.GetExecutingAssembly());
                    }
                    des.Key = key;
                    if ((AssemblyResourceDecoder.decryptStream == null)) {
                        if ((AssemblyResourceDecoder.decryptCapacity == int.MaxValue)) {
                            AssemblyResourceDecoder.decryptStream.Capacity = ((int)(input.Length));
                        }
                        else {
                            AssemblyResourceDecoder.decryptStream.Capacity = AssemblyResourceDecoder.decryptCapacity;
                        }
                    }
                    // Resetting position and length discards the previous call's output before
                    // reuse.
                    AssemblyResourceDecoder.decryptStream.Position = 0;
                    AssemblyResourceDecoder.decryptStream.SetLength(0);

                    ICryptoTransform transform = des.CreateDecryptor();
                    int blockSize = transform.OutputBlockSize;
                    byte[] outputBuffer = new byte[transform.InputBlockSize];
                    byte[] dataBuffer = new byte[transform.OutputBlockSize];

                    //Read until just before the end of the stream so that the last block can be read and the padding processed.
                    int read = (int)input.Position;
                    // Stops while at least one byte remains, so the last block goes to
                    // TransformFinalBlock, which strips padding. E.g. at position 19 with length
                    // 35, one 8-byte block is read (19→27), then 27+8 is not below 35, leaving 8
                    // bytes.
                    while (read + blockSize < input.Length)
                    {
                        input.Read(dataBuffer, 0, blockSize);
                        int outputLength = transform.TransformBlock(dataBuffer, 0, blockSize, outputBuffer, 0);
                        AssemblyResourceDecoder.decryptStream.Write(outputBuffer, 0, outputLength);

                        read += blockSize;
                    }

                    //Read the remaining bytes.
                    input.Read(dataBuffer, 0, (int)(input.Length - read));
                    byte[] lastBlockBytes = transform.TransformFinalBlock(dataBuffer, 0, (int)(input.Length - read));
                    AssemblyResourceDecoder.decryptStream.Write(lastBlockBytes, 0, lastBlockBytes.Length);

                    source = AssemblyResourceDecoder.decryptStream;
                    // Rewinds the decrypted data so the inflate step reads it from the start.
                    source.Position = 0;
                    result = AssemblyResourceDecoder.decryptStream;
                }
                if ((flags & 8) != 0) {
                    try {
                        if ((AssemblyResourceDecoder.inflateStream == null)) {
                            if ((AssemblyResourceDecoder.inflateCapacity == int.MinValue)) {
                                AssemblyResourceDecoder.inflateStream.Capacity = ((int)source.Length * 2);
                            }
                            else {
                                AssemblyResourceDecoder.inflateStream.Capacity = AssemblyResourceDecoder.inflateCapacity;
                            }
                        }
                        AssemblyResourceDecoder.inflateStream.Position = 0;
                        AssemblyResourceDecoder.inflateStream.SetLength(0);
                        // Without decryption this reads the input directly from just after the
                        // header.
                        DeflateStream inflater = new DeflateStream(source, CompressionMode.Decompress);
                        int bufferSize = 1000;
                        byte[] buffer = new byte[bufferSize];
                        int count;
                        // Copies in 1000-byte chunks until Read returns 0.
                        do {
                            count = inflater.Read(buffer, 0, bufferSize);
                            if ((count > 0)) {
                                AssemblyResourceDecoder.inflateStream.Write(buffer, 0, count);
                            }
                        }
                        while ((count > 0));
                        // Exceptions from inflating are swallowed and result keeps its earlier
                        // value: the decrypted buffer, or null.
                        result = AssemblyResourceDecoder.inflateStream;
                    }
                    catch (Exception) {
                    }
                }
                if ((result != null)) {
                    // ToArray returns a new array, so the caller's data is not affected when the
                    // shared buffer is reused.
                    return result.ToArray();
                }
                // Reached when neither flag applies, or when inflating failed without prior
                // decryption; returns the input's remaining bytes unchanged.
                byte[] data = new byte[(input.Length - input.Position)];
                input.Read(data, 0, data.Length);
                return data;
            }
        }
    }
}
