/*
 * Parses fixed-layout binary records from a BufferedByteStream into read-only objects, each of
 * which sets Start from the stream position before its reads and End from the position after them.
 * The order of reads in each constructor is the record layout, so reordering or retyping a field
 * shifts every later field. Container drives the main sequence: a file header, then a property
 * record, then an extended header, then sixteen typed entries only when the extended header allows
 * it. Alongside these sit a small flag array, fixed constructor-name strings, and a wrapper that
 * forwards member queries to LazyMemberInfo.
 */
using System;
using System.Text;

namespace Metadata
{
    /// <summary>
    /// Fixed-size array of flags. Because it is a struct holding an array reference, copies of a
    /// BitSet share the same bits array, so setting a flag through one copy is visible through all
    /// of them. A default BitSet has no array, so the indexer only works on values built through
    /// the sized constructor.
    /// </summary>
    internal struct BitSet
    {
        internal bool[] bits;

        /// <summary>
        /// Sizes of zero or less throw ArgumentException, so a BitSet built this way always has at
        /// least one slot.
        /// </summary>
        public BitSet(int size)
        {
            if (size <= 0)
            {
                throw new ArgumentException();
            }
            bits = new bool[size];
        }

        /// <summary>
        /// No range check is done here; an index outside 0 to size minus one throws the array's
        /// IndexOutOfRangeException.
        /// </summary>
        public bool this[int index]
        {
            get
            {
                return bits[index];
            }
            set
            {
                bits[index] = value;
            }
        }
    }

    /// <summary>
    /// Reads a 20-byte header: two ushorts (4 bytes), three uints (12 bytes), then two more ushorts
    /// (4 bytes), in that exact order.
    /// </summary>
    internal sealed class FileHeader2 : Segment
    {
        #region private

        ushort version;
        ushort revision;
        uint length;
        uint offset;
        uint size;
        ushort count;
        ushort reserved;
        #endregion

        public FileHeader2(BufferedByteStream stream)
        {
            // Start is captured before the first read and End after the last, so End minus Start
            // is 20 for every header.
            Start = stream.Position;
            version = stream.ReadUInt16();
            revision = stream.ReadUInt16();
            length = stream.ReadUInt32();
            offset = stream.ReadUInt32();
            size = stream.ReadUInt32();
            count = stream.ReadUInt16();
            reserved = stream.ReadUInt16();
            End = stream.Position;
        }

        #region Properties

        public ushort Version
        {
            get
            {
                return version;
            }
        }

        public ushort Revision
        {
            get
            {
                return revision;
            }
        }

        /// <summary>
        /// Declared with new, so it hides the inherited Length; code holding this object as a
        /// Segment sees the base member, not this header field.
        /// </summary>
        public new uint Length
        {
            get
            {
                return length;
            }
        }

        public uint Offset
        {
            get
            {
                return offset;
            }
        }

        public uint Size
        {
            get
            {
                return size;
            }
        }

        public ushort Count
        {
            get
            {
                return count;
            }
        }

        public ushort Reserved
        {
            get
            {
                return reserved;
            }
        }
        #endregion
    }

    /// <summary>
    /// Composite record whose constructor reads its sub-records back to back from the same stream,
    /// so each one starts where the previous one ended.
    /// </summary>
    internal sealed class Container : Segment
    {
        #region private

        FileHeader2 header;
        PropertyRecord properties;
        ExtendedHeader extended;
        ContainerEntry[] entries;
        long dataOffset;
        #endregion

        public Container(BufferedByteStream stream)
        {
            Start = stream.Position;
            header = new FileHeader2(stream);
            // Computed right after the header and before the property record is read, so it is the
            // position just past the header plus Count. For example, a header starting at 0 ends
            // at 20; with Count 8, DataOffset is 28.
            dataOffset = stream.Position + header.Count;
            properties = new PropertyRecord(stream);
            extended = new ExtendedHeader(stream);
            // Entries are read only when the extended header's Value21 is 16; for any other value
            // entries stays null, nothing further is consumed, and the Entries property returns
            // null.
            if (extended.Value21 == 16)
            {
                entries = new ContainerEntry[16];
                for (int index = 0; index < 16; index++)
                {
                    // Each entry receives its loop index cast to EntryKind, so the entry at
                    // position 3 is tagged with the EntryKind whose value is 3.
                    entries[index] = new ContainerEntry(stream, (EntryKind)index);
                }
            }
            // Taken after the optional entries, so the container's span covers the header,
            // property record, extended header and any entries.
            End = stream.Position;
        }

        #region Properties

        public FileHeader2 Header
        {
            get
            {
                return header;
            }
        }

        public PropertyRecord Properties
        {
            get
            {
                return properties;
            }
        }

        public ExtendedHeader Extended
        {
            get
            {
                return extended;
            }
        }

        /// <summary>
        /// Returns the internal array itself, so changing its elements changes what this container
        /// holds.
        /// </summary>
        public ContainerEntry[] Entries
        {
            get
            {
                return entries;
            }
        }

        public long DataOffset
        {
            get
            {
                return dataOffset;
            }
        }
        #endregion
    }

    /// <summary>
    /// Reads a 68-byte block: three uints (12), six ushorts (12), four uints (16), two ushorts (4)
    /// and six uints (24).
    /// </summary>
    internal sealed class ExtendedHeader : Segment
    {
        #region private

        uint value01;
        uint value02;
        uint value03;
        ushort value04;
        ushort value05;
        ushort value06;
        ushort value07;
        ushort value08;
        ushort value09;
        uint value10;
        uint value11;
        uint value12;
        uint value13;
        ushort value14;
        ushort value15;
        uint value16;
        uint value17;
        uint value18;
        uint value19;
        uint value20;
        uint value21;
        #endregion

        public ExtendedHeader(BufferedByteStream stream)
        {
            Start = stream.Position;
            value01 = stream.ReadUInt32();
            value02 = stream.ReadUInt32();
            value03 = stream.ReadUInt32();
            value04 = stream.ReadUInt16();
            value05 = stream.ReadUInt16();
            value06 = stream.ReadUInt16();
            value07 = stream.ReadUInt16();
            value08 = stream.ReadUInt16();
            value09 = stream.ReadUInt16();
            value10 = stream.ReadUInt32();
            value11 = stream.ReadUInt32();
            value12 = stream.ReadUInt32();
            value13 = stream.ReadUInt32();
            value14 = stream.ReadUInt16();
            value15 = stream.ReadUInt16();
            value16 = stream.ReadUInt32();
            value17 = stream.ReadUInt32();
            value18 = stream.ReadUInt32();
            value19 = stream.ReadUInt32();
            value20 = stream.ReadUInt32();
            // This final field is the one Container compares with 16 to decide whether entries
            // follow.
            value21 = stream.ReadUInt32();
            End = stream.Position;
        }

        #region Properties

        public uint Value01
        {
            get
            {
                return value01;
            }
        }

        public uint Value02
        {
            get
            {
                return value02;
            }
        }

        public uint Value03
        {
            get
            {
                return value03;
            }
        }

        public ushort Value04
        {
            get
            {
                return value04;
            }
        }

        public ushort Value05
        {
            get
            {
                return value05;
            }
        }

        public ushort Value06
        {
            get
            {
                return value06;
            }
        }

        public ushort Value07
        {
            get
            {
                return value07;
            }
        }

        public ushort Value08
        {
            get
            {
                return value08;
            }
        }

        public ushort Value09
        {
            get
            {
                return value09;
            }
        }

        public uint Value10
        {
            get
            {
                return value10;
            }
        }

        public uint Value11
        {
            get
            {
                return value11;
            }
        }

        public uint Value12
        {
            get
            {
                return value12;
            }
        }

        public uint Value13
        {
            get
            {
                return value13;
            }
        }

        public ushort Value14
        {
            get
            {
                return value14;
            }
        }

        public ushort Value15
        {
            get
            {
                return value15;
            }
        }

        public uint Value16
        {
            get
            {
                return value16;
            }
        }

        public uint Value17
        {
            get
            {
                return value17;
            }
        }

        public uint Value18
        {
            get
            {
                return value18;
            }
        }

        public uint Value19
        {
            get
            {
                return value19;
            }
        }

        public uint Value20
        {
            get
            {
                return value20;
            }
        }

        public uint Value21
        {
            get
            {
                return value21;
            }
        }
        #endregion
    }

    /// <summary>
    /// Reads a 28-byte record: a 2-byte flags value widened into a uint, two single bytes, then six
    /// uints (24 bytes).
    /// </summary>
    internal sealed class PropertyRecord : Segment
    {
        #region private

        uint flags;
        byte kind;
        byte level;
        uint start;
        uint middle;
        uint end;
        uint total;
        uint span;
        uint extra;
        #endregion

        public PropertyRecord(BufferedByteStream stream)
        {
            // Uses base.Start and base.End because this class declares its own read-only Start and
            // End, which hide the inherited members and cannot be assigned.
            base.Start = stream.Position;
            // Only two bytes are read for flags even though the field is a uint, so its upper 16
            // bits are always zero.
            flags = stream.ReadUInt16();
            kind = (byte)stream.ReadByte();
            level = (byte)stream.ReadByte();
            start = stream.ReadUInt32();
            middle = stream.ReadUInt32();
            end = stream.ReadUInt32();
            total = stream.ReadUInt32();
            span = stream.ReadUInt32();
            extra = stream.ReadUInt32();
            base.End = stream.Position;
        }

        #region Properties

        public uint Flags
        {
            get
            {
                return flags;
            }
        }

        public byte Kind
        {
            get
            {
                return kind;
            }
        }

        public byte Level
        {
            get
            {
                return level;
            }
        }

        /// <summary>
        /// Returns the start value read from the record, not the stream position; code needing the
        /// position must access the object as a Segment.
        /// </summary>
        public new uint Start
        {
            get
            {
                return start;
            }
        }

        public uint Middle
        {
            get
            {
                return middle;
            }
        }

        public new uint End
        {
            get
            {
                return end;
            }
        }

        public uint Total
        {
            get
            {
                return total;
            }
        }

        public uint Span
        {
            get
            {
                return span;
            }
        }

        public uint Extra
        {
            get
            {
                return extra;
            }
        }
        #endregion
    }

    /// <summary>
    /// Holds the fixed metadata names for instance constructors (".ctor") and static constructors
    /// (".cctor") and the '.' separator used between name parts.
    /// </summary>
    internal sealed class MemberNames
    {
        public MemberNames()
        {
        }

        public static string ConstructorName
        {
            get
            {
                return ".ctor";
            }
        }

        public static string StaticConstructorName
        {
            get
            {
                return ".cctor";
            }
        }

        public static char NameSeparator
        {
            get
            {
                return '.';
            }
        }
    }

    /// <summary>
    /// Forwards each query to a LazyMemberInfo. The source is cast with as, so when it is not a
    /// LazyMemberInfo the field is null and every property or method here throws
    /// NullReferenceException on use.
    /// </summary>
    internal sealed class WrappedMember
    {
        #region private

        LazyMemberInfo member;
        #endregion

        public WrappedMember(ICustomAttributes source)
        {
            member = source as LazyMemberInfo;
        }

        public string Name
        {
            get
            {
                return member.Caption();
            }
        }

        /// <summary>
        /// True when the wrapped member has a setter, as reported by HasSetter.
        /// </summary>
        public bool IsFirstFlag
        {
            get
            {
                return member.HasSetter();
            }
        }

        /// <summary>
        /// True when the wrapped member has a getter, as reported by HasGetter.
        /// </summary>
        public bool IsSecondFlag
        {
            get
            {
                return member.HasGetter();
            }
        }

        public ITypeInfo Primary
        {
            get
            {
                return member.ResolvedType();
            }
        }

        public ITypeInfo Secondary
        {
            get
            {
                return member.ResolvedType();
            }
        }

        public IArchiveGroup Children()
        {
            return member.Setter();
        }

        public IArchiveGroup Siblings()
        {
            return member.Getter();
        }

        public IParameterInfo[] Attributes()
        {
            return member.GetGenericArguments();
        }
    }

    /// <summary>
    /// Reads a 40-byte record: an 8-byte ASCII name, six uints (24), two ushorts (4) and one uint
    /// (4).
    /// </summary>
    internal sealed class NamedHeader : Segment
    {
        #region private

        string name;
        uint number1;
        uint number2;
        uint number3;
        uint number4;
        uint number5;
        uint number6;
        ushort short1;
        ushort short2;
        uint number7;
        #endregion

        public NamedHeader(BufferedByteStream stream)
        {
            Start = stream.Position;
            // The name field always takes exactly 8 bytes from the stream, however short the text
            // is.
            string rawName = StringDecoder.Invoke(new ASCIIEncoding(), stream.ReadBytes(8));
            // A new char[1] holds the single character '\0', so the Trim call below removes
            // leading and trailing NUL characters from the decoded name.
            char[] trimChars = new char[1];
            name = rawName.Trim(trimChars);
            number1 = stream.ReadUInt32();
            number2 = stream.ReadUInt32();
            number3 = stream.ReadUInt32();
            number4 = stream.ReadUInt32();
            number5 = stream.ReadUInt32();
            number6 = stream.ReadUInt32();
            short1 = stream.ReadUInt16();
            short2 = stream.ReadUInt16();
            number7 = stream.ReadUInt32();
            End = stream.Position;
        }

        #region Properties

        public string Name
        {
            get
            {
                return name;
            }
        }

        public uint Number1
        {
            get
            {
                return number1;
            }
        }

        public uint Number2
        {
            get
            {
                return number2;
            }
        }

        public uint Number3
        {
            get
            {
                return number3;
            }
        }

        public uint Number4
        {
            get
            {
                return number4;
            }
        }

        public uint Number5
        {
            get
            {
                return number5;
            }
        }

        public uint Number6
        {
            get
            {
                return number6;
            }
        }

        public ushort Short1
        {
            get
            {
                return short1;
            }
        }

        public ushort Short2
        {
            get
            {
                return short2;
            }
        }

        public uint Number7
        {
            get
            {
                return number7;
            }
        }
        #endregion
    }

    /// <summary>
    /// Reads two uints, a zero-terminated UTF-8 name of at most 64 bytes including the terminator,
    /// and padding bytes that bring the name part to a multiple of four bytes.
    /// </summary>
    internal sealed class StringRecord : Segment
    {
        #region private

        uint first;
        uint length;
        string name;
        #endregion

        public StringRecord(BufferedByteStream stream)
        {
            Start = stream.Position;
            first = stream.ReadUInt32();
            length = stream.ReadUInt32();
            byte[] buffer = new byte[64];
            int index = 0;
            byte current;
            do
            {
                // The check runs before each read, so at most 64 bytes are taken; if 64 bytes pass
                // without a zero byte, BadImageFormatException is thrown instead of overrunning
                // the buffer.
                if (index >= buffer.Length)
                {
                    throw new BadImageFormatException();
                }
                current = (byte)stream.ReadByte();
                buffer[index++] = current;
            } while (current != 0);
            // index counts the terminator. For example, "abc" plus its zero is 4 bytes, giving 0
            // padding; "abcd" plus its zero is 5 bytes, giving 3. The record then spans 8 + index
            // + padding bytes, which is always a multiple of four.
            int padding = (index % 4) != 0 ? 4 - (index % 4) : 0;
            // The padding bytes are read only to advance the stream; their contents are not
            // examined.
            byte[] paddingBytes = stream.ReadBytes(padding);
            // The whole 64-byte buffer is decoded, including the terminator and any unused zero
            // bytes after it, and the NUL trim on the next lines removes those trailing zeros from
            // the name.
            string rawName = StringDecoder.Invoke(new UTF8Encoding(), buffer);
            char[] trimChars = new char[1];
            name = rawName.Trim(trimChars);
            End = stream.Position;
        }

        #region Properties

        public uint First
        {
            get
            {
                return first;
            }
        }

        public new uint Length
        {
            get
            {
                return length;
            }
        }

        public string Name
        {
            get
            {
                return name;
            }
        }
        #endregion
    }
}
