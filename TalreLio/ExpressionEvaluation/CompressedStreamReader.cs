/*
 * Turns a payload stream into a byte array, optionally DES-decrypting it and then
 * deflate-decompressing it, depending on bits in its first byte. DecodePayload reads a three-byte
 * header and runs the decrypt stage into one shared static buffer and the decompress stage into
 * another. It returns a copy of whichever stage ran last, or the remaining raw bytes if neither
 * stage ran. When the payload's own IV is all zero, GetPublicKey supplies the IV instead, and all
 * work on the shared buffers happens under one static lock.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.IO.Compression;

namespace ExpressionEvaluation
{
	/// <summary>
	/// Reads a resource stream that may be encrypted and compressed.
	/// </summary>
	internal sealed class CompressedStreamReader
	{
		static readonly object syncRoot;
		static readonly int decryptCapacity;
		static readonly int decompressCapacity;
		static readonly MemoryStream decryptBuffer;
		static readonly MemoryStream decompressBuffer;
		
		/// <summary>
		/// The capacity fields start at sentinels, where MaxValue for decryption and MinValue for
		/// decompression make DecodePayload size from the input length instead.
		/// </summary>
		static CompressedStreamReader()
		{
			decryptBuffer = null;
			decompressBuffer = null;
			decryptCapacity = Int32.MaxValue;
			decompressCapacity = Int32.MinValue;
			decryptBuffer = new MemoryStream(0);
			decompressBuffer = new MemoryStream(0);
			syncRoot = new Object();
		}
		
		/// <summary>
		/// Returns the text before the first comma of the assembly's display string, or the whole
		/// string when it has no comma.
		/// </summary>
		static string ReadAssemblyName(Assembly asm)
		{
			string asmName = asm.ToString();
			int index = asmName.IndexOf(',');
			if (index >= 0) {
				asmName = asmName.Substring(0, index);
			}
			return asmName;
		}
	
		/// <summary>
		/// Turns the public key token in the assembly's display string into 8 bytes, or returns
		/// null when there is no token, the token reads "null", or parsing throws.
		/// </summary>
		static byte[] GetPublicKey(Assembly asm)
		{
			try {
				string temp = asm.ToString();
				
				int pos = temp.IndexOf("PublicKeyToken=");
				if (pos < 0) {
					pos = temp.IndexOf("publickeytoken=");
				}
				if (pos < 0) {
					return null;
				}
				
				// Skips the 15-character "PublicKeyToken=" marker, and the next 16 characters are
				// then parsed as hex.
				pos += 15;
				if (temp[pos] == 'n' || temp[pos] == 'N') {
					return null;
				}
				string targetPKstring = temp.Substring(pos, 16);
				
				long PKasInt64 = Int64.Parse(targetPKstring, System.Globalization.NumberStyles.HexNumber);
				
				// On a little-endian machine GetBytes puts the low byte first, so reversing leaves
				// the bytes in the order of the hex digits.
				byte[] targetPK = BitConverter.GetBytes(PKasInt64);
				Array.Reverse(targetPK);
				return targetPK;
			} catch {}
			return null;
		}
		
		internal static byte[] DecodePayload( sbyte contentCategory, Stream stream )
		{
			lock (syncRoot) {
				Stream inStream = stream;
				MemoryStream memoryStream = null;
				// The first byte is complemented before testing flags, so 0xF5 becomes 0xFF0A and
				// sets both 0x2 (decrypt) and 0x8 (decompress); at end of stream ReadByte gives
				// -1, cast to 0xFFFF, which complements to 0 and selects neither stage.
				ushort flags = (ushort)stream.ReadByte();
				flags = (ushort)~flags;
				for (int i = 1; i < 3; i++) {
					stream.ReadByte();
				}
				if ((flags & 0x2) != 0) {
					DESCryptoServiceProvider desCrypto = new DESCryptoServiceProvider();
					
					// When encrypted, an 8-byte key and an 8-byte IV follow the three header
					// bytes.
					byte[] key = new byte[8];
					stream.Read(key, 0, 8);
					desCrypto.Key = key;
					
					byte[] IV = new byte[8];
					stream.Read(IV, 0, 8);
					bool isNull = true;
					foreach (byte b in IV) {
						if (b != 0) {
							isNull = false;
							break;
						}
					}
					if (isNull) {
						IV = GetPublicKey(Assembly.GetExecutingAssembly());
					}
					desCrypto.IV = IV;
					
					if (decryptBuffer == null) {
						if (decryptCapacity == Int32.MaxValue) {
							decryptBuffer.Capacity = (int)stream.Length;
						} else {
							decryptBuffer.Capacity = decryptCapacity;
						}
					}
					// The shared buffer is rewound and truncated so no bytes from an earlier call
					// leak into this result.
					decryptBuffer.Seek(0, SeekOrigin.Begin);
					decryptBuffer.SetLength(0);
					
					ICryptoTransform decryptor = desCrypto.CreateDecryptor();
					int blockSize = decryptor.InputBlockSize;
					int outputSize = decryptor.OutputBlockSize;
					
					byte[] enBuffer = new byte[decryptor.OutputBlockSize];
					byte[] buffer = new byte[decryptor.InputBlockSize];
					long num = stream.Position;
					// Full blocks are decrypted while more than one block remains, and the rest
					// goes to TransformFinalBlock; with DES's 8-byte blocks, position 19 and
					// length 43, the loop handles 19-27 and 27-35, and 35-43 is the final block.
					while (num + blockSize < stream.Length) {
						stream.Read(buffer, 0, blockSize);
						int len = decryptor.TransformBlock(buffer, 0, blockSize, enBuffer, 0);
						decryptBuffer.Write(enBuffer, 0, len);
						num += blockSize;
					}
					
					stream.Read(buffer, 0, (int)(stream.Length - num));
					byte[] ddata = decryptor.TransformFinalBlock(buffer, 0, (int)(stream.Length - num));
					
					decryptBuffer.Write(ddata, 0, ddata.Length);
					// Rewound so the decompress stage reads the plaintext from its start.
					inStream = decryptBuffer;
					inStream.Seek(0, SeekOrigin.Begin);
					memoryStream = decryptBuffer;
				}
				if ((flags & 0x8) != 0) {
					// Any exception during decompression is swallowed, leaving memoryStream as it
					// was, so the result is then the decrypted bytes or the raw remaining bytes.
					try {
						if (decompressBuffer == null) {
							if (decompressCapacity == Int32.MinValue) {
								decompressBuffer.Capacity = (int)inStream.Length * 2;
							} else {
								decompressBuffer.Capacity = decompressCapacity;
							}
						}
						decompressBuffer.Seek(0, SeekOrigin.Begin);
						decompressBuffer.SetLength(0);
						
						// Reads the decrypted buffer when the decrypt flag was set, otherwise the
						// source stream just after the header.
						DeflateStream decompressStream = new DeflateStream(inStream, CompressionMode.Decompress);
						
						const int bufferSize = 1000;
						byte[] buffer = new byte[bufferSize];
						int readsize;
						
						do
						{
							// The loop stops at the first read that returns fewer than bufferSize
							// bytes.
							readsize = decompressStream.Read(buffer, 0, bufferSize);
							
							if (readsize > 0)
								decompressBuffer.Write(buffer, 0, readsize);
						}
						while (readsize >= bufferSize);
						
						memoryStream = decompressBuffer;
					} catch (Exception) {}
				}
				if (memoryStream != null) {
					// ToArray hands back its own array, so the next call's reset of the shared
					// buffer does not change what this caller got.
					return memoryStream.ToArray();
				}
				
				// With no stage output, everything after the three-byte header is returned as is.
				byte[] temp = new byte[stream.Length - stream.Position];
				stream.Read(temp, 0, temp.Length);
				return temp;
			}
		}
	}
}
