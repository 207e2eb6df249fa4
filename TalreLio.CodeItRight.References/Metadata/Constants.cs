/*
 * Holds fixed-layout record structs that fill their fields from a ValueReader, plus TableSelector,
 * which maps selector codes to arrays of table codes. Each record constructor calls the reader
 * once per field. The calls are plain 16- or 32-bit reads, heap-index reads, table-index reads, or
 * coded-index reads that take a selector code. Every selector code passed to ReadCodedIndex here
 * (64, 72, 80, 82) has a case in SelectTable, which throws a MetadataException for any code it
 * does not list.
 */
namespace Metadata
{
    /// <summary>
    /// Five fields; the first four come from plain 32-bit reads and the last from a coded index
    /// under selector 80.
    /// </summary>
    internal struct FileHeader
    {
        public uint Flags;
        public uint Token;
        public int Count;
        public int Size;
        public int Alignment;
        /// <summary>
        /// The reader is called in field order, so reordering these lines changes which read result
        /// each field receives.
        /// </summary>
        public FileHeader(ValueReader reader)
        {
            Flags = reader.ReadUInt32();
            Token = reader.ReadUInt32();
            Count = reader.ReadInt32();
            Size = reader.ReadInt32();
            Alignment = reader.ReadCodedIndex(80);
        }
    }

    /// <summary>
    /// Same pattern as FileHeader with four fields; Length comes from a coded index under selector
    /// 80 rather than a plain Int32 read.
    /// </summary>
    internal struct SectionHeader
    {
        public uint Attributes;
        public uint Flags;
        public int Offset;
        public int Length;
        public SectionHeader(ValueReader reader)
        {
            Attributes = reader.ReadUInt32();
            Flags = reader.ReadUInt32();
            Offset = reader.ReadInt32();
            Length = reader.ReadCodedIndex(80);
        }
    }

    /// <summary>
    /// Two 16-bit reads, then a coded index under selector 82 (which SelectTable maps to {2, 6}),
    /// then a 32-bit offset, in that order.
    /// </summary>
    internal struct VersionRecord
    {
        public ushort Major;
        public ushort Minor;
        public int Index;
        public int Offset;
        public VersionRecord(ValueReader reader)
        {
            Major = reader.ReadUInt16();
            Minor = reader.ReadUInt16();
            Index = reader.ReadCodedIndex(82);
            Offset = reader.ReadInt32();
        }
    }

    /// <summary>
    /// Both fields are index reads, not plain integers: Width is a coded index under selector 72
    /// and Height is a heap index.
    /// </summary>
    internal struct DataRecord
    {
        public int Width;
        public int Height;
        public DataRecord(ValueReader reader)
        {
            Width = reader.ReadCodedIndex(72);
            Height = reader.ReadHeapIndex();
        }
    }

    /// <summary>
    /// Left is a direct table index for table 42 and Top is a coded index under selector 64.
    /// </summary>
    internal struct PairRecord
    {
        public int Left;
        public int Top;
        public PairRecord(ValueReader reader)
        {
            Left = reader.ReadTableIndex(42);
            Top = reader.ReadCodedIndex(64);
        }
    }

    /// <summary>
    /// Only codes 64–73 and 80–82 have a case in SelectTable; the array entries are drawn from the
    /// other constants, such as 27 or 112.
    /// </summary>
    internal struct TableSelector
    {
        public const int Code0 = 0;
        public const int Code1 = 1;
        public const int Code2 = 2;
        public const int Code3 = 3;
        public const int Code4 = 4;
        public const int Code5 = 5;
        public const int Code6 = 6;
        public const int Code7 = 7;
        public const int Code8 = 8;
        public const int Code9 = 9;
        public const int Code10 = 10;
        public const int Code11 = 11;
        public const int Code12 = 12;
        public const int Code13 = 13;
        public const int Code14 = 14;
        public const int Code15 = 15;
        public const int Code16 = 16;
        public const int Code17 = 17;
        public const int Code18 = 18;
        public const int Code19 = 19;
        public const int Code20 = 20;
        public const int Code21 = 21;
        public const int Code22 = 22;
        public const int Code23 = 23;
        public const int Code24 = 24;
        public const int Code25 = 25;
        public const int Code26 = 26;
        public const int Code27 = 27;
        public const int Code28 = 28;
        public const int Code29 = 29;
        public const int Code30 = 30;
        public const int Code31 = 31;
        public const int Code32 = 32;
        public const int Code33 = 33;
        public const int Code34 = 34;
        public const int Code35 = 35;
        public const int Code36 = 36;
        public const int Code37 = 37;
        public const int Code38 = 38;
        public const int Code39 = 39;
        public const int Code40 = 40;
        public const int Code41 = 41;
        public const int Code42 = 42;
        public const int Code43 = 43;
        public const int Code44 = 44;
        public const int Code64 = 64;
        public const int Code65 = 65;
        public const int Code66 = 66;
        public const int Code67 = 67;
        public const int Code68 = 68;
        public const int Code69 = 69;
        public const int Code70 = 70;
        public const int Code71 = 71;
        public const int Code72 = 72;
        public const int Code73 = 73;
        public const int Code80 = 80;
        public const int Code81 = 81;
        public const int Code82 = 82;
        public const int Code97 = 97;
        public const int Code99 = 99;
        public const int Code101 = 101;
        public const int Code102 = 102;
        public const int Code103 = 103;
        public const int Code112 = 112;
        /// <summary>
        /// Each array is a single shared static instance, and entries may repeat, as 112 does three
        /// times in tables66.
        /// </summary>
        private static int[] tables64 = { 2, 1, 27 };
        private static int[] tables65 = { 4, 8, 23 };
        private static int[] tables66 = { 112, 112, 6, 10, 112 };
        private static int[] tables67 = { 20, 23 };
        private static int[] tables68 = { 0, 26, 35, 1 };
        private static int[] tables69 = { 4, 8 };
        private static int[] tables70 = { 2, 6, 32 };
        private static int[] tables71 = { 2, 1, 26, 6, 27 };
        private static int[] tables72 = { 6, 10 };
        private static int[] tables73 = { 4, 6 };
        private static int[] tables80 = { 38, 35, 39 };
        private static int[] tables81 = { 6, 4, 1, 2, 8, 9, 10, 0, 14, 23, 20, 17, 26, 27, 32, 35, 38, 39, 40, 42, 44, 43 };
        private static int[] tables82 = { 2, 6 };

        /// <summary>
        /// Returns the shared array itself, not a copy, so a caller that writes into it changes
        /// what every later call for that code sees. For example, SelectTable(69) gives {4, 8},
        /// while SelectTable(74) reaches the default and throws.
        /// </summary>
        public static int[] SelectTable(int code)
        {
            switch (code)
            {
                case 64:
                    return tables64;
                case 65:
                    return tables65;
                case 66:
                    return tables66;
                case 67:
                    return tables67;
                case 68:
                    return tables68;
                case 69:
                    return tables69;
                case 70:
                    return tables70;
                case 71:
                    return tables71;
                case 72:
                    return tables72;
                case 73:
                    return tables73;
                case 80:
                    return tables80;
                case 81:
                    return tables81;
                case 82:
                    return tables82;
                // Codes 0–44 and 97–112 also land here, even though they are declared above as
                // constants.
                default:
                    throw new MetadataException("ERROR0039");
            }
        }
    }
}
