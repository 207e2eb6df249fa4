/*
 * Loads a whole byte source into one in-memory array and reads it from a single shared cursor.
 * Values come out as little-endian integers, floats, booleans and zero-terminated modified UTF-8
 * strings, and each read moves the cursor forward. Constructors fill the array from a file or a
 * stream, wrap an existing array, or share another instance's array with a fresh cursor. The typed
 * readers index the array directly and throw past its end, whereas the Stream Read override clamps
 * to the bytes that remain. Segment stores a start/end pair and derives its length from them.
 */
using System;
using System.IO;

namespace Metadata
{

	internal sealed class BufferedByteStream : Stream
	{

		private long position;

		private byte[] data;


		public BufferedByteStream(string filename)
		{
			Stream stream = new FileStream(filename, FileMode.Open, FileAccess.Read);

			try
			{
				position = 0;
				this.data = new byte[stream.Length];
				int num = stream.Read(this.data, 0, (int)stream.Length);
			}
			finally
			{
				if (stream != null)
				{
					((IDisposable)stream).Dispose();
				}
			}
		}

		public BufferedByteStream(Stream stream)
		{
			this.position = 0;
			long num = stream.Length;
			this.data = new byte[num];
			long offset = 0L;

			// Stream.Read may return fewer bytes than asked, so this loops until the whole length
			// is filled; a zero return before that means the source ended early and raises
			// EndOfStreamException.
			while (offset != num)
			{
				int num2 = stream.Read(this.data, (int)offset, (int)(num - offset));
				if (num2 == 0)
				{
					throw new EndOfStreamException();
				}
				offset += num2;
			}
		}

		public BufferedByteStream(byte[] data)
		{
			this.position = 0;
			// The caller's array is wrapped without copying, so later changes to it are seen by
			// this reader.
			this.data = data;
		}

		public BufferedByteStream(BufferedByteStream anotherStream)
		{
			this.position = 0;
			// Both instances read the same array, but each keeps its own cursor.
			this.data = anotherStream.data;
		}

		public override long Position
		{
			get
			{
				return this.position;
			}
			set
			{
				// No range check here; an out-of-range value only fails on the next read.
				this.position = value;
			}
		}

		public override long Length
		{
			get
			{
				return this.data.Length;
			}
		}


		public bool ReadBoolean()
		{
			byte b = this.data[this.position++];
			return b != 0;
		}

		public char ReadChar()
		{
			return (char)this.ReadUInt16();
		}

		public float ReadSingle()
		{
			// Four raw bytes are handed to BinaryReader, which decodes them as a little-endian
			// IEEE single.
			MemoryStream input = new MemoryStream(ReadBytes(4));
			BinaryReader binaryReader = new BinaryReader(input);

			float result;
			try
			{
				result = binaryReader.ReadSingle();
			}
			finally
			{
				if (binaryReader != null)
				{
					((IDisposable)binaryReader).Dispose();
				}
			}
			return result;
		}

		public double ReadDouble()
		{
			MemoryStream input = new MemoryStream(ReadBytes(8));
			BinaryReader binaryReader = new BinaryReader(input);

			double result;
			try
			{
				result = binaryReader.ReadDouble();
			}
			finally
			{
				if (binaryReader != null)
				{
					((IDisposable)binaryReader).Dispose();
				}
			}
			return result;
		}

		public short ReadInt16()
		{
			byte[] array = this.data;
			byte b = array[this.position++];
			byte[] array2 = this.data;
			// Low byte first: bytes 0x34, 0x12 give 0x1234.
			return (short)((int)b | (int)array2[this.position++] << 8);
		}

		public sbyte ReadSByte()
		{
			return (sbyte)this.data[this.position++];
		}

		public byte ReadUInt8()
		{
			byte[] array = this.data;
			return array[this.position++];
		}

		public ushort ReadUInt16()
		{
			byte[] array = this.data;
			byte b = array[this.position++];
			byte[] array2 = this.data;
			return (ushort)((int)b | (int)array2[this.position++] << 8);
		}

		public int ReadInt32()
		{
			byte[] array = this.data;
			byte b = array[this.position++];
			byte[] array2 = this.data;
			int num = (int)b | (int)array2[this.position++] << 8;
			byte[] array3 = this.data;
			int num2 = num | array3[this.position++] << 16;
			byte[] array4 = this.data;
			// Bytes 01 00 00 80 give 0x80000001, which is -2147483647 as an int.
			return num2 | array4[this.position++] << 24;
		}

		public uint ReadUInt32()
		{
			byte[] array = this.data;
			byte b = array[this.position++];
			byte[] array2 = this.data;
			int num = (int)b | (int)array2[this.position++] << 8;
			byte[] array3 = this.data;
			int num2 = num | array3[this.position++] << 16;
			byte[] array4 = this.data;
			return (uint)num2 | (uint)array4[this.position++] << 24;
		}

		public long ReadInt64()
		{
			return (long)this.ReadUInt64();
		}

		public ulong ReadUInt64()
		{
			ulong num = this.ReadUInt32();
			ulong num2 = this.ReadUInt32();
			// The first four bytes form the low half and the next four the high half.
			return num | num2 << 32;
		}

		public byte[] ReadBytes(int count)
		{
			byte[] array = new byte[count];
			// If fewer than count bytes remain, Array.Copy throws before the cursor moves.
			Array.Copy(this.data, (int)this.position, array, 0, count);
			this.position += count;
			return array;
		}

		/// <summary>
		/// Works in two passes: the first counts the UTF-16 chars needed and the second rewinds and
		/// decodes into an array of exactly that size. The terminating zero is consumed. If the
		/// byte at the cursor is already zero, neither loop runs, the cursor stays put and an empty
		/// string results.
		/// </summary>
		public string ReadModifiedUtf8String()
		{
			long start = this.position;
			int num = 0;
			byte b = this.data[this.position];

			while (b != 0)
			{
				byte[] array = this.data;
				b = array[this.position++];

				if (b == 0)
				{
					break;
				}

				// A lead byte with the high bit clear is a single ASCII char.
				if ((b & 128) == 0)
				{
					num++;
				}
				else
				{
					byte[] array2 = this.data;
					byte b2 = array2[this.position++];

					if (b2 == 0)
					{
						num++;
						break;
					}

					// Bit 5 marks a sequence of three or more bytes, and bit 4 then marks four
					// bytes.
					if ((b & 32) != 0)
					{
						byte[] array3 = this.data;
						byte b3 = array3[this.position++];

						if (b3 == 0)
						{
							num++;
							break;
						}

						uint num2;

						if ((b & 16) == 0)
						{
							num2 = ((uint)b & 15u) << 12 | ((uint)b2 & 63u) << 6 | ((uint)b3 & 63u);
						}
						else
						{
							byte[] array4 = this.data;
							byte b4 = array4[this.position++];

							if (b4 == 0)
							{
								// Counts two chars to match the second pass, which writes two
								// chars for a four-byte sequence cut off by a zero.
								num += 2;
								break;
							}

							num2 = ((uint)b & 7u) << 18 | ((uint)b2 & 63u) << 12 | ((uint)b3 & 63u) << 6 | ((uint)b4 & 63u);
						}

						// Code points above 0xFFFF need a surrogate pair, so they count as two
						// chars.
						if ((num2 & 4294901760u) != 0u)
						{
							num++;
						}
					}

					num++;
				}
			}

			// Rewinds so the decoding pass rereads the same bytes.
			this.position = start;
			int num3 = 0;
			char[] array5 = new char[num];
			b = this.data[this.position];

			while (b != 0)
			{
				byte[] array6 = this.data;
				b = array6[this.position++];

				if (b == 0)
				{
					break;
				}

				if ((b & 128) == 0)
				{
					array5[num3++] = (char)b;
				}
				else
				{
					byte[] array7 = this.data;
					byte b2 = array7[this.position++];

					if (b2 == 0)
					{
						array5[num3++] = (char)b;
						break;
					}

					uint num4;

					if ((b & 32) == 0)
					{
						// C3 A9: (0x03 << 6) | 0x29 = 0xE9, which is é.
						num4 = (uint)(ushort)((int)(b & 31) << 6 | (int)(b2 & 63));
					}
					else
					{
						byte[] array8 = this.data;
						byte b3 = array8[this.position++];

						if (b3 == 0)
						{
							// A three-byte sequence cut off by a zero stores its two bytes packed
							// into one char.
							array5[num3++] = (char)((int)b2 | (int)b << 8);
							break;
						}

						uint num5;

						if ((b & 16) == 0)
						{
							num5 = (uint)(ushort)((int)(b & 15) << 12 | (int)(b2 & 63) << 6 | (int)(b3 & 63));
						}
						else
						{
							byte[] array9 = this.data;
							byte b4 = array9[this.position++];

							if (b4 == 0)
							{
								array5[num3++] = (char)((int)b << 8 | (int)b2);
								array5[num3++] = (char)b3;
								break;
							}

							num5 = ((uint)b & 7u) << 18 | ((uint)b2 & 63u) << 12 | ((uint)b3 & 63u) << 6 | ((uint)b4 & 63u);
						}

						if ((num5 & 4294901760u) == 0u)
						{
							num4 = num5;
						}
						else
						{
							// U+1F600 gives (0xF600 >> 10) | 0xD800 = 0xD83D here, and (0x1F600 &
							// 0x3FF) | 0xDC00 = 0xDE00 as the low surrogate.
							array5[num3++] = (char)((num5 - 65536u) >> 10 | 55296u);
							num4 = ((ushort)(num5 & 1023u | 56320u));
						}
					}

					array5[num3++] = (char)num4;
				}
			}

			return new string(array5);
		}

		public override void Flush()
		{
			throw new NotSupportedException();
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			throw new NotSupportedException();
		}

		public override void SetLength(long value)
		{
			throw new NotSupportedException();
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			// Near the end this returns fewer bytes than requested, and 0 once the cursor reaches
			// the end.
			if (this.position + count > this.Length)
			{
				count = (int)(this.Length - position);
			}

			Array.Copy(this.data, (int)this.position, buffer, offset, count);
			this.position += count;
			return count;
		}

		public override int ReadByte()
		{
			// Goes through ReadUInt8, so a read at the end throws rather than returning -1.
			return this.ReadUInt8();
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			throw new NotSupportedException();
		}

		public override bool CanRead
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Repositioning goes through the Position setter, since Seek throws.
		/// </summary>
		public override bool CanSeek
		{
			get
			{
				return true;
			}
		}

		public override bool CanWrite
		{
			get
			{
				return false;
			}
		}
	}

	/// <summary>
	/// Length is End minus Start, so Start 16 and End 40 give 24. Nothing checks the order, so
	/// reversed bounds give a negative length.
	/// </summary>
	internal abstract class Segment
	{

		private long start;

		private long end;


		public long Start
		{
			get
			{
				return this.start;
			}
			set
			{
				this.start = value;
			}
		}

		public long End
		{
			get
			{
				return this.end;
			}
			set
			{
				this.end = value;
			}
		}

		public long Length
		{
			get
			{
				return this.end - this.start;
			}
		}
	}
}
