/*
 * Turns an embedded stream into a byte array: a header byte selects whether the rest is
 * DES-decrypted and whether it is inflated with Deflate, and otherwise the remaining bytes are
 * returned unchanged. Decryption reads its key and IV from the stream, falling back to the
 * executing assembly's public key token for the IV. The two steps share static memory buffers, so
 * every call runs under one lock and returns a copy of the final buffer.
 */
#region Using Directives

using System;
using System.IO;
using System.Security.Cryptography;
using System.Reflection;
using System.IO.Compression;

#endregion // Using Directives

namespace Support
{
	/// <summary>
	/// Decodes embedded streams that may be encrypted and/or deflated.
	/// </summary>
	
	internal sealed class EmbeddedStreamDecoder
	{
		/// <summary>
		/// Serialises ReadCompressedBytes, because both decode steps write into the shared static
		/// buffers.
		/// </summary>
		static private readonly object	lockObject			= new object();
		static private readonly int	    MaxIncoming			= int.MaxValue;
		static private readonly int		MaxOutgoing			= int.MinValue;
		
		/// <summary>
		/// Reused by every call; each is reset to empty before use, and its contents are copied out
		/// with ToArray before the lock is released.
		/// </summary>
		static private readonly MemoryStream instreamBuffer;
		static private readonly MemoryStream outstreamBuffer; 
		
		static EmbeddedStreamDecoder()
		{
			instreamBuffer = null;
			outstreamBuffer = null;
		
			MaxIncoming = Int32.MaxValue;
			MaxOutgoing = Int32.MinValue;
			
			instreamBuffer = new MemoryStream(0);
			outstreamBuffer = new MemoryStream(0);
		}

		public EmbeddedStreamDecoder()
		{
		}

		static string GetSimpleAssemblyName(Assembly a)
		{
			// Keeps the text before the first comma of the full name, e.g. "Lib, Culture=neutral"
			// gives "Lib"; a name without a comma is returned whole.
			string name = a.FullName;
			int emb = name.IndexOf(',');
			if (emb >= 0)
			{
				name = name.Substring(0, emb);
			}
			return name;
		}

		static byte[] GetAssemblyProof(Assembly a)
		{
			try
			{			
				string fullname=a.FullName;
				// Finds the token in either spelling; 15 is the length of "PublicKeyToken=", so p
				// then points at the token value.
				int p=fullname.IndexOf("PublicKeyToken=");
				if (p<0)
				{
					p=fullname.IndexOf("publickeytoken=");
				}
				if (p<0) return null;
				p+=15;

                // A token written as null marks an assembly without a strong name, so there is
                // nothing to return.
                if(fullname[p]=='n' || fullname[p] == 'N')
                {
                    return null;
                }
                
				// The 16 hex digits give an 8-byte long; reversing BitConverter's bytes puts them
				// in text order on little-endian machines, e.g. "0102030405060708" gives 01 02 up
				// to 08. Any parse failure yields null.
				string prooftext=fullname.Substring(p,16);
				long prooflon=long.Parse(prooftext,System.Globalization.NumberStyles.HexNumber);
				byte[] proof=BitConverter.GetBytes(prooflon);
				Array.Reverse(proof);

				return proof;
			} 	
			catch 
			{
			}
			return null;
				 
		}
			
		
		internal static byte[] ReadCompressedBytes(sbyte b, Stream inStream)
		{       
            lock(lockObject)
            {
				Stream loopStream = inStream; 
                MemoryStream memStream = null;
				
                // The first byte, bit-inverted, is a flag set: bit 2 asks for decryption and bit 8
                // for inflation. The two bytes after it are read and skipped.
                ushort flags = (ushort)inStream.ReadByte();
				flags = (ushort)~flags;
                
                for (int i=1; i<3; i++) 
                {
                    int moreChars = inStream.ReadByte();
                }

                if ((flags & 2) != 0) 
                {
                
                    // Strong proof decoding
                
                    DES dec = new DESCryptoServiceProvider();
                    // The key and then the IV are the next eight bytes each, after the three
                    // header bytes.
                    byte[] key = new byte[8];
                    inStream.Read(key, 0, 8);
                    dec.Key = key;

                    byte[] decProof = new byte[8];
                    inStream.Read(decProof, 0, 8);

                    // Set proof if no proof was set

                    bool emptyProof = true;
                    foreach(byte b1 in decProof)
                    {
                        if (b1 != 0) 
                        {
                            emptyProof = false;
                            break;
                        }
                    }                                        
                    // When all eight IV bytes are zero, the IV comes from the executing assembly's
                    // public key token instead.
                    if (emptyProof)
                    {                                            
                        decProof = GetAssemblyProof(Assembly.GetExecutingAssembly());
                    }
                    
                    dec.IV = decProof; // IV is used as a kind of asser 


                    //
                    // Decode
                    //

                    if (instreamBuffer == null)
					{	
						if (MaxIncoming == Int32.MaxValue) 
						{
							instreamBuffer.Capacity = (int)inStream.Length;
						}
						else
						{
							instreamBuffer.Capacity = MaxIncoming; 
						}
					}
					instreamBuffer.SetLength(0);
					instreamBuffer.Position = 0;
					
                    ICryptoTransform xform = dec.CreateDecryptor();
    
                    int bufSize = xform.InputBlockSize;
                    int outBufferSize = xform.OutputBlockSize;

                    byte[] outBuffer = new byte[outBufferSize];
                    byte[] inBuffer  = new byte[bufSize];

                    int position = (int)inStream.Position;

					// Whole blocks are decrypted while more than one block remains, leaving the
					// last block for TransformFinalBlock, which handles the padding. Example with
					// 8-byte blocks, data starting at 19 and length 43: blocks at 19 and 27 are
					// transformed, then 35 + 8 is not less than 43, so bytes 35 to 42 go to the
					// final call.
					while (position + bufSize < inStream.Length)
					{
						inStream.Read(inBuffer, 0, bufSize);
						int outsize = xform.TransformBlock(inBuffer, 0, bufSize, outBuffer, 0);
						instreamBuffer.Write(outBuffer, 0, outsize);
						position += bufSize;
					}
				
					inStream.Read(inBuffer, 0, (int)(inStream.Length - position));

					byte[] finalbit = xform.TransformFinalBlock(inBuffer, 0, 
						(int)(inStream.Length - position));
					instreamBuffer.Write(finalbit, 0, finalbit.Length);

                    // The decrypted buffer, rewound, becomes the input for inflation and also the
                    // result when inflation is not asked for.
                    loopStream = instreamBuffer;
					
					loopStream.Position = 0;
                    memStream = instreamBuffer;
                }

                if ((flags & 8) != 0) 
                {
					// Any exception while inflating is swallowed, leaving the decrypted bytes, or
					// nothing, as the result.
					try 
					{
						if (outstreamBuffer == null)
						{	
							if (MaxOutgoing == Int32.MinValue)
							{
								outstreamBuffer.Capacity = (int)loopStream.Length * 2;
							}
							else
							{
								outstreamBuffer.Capacity = MaxOutgoing;
							}
						}
						outstreamBuffer.SetLength(0);
						outstreamBuffer.Position = 0;
                   
						DeflateStream stream = new DeflateStream(loopStream, CompressionMode.Decompress);

						const int Len = 1000;
						byte[] chunk = new byte[Len];
                    
						// Reads 1000-byte chunks and stops at the first read shorter than a full
						// chunk.
						while (true)
						{
							int size = stream.Read(chunk, 0, Len);
							if (size > 0)
							{
								outstreamBuffer.Write(chunk, 0, size);
							}
							if (size < Len) break;
						}
                    
						memStream = outstreamBuffer;
					}
					catch (System.Exception)
					{
						// ignore...
					}

                }

                // Returns a copy of whichever buffer was filled last.
                if (memStream != null)
                {
					byte[] unCompByte = memStream.ToArray();
					return unCompByte;
                }
				// With neither step producing output, the rest of the input after the header is
				// read into a new array and returned.
				byte[] bufInBytes = new byte[inStream.Length - inStream.Position];

                int len = inStream.Read(bufInBytes, 0, bufInBytes.Length);

				return bufInBytes; 
			}
		}
	}
}
