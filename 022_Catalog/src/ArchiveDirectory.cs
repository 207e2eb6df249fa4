/*
 * Parses a directory header from a byte source in one forward pass: fixed numeric fields, a
 * length-prefixed ASCII title padded to a four-byte boundary, a flags word, and a count-prefixed
 * list of string records. The start and end stream positions are recorded around the parse so the
 * base section knows the span consumed, and the getters only return what was read.
 */
namespace Catalog
{
	internal sealed class ArchiveDirectory : ArchiveSection
	{
		private uint signature;

		private ushort majorVersion;

		private ushort minorVersion;

		private uint dataOffset;

		private string title;

		private ushort flags;

		private Catalog.StringRecord[] entries;

		public ArchiveDirectory(Catalog.ByteSource reader)
		{
			this.SetStart(Catalog.LongMarker.GetPosition(reader));
			this.signature = reader.ReadUInt32();
			this.majorVersion = reader.ReadUInt16();
			this.minorVersion = reader.ReadUInt16();
			this.dataOffset = reader.ReadUInt32();
			uint length = reader.ReadUInt32();
			// The title is read as exactly length bytes; the one-element char array holds the null
			// character, which is passed to TrimEnd with the title.
			this.title = Catalog.ValueHolder50.TrimEnd(Catalog.ValueHolder65.GetString(new System.Text.ASCIIEncoding(), reader.ReadBytes(((int)(length)))), new char[1]);
			// The title is padded to a multiple of four bytes, so the reader skips ahead past the
			// padding; for length 5 it skips 4 - 1 = 3 bytes, and for length 8 it skips none.
			if (((length % 4u) != 0u))
			{
				Catalog.ValueHolder55.SetPosition(reader, (Catalog.LongMarker.GetPosition(reader) + (4u - (length % 4u))));
			}
			this.flags = reader.ReadUInt16();
			// The length variable is reused here as the 16-bit count of entries that follow.
			length = reader.ReadUInt16();
			this.entries = new Catalog.StringRecord[((int)(length))];
			for (int index = 0; (index < ((long)(((ulong)(length))))); index++)
			{
				// Each StringRecord reads its own bytes from the same reader, so the entries must
				// be parsed in order.
				this.entries[index] = new Catalog.StringRecord(reader);
			}
			this.SetEnd(Catalog.LongMarker.GetPosition(reader));
		}

		[System.Runtime.CompilerServices.SpecialName()]
		public uint GetSignature()
		{
			return this.signature;
		}

		[System.Runtime.CompilerServices.SpecialName()]
		public ushort GetMajorVersion()
		{
			return this.majorVersion;
		}

		[System.Runtime.CompilerServices.SpecialName()]
		public ushort GetMinorVersion()
		{
			return this.minorVersion;
		}

		[System.Runtime.CompilerServices.SpecialName()]
		public uint GetDataOffset()
		{
			return this.dataOffset;
		}

		[System.Runtime.CompilerServices.SpecialName()]
		public string GetTitle()
		{
			return this.title;
		}

		[System.Runtime.CompilerServices.SpecialName()]
		public ushort GetFlags()
		{
			return this.flags;
		}

		[System.Runtime.CompilerServices.SpecialName()]
		public Catalog.StringRecord[] GetEntries()
		{
			return this.entries;
		}
	}
}
