/*
 * Decodes a table-structured binary image. The constructor reads a header, a row count for each
 * table whose presence bit is set, and a flag byte that picks 2- or 4-byte widths for three kinds
 * of field. From these it computes every table's row size and start offset. Each public accessor
 * builds its table on first call: it positions the reader at the table's start with SeekToTable
 * and constructs one record per row, passing this decoder so the record can pull its fields
 * through GetSize, GetOffset, GetLength, Lookup and Remap. Four tables are grouped by a key into a
 * Hashtable of ArrayLists rather than returned as an array.
 */
namespace Catalog {
    internal sealed class TableDecoder : IPositionSource {
        /// <summary>
        /// The reader is shared by the constructor and every accessor, so its position at any
        /// moment is wherever the last read left it.
        /// </summary>
        private ByteSource reader;
        /// <summary>
        /// Each of these three widths is 2 or 4, set once from the header's FlagMask. They fix both
        /// the computed row sizes and how many bytes GetSize, GetOffset and GetLength consume.
        /// </summary>
        private int sizeWidth;
        private int lengthWidth;
        private int offsetWidth;
        /// <summary>
        /// Row count per table slot 0..63, read only for slots whose presence bit is set and 0 for
        /// all others; never negative after the constructor.
        /// </summary>
        private int[] rowCounts;
        /// <summary>
        /// Byte offset of each table's first row, the running sum of earlier tables' row count
        /// times row size.
        /// </summary>
        private long[] tableOffsets;
        /// <summary>
        /// Cache of index widths: slots 0..63 hold widths of plain table indexes and slots from 64
        /// up hold widths of coded indexes. A value of 0 means not yet computed, which is safe
        /// because a computed width is always 2 or 4.
        /// </summary>
        private int[] indexSizes;
        /// <summary>
        /// Indexed by the number of tables a coded index can refer to, giving how many low bits of
        /// a coded value hold the tag.
        /// </summary>
        private static int[] tagBits;
        private SegmentHeader[] segments;
        private ExtendedRecord[] sections;
        private ShortRecord[] blocks;
        private StampLevel[] chunks;
        private ItemRecord[] frames;
        private MiniRecord[] slices;
        private DetailRecord[] stripes;
        private TagRecord[] bands;
        private TagOnly[] tiles;
        private LengthOnly[] cells;
        private TagHolder[] nodes;
        private WideRecord[] leaves;
        private StampRecord[] branches;
        private PairRecord2[] trees;
        /// <summary>
        /// Lazily built, like the arrays above: each Hashtable maps a key read from a record to an
        /// ArrayList of all records sharing that key.
        /// </summary>
        private System.Collections.Hashtable rules;
        private KindRecord[] runs;
        private FormatRecord[] passes;
        private BaseSpan[] steps;
        private SlotRecord[] units;
        private BaseSize[] groups;
        private EntryRecord[] spans;
        private TaggedRecord[] marks;
        private System.Collections.Hashtable aliases;
        private LevelStamp[] links;
        private LargeRecord[] codes;
        private QuadRecord[] tokens;
        private SectionRecord[] hints;
        private WeightRecord[] slots;
        private HeaderRecord[] cursors;
        private System.Collections.Hashtable variants;
        private TripleRecord[] buckets;
        private System.Collections.Hashtable sequences;
        private SizedRecord[] patterns;

        /// <summary>
        /// Everything is derived in a fixed order: header, then row counts, then row sizes, which
        /// depend on row counts, then offsets, which depend on row sizes.
        /// </summary>
        public TableDecoder(ByteSource source) {
            rowCounts = new int[64];
            tableOffsets = new long[64];
            indexSizes = new int[96];
            segments = null;
            sections = null;
            blocks = null;
            frames = null;
            slices = null;
            stripes = null;
            bands = null;
            tiles = null;
            cells = null;
            nodes = null;
            leaves = null;
            branches = null;
            trees = null;
            reader = source;
            // Reading the header advances the reader, so the row counts read next must come right
            // after it in the stream.
            var header = new HeaderInfo(source);
            // Bit 0 of FlagMask selects the size width, bit 1 the offset width, bit 2 the length
            // width. For example FlagMask 5 gives size 4, offset 2, length 4.
            sizeWidth = ((header.FlagMask & 1) == 0) ? 2 : 4;
            offsetWidth = ((header.FlagMask & 2) == 0) ? 2 : 4;
            lengthWidth = ((header.FlagMask & 4) == 0) ? 2 : 4;
            // Row counts are stored only for present tables, in slot order. With PresenceBits
            // 0b1001 the loop reads two Int32 values, for slots 0 and 3, and leaves every other
            // slot at 0.
            for (int table = 0; table < 64; table++) {
                rowCounts[table] = ((header.PresenceBits >> (table & 63) & 1ul) != 0ul) ? reader.ReadInt32() : 0;
                // A count with its top bit set would make the offset arithmetic below go
                // backwards, so it is rejected as a malformed image.
                if (rowCounts[table] < 0) {
                    throw new System.BadImageFormatException();
                }
            }

            // Row width in bytes for each table slot in order, built from fixed byte counts plus
            // variable-width fields. With every width at 2, entry 0 is 2 + 2 + 2 + 2 + 2 = 10
            // bytes. Only slots covered by this array get an offset below.
            int[] rowSizes = new int[] {
                2 + SizeWidth() + OffsetWidth() + OffsetWidth() + OffsetWidth(),
                CodedIndexSize(68) + SizeWidth() + SizeWidth(),
                4 + SizeWidth() + SizeWidth() + CodedIndexSize(64) + TableIndexSize(4) + TableIndexSize(6),
                TableIndexSize(4),
                2 + SizeWidth() + LengthWidth(),
                TableIndexSize(6),
                8 + SizeWidth() + LengthWidth() + TableIndexSize(8),
                TableIndexSize(8),
                4 + SizeWidth(),
                TableIndexSize(2) + CodedIndexSize(64),
                CodedIndexSize(71) + SizeWidth() + LengthWidth(),
                2 + CodedIndexSize(65) + LengthWidth(),
                CodedIndexSize(81) + CodedIndexSize(66) + LengthWidth(),
                CodedIndexSize(69) + LengthWidth(),
                2 + CodedIndexSize(70) + LengthWidth(),
                6 + TableIndexSize(2),
                4 + TableIndexSize(4),
                LengthWidth(),
                TableIndexSize(2) + TableIndexSize(20),
                TableIndexSize(20),
                2 + SizeWidth() + CodedIndexSize(64),
                TableIndexSize(2) + TableIndexSize(23),
                TableIndexSize(23),
                2 + SizeWidth() + LengthWidth(),
                2 + TableIndexSize(6) + CodedIndexSize(67),
                TableIndexSize(2) + CodedIndexSize(72) + CodedIndexSize(72),
                SizeWidth(),
                LengthWidth(),
                2 + CodedIndexSize(73) + SizeWidth() + TableIndexSize(0),
                4 + TableIndexSize(4),
                8,
                4,
                16 + LengthWidth() + SizeWidth() + SizeWidth(),
                4,
                12,
                12 + LengthWidth() + SizeWidth() + SizeWidth() + LengthWidth(),
                4 + TableIndexSize(35),
                12 + TableIndexSize(35),
                4 + SizeWidth() + LengthWidth(),
                8 + SizeWidth() + SizeWidth() + CodedIndexSize(80),
                8 + SizeWidth() + CodedIndexSize(80),
                TableIndexSize(2) + TableIndexSize(2),
                4 + CodedIndexSize(82) + SizeWidth() + CodedIndexSize(64),
                CodedIndexSize(72) + LengthWidth(),
                TableIndexSize(42) + CodedIndexSize(64)
            };

            // The value LongMarker returns for the reader is taken as the start of the first
            // table.
            long offset = LongMarker.Invoke(reader);
            for (int table = 0; table < rowSizes.Length; table++) {
                tableOffsets[table] = offset;
                // The product is widened to long before multiplying so that large tables cannot
                // overflow int. For example, 3 rows of 10 bytes in slot 0 put slot 1 at offset +
                // 30, and empty tables add nothing.
                offset += (long) rowCounts[table] * rowSizes[table];
            }
        }

        /// <summary>
        /// Built once and cached; later calls return the same array. Records are read back to back
        /// from the table's start, so each record's constructor must consume exactly that table's
        /// row size, or every later row is misread.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public SegmentHeader[] Segments() {
            if (segments == null) {
                // Moves the reader to table 1 and gets its row count; an absent table gives 0 and
                // an empty array.
                int count = SeekToTable(1);
                segments = new SegmentHeader[count];
                for (int i = 0; i < count; i++) {
                    segments[i] = new SegmentHeader(this);
                }
            }

            return segments;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public ExtendedRecord[] Sections() {
            if (sections == null) {
                int count = SeekToTable(2);
                sections = new ExtendedRecord[count];
                for (int i = 0; i < count; i++) {
                    sections[i] = new ExtendedRecord(this);
                }
            }

            return sections;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public ShortRecord[] Blocks() {
            if (blocks == null) {
                int count = SeekToTable(3);
                blocks = new ShortRecord[count];
                for (int i = 0; i < count; i++) {
                    blocks[i] = new ShortRecord(this);
                }
            }

            return blocks;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public StampLevel[] Chunks() {
            if (chunks == null) {
                int count = SeekToTable(29);
                chunks = new StampLevel[count];
                for (int i = 0; i < count; i++) {
                    chunks[i] = new StampLevel(this);
                }
            }

            return chunks;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public ItemRecord[] Frames() {
            if (frames == null) {
                int count = SeekToTable(4);
                frames = new ItemRecord[count];
                for (int i = 0; i < count; i++) {
                    frames[i] = new ItemRecord(this);
                }
            }

            return frames;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public MiniRecord[] Slices() {
            if (slices == null) {
                int count = SeekToTable(5);
                slices = new MiniRecord[count];
                for (int i = 0; i < count; i++) {
                    slices[i] = new MiniRecord(this);
                }
            }

            return slices;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public DetailRecord[] Stripes() {
            if (stripes == null) {
                int count = SeekToTable(6);
                stripes = new DetailRecord[count];
                for (int i = 0; i < count; i++) {
                    stripes[i] = new DetailRecord(this);
                }
            }

            return stripes;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public TagRecord[] Bands() {
            if (bands == null) {
                int count = SeekToTable(10);
                bands = new TagRecord[count];
                for (int i = 0; i < count; i++) {
                    bands[i] = new TagRecord(this);
                }
            }

            return bands;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public TagOnly[] Tiles() {
            if (tiles == null) {
                int count = SeekToTable(17);
                tiles = new TagOnly[count];
                for (int i = 0; i < count; i++) {
                    tiles[i] = new TagOnly(this);
                }
            }

            return tiles;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public LengthOnly[] Cells() {
            if (cells == null) {
                int count = SeekToTable(26);
                cells = new LengthOnly[count];
                for (int i = 0; i < count; i++) {
                    cells[i] = new LengthOnly(this);
                }
            }

            return cells;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public TagHolder[] Nodes() {
            if (nodes == null) {
                int count = SeekToTable(27);
                nodes = new TagHolder[count];
                for (int i = 0; i < count; i++) {
                    nodes[i] = new TagHolder(this);
                }
            }

            return nodes;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public WideRecord[] Leaves() {
            if (leaves == null) {
                int count = SeekToTable(35);
                leaves = new WideRecord[count];
                for (int i = 0; i < count; i++) {
                    leaves[i] = new WideRecord(this);
                }
            }

            return leaves;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public StampRecord[] Branches() {
            if (branches == null) {
                int count = SeekToTable(38);
                branches = new StampRecord[count];
                for (int i = 0; i < count; i++) {
                    branches[i] = new StampRecord(this);
                }
            }

            return branches;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public PairRecord2[] Trees() {
            if (trees == null) {
                int count = SeekToTable(41);
                trees = new PairRecord2[count];
                for (int i = 0; i < count; i++) {
                    trees[i] = new PairRecord2(this);
                }
            }

            return trees;
        }

        /// <summary>
        /// Groups table 12 by each record's Red value. Records with the same key are appended to
        /// one list in row order.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public System.Collections.Hashtable Rules() {
            if (rules == null) {
                int count = SeekToTable(12);
                // ValueHolder32 receives the row count when the Hashtable is created.
                rules = ValueHolder32.Create(count);
                for (int i = 0; i < count; i++) {
                    ColorRecord record = new ColorRecord(this);
                    // This is a hard cast, so a non-null value under the key that is not an
                    // ArrayList throws InvalidCastException. The Aliases and Variants builders use
                    // "as" instead, so they would start a new list in that case.
                    System.Collections.ArrayList list = (System.Collections.ArrayList) InstanceHolder39.Invoke(rules, record.Red);
                    if (list != null) {
                        SharedHolder18.Invoke(list, record);
                    } else {
                        list = SingletonHolder22.Create();
                        SharedHolder18.Invoke(list, record);
                        InstanceHolder31.Invoke(rules, record.Red, list);
                    }
                }
            }

            return rules;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public KindRecord[] Runs() {
            if (runs == null) {
                int count = SeekToTable(8);
                runs = new KindRecord[count];
                for (int i = 0; i < count; i++) {
                    runs[i] = new KindRecord(this);
                }
            }

            return runs;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public FormatRecord[] Passes() {
            if (passes == null) {
                int count = SeekToTable(23);
                passes = new FormatRecord[count];
                for (int i = 0; i < count; i++) {
                    passes[i] = new FormatRecord(this);
                }
            }

            return passes;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public BaseSpan[] Steps() {
            if (steps == null) {
                int count = SeekToTable(21);
                steps = new BaseSpan[count];
                for (int i = 0; i < count; i++) {
                    steps[i] = new BaseSpan(this);
                }
            }

            return steps;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public SlotRecord[] Units() {
            if (units == null) {
                int count = SeekToTable(20);
                units = new SlotRecord[count];
                for (int i = 0; i < count; i++) {
                    units[i] = new SlotRecord(this);
                }
            }

            return units;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public BaseSize[] Groups() {
            if (groups == null) {
                int count = SeekToTable(18);
                groups = new BaseSize[count];
                for (int i = 0; i < count; i++) {
                    groups[i] = new BaseSize(this);
                }
            }

            return groups;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public EntryRecord[] Spans() {
            if (spans == null) {
                int count = SeekToTable(15);
                spans = new EntryRecord[count];
                for (int i = 0; i < count; i++) {
                    spans[i] = new EntryRecord(this);
                }
            }

            return spans;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public TaggedRecord[] Marks() {
            if (marks == null) {
                int count = SeekToTable(28);
                marks = new TaggedRecord[count];
                for (int i = 0; i < count; i++) {
                    marks[i] = new TaggedRecord(this);
                }
            }

            return marks;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public System.Collections.Hashtable Aliases() {
            if (aliases == null) {
                int count = SeekToTable(13);
                aliases = ValueHolder32.Create(count);
                for (int i = 0; i < count; i++) {
                    LevelRecord record = new LevelRecord(this);
                    System.Collections.ArrayList list = InstanceHolder39.Invoke(aliases, record.Level) as System.Collections.ArrayList;
                    if (list != null) {
                        SharedHolder18.Invoke(list, record);
                    } else {
                        list = SingletonHolder22.Create();
                        SharedHolder18.Invoke(list, record);
                        InstanceHolder31.Invoke(aliases, record.Level, list);
                    }
                }
            }

            return aliases;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public LargeRecord[] Codes() {
            if (codes == null) {
                int count = SeekToTable(32);
                codes = new LargeRecord[count];
                for (int i = 0; i < count; i++) {
                    codes[i] = new LargeRecord(this);
                }
            }

            return codes;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public LevelStamp[] Links() {
            if (links == null) {
                int count = SeekToTable(16);
                links = new LevelStamp[count];
                for (int i = 0; i < count; i++) {
                    links[i] = new LevelStamp(this);
                }
            }

            return links;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public QuadRecord[] Tokens() {
            if (tokens == null) {
                int count = SeekToTable(0);
                tokens = new QuadRecord[count];
                for (int i = 0; i < count; i++) {
                    tokens[i] = new QuadRecord(this);
                }
            }

            return tokens;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public SectionRecord[] Hints() {
            if (hints == null) {
                int count = SeekToTable(40);
                hints = new SectionRecord[count];
                for (int i = 0; i < count; i++) {
                    hints[i] = new SectionRecord(this);
                }
            }

            return hints;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public WeightRecord[] Slots() {
            if (slots == null) {
                int count = SeekToTable(9);
                slots = new WeightRecord[count];
                for (int i = 0; i < count; i++) {
                    slots[i] = new WeightRecord(this);
                }
            }

            return slots;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public HeaderRecord[] Cursors() {
            if (cursors == null) {
                int count = SeekToTable(39);
                cursors = new HeaderRecord[count];
                for (int i = 0; i < count; i++) {
                    cursors[i] = new HeaderRecord(this);
                }
            }

            return cursors;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public System.Collections.Hashtable Variants() {
            if (variants == null) {
                int count = SeekToTable(24);
                variants = ValueHolder32.Create(count);
                for (int i = 0; i < count; i++) {
                    CodeRecord record = new CodeRecord(this);
                    System.Collections.ArrayList list = InstanceHolder39.Invoke(variants, record.Count) as System.Collections.ArrayList;
                    if (list != null) {
                        SharedHolder18.Invoke(list, record);
                    } else {
                        list = SingletonHolder22.Create();
                        SharedHolder18.Invoke(list, record);
                        InstanceHolder31.Invoke(variants, record.Count, list);
                    }
                }
            }

            return variants;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public TripleRecord[] Buckets() {
            if (buckets == null) {
                int count = SeekToTable(11);
                buckets = new TripleRecord[count];
                for (int i = 0; i < count; i++) {
                    buckets[i] = new TripleRecord(this);
                }
            }

            return buckets;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public System.Collections.Hashtable Sequences() {
            if (sequences == null) {
                int count = SeekToTable(42);
                sequences = ValueHolder32.Create(count);
                for (int i = 0; i < count; i++) {
                    CompactRecord record = new CompactRecord(this);
                    System.Collections.ArrayList list = (System.Collections.ArrayList) InstanceHolder39.Invoke(sequences, record.Extent);
                    if (list != null) {
                        SharedHolder18.Invoke(list, record);
                    } else {
                        list = SingletonHolder22.Create();
                        SharedHolder18.Invoke(list, record);
                        InstanceHolder31.Invoke(sequences, record.Extent, list);
                    }
                }
            }

            return sequences;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public SizedRecord[] Patterns() {
            if (patterns == null) {
                int count = SeekToTable(44);
                patterns = new SizedRecord[count];
                for (int i = 0; i < count; i++) {
                    patterns[i] = new SizedRecord(this);
                }
            }

            return patterns;
        }

        /// <summary>
        /// Every record read in the accessors starts at the position set here, so a table must be
        /// built by reading its rows straight after this call.
        /// </summary>
        private int SeekToTable(int table) {
            ValueHolder55.Invoke(reader, tableOffsets[table]);
            return rowCounts[table];
        }

        [System.Runtime.CompilerServices.SpecialName]
        private int SizeWidth() {
            return sizeWidth;
        }

        [System.Runtime.CompilerServices.SpecialName]
        private int OffsetWidth() {
            return offsetWidth;
        }

        [System.Runtime.CompilerServices.SpecialName]
        private int LengthWidth() {
            return lengthWidth;
        }

        /// <summary>
        /// Width of an index into one table: 2 bytes when the table has at most 65535 rows,
        /// otherwise 4. Lookup applies the same threshold when reading such an index.
        /// </summary>
        private int TableIndexSize(int table) {
            // Only slots 0..63 hold table widths; larger numbers are coded-index kinds and must go
            // through CodedIndexSize.
            if (table >= 64) {
                throw TagMarkerA.Create("ERROR0037");
            }

            int size = indexSizes[table];
            if (size != 0) {
                return size;
            }

            // For example, 65535 rows give 2 bytes and 65536 rows give 4. The result is cached in
            // indexSizes so later calls skip the check.
            size = (rowCounts[table] <= 65535) ? 2 : 4;
            indexSizes[table] = size;
            return size;
        }

        /// <summary>
        /// Width of a coded index, which packs a tag for the target table into its low bits and a
        /// row number into the rest.
        /// </summary>
        private int CodedIndexSize(int kind) {
            if ((kind < 64) || (kind >= 97)) {
                throw TagMarkerA.Create("ERROR0038");
            }

            // Kinds share indexSizes with the table slots, starting at 64, and are cached the same
            // way.
            int size = indexSizes[kind];
            if (size == 0) {
                int[] tables = TableIndex.GetTable(kind);
                int maxRows = 0;
                foreach (int table in tables) {
                    // Entry 112 in a kind's table list is skipped when taking the largest row
                    // count.
                    if (table != 112) {
                        maxRows = (maxRows > rowCounts[table]) ? maxRows : rowCounts[table];
                    }
                }

                // The row number must still fit after making room for the tag bits. For example,
                // 20000 rows with 2 tag bits give 80000, over 65535, so the index takes 4 bytes;
                // 1000 rows with 3 tag bits give 8000, so 2 bytes is enough.
                maxRows <<= tagBits[tables.Length] & 31;
                size = (maxRows <= 65535) ? 2 : 4;
                indexSizes[kind] = size;
            }

            return size;
        }

        /// <summary>
        /// The fixed-width readers below take no part in width selection and always consume 2 or 4
        /// bytes.
        /// </summary>
        public ushort GetShortCode() {
            return reader.ReadUInt16();
        }

        public uint GetHash() {
            return reader.ReadUInt32();
        }

        /// <summary>
        /// A 2-byte value is read unsigned and so is 0..65535. A 4-byte value is read signed, so
        /// values above int.MaxValue come back negative.
        /// </summary>
        public int GetSize() {
            return sizeWidth != 4 ? reader.ReadUInt16() : reader.ReadInt32();
        }

        public int GetOffset() {
            return offsetWidth != 4 ? reader.ReadUInt16() : reader.ReadInt32();
        }

        public int GetLength() {
            return lengthWidth != 4 ? reader.ReadUInt16() : reader.ReadInt32();
        }

        /// <summary>
        /// Reads a plain table index and returns it as a token: the table slot in the top 8 bits
        /// and the row number in the low 24 bits.
        /// </summary>
        public int Lookup(int table) {
            // For example, table 6 and row 5 give 0x06000005.
            var tag = table << 24;
            int row;
            // Checks the row count directly instead of calling TableIndexSize, with the same
            // threshold, so the number of bytes read matches the width used for this table's row
            // sizes.
            if (rowCounts[table] > 65535) {
                row = reader.ReadInt32();
            } else {
                row = reader.ReadUInt16();
            }

            return tag | row;
        }

        /// <summary>
        /// Reads a coded index for the given kind and turns it into a token in the same layout as
        /// Lookup.
        /// </summary>
        public int Remap(int kind) {
            // The width comes from CodedIndexSize, so this also checks the kind range and fills
            // the cache.
            var value = (CodedIndexSize(kind) == 4) ? reader.ReadInt32() : reader.ReadUInt16();
            // A raw value of 0 is returned as 0 before any decoding, so no table list is consulted
            // for it.
            if (value == 0) {
                return 0;
            }

            int[] tables = TableIndex.GetTable(kind);
            var bits = tagBits[tables.Length];
            // The tag is the low "bits" bits and the row is the remaining high bits. With 2 tag
            // bits, raw 13 (binary 1101) gives tag 1 and row 3, which becomes tables[1] << 24 | 3.
            var tag = value & ~(-1 << (bits & 31));
            var row = value >> (bits & 31);
            // A tag past the end of the kind's table list cannot name a table and is rejected as a
            // malformed image.
            if (tag >= tables.Length) {
                throw new System.BadImageFormatException();
            }

            return tables[tag] << 24 | row;
        }

        /// <summary>
        /// Fixed-layout header read at the start of the constructor; only FlagMask and PresenceBits
        /// are consulted in this class.
        /// </summary>
        internal sealed class HeaderInfo {
            public int Version;
            public byte FlagOne;
            public byte FlagTwo;
            public byte FlagMask;
            public byte FlagThree;
            public ulong PresenceBits;
            public ulong SecondaryBits;

            public HeaderInfo(ByteSource source) {
                // Field order matches the stream: an Int32, four single-byte values taken from
                // InstanceHolder26, then two UInt64 bit sets.
                Version = source.ReadInt32();
                FlagOne = (byte) InstanceHolder26.Invoke(source);
                FlagTwo = (byte) InstanceHolder26.Invoke(source);
                FlagMask = (byte) InstanceHolder26.Invoke(source);
                FlagThree = (byte) InstanceHolder26.Invoke(source);
                // Bit n set in PresenceBits means an Int32 row count for table slot n follows the
                // header.
                PresenceBits = source.ReadUInt64();
                SecondaryBits = source.ReadUInt64();
            }
        }
    }
}
