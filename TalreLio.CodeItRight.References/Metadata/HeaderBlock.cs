/*
 * Parses a header record from a BufferedByteStream entirely inside the constructor and exposes the
 * decoded values through read-only properties. Fields are read in a fixed order: size, versions
 * and checksum, then a length-prefixed ASCII label padded to 4 bytes, then flags and a counted
 * list of StringRecord entries. Start and End record the stream span consumed.
 */
using System;

namespace Metadata;

internal sealed class HeaderBlock : Segment
{
    #region Fields

    private uint fileSize; //4 bytes
    private ushort majorVersion; //2 bytes
    private ushort minorVersion; //2 bytes
    private uint checksum; //4 bytes
    private string label; //represents a \0 terminated string with alignment padding to 4 bytes
    private ushort flags; //2 bytes
    private StringRecord[] entries;
    #endregion

    #region Constructors

    /// <summary>
    /// ctor
    /// </summary>
    /// <param name="stream"></param>
    public HeaderBlock(BufferedByteStream stream)
    {
        Start = stream.Position;

        #region Read Namespacerecord
        fileSize = stream.ReadUInt32();
        majorVersion = stream.ReadUInt16();
        minorVersion = stream.ReadUInt16();
        checksum = stream.ReadUInt32();
        var szName = stream.ReadUInt32();
        // The length covers any trailing '\0' bytes, and Trim with a single '\0' char strips them
        // from both ends.
        label = new System.Text.ASCIIEncoding().GetString(stream.ReadBytes((int)szName)).Trim(new char[1]);
        if (szName % 4 != 0)
        {
            // For example, szName 6 gives 6 % 4 = 2, so 2 padding bytes are skipped to reach a
            // 4-byte boundary.
            stream.Position = stream.Position + (4 - szName % 4);
        }
        flags = stream.ReadUInt16();
        // szName is reused to hold the entry count, read as 16 bits; a count of zero yields an
        // empty array.
        szName = stream.ReadUInt16();
        entries = new StringRecord[szName];
        for (var i = 0; i < szName; i++)
        {
            entries[i] = new StringRecord(stream);
        }
        // Taken after the last record, so End covers every entry.
        End = stream.Position;

        #endregion
    }

    #endregion
    #region Properties

    public uint FileSize { get { return fileSize; } }

    public ushort MajorVersion { get { return majorVersion; } }

    public ushort MinorVersion { get { return minorVersion; } }

    public uint Checksum { get { return checksum; } }

    public string Label { get { return label; } }

    public ushort Flags { get { return flags; } }

    public StringRecord[] Entries { get { return entries; } }
    #endregion
}
