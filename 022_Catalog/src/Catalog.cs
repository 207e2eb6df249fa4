/*
 * Parses fixed-layout binary records from a ByteSource into read-only objects. Each object reads
 * its fields in a fixed sequence inside its constructor and exposes them through getters. Every
 * ArchiveSection subclass here passes the value of LongMarker.Invoke on the reader to MarkStart
 * before its first read and to MarkEnd after its last, so the reader must be positioned at the
 * record's first field when a constructor runs. FileRecord composes a RecordHeader, a BlockInfo,
 * an ExtendedHeader and optionally sixteen Segment objects, consuming them in that order from one
 * shared reader. Beside the parsers sit a bool-array flag set, constructor name constants and an
 * adapter over an item source.
 */
using System;
using System.Text;
using System.Runtime.CompilerServices;
namespace Catalog {
    /// <summary>
    /// Fixed-size set of boolean flags backed by an array; the size is set once in the constructor
    /// and cannot change afterwards.
    /// </summary>
    internal struct BitFlags { 
        internal bool[] Flags;
        public BitFlags(int count) {
            // Zero or negative counts throw ArgumentException, so a constructed instance has at
            // least one flag. A default(BitFlags) skips this constructor and leaves Flags null, so
            // indexing it throws.
            if (count <= 0) {
                throw new System.ArgumentException();
            }
            Flags = new bool[count];
        }
        /// <summary>
        /// Indexes straight into the array, so an index below zero or at or above the count throws
        /// IndexOutOfRangeException rather than growing the set.
        /// </summary>
        public bool this[int index] {
            get {
                return Flags[index];
            }
            set {
                Flags[index] = value;
            }
        }
    }
    /// <summary>
    /// Header read as two 16-bit values, three 32-bit values and two 16-bit values; the field order
    /// below is the read order and must not be rearranged.
    /// </summary>
    internal sealed class RecordHeader : ArchiveSection {
        private ushort kind;
        private ushort revision;
        private uint dataOffset;
        private uint dataLength;
        private uint checksum;
        private ushort entryCount;
        private ushort reserved;
        public RecordHeader(ByteSource reader) {
            MarkStart(LongMarker.Invoke(reader));
            kind = reader.ReadUInt16();
            revision = reader.ReadUInt16();
            dataOffset = reader.ReadUInt32();
            dataLength = reader.ReadUInt32();
            checksum = reader.ReadUInt32();
            entryCount = reader.ReadUInt16();
            reserved = reader.ReadUInt16();
            MarkEnd(LongMarker.Invoke(reader));
        }
        public ushort GetKind()  {
            return kind;
        }
        public ushort GetRevision()  {
            return revision;
        }
        public uint GetDataOffset()  {
            return dataOffset;
        }
        public uint GetDataLength()  {
            return dataLength;
        }
        public uint GetChecksum()  {
            return checksum;
        }
        public ushort GetEntryCount()  {
            return entryCount;
        }
        public ushort GetReserved()  {
            return reserved;
        }
    }
    internal sealed class FileRecord : ArchiveSection {
        private RecordHeader header;
        private BlockInfo block;
        private ExtendedHeader extended;
        private Segment[] segments;
        private long totalSize;
        public FileRecord(ByteSource reader) {
            MarkStart(LongMarker.Invoke(reader));
            // The header is read first because its entry count feeds totalSize on the next line.
            header = new RecordHeader(reader);
            // totalSize adds the header's entry count to the LongMarker value taken right after
            // the header: a marker of 100 and an entry count of 3 give 103.
            totalSize = LongMarker.Invoke(reader) + header.GetEntryCount();
            block = new BlockInfo(reader);
            extended = new ExtendedHeader(reader);
            // Segments are read only when the extended header's sixth count is exactly 16. For any
            // other value no segment bytes are consumed and segments stays null, so callers of
            // GetSegments must check for null.
            if (extended.GetCountSix() == 16) {
                segments = new Segment[16];
                for (int index = 0; index < 16; index++) {
                    // Each segment receives its position 0 to 15 cast to ResultCode, so segment i
                    // is tagged with the ResultCode whose value is i.
                    segments[index] = new Segment(reader, (ResultCode) index);
                }
            }
            // The end marker is taken after the optional segments, so when they are present this
            // section's span includes them.
            MarkEnd(LongMarker.Invoke(reader));
        }
        public RecordHeader GetHeader()  {
            return header;
        }
        public BlockInfo GetBlock()  {
            return block;
        }
        public ExtendedHeader GetExtended()  {
            return extended;
        }
        /// <summary>
        /// Returns the internal array itself, so changes a caller makes to its elements are seen by
        /// this record.
        /// </summary>
        public Segment[] GetSegments()  {
            return segments;
        }
        public long GetTotalSize() {
            return totalSize;
        }
    }
    /// <summary>
    /// Sizes, codes, offsets, tags and counts read strictly in declaration order. countSix, the
    /// last field read, decides in FileRecord whether sixteen segments follow.
    /// </summary>
    internal sealed class ExtendedHeader : ArchiveSection {
        private uint sizeOne;
        private uint sizeTwo;
        private uint sizeThree;
        private ushort codeOne;
        private ushort codeTwo;
        private ushort codeThree;
        private ushort codeFour;
        private ushort codeFive;
        private ushort codeSix;
        private uint offsetOne;
        private uint offsetTwo;
        private uint offsetThree;
        private uint offsetFour;
        private ushort tagOne;
        private ushort tagTwo;
        private uint countOne;
        private uint countTwo;
        private uint countThree;
        private uint countFour;
        private uint countFive;
        private uint countSix;
        public ExtendedHeader(ByteSource reader) {
            MarkStart(LongMarker.Invoke(reader));
            sizeOne = reader.ReadUInt32();
            sizeTwo = reader.ReadUInt32();
            sizeThree = reader.ReadUInt32();
            codeOne = reader.ReadUInt16();
            codeTwo = reader.ReadUInt16();
            codeThree = reader.ReadUInt16();
            codeFour = reader.ReadUInt16();
            codeFive = reader.ReadUInt16();
            codeSix = reader.ReadUInt16();
            offsetOne = reader.ReadUInt32();
            offsetTwo = reader.ReadUInt32();
            offsetThree = reader.ReadUInt32();
            offsetFour = reader.ReadUInt32();
            tagOne = reader.ReadUInt16();
            tagTwo = reader.ReadUInt16();
            countOne = reader.ReadUInt32();
            countTwo = reader.ReadUInt32();
            countThree = reader.ReadUInt32();
            countFour = reader.ReadUInt32();
            countFive = reader.ReadUInt32();
            countSix = reader.ReadUInt32();
            MarkEnd(LongMarker.Invoke(reader));
        }
        public uint GetSizeOne()  {
            return sizeOne;
        }
        public uint GetSizeTwo()  {
            return sizeTwo;
        }
        public uint GetSizeThree()  {
            return sizeThree;
        }
        public ushort GetCodeOne()  {
            return codeOne;
        }
        public ushort GetCodeTwo()  {
            return codeTwo;
        }
        public ushort GetCodeThree()  {
            return codeThree;
        }
        public ushort GetCodeFour()  {
            return codeFour;
        }
        public ushort GetCodeFive()  {
            return codeFive;
        }
        public ushort GetCodeSix()  {
            return codeSix;
        }
        public uint GetOffsetOne()  {
            return offsetOne;
        }
        public uint GetOffsetTwo()  {
            return offsetTwo;
        }
        public uint GetOffsetThree()  {
            return offsetThree;
        }
        public uint GetOffsetFour()  {
            return offsetFour;
        }
        public ushort GetTagOne()  {
            return tagOne;
        }
        public ushort GetTagTwo()  {
            return tagTwo;
        }
        public uint GetCountOne()  {
            return countOne;
        }
        public uint GetCountTwo()  {
            return countTwo;
        }
        public uint GetCountThree()  {
            return countThree;
        }
        public uint GetCountFour()  {
            return countFour;
        }
        public uint GetCountFive()  {
            return countFive;
        }
        public uint GetCountSix()  {
            return countSix;
        }
    }
    /// <summary>
    /// Block description made of a 16-bit id, two single-byte fields and six 32-bit values, read in
    /// that order.
    /// </summary>
    internal sealed class BlockInfo : ArchiveSection {
        private uint blockId;
        private byte blockKind;
        private byte blockFlags;
        private uint blockStart;
        private uint blockEnd;
        private uint blockSpan;
        private uint blockWeight;
        private uint blockExtra;
        private uint blockTail;
        public BlockInfo(ByteSource reader) {
            MarkStart(LongMarker.Invoke(reader));
            // The id is read as a 16-bit value and widened into a uint field, so GetBlockId never
            // exceeds 65535 even though it returns a 32-bit type.
            blockId = reader.ReadUInt16();
            // Kind and flags each take the result of InstanceHolder26.Invoke cast to byte. The
            // cast keeps only the low eight bits of what it returns.
            blockKind = (byte)InstanceHolder26.Invoke(reader);
            blockFlags = (byte)InstanceHolder26.Invoke(reader);
            blockStart = reader.ReadUInt32();
            blockEnd = reader.ReadUInt32();
            blockSpan = reader.ReadUInt32();
            blockWeight = reader.ReadUInt32();
            blockExtra = reader.ReadUInt32();
            blockTail = reader.ReadUInt32();
            MarkEnd(LongMarker.Invoke(reader));
        }
        public uint GetBlockId()  {
            return blockId;
        }
        public byte GetBlockKind()  {
            return blockKind;
        }
        public byte GetBlockFlags()  {
            return blockFlags;
        }
        public uint GetBlockStart()  {
            return blockStart;
        }
        public uint GetBlockEnd()  {
            return blockEnd;
        }
        public uint GetBlockSpan()  {
            return blockSpan;
        }
        public uint GetBlockWeight()  {
            return blockWeight;
        }
        public uint GetBlockExtra()  {
            return blockExtra;
        }
        public uint GetBlockTail()  {
            return blockTail;
        }
    }
    /// <summary>
    /// Holds the CLI metadata names of the instance constructor and the static constructor, plus
    /// the dot that separates name parts; every getter is static and returns a constant.
    /// </summary>
    internal sealed class MetadataNames { 
        public MetadataNames() { }
        public static string GetCtorName()  {
            return ".ctor";
        }
        public static string GetStaticCtorName()  {
            return ".cctor";
        }
        public static char GetSeparator()  {
            return '.';
        }
    }
    internal sealed class ItemAdapter {
        private IItemSource source;
        /// <summary>
        /// The as cast yields null when the record set does not implement IItemSource. Nothing here
        /// checks for that, so every later call then throws NullReferenceException.
        /// </summary>
        public ItemAdapter(IRecordSet recordSet) {
            source = recordSet as IItemSource;
        }
        /// <summary>
        /// Each member forwards to a single IItemSource call and returns its result unchanged.
        /// </summary>
        public string GetName() {
            return source.Label();
        }
        public bool IsLeaf() {
            return source.IsDirty();
        }
        public bool IsHidden() {
            return source.IsEnabled();
        }
        public IMetaType GetParent() {
            return source.Parent();
        }
        public IMetaType GetSibling() {
            return source.Header();
        }
        public IMetaGenericType GetNodes() {
            return source.Previous();
        }
        /// <summary>
        /// GetNodes and GetItems make the same call, so both return the same value.
        /// </summary>
        public IMetaGenericType GetItems() {
            return source.Previous();
        }
        public IMetaProperty[] GetChildEntries() {
            return source.GetItems();
        }
    }
    /// <summary>
    /// Eight-byte name followed by six 32-bit values, two 16-bit values and a final 32-bit value,
    /// read in that order.
    /// </summary>
    internal sealed class NamedRecord : ArchiveSection {
        private string name;
        private uint ordinal;
        private uint rank;
        private uint weight;
        private uint score;
        private uint level;
        private uint priority;
        private ushort shortOne;
        private ushort shortTwo;
        private uint reserved;
        public NamedRecord(ByteSource reader) {
            MarkStart(LongMarker.Invoke(reader));
            // Exactly eight bytes are consumed for the name whatever they hold. Those bytes and an
            // ASCII encoding go to ValueHolder65, and its result goes to ValueHolder50 together
            // with a one-element array holding the NUL character.
            name = ValueHolder50.Invoke(ValueHolder65.Invoke(new System.Text.ASCIIEncoding(), reader.ReadBytes(8)), new char[1] { '\0' });
            ordinal = reader.ReadUInt32();
            rank = reader.ReadUInt32();
            weight = reader.ReadUInt32();
            score = reader.ReadUInt32();
            level = reader.ReadUInt32();
            priority = reader.ReadUInt32();
            shortOne = reader.ReadUInt16();
            shortTwo = reader.ReadUInt16();
            reserved = reader.ReadUInt32();
            MarkEnd(LongMarker.Invoke(reader));
        }
        public string GetName()  {
            return name;
        }
        public uint GetOrdinal()  {
            return ordinal;
        }
        public uint GetRank()  {
            return rank;
        }
        public uint GetWeight()  {
            return weight;
        }
        public uint GetScore()  {
            return score;
        }
        public uint GetLevel()  {
            return level;
        }
        public uint GetPriority()  {
            return priority;
        }
        public ushort GetShortOne()  {
            return shortOne;
        }
        public ushort GetShortTwo()  {
            return shortTwo;
        }
        public uint GetReserved()  {
            return reserved;
        }
    }
    /// <summary>
    /// Record with an id, a size and a NUL-terminated string that must fit a 64-byte buffer and is
    /// padded to a four-byte boundary.
    /// </summary>
    internal sealed class StringRecord : ArchiveSection {
        private uint recordId;
        private uint recordSize;
        private string text;
        public StringRecord(ByteSource reader) {
            MarkStart(LongMarker.Invoke(reader));
            recordId = reader.ReadUInt32();
            recordSize = reader.ReadUInt32();
            byte[] buffer = new byte[64];
            int count = 0;
            int padding;
            byte current;
            // Bytes are read one at a time until a zero byte, and the zero itself is stored, so
            // count includes the terminator. At most 64 bytes fit, and reading a 65th byte throws
            // BadImageFormatException before it is stored.
            do {
                current = (byte) InstanceHolder26.Invoke(reader);
                if (count >= buffer.Length) {
                    throw new BadImageFormatException();
                }
                buffer[count++] = current;
            } while (current != 0);
            // Padding brings the string length, terminator included, up to a multiple of four.
            // "abc" plus NUL gives count 4 and padding 0, while "abcd" plus NUL gives count 5 and
            // padding 3, for eight bytes in all.
            padding = (count % 4) != 0 ? 4 - (count % 4) : 0;
            // The padding bytes are consumed so the reader ends on a four-byte boundary measured
            // from the start of the string.
            byte[] padBytes = reader.ReadBytes(padding);
            // The whole 64-byte buffer goes to ValueHolder65 with a UTF-8 encoding, including the
            // zeros after the terminator. ValueHolder50 then receives that result along with the
            // NUL character array.
            text = ValueHolder50.Invoke(ValueHolder65.Invoke(new System.Text.UTF8Encoding(), buffer), new char[1] { '\0' });
            MarkEnd(LongMarker.Invoke(reader));
        }
        public uint GetRecordId()  {
            return recordId;
        }
        public uint GetRecordSize()  {
            return recordSize;
        }
        public string GetText() {
            return text;
        }
    }
}
