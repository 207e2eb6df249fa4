/*
 * Loads two embedded resources through PayloadDecoder into static byte arrays and builds a
 * per-machine identifier with their help. ConstantPool reads little-endian numbers and
 * length-prefixed raw bytes from its array, and StringPool reads length-prefixed UTF-16 strings
 * from its own. Each pool fills its array in a static constructor, so the first offset lookup on
 * either class loads and decodes its resource. MachineIdentity joins a processor property read
 * through System.Management, a GUID read from the local machine registry, and the machine name,
 * hashes the result with NativeMethods.HashToken and caches it. PayloadDecoder runs every decode
 * under one lock because it reuses two shared memory buffers.
 */
#region Using directives

using System;
using System.CodeDom;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Reflection;
using System.Security.Cryptography;
using System.Globalization;
using System.IO.Compression;
using System.Management;
using System.Runtime.InteropServices;
using Microsoft.Win32;

#endregion

namespace App.Analysis
{
    internal sealed class ConstantPool
    {
        /// <summary>
        /// Decoded resource bytes. Every reader indexes into this array with a byte offset supplied
        /// by the caller, and BitConverter throws if the offset is out of range.
        /// </summary>
        internal static readonly byte[] ConstantData;
        internal readonly int Revision;

        static ConstantPool()
        {
            if (ConstantData == null)
            {
                // The resource name is stored Base64-encoded and is turned back into UTF-8 text
                // before the manifest lookup.
                string resourceName = "U3ViTWFpbi5Db2RlSXRSaWdodC5SZWdpc3RyYXRpb24l";
                byte[] nameBytes = Convert.FromBase64String(resourceName);
                resourceName = Encoding.UTF8.GetString(nameBytes, 0, nameBytes.Length);
                // GetManifestResourceStream returns null when no resource has that name.
                // DecodePayload then throws, and so does every later use of this class, as a
                // TypeInitializationException.
                Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);
                ConstantData = PayloadDecoder.DecodePayload(0, stream);
            }
        }

        public ConstantPool()
        {
        }

        internal static int ReadInt(int offset)
        {
            // BitConverter uses machine byte order, which is little-endian on usual Windows
            // hardware, so bytes 01 00 00 00 at offset read as 1.
            return BitConverter.ToInt32(ConstantData, offset);
        }

        internal static long ReadLong(int offset)
        {
            return BitConverter.ToInt64(ConstantData, offset);
        }

        internal static float ReadFloat(int offset)
        {
            return BitConverter.ToSingle(ConstantData, offset);
        }

        internal static double ReadDouble(int offset)
        {
            return BitConverter.ToDouble(ConstantData, offset);
        }

        /// <summary>
        /// Copies the entry stored at offset into target with Buffer.BlockCopy. The prefix gives a
        /// byte count, not an element count, and target must be an array of a primitive type.
        /// </summary>
        internal static void InitializeArray(Array target, int offset)
        {
            int length = 0;
            // The length prefix has three forms. A clear top bit means one byte (0–127). Top bits
            // 10 mean two big-endian bytes holding 14 bits. Top bits 11 mean four bytes holding 30
            // bits. For example, 0x81 0x2C gives (0x01<<8)|0x2C = 300, and the data starts at
            // offset+2.
            if ((ConstantData[offset] & 0x80) == 0)
            {
                length = ConstantData[offset];
                offset++;
            }
            else if ((ConstantData[offset] & 0x40) == 0)
            {
                length = (ConstantData[offset] & 0x7F) << 8;
                length |= ConstantData[offset + 1];
                offset += 2;
            }
            else
            {
                length = (ConstantData[offset] & 0x3F) << 24;
                length |= ConstantData[offset + 1] << 16;
                length |= ConstantData[offset + 2] << 8;
                length |= ConstantData[offset + 3];
                offset += 4;
            }
            // A zero-length entry returns before copying, so target keeps its existing contents.
            if (length < 1)
            {
                return;
            }
            Buffer.BlockCopy(ConstantData, offset, target, 0, length);
        }
    }

    internal sealed class StringPool
    {
        internal static readonly byte[] StringData;

        static StringPool()
        {
            if (StringData == null)
            {
                string resourceName = "U3ViTWFpbi5Db2RlSXRSaWdodC5SZWdpc3RyYXRpb24k";
                byte[] nameBytes = Convert.FromBase64String(resourceName);
                resourceName = Encoding.UTF8.GetString(nameBytes, 0, nameBytes.Length);
                Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);
                StringData = PayloadDecoder.DecodePayload(0, stream);
            }
        }

        public StringPool()
        {
        }

        /// <summary>
        /// Uses the same length prefix as ConstantPool.InitializeArray. The length counts bytes of
        /// UTF-16 text, so a prefix of 0x06 followed by six bytes yields a three-character string.
        /// </summary>
        internal static string GetString(int offset)
        {
            int length = 0;
            if ((StringData[offset] & 0x80) == 0)
            {
                length = StringData[offset];
                offset++;
            }
            else if ((StringData[offset] & 0x40) == 0)
            {
                length = (StringData[offset] & 0x7F) << 8;
                length |= StringData[offset + 1];
                offset += 2;
            }
            else
            {
                length = (StringData[offset] & 0x3F) << 24;
                length |= StringData[offset + 1] << 16;
                length |= StringData[offset + 2] << 8;
                length |= StringData[offset + 3];
                offset += 4;
            }
            if (length < 1)
            {
                return string.Empty;
            }
            string value = Encoding.Unicode.GetString(StringData, offset, length);
            // Interning makes every lookup of equal text return the single pooled instance.
            return string.Intern(value);
        }
    }

    internal static class MachineIdentity
    {
        public static string CachedId;

        public static string GetMachineId()
        {
            if (CachedId == null)
            {
                // The field has no lock, so two threads calling here at the same time can both run
                // BuildMachineId.
                CachedId = BuildMachineId();
            }
            return CachedId;
        }

        private static string BuildMachineId()
        {
            // A failed part still contributes text: the processor part becomes empty and the GUID
            // part becomes the formatted empty GUID. The machine name still makes the source
            // differ between machines.
            string source = string.Concat(GetProcessorId(), GetWindowsMachineGuid(), Environment.MachineName);
            return NativeMethods.HashToken(source);
        }

        /// <summary>
        /// Returns the value of a named property from the first instance where that property is
        /// non-null. Any exception, such as the management service being unavailable, yields an
        /// empty string.
        /// </summary>
        private static string GetProcessorId()
        {
            string processorId = string.Empty;
            try
            {
                ManagementClass managementClass = new ManagementClass(StringPool.GetString(1414));
                ManagementObjectCollection instances = managementClass.GetInstances();
                if (instances != null)
                {
                    foreach (ManagementObject instance in instances)
                    {
                        if (instance != null)
                        {
                            if (processorId == string.Empty)
                            {
                                if (instance.Properties[StringPool.GetString(1445)].Value != null)
                                {
                                    processorId = instance.Properties[StringPool.GetString(1445)].Value.ToString();
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return processorId;
        }

        private static string GetWindowsMachineGuid()
        {
            Guid machineGuid = Guid.Empty;
            try
            {
                // The second argument is the writable flag, and it comes from the constant pool.
                RegistryKey key = Registry.LocalMachine.OpenSubKey(StringPool.GetString(1468), ConstantPool.ReadInt(668) != 0);
                if (key != null)
                {
                    object value = key.GetValue(StringPool.GetString(1531));
                    if (value != null)
                    {
                        machineGuid = new Guid(value.ToString());
                    }
                }
                // The native read runs only when the managed read left the GUID empty, for example
                // because the key or value is missing. Unlike OpenSubKey here, it passes an
                // explicit registry view flag.
                if (machineGuid == Guid.Empty)
                {
                    object nativeValue = NativeRegistry.ReadRegistryValue(StringPool.GetString(1468), StringPool.GetString(1531), ConstantPool.ReadInt(672) != 0, (NativeRegistry.RegistryViewFlags)ConstantPool.ReadInt(676));
                    if (nativeValue != null)
                    {
                        // The Guid constructor throws FormatException for text that is not a GUID.
                        // The catch below swallows it, leaving Guid.Empty.
                        machineGuid = new Guid(nativeValue.ToString());
                    }
                }
            }
            catch (Exception)
            {
            }
            // The format specifier comes from the string pool. Uppercasing with the invariant
            // culture keeps the result independent of the current culture.
            return machineGuid.ToString(StringPool.GetString(1554)).ToUpper(CultureInfo.InvariantCulture);
        }

        private static class NativeRegistry
        {
            [DllImport("advapi32.dll", EntryPoint = "RegOpenKeyEx", CharSet = CharSet.Auto)]
            private static extern int RegOpenKeyEx(UIntPtr hKey, string subKey, int options, int samDesired, out int phkResult);

            [DllImport("advapi32.dll", EntryPoint = "RegQueryValueEx")]
            private static extern int RegQueryValueEx(int hKey, string valueName, int reserved, ref uint type, StringBuilder data, ref uint dataSize);

            private static UIntPtr RootKey = new UIntPtr((uint)ConstantPool.ReadInt(708));

            /// <summary>
            /// Opens subKey under RootKey with an access mask chosen by writable, combined with the
            /// view flag, and throws with an inner Win32Exception if the open fails. It then
            /// returns whatever text the builder holds after RegQueryValueEx.
            /// </summary>
            public static string ReadRegistryValue(string subKey, string valueName, bool writable, RegistryViewFlags view)
            {
                int access = ConstantPool.ReadInt(680);
                if (writable)
                {
                    access = ConstantPool.ReadInt(684);
                }
                int keyHandle;
                int result = RegOpenKeyEx(RootKey, subKey, ConstantPool.ReadInt(688), access | (int)view, out keyHandle);
                if (result != 0)
                {
                    throw new Exception(StringPool.GetString(1557), new Win32Exception(result));
                }
                uint valueType = (uint)ConstantPool.ReadInt(692);
                uint dataSize = (uint)ConstantPool.ReadInt(696);
                StringBuilder data = new StringBuilder(ConstantPool.ReadInt(700));
                RegQueryValueEx(keyHandle, valueName, ConstantPool.ReadInt(704), ref valueType, data, ref dataSize);
                return data.ToString();
            }

            /// <summary>
            /// Flag values combined into the samDesired access mask. 0x100 and 0x200 are the Win32
            /// flags for the 64-bit and 32-bit registry views.
            /// </summary>
            public enum RegistryViewFlags : int
            {
                Default = 0,
                Key64 = 0x100,
                Key32 = 0x200,
            }

            public enum RegistryAccessRights : int
            {
                Read = 0x20019,
                Write = 0x20006,
            }
        }
    }

    internal sealed class PayloadDecoder
    {
        /// <summary>
        /// Both buffers are reused and overwritten by each call, so SyncRoot serializes all
        /// decoding.
        /// </summary>
        private static readonly object SyncRoot;
        private static readonly MemoryStream DecryptBuffer;
        private static readonly MemoryStream InflateBuffer;

        static PayloadDecoder()
        {
            DecryptBuffer = new MemoryStream(0);
            InflateBuffer = new MemoryStream(0);
            SyncRoot = new object();
        }

        public PayloadDecoder()
        {
        }

        /// <summary>
        /// Parses the 16 hex digits after "PublicKeyToken=" into 8 bytes in written order. For
        /// example, 0123456789abcdef becomes 01 23 45 67 89 AB CD EF, because Array.Reverse undoes
        /// BitConverter's little-endian layout. Returns null when the token is absent, reads
        /// "null", or fails to parse.
        /// </summary>
        private static byte[] GetPublicKeyToken(Assembly assembly)
        {
            try
            {
                string fullName = assembly.FullName;
                int index = fullName.IndexOf("PublicKeyToken=");
                if (index < 0)
                {
                    index = fullName.IndexOf("publickeytoken=");
                }
                if (index < 0)
                {
                    return null;
                }
                // 15 is the length of "PublicKeyToken=".
                index += 15;
                if (fullName[index] == 'n' || fullName[index] == 'N')
                {
                    return null;
                }
                string tokenText = fullName.Substring(index, 16);
                long token = long.Parse(tokenText, NumberStyles.HexNumber);
                byte[] tokenBytes = BitConverter.GetBytes(token);
                Array.Reverse(tokenBytes);
                return tokenBytes;
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Reads a three-byte header, then optionally DES-decrypts and then inflates the rest of
        /// the stream. The flags from the first byte pick the steps.
        /// </summary>
        internal static byte[] DecodePayload(sbyte kind, Stream input)
        {
            lock (SyncRoot)
            {
                Stream current = input;
                MemoryStream result = null;
                ushort flags = (ushort)input.ReadByte();
                // The first byte is stored complemented. Header byte 0xF5 gives flags 0xFF0A, in
                // which bit 2 (decrypt) and bit 8 (inflate) are both set.
                flags = (ushort)~flags;
                for (int i = 1; i < 3; i++)
                {
                    input.ReadByte();
                }

                if ((flags & 2) != 0)
                {
                    DESCryptoServiceProvider des = new DESCryptoServiceProvider();
                    byte[] key = new byte[8];
                    input.Read(key, 0, 8);
                    des.Key = key;
                    byte[] iv = new byte[8];
                    input.Read(iv, 0, 8);
                    bool emptyIv = true;
                    foreach (byte b in iv)
                    {
                        if (b != 0)
                        {
                            emptyIv = false;
                            break;
                        }
                    }
                    // An all-zero IV in the stream is replaced by the assembly's public key token.
                    // For an assembly without a token this is null, and setting des.IV throws.
                    if (emptyIv)
                    {
                        iv = GetPublicKeyToken(Assembly.GetExecutingAssembly());
                    }
                    des.IV = iv;
                    DecryptBuffer.Position = 0L;
                    ICryptoTransform decryptor = des.CreateDecryptor();
                    int inputBlockSize = decryptor.InputBlockSize;
                    byte[] outputBlock = new byte[decryptor.OutputBlockSize];
                    byte[] inputBlock = new byte[decryptor.InputBlockSize];
                    int position = (int)input.Position;
                    // Full blocks are transformed while more than one block remains, leaving 1–8
                    // bytes for TransformFinalBlock, which removes the padding. For example, with
                    // Length 43 and position 19, the loop runs at 19 and 27, and the last 8 bytes
                    // go to the final block.
                    while (position + inputBlockSize < input.Length)
                    {
                        input.Read(inputBlock, 0, inputBlockSize);
                        int written = decryptor.TransformBlock(inputBlock, 0, inputBlockSize, outputBlock, 0);
                        DecryptBuffer.Write(outputBlock, 0, written);
                        position += inputBlockSize;
                    }
                    input.Read(inputBlock, 0, (int)(input.Length - position));
                    byte[] finalBlock = decryptor.TransformFinalBlock(inputBlock, 0, (int)(input.Length - position));
                    DecryptBuffer.Write(finalBlock, 0, finalBlock.Length);
                    current = DecryptBuffer;
                    current.Position = 0L;
                    result = DecryptBuffer;
                }

                if ((flags & 8) != 0)
                {
                    try
                    {
                        InflateBuffer.Position = 0L;
                        // Inflates from current, which is the decrypted buffer when bit 2 was set,
                        // or otherwise the input just past the header.
                        DeflateStream inflater = new DeflateStream(current, CompressionMode.Decompress);
                        int bufferSize = 1000;
                        byte[] buffer = new byte[bufferSize];
                        int read;
                        do
                        {
                            read = inflater.Read(buffer, 0, bufferSize);
                            if (read > 0)
                            {
                                InflateBuffer.Write(buffer, 0, read);
                            }
                        }
                        while (read >= bufferSize);
                        result = InflateBuffer;
                    }
                    catch (Exception)
                    {
                    }
                }

                if (result != null)
                {
                    // ToArray copies the buffer up to its current length.
                    return result.ToArray();
                }
                // With neither step producing a result, the bytes after the header are returned as
                // they are.
                byte[] raw = new byte[input.Length - input.Position];
                input.Read(raw, 0, raw.Length);
                return raw;
            }
        }
    }
}
