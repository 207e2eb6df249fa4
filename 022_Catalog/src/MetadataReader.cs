/*
 * Reads a managed PE file's metadata and turns its tokens into the program's type and member
 * objects. Load must run first. It follows the header offset through the section records and the
 * CliHeader to the metadata root. It records each named stream and builds the LoadedAssembly and
 * module that every resolver needs. A token carries its table number in the high byte and a
 * one-based row in the low 24 bits. ResolveToken and ResolveMemberToken send tokens to per-table
 * resolvers, which read rows from the TableDecoder and strings and blobs from the heaps, and cache
 * results per row.
 */
namespace Catalog {
    using System;
    using System.Reflection;

    /// <summary>
    /// Holds all parsing state for one file, and every offset it stores is a file offset into the
    /// one shared ByteSource. Load assigns its fields without clearing them first. A second Load on
    /// the same instance therefore stops at the first stream already recorded and returns that
    /// stream's code, from 5 to 9.
    /// </summary>
    internal sealed class MetadataReader {
        /// <summary>
        /// Labels given to types decoded from Var signatures (LowerBoundZeroMarker) and MVar
        /// signatures (LowerBoundOneMarker). The GenericInst branch of ReadTypeSig compares
        /// argument labels with LowerBoundZeroMarker to put the definition's own parameters in
        /// their place.
        /// </summary>
        internal const string LowerBoundZeroMarker = "`$+0";
        internal const string LowerBoundOneMarker = "`$+1";
        /// <summary>
        /// Shared source for the whole file. Load, the heap readers, GetManifestResourceData and
        /// GetResourceStream all pass it to ValueHolder55.Call before reading, so its position only
        /// has meaning right after such a call.
        /// </summary>
        private ByteSource reader;
        private string fileName;
        /// <summary>
        /// Offset taken from the value stored at file offset 60; Load checks the signature found at
        /// this offset.
        /// </summary>
        private uint peHeaderOffset;
        private FileRecord fileRecord;
        /// <summary>
        /// Section records read right after the file header, in file order; RvaToOffset searches
        /// them in this order.
        /// </summary>
        private NamedRecord[] sections;
        private CliHeader cliHeader;
        private ArchiveDirectory metadataRoot;
        private TableDecoder tables;
        /// <summary>
        /// True only when the table stream is named "#-". MapToPointerToken and MapFromPointerToken
        /// then translate field and method tokens through the Blocks and Slices tables; otherwise
        /// they return tokens unchanged.
        /// </summary>
        private bool usesPointerTables;
        /// <summary>
        /// Stream records kept for reads on demand. Their GetRecordId is relative to
        /// metadataOffset, and GetRecordSize bounds the offsets that ReadStringAt and GetBlob
        /// accept. A heap that is still null makes those readers throw.
        /// </summary>
        private StringRecord stringsHeap;
        private StringRecord userStringsHeap;
        private StringRecord blobHeap;
        private StringRecord guidHeap;
        private global::MemberFlags typeProvider;
        private LoadedAssembly assembly;
        /// <summary>
        /// File offset of the metadata root; the table stream and every heap offset are added to
        /// it.
        /// </summary>
        private uint metadataOffset;
        private IResource module;
        /// <summary>
        /// Per-row caches, each created on first use with the length of its table and indexed by
        /// zero-based row. A null slot means the row is not resolved yet, so a lookup whose result
        /// is null is repeated on every call.
        /// </summary>
        private IMetaType[] typeRefCache;
        private IMetaType[] typeSpecCache;
        private IRecordProvider[] assemblyRefCache;
        private IMetaField[] eventCache;
        private IRecordSet[] propertyCache;
        private IDescriptor2[] fieldCache;
        private IDescriptor[] methodCache;

        public MetadataReader(ByteSource source, string fileName) {
            this.reader = source;
            this.fileName = fileName;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public LoadedAssembly MetadataFileProperty() {
            return this.assembly;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public ByteSource Reader() {
            return this.reader;
        }

        /// <summary>
        /// Asks the assembly for its types on every call. Before a Load that reaches the assembly
        /// step, the assembly field is null and this call throws.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public IMetaType[] RootTypes() {
            return this.assembly.GetTypes();
        }

        /// <summary>
        /// Returns the CliHeader read by Load; GetResourceStream takes the address of the resources
        /// directory from it.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public CliHeader Strings() {
            return this.cliHeader;
        }

        [System.Runtime.CompilerServices.SpecialName]
        internal TableDecoder TildeStream() {
            return this.tables;
        }

        [System.Runtime.CompilerServices.SpecialName]
        internal IResource ModuleDef() {
            return this.module;
        }

        /// <summary>
        /// Replaces the module that ResolveTypeDef, ResolveModuleRef and ReadAttributeValue search.
        /// Load sets the module from the assembly, so a value set before Load is overwritten.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        internal void ModuleDef(IResource value) {
            this.module = value;
        }

        public int Load() {
            return this.Load(true);
        }

        /// <summary>
        /// Returns 0 on success, or a code for the first check that fails. 1 means a header
        /// signature mismatch and 2 a directory count other than 16. 3 means an address that no
        /// section maps and 4 a metadata root signature mismatch. 5 to 9 mean a repeated stream and
        /// 10 an unknown stream name. Fields set before a failure keep their values.
        /// </summary>
        public int Load(bool loadTypes) {
            // ValueHolder55.Call is given offset 60, and the next GetHash value becomes the header
            // offset. That offset is passed in turn, and the following GetHash value must equal
            // 0x4550, else 1 is returned.
            ValueHolder55.Call(this.reader, 60L);
            this.peHeaderOffset = this.reader.GetHash();
            ValueHolder55.Call(this.reader, this.peHeaderOffset);
            if ((this.reader.GetHash() != 0x4550u)) {
                return 1;
            }
            this.fileRecord = new FileRecord(this.reader);
            // Exactly 16 directory entries are required. Index 14 of GetSegments is read below, so
            // a shorter directory would be out of range there.
            if ((this.fileRecord.GetExtended().GetDirectoryCount() != 0x10u)) {
                return 2;
            }
            RecordHeader header = this.fileRecord.GetHeader();
            // Section records start at the header's GetStart plus GetEntryCount, and GetRevision
            // gives how many follow; each NamedRecord is built from the reader in turn.
            ValueHolder55.Call(this.reader, (header.GetStart() + header.GetEntryCount()));
            int count = header.GetRevision();
            this.sections = new NamedRecord[count];
            for (int i = 0; (i < count); i++) {
                this.sections[i] = new NamedRecord(this.reader);
            }
            // The address in segment 14 is mapped through RvaToOffset. A result of 0 means no
            // section covers it and Load returns 3, and the metadata directory address in the
            // CliHeader is checked the same way.
            uint cliOffset = this.RvaToOffset(this.fileRecord.GetSegments()[14].GetAddress());
            if ((cliOffset == 0)) {
                return 3;
            }
            ValueHolder55.Call(this.reader, cliOffset);
            this.cliHeader = new CliHeader(this.reader);
            this.metadataOffset = this.RvaToOffset(this.cliHeader.MetadataDirectory().GetAddress());
            if ((this.metadataOffset == 0)) {
                return 3;
            }
            ValueHolder55.Call(this.reader, this.metadataOffset);
            this.metadataRoot = new ArchiveDirectory(this.reader);
            // The metadata root must carry the signature 0x424a5342, or Load returns 4 before any
            // stream is looked at.
            if ((this.metadataRoot.GetSignature() != 0x424a5342)) {
                return 4;
            }
            // Each stream kind may appear once; a repeat returns 5 to 9 depending on the kind. Any
            // name other than the five recognized ones returns 10, so one extra stream makes the
            // whole file fail to load. Streams whose GetText is null are skipped.
            count = this.metadataRoot.GetEntries().Length;
            for (int i = 0; (i < count); i++) {
                StringRecord stream = this.metadataRoot.GetEntries()[i];
                string name = stream.GetText();
                if ((name != null)) {
                    if (ValueHolder04.Invoke(name, "#-") || ValueHolder04.Invoke(name, "#~")) {
                        if ((this.tables != null)) {
                            return 5;
                        }
                        // Only the table stream is parsed now, at metadataOffset plus the stream's
                        // GetRecordId; the heaps are kept as records and read later. Both "#-" and
                        // "#~" are accepted, and the name decides usesPointerTables.
                        ValueHolder55.Call(this.reader, (stream.GetRecordId() + this.metadataOffset));
                        this.tables = new TableDecoder(this.reader);
                        this.usesPointerTables = ValueHolder04.Invoke(stream.GetText(), "#-");
                    }
                    else if (ValueHolder04.Invoke(name, "#Strings")) {
                        if ((this.stringsHeap != null)) {
                            return 6;
                        }
                        this.stringsHeap = stream;
                    }
                    else if (ValueHolder04.Invoke(name, "#US")) {
                        if ((this.userStringsHeap != null)) {
                            return 7;
                        }
                        this.userStringsHeap = stream;
                    }
                    else if (ValueHolder04.Invoke(name, "#GUID")) {
                        if ((this.guidHeap != null)) {
                            return 8;
                        }
                        this.guidHeap = stream;
                    }
                    else if (ValueHolder04.Invoke(name, "#Blob")) {
                        if ((this.blobHeap != null)) {
                            return 9;
                        }
                        this.blobHeap = stream;
                    }
                    else {
                        return 10;
                    }
                }
            }
            // The provider, the LoadedAssembly and the module are created only after every stream
            // has been recorded. LoadedAssembly receives this reader, so all heaps and tables are
            // in place when it is built.
            this.typeProvider = new StandardTypeProvider();
            this.assembly = new LoadedAssembly(this.fileName, this);
            this.module = this.assembly.GetModule();
            // With loadTypes true, GetTypes is called once during Load; its result is not kept
            // here.
            if (loadTypes) {
                IMetaType[] types = this.assembly.GetTypes();
            }
            return 0;
        }

        /// <summary>
        /// Finds the first section whose range holds rva. The range runs from GetRank up to, but
        /// not including, GetRank plus GetWeight. The result is GetScore plus the distance into the
        /// section. Example: GetRank 0x2000, GetWeight 0x1000, GetScore 0x400 and rva 0x2050 give
        /// 0x400 + 0x50 = 0x450. An rva outside every section returns 0, which Load treats as
        /// failure.
        /// </summary>
        public uint RvaToOffset(uint rva) {
            int count = this.sections.Length;
            for (int i = 0; (i < count); i++) {
                NamedRecord section = this.sections[i];
                if ((section.GetRank() <= rva)) {
                    if (((section.GetRank() + section.GetWeight()) 
                                > rva)) {
                        return (section.GetScore() + (rva - section.GetRank()));
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Reads a string from the #Strings heap. The file position passed to ValueHolder55.Call is
        /// metadataOffset plus the stream's GetRecordId plus offset, and ReadCString reads from
        /// there. Offset 0x10 in a stream with record id 0x100, under metadataOffset 0x2000, reads
        /// at 0x2110. Throws ERROR0006 before Load has found the heap, and ERROR0007 for an offset
        /// at or past the heap size.
        /// </summary>
        public string ReadStringAt(int offset) {
            if ((this.stringsHeap == null)) {
                throw TagMarkerA.Invoke("ERROR0006");
            }
            if ((offset >= this.stringsHeap.GetRecordSize())) {
                throw TagMarkerA.Invoke("ERROR0007");
            }
            ValueHolder55.Call(this.reader, (this.metadataOffset 
                            + (this.stringsHeap.GetRecordId() + offset)));
            return this.reader.ReadCString();
        }

        /// <summary>
        /// Same lookup with no generic owner and depth 0.
        /// </summary>
        internal IMetaType[] ReadTypeReferences(int key, string namespaceName, ReflectedType owner) {
            return this.ReadTypeReferences(key, namespaceName, owner, null, 0);
        }

        /// <summary>
        /// Looks up key in the decoder's Sequences map, takes the CompactRecord entries it lists,
        /// and builds a ReflectedType for each with its name read from the string heap. Each entry
        /// is stored at the index given by its own Kind, not by its list position. The Kind values
        /// must therefore cover 0 to count minus 1 for every slot to be filled and every index to
        /// fit. A missing or empty list gives an empty array.
        /// </summary>
        internal IMetaType[] ReadTypeReferences(int key, string namespaceName, ReflectedType owner, IMetaGenericType genericOwner, int depth) {
            int count = 0;
            System.Collections.ArrayList entries = ((System.Collections.ArrayList)(InstanceHolder39.Call(this.tables.Sequences(), ((object)(key)))));
            if ((entries != null)) {
                count = SharedHolder33.Call(entries);
                if ((count > 0)) {
                    IMetaType[] result = new IMetaType[count];
                    for (int i = 0; (i < count); i++) {
                        CompactRecord entry = ((CompactRecord)(ValueHolder47.Call(entries, i)));
                        result[((int)(entry.Kind))] = new ReflectedType(namespaceName, this.ReadStringAt(entry.Index), ((uint)(entry.Flags)), ((int)(entry.Kind)), owner, genericOwner, depth);
                    }
                    return result;
                }
            }
            return new IMetaType[0];
        }

        /// <summary>
        /// Drops the table byte and turns the one-based row into a zero-based index, so token
        /// 0x06000003 gives 2. A row of 0 gives -1.
        /// </summary>
        internal int GetRowIndex(int token) {
            return ((token & 0xFFFFFF) - 1);
        }

        /// <summary>
        /// Inverse of GetRowIndex for a zero-based row: table 2 and row 4 give 0x02000005. Only the
        /// low byte of table is kept and row is not masked, so row + 1 must fit in 24 bits.
        /// </summary>
        internal int MakeToken(int table, int row) {
            return (((table & 0xFF) << 24) | (row + 1));
        }

        /// <summary>
        /// Arithmetic shift, so a token with its high bit set, such as -1, gives a negative table
        /// id that no dispatcher handles.
        /// </summary>
        internal int GetTableId(int token) {
            return (token >> 24);
        }

        /// <summary>
        /// Decodes a variable-length unsigned integer. A first byte with the top bit clear is the
        /// value itself. A first byte starting with bits 10 starts a two-byte value, so 0x81 0x02
        /// gives (0x01 &lt;&lt; 8) | 0x02 = 258. Any other first byte starts a four-byte value, so
        /// 0xC0 0x00 0x40 0x00 gives 16384. Reads from whatever source is passed, either the shared
        /// reader or a ByteSource over a blob.
        /// </summary>
        internal int ReadCompressedUInt(ByteSource source) {
            int first = source.ReadByte();
            if (((first & 0x80) == 0)) {
                return first;
            }
            if (((first & 0xC0) == 0x80)) {
                return (((first & 0x3F) << 8) 
                            | source.ReadByte());
            }
            return ((((first & 0x3F) << 24) | (source.ReadByte() << 16)) 
                            | (source.ReadByte() << 8) 
                            | source.ReadByte());
        }

        /// <summary>
        /// Reads a blob: the compressed length at the given heap offset, then that many bytes.
        /// Throws ERROR0008 when there is no #Blob heap. Throws ERROR0009 when the offset is at or
        /// past the heap size, or when the length exceeds the size minus the offset. With a heap
        /// size of 100 and offset 10, lengths up to 90 pass. Callers wrap the result in a new
        /// ByteSource, so decoding it does not use the shared reader's position.
        /// </summary>
        public byte[] GetBlob(int offset) {
            if ((this.blobHeap == null)) {
                throw TagMarkerA.Invoke("ERROR0008");
            }
            if ((offset >= this.blobHeap.GetRecordSize())) {
                throw TagMarkerA.Invoke("ERROR0009");
            }
            ValueHolder55.Call(this.reader, (this.metadataOffset 
                            + (this.blobHeap.GetRecordId() + offset)));
            int length = this.ReadCompressedUInt(this.reader);
            if ((length > (this.blobHeap.GetRecordSize() - offset))) {
                throw TagMarkerA.Invoke("ERROR0009");
            }
            return this.reader.ReadBytes(length);
        }

        /// <summary>
        /// Scans the Buckets rows for the first one whose Level equals parent, reads its blob, and
        /// decodes the blob by the row's Code taken as an ElementType. Class yields null, String
        /// goes through ValueHolder65.Call with DefaultHolder04.Invoke, and any other code returns
        /// the raw blob bytes. A parent with no row also returns null, so a caller cannot tell a
        /// null constant from no constant. Each call scans every row.
        /// </summary>
        internal object ReadConstantValue(int parent) {
            TripleRecord[] constants = this.TildeStream().Buckets();
            int count = constants.Length;
            for (int i = 0; (i < count); i++) {
                if ((constants[i].Level == parent)) {
                    byte[] data = this.GetBlob(constants[i].Extra);
                    ByteSource source = new ByteSource(data);
                    switch ((ElementType)constants[i].Code) {
                        case ElementType.Boolean:
                            return source.ReadBoolean();
                        case ElementType.Char:
                            return source.ReadChar();
                        case ElementType.I1:
                            return source.ReadSByte();
                        case ElementType.U1:
                            return source.ReadByte();
                        case ElementType.I2:
                            return source.ReadInt16();
                        case ElementType.U2:
                            return source.GetShortCode();
                        case ElementType.I4:
                            return source.ReadInt32();
                        case ElementType.U4:
                            return source.GetHash();
                        case ElementType.I8:
                            return source.ReadInt64();
                        case ElementType.U8:
                            return source.ReadUInt64();
                        case ElementType.R4:
                            return source.ReadSingle();
                        case ElementType.R8:
                            return source.ReadDouble();
                        case ElementType.Class:
                            return null;
                        case ElementType.String:
                            return ValueHolder65.Call(DefaultHolder04.Invoke(), data);
                    }
                    return data;
                }
            }
            return null;
        }

        /// <summary>
        /// Finds the Chunks row whose Level equals index and maps its Stamp as an RVA. It returns a
        /// ByteSource over the bytes from that offset up to the value InstanceHolder14.Call gives
        /// for the reader. No matching row returns null.
        /// </summary>
        internal object GetManifestResourceData(int index) {
            StampLevel[] resources = this.TildeStream().Chunks();
            int count = resources.Length;
            for (int i = 0; (i < count); i++) {
                if ((resources[i].Level == index)) {
                    uint offset = this.RvaToOffset(resources[i].Stamp);
                    ValueHolder55.Call(this.reader, offset);
                    return new ByteSource(this.reader.ReadBytes((int)(InstanceHolder14.Call(this.reader) - offset)));
                }
            }
            return null;
        }

        /// <summary>
        /// Accepts only table 26 tokens and throws ERROR0010 otherwise. The row's Length column is
        /// a string heap offset for the module name, which is searched in the module's Location.
        /// ERROR0011 carries the name when nothing is found.
        /// </summary>
        private IResource ResolveModuleRef(int token) {
            int row = this.GetRowIndex(token);
            if ((this.GetTableId(token) != 26)) {
                throw TagMarkerA.Invoke("ERROR0010");
            }
            LengthOnly entry = this.tables.Cells()[row];
            string name = this.ReadStringAt(entry.Length);
            IResource result = this.ModuleDef().Location().FindGroup(name);
            if ((result == null)) {
                throw TagMarkerA.Invoke(ValueHolder38.Invoke("ERROR0011: ", name));
            }
            return result;
        }

        /// <summary>
        /// Builds an AssemblyReference from a table 35 row. Length is the name offset, Width the
        /// culture offset and Count the public key blob offset, and the four Flags columns go to
        /// HazelHolder.Invoke. A Width of 0 takes the culture from SingletonHolder07.Invoke and a
        /// Count of 0 leaves the key null, so 0 means absent for both. Other tables throw
        /// ERROR0012.
        /// </summary>
        public AssemblyReference ReadConstant(int token) {
            if ((this.GetTableId(token) != 35)) {
                throw TagMarkerA.Invoke("ERROR0012");
            }
            int row = this.GetRowIndex(token);
            WideRecord entry = this.TildeStream().Leaves()[row];
            System.Globalization.CultureInfo culture = ((entry.Width == 0) ? SingletonHolder07.Invoke() : ValueHolder24.Invoke(this.ReadStringAt(entry.Width)));
            byte[] publicKey = ((entry.Count == 0) ? null : this.GetBlob(entry.Count));
            return new AssemblyReference(this.ReadStringAt(entry.Length), HazelHolder.Invoke(entry.FlagsA, entry.FlagsB, entry.FlagsC, entry.FlagsD), publicKey, culture);
        }

        /// <summary>
        /// Returns the cached provider for a table 35 row, or null when the slot is empty. The
        /// cache is sized to the Leaves table on first use, before the table check that throws
        /// ERROR0013. ResolveTypeDefOrRef falls back to a name-only ReflectedType when this returns
        /// null.
        /// </summary>
        private IRecordProvider ResolveAssemblyRef(int token) {
            if ((this.assemblyRefCache == null)) {
                this.assemblyRefCache = new IRecordProvider[this.tables.Leaves().Length];
            }
            if ((this.GetTableId(token) != 35)) {
                throw TagMarkerA.Invoke("ERROR0013");
            }
            int row = this.GetRowIndex(token);
            if ((this.assemblyRefCache[row] == null)) {
                return null;
            }
            return this.assemblyRefCache[row];
        }

        /// <summary>
        /// Resolves a Segments row by the scope token in its Flags column. Table 0 picks a group of
        /// the module's Location by the scope row. Table 1 resolves the enclosing type first and
        /// then its nested type. Table 26 searches a module reference and table 35 an assembly
        /// reference. Any other table throws ERROR0015. The row index is taken from token without
        /// checking its table, and a null result is not cached.
        /// </summary>
        internal IMetaType ResolveTypeDefOrRef(int token) {
            if ((this.typeRefCache == null)) {
                this.typeRefCache = new IMetaType[this.tables.Segments().Length];
            }
            int row = this.GetRowIndex(token);
            if ((this.typeRefCache[row] == null)) {
                SegmentHeader entry = this.tables.Segments()[row];
                int scope = this.GetTableId(entry.Flags);
                char separator;
                switch (scope) {
                    case 0: {
                            int scopeRow = this.GetRowIndex(entry.Flags);
                            IResource group = this.ModuleDef().Location().GetGroups()[scopeRow];
                            // Checksum is the namespace offset. When ImportMarker.Call gives a
                            // non-zero result for it, the MetadataNames separator is joined on
                            // through ValueHolder38.Invoke before the type name is added. When the
                            // result is zero, the search uses the name with no separator.
                            string prefix = this.ReadStringAt(entry.Checksum);
                            if ((ImportMarker.Call(prefix) != 0)) {
                                separator = MetadataNames.GetSeparator();
                                prefix = ValueHolder38.Invoke(prefix, ValueHolder91.Invoke(ref separator));
                            }
                            this.typeRefCache[row] = group.Find(ValueHolder38.Invoke(prefix, this.ReadStringAt(entry.Length)));
                            break;
                        }

                    case 1: {
                            // The enclosing type comes from this same cache by recursion, and a
                            // null enclosing type throws ERROR0014. When it has no Module, a
                            // ReflectedType is built from its name with it as owner instead of
                            // being looked up.
                            IMetaType outer = this.ResolveTypeDefOrRef(entry.Flags);
                            if ((outer == null)) {
                                throw TagMarkerA.Invoke("ERROR0014");
                            }
                            string name = this.ReadStringAt(entry.Length);
                            if ((outer.Module() == null)) {
                                this.typeRefCache[row] = new ReflectedType(outer.Name(), name, outer);
                            }
                            else {
                                this.typeRefCache[row] = outer.FindNestedType(name);
                            }
                            break;
                        }

                    default: {
                            // A table 26 scope resolves its module through ResolveModuleRef, which
                            // throws if the module is missing. The joined name is then searched
                            // there, with the same separator rule as the table 0 case.
                            if ((scope == 26)) {
                                IResource moduleRef = this.ResolveModuleRef(entry.Flags);
                                string prefix = this.ReadStringAt(entry.Checksum);
                                if ((ImportMarker.Call(prefix) != 0)) {
                                    separator = MetadataNames.GetSeparator();
                                    prefix = ValueHolder38.Invoke(prefix, ValueHolder91.Invoke(ref separator));
                                }
                                this.typeRefCache[row] = moduleRef.Find(ValueHolder38.Invoke(prefix, this.ReadStringAt(entry.Length)));
                            }
                            else if ((scope == 35)) {
                                // When ResolveAssemblyRef returns null, a ReflectedType is built
                                // from the raw namespace and name, with no separator. A resolved
                                // provider is searched by the joined name instead.
                                string prefix = this.ReadStringAt(entry.Checksum);
                                IRecordProvider provider = this.ResolveAssemblyRef(entry.Flags);
                                if ((provider == null)) {
                                    this.typeRefCache[row] = new ReflectedType(prefix, this.ReadStringAt(entry.Length));
                                }
                                else {
                                    if ((ImportMarker.Call(prefix) != 0)) {
                                        separator = MetadataNames.GetSeparator();
                                        prefix = ValueHolder38.Invoke(prefix, ValueHolder91.Invoke(ref separator));
                                    }
                                    this.typeRefCache[row] = provider.FindEntry(ValueHolder38.Invoke(prefix, this.ReadStringAt(entry.Length)));
                                }
                            }
                            else {
                                throw TagMarkerA.Invoke("ERROR0015");
                            }
                            break;
                        }
                }
            }
            return this.typeRefCache[row];
        }

        /// <summary>
        /// Passes the whole token to the module, so table 2 rows are resolved there and not cached
        /// here.
        /// </summary>
        private IMetaType ResolveTypeDef(int token) {
            return this.module.Find(token);
        }

        /// <summary>
        /// Decodes the signature blob named by the row's Tag and caches the type per row. A
        /// signature that decodes to null throws ERROR0016. ReadTypeSig may call back into
        /// ResolveType for the parts of the signature.
        /// </summary>
        public IMetaType ResolveTypeSpec(int token) {
            if ((this.typeSpecCache == null)) {
                this.typeSpecCache = new IMetaType[this.tables.Nodes().Length];
            }
            int row = this.GetRowIndex(token);
            if ((this.typeSpecCache[row] == null)) {
                TagHolder entry = this.tables.Nodes()[row];
                ByteSource signature = new ByteSource(this.GetBlob(entry.Tag));
                IMetaType type = this.ReadTypeSig(signature);
                if ((type == null)) {
                    throw TagMarkerA.Invoke("ERROR0016");
                }
                this.typeSpecCache[row] = type;
            }
            return this.typeSpecCache[row];
        }

        /// <summary>
        /// Token 0x2000001, which is row index 0 of table 2, returns null before any dispatch.
        /// Otherwise table 1 goes to ResolveTypeDefOrRef, table 2 to ResolveTypeDef and table 27 to
        /// ResolveTypeSpec. Any other table throws ERROR0017.
        /// </summary>
        public IMetaType ResolveType(int token) {
            if ((token == 0x2000001)) {
                return null;
            }
            switch (this.GetTableId(token)) {
                case 1: {
                        return this.ResolveTypeDefOrRef(token);
                    }

                case 2: {
                        return this.ResolveTypeDef(token);
                    }

                case 27: {
                        return this.ResolveTypeSpec(token);
                    }

                default: {
                        throw TagMarkerA.Invoke("ERROR0017");
                    }
            }
        }

        /// <summary>
        /// Turns a coded index into a token. The low two bits select a table id from
        /// TableIndex.GetTable(0x40), and the remaining bits are the one-based row. Coded 13
        /// (binary 1101) selects entry 1 of that array and row 3, zero-based row 2. Returns -1 when
        /// the table array is null or the row part is 0.
        /// </summary>
        private int ReadTypeDefOrRefToken(ByteSource source) {
            int coded = this.ReadCompressedUInt(source);
            int[] tableIds = TableIndex.GetTable(0x40);
            if ((tableIds == null)) {
                return -1;
            }
            int table = tableIds[(coded & 0x3)];
            int row = ((coded >> 2) - 1);
            if ((row < 0)) {
                return -1;
            }
            return (((table << 24) 
                        | (row + 1)));
        }

        /// <summary>
        /// Recursive decoder for one type in a signature, which reads that type's bytes from source
        /// so the caller can go on with what follows. Primitive codes map to the shared MemberFlags
        /// types. Compound codes read their element types first. Class and value type codes resolve
        /// a coded token through ResolveType.
        /// </summary>
        internal IMetaType ReadTypeSig(ByteSource source) {
            switch ((ElementType)this.ReadCompressedUInt(source)) {
                case ElementType.Void:
                    return global::MemberFlags.VoidType();
                case ElementType.Boolean:
                    return global::MemberFlags.BooleanType();
                case ElementType.Char:
                    return global::MemberFlags.CharType();
                case ElementType.I1:
                    return global::MemberFlags.SByteType();
                case ElementType.U1:
                    return global::MemberFlags.ByteType();
                case ElementType.I2:
                    return global::MemberFlags.Int16Type();
                case ElementType.U2:
                    return global::MemberFlags.UInt16Type();
                case ElementType.I4:
                    return global::MemberFlags.Int32Type();
                case ElementType.U4:
                    return global::MemberFlags.UInt32Type();
                case ElementType.I8:
                    return global::MemberFlags.Int64Type();
                case ElementType.U8:
                    return global::MemberFlags.UInt64Type();
                case ElementType.R4:
                    return global::MemberFlags.SingleType();
                case ElementType.R8:
                    return global::MemberFlags.DoubleType();
                case ElementType.String:
                    return global::MemberFlags.StringType();

                // An element with no Module or no Assembly becomes a ComposedType with the suffix.
                // Otherwise the element's assembly is asked, through FindEntry, for the element's
                // Namespace joined with "*". ByRef, SZArray and Array follow the same pattern with
                // "&", "[]" and a bounds suffix.
                case ElementType.Ptr: {
                        IMetaType pointed = this.ReadTypeSig(source);
                        if ((pointed == null)) {
                            throw TagMarkerA.Invoke("ERROR0018");
                        }
                        if (((pointed.Module() == null) 
                                    || (pointed.Assembly() == null))) {
                            return new ComposedType(pointed, "*");
                        }
                        return pointed.Assembly().FindEntry(ValueHolder38.Invoke(pointed.Namespace(), "*"));
                    }

                case ElementType.ByRef: {
                        IMetaType referenced = this.ReadTypeSig(source);
                        if ((referenced == null)) {
                            throw TagMarkerA.Invoke("ERROR0019");
                        }
                        if (((referenced.Module() == null) 
                                    || (referenced.Assembly() == null))) {
                            return new ComposedType(referenced, "&");
                        }
                        return referenced.Assembly().FindEntry(ValueHolder38.Invoke(referenced.Namespace(), "&"));
                    }

                // Both codes carry the same coded token, so they share one branch; a -1 result
                // from ReadTypeDefOrRefToken throws ERROR0020.
                case ElementType.ValueType:
                case ElementType.Class: {
                        int token = this.ReadTypeDefOrRefToken(source);
                        if ((token == -1)) {
                            throw TagMarkerA.Invoke("ERROR0020");
                        }
                        return this.ResolveType(token);
                    }

                case ElementType.Var: {
                        // A generic type parameter becomes a ReflectedType labelled
                        // LowerBoundZeroMarker with the parameter number. MVar below does the same
                        // with LowerBoundOneMarker.
                        int number = this.ReadCompressedUInt(source);
                        return new ReflectedType(MetadataReader.LowerBoundZeroMarker, number);
                    }

                case ElementType.Array: {
                        IMetaType elementType = this.ReadTypeSig(source);
                        if ((elementType == null)) {
                            throw TagMarkerA.Invoke("ERROR0022");
                        }
                        // The element type is followed by the rank, then the count and values of
                        // the sizes, then the count and values of the lower bounds. A count larger
                        // than InstanceHolder14.Call minus LongMarker.Call on the source throws
                        // ERROR0022 before its array is created.
                        int rank = this.ReadCompressedUInt(source);
                        int sizeCount = this.ReadCompressedUInt(source);
                        if ((sizeCount > (InstanceHolder14.Call(source) - LongMarker.Call(source)))) {
                            throw TagMarkerA.Invoke("ERROR0022");
                        }
                        int[] sizes = new int[sizeCount];
                        for (int i = 0; (i < sizeCount); i++) {
                            sizes[i] = this.ReadCompressedUInt(source);
                        }
                        int lowerBoundCount = this.ReadCompressedUInt(source);
                        if ((lowerBoundCount > (InstanceHolder14.Call(source) - LongMarker.Call(source)))) {
                            throw TagMarkerA.Invoke("ERROR0022");
                        }
                        int[] lowerBounds = new int[lowerBoundCount];
                        for (int i = 0; (i < lowerBoundCount); i++) {
                            lowerBounds[i] = this.ReadCompressedUInt(source);
                        }
                        // The suffix is built one dimension at a time, with a comma after every
                        // dimension but the last. A positive lower bound with a size gives the
                        // lower bound and the last index, lowerBound + size - 1, so lower bound 1
                        // and size 3 give 1 and 3. A positive lower bound alone gives the bound
                        // with "...". A size alone passes size - 1 to FloatMarker.Call. A lower
                        // bound of 0 counts as none, and rank 0 adds no brackets.
                        System.Text.StringBuilder suffix = DefaultHolder21.Invoke();
                        if ((rank > 0)) {
                            ValueHolder83.Call(suffix, "[");
                            bool hasLowerBound = false;
                            bool hasSize = false;
                            for (int i = 0; (i < rank); i++) {
                                int lowerBound = 0;
                                if ((i < lowerBoundCount)) {
                                    lowerBound = lowerBounds[i];
                                    hasLowerBound = (lowerBound > 0);
                                }
                                else {
                                    hasLowerBound = false;
                                }
                                hasSize = (i < sizeCount);
                                if ((hasLowerBound 
                                            && hasSize)) {
                                    ValueHolder83.Call(suffix, SingletonHolder04.Invoke((object)lowerBound, "..", (object)(lowerBound + sizes[i] - 1)));
                                }
                                if ((hasLowerBound 
                                            && (hasSize == false))) {
                                    ValueHolder83.Call(suffix, DefaultHolder09.Invoke((object)lowerBound, "..."));
                                }
                                if (((hasLowerBound == false) 
                                            && hasSize)) {
                                    FloatMarker.Call(suffix, (sizes[i] - 1));
                                }
                                if ((i < (rank - 1))) {
                                    ValueHolder83.Call(suffix, ",");
                                }
                            }
                            ValueHolder83.Call(suffix, "]");
                        }
                        if (((elementType.Module() == null) 
                                    || (elementType.Assembly() == null))) {
                            return new ComposedType(elementType, InstanceHolder13.Call(suffix));
                        }
                        return elementType.Assembly().FindEntry(ValueHolder38.Invoke(elementType.Namespace(), InstanceHolder13.Call(suffix)));
                    }

                // Reads the generic definition, the argument count, and then each argument. A
                // count above InstanceHolder14.Call minus LongMarker.Call throws ERROR0024, and a
                // count of 0 returns the definition itself. An argument labelled
                // LowerBoundZeroMarker is replaced by the definition's own child at the same index
                // when one exists. An instantiation over the definition's own parameters therefore
                // reuses those parameter objects.
                case ElementType.GenericInst: {
                        IMetaType definition = this.ReadTypeSig(source);
                        int argumentCount = this.ReadCompressedUInt(source);
                        if ((argumentCount > (InstanceHolder14.Call(source) - LongMarker.Call(source)))) {
                            throw TagMarkerA.Invoke("ERROR0024");
                        }
                        if ((argumentCount > 0)) {
                            IMetaType[] parameters = definition.Children();
                            int parameterCount = parameters.Length;
                            IMetaType[] arguments = new IMetaType[argumentCount];
                            for (int i = 0; (i < argumentCount); i++) {
                                IMetaType argument = this.ReadTypeSig(source);
                                if (ValueHolder04.Invoke(argument.Label(), MetadataReader.LowerBoundZeroMarker)) {
                                    if ((i < parameterCount)) {
                                        arguments[i] = parameters[i];
                                    }
                                    else {
                                        arguments[i] = argument;
                                    }
                                }
                                else {
                                    arguments[i] = argument;
                                }
                            }
                            return new ReflectedType(definition as ReflectedType, arguments);
                        }
                        return definition;
                    }

                case ElementType.TypedByRef:
                    return global::MemberFlags.TypedReferenceType();
                case ElementType.IntPtr:
                    return global::MemberFlags.IntPtrType();
                case ElementType.UIntPtr:
                    return global::MemberFlags.UIntPtrType();

                // The function pointer signature is read through so that the source stays in step:
                // the calling convention byte, a generic count when bit 16 is set, the parameter
                // count, the return type and each parameter type. The result is then reported as
                // IntPtr.
                case ElementType.FnPtr: {
                        byte callConv = source.ReadByte();
                        if ((callConv & 16) != 0) {
                            this.ReadCompressedUInt(source);
                        }
                        int paramCount = this.ReadCompressedUInt(source);
                        this.ReadTypeSig(source);
                        for (int i = 0; i < paramCount; i++) {
                            this.ReadTypeSig(source);
                        }
                        return global::MemberFlags.IntPtrType();
                    }

                case ElementType.Object:
                    return global::MemberFlags.ObjectType();

                case ElementType.SZArray: {
                        IMetaType elementType = this.ReadTypeSig(source);
                        if ((elementType == null)) {
                            throw TagMarkerA.Invoke("ERROR0023");
                        }
                        if (((elementType.Module() == null) 
                                    || (elementType.Assembly() == null))) {
                            return new ComposedType(elementType, "[]");
                        }
                        return elementType.Assembly().FindEntry(ValueHolder38.Invoke(elementType.Namespace(), "[]"));
                    }

                case ElementType.MVar: {
                        int number = this.ReadCompressedUInt(source);
                        return new ReflectedType(MetadataReader.LowerBoundOneMarker, number);
                    }

                // Modifiers are skipped: their token is read and dropped and the modified type is
                // returned. Sentinel and Enum likewise return the type that follows them.
                case ElementType.CModReqd:
                case ElementType.CModOpt: {
                        this.ReadTypeDefOrRefToken(source);
                        return this.ReadTypeSig(source);
                    }

                case ElementType.Sentinel:
                case ElementType.Enum: {
                        return this.ReadTypeSig(source);
                    }

                // Code 0x55 reads a coded token the same way as a class reference, and -1 throws
                // ERROR0021.
                case ElementType.Nullable: {
                        int token = this.ReadTypeDefOrRefToken(source);
                        if ((token == -1)) {
                            throw TagMarkerA.Invoke("ERROR0021");
                        }
                        return this.ResolveType(token);
                    }

                // Codes with no case, including End, Internal, Module and Pinned, throw ERROR0024,
                // the same code used for a bad generic argument count.
                default: {
                        throw TagMarkerA.Invoke("ERROR0024");
                    }
            }
        }

        /// <summary>
        /// With pointer tables in use, scans Blocks for table 4 or Slices for table 6 for an entry
        /// whose value equals the token. On a hit it returns MakeToken of that table and i + 1.
        /// Tokens of other tables, -1, and tokens with no matching entry come back unchanged.
        /// </summary>
        private int MapToPointerToken(int token) {
            if ((this.usesPointerTables == false)) {
                return token;
            }
            if ((token == -1)) {
                return token;
            }
            int table = this.GetTableId(token);
            switch (table) {
                case 4: {
                        ShortRecord[] fieldPointers = this.tables.Blocks();
                        int count = fieldPointers.Length;
                        for (int i = 0; (i < count); i++) {
                            if ((fieldPointers[i].Weight == token)) {
                                return this.MakeToken(4, (i + 1));
                            }
                        }
                        break;
                    }

                case 6: {
                        MiniRecord methodPointers = null;
                        MiniRecord[] pointers = this.tables.Slices();
                        int count = pointers.Length;
                        for (int i = 0; (i < count); i++) {
                            if ((pointers[i].Amount == token)) {
                                return this.MakeToken(6, (i + 1));
                            }
                        }
                        break;
                    }
            }
            return token;
        }

        /// <summary>
        /// Finds the type that owns a member token, after pointer mapping. For tables 23 and 20 the
        /// scan stops at the first Steps or Groups map whose Offset or Span is at or past the
        /// token, or at the last map. It steps back one map when it overshot. With offsets 5 and 9
        /// and token 7, the scan stops at 9 and steps back to the first map. No match throws
        /// ERROR0025.
        /// </summary>
        private IMetaType FindOwnerType(int token) {
            token = this.MapToPointerToken(token);
            ExtendedRecord[] typeDefs = this.tables.Sections();
            int table = this.GetTableId(token);
            if ((table == 23)) {
                BaseSpan[] maps = this.TildeStream().Steps();
                int count = maps.Length;
                for (int i = 0; (i < count); i++) {
                    BaseSpan map = maps[i];
                    if (((map.Offset >= token) || (i == (count - 1)))) {
                        if ((map.Offset > token)) {
                            i = (i - 1);
                        }
                        return this.ResolveType(maps[i].Base);
                    }
                }
            }
            else if ((table == 20)) {
                BaseSize[] maps = this.TildeStream().Groups();
                int count = maps.Length;
                for (int i = 0; (i < count); i++) {
                    BaseSize map = maps[i];
                    if (((map.Span >= token) || (i == (count - 1)))) {
                        if ((map.Span > token)) {
                            i = (i - 1);
                        }
                        return this.ResolveType(maps[i].Base);
                    }
                }
            }
            else {
                int count = typeDefs.Length;
                for (int i = 0; (i < count); i++) {
                    ExtendedRecord current = typeDefs[i];
                    // Row i owns the tokens from its own start up to the next row's start, and the
                    // last row owns everything from its start on. Height is the start for table 6
                    // and Depth for other tables. The owner is MakeToken(2, i); for i of 0 that is
                    // 0x2000001, which ResolveType maps to null.
                    if ((token >= ((table == 6) ? current.Height : current.Depth))) {
                        if ((i == (typeDefs.Length - 1))) {
                            return this.ResolveType(this.MakeToken(2, i));
                        }
                        ExtendedRecord next = typeDefs[(i + 1)];
                        if ((token < ((table == 6) ? next.Height : next.Depth))) {
                            return this.ResolveType(this.MakeToken(2, i));
                        }
                    }
                }
            }
            throw TagMarkerA.Invoke("ERROR0025");
        }

        /// <summary>
        /// Caches per row of the Units table. The name in the row's Length column is looked up with
        /// GetField on the owner type, and the result is kept only if it is an IMetaField.
        /// </summary>
        private IMetaField ResolveEvent(int token) {
            if ((this.eventCache == null)) {
                this.eventCache = new IMetaField[this.tables.Units().Length];
            }
            int row = this.GetRowIndex(token);
            if ((this.eventCache[row] == null)) {
                SlotRecord entry = this.tables.Units()[row];
                IRecord member = this.FindOwnerType(token).GetField(this.ReadStringAt(entry.Length));
                this.eventCache[row] = member as IMetaField;
            }
            return this.eventCache[row];
        }

        /// <summary>
        /// A field signature must start with 6, else ERROR0026. The decoded type is then compared
        /// by reference with field.Owner(), so two distinct objects for the same type do not match.
        /// </summary>
        private bool FieldSignatureMatches(IDescriptor2 field, byte[] signature) {
            ByteSource source = new ByteSource(signature);
            if ((this.ReadCompressedUInt(source) != 6)) {
                throw TagMarkerA.Invoke("ERROR0026");
            }
            IMetaType fieldType = this.ReadTypeSig(source);
            if ((fieldType == null)) {
                throw TagMarkerA.Invoke("ERROR0027");
            }
            return ((object)fieldType == (object)field.Owner());
        }

        /// <summary>
        /// The header byte's bit 16 means a generic count, which is read and skipped. The high
        /// nibble holds the calling flags, and a low nibble (kind) above 5 throws ERROR0028. Flag
        /// 64 needs the Extended attribute bit and flag 32 the Admin bit. Kind 5 needs all Execute
        /// bits, and kind 0 needs the Execute bits to equal Read. The parameter count must then
        /// match the method's items.
        /// </summary>
        private bool MethodSignatureMatches(IDescriptor method, byte[] signature) {
            ByteSource source = new ByteSource(signature);
            byte header = source.ReadByte();
            if ((header & 16) != 0) {
                this.ReadCompressedUInt(source);
            }
            int parameterCount = this.ReadCompressedUInt(source);
            int callingFlags = (header & 0xF0);
            int callingKind = (header & 0x0F);
            if ((callingKind > 5)) {
                throw TagMarkerA.Invoke("ERROR0028");
            }
            AccessFlags2 attributes = method.Attributes();
            if (((callingFlags == 64) 
                        && ((attributes & AccessFlags2.Extended) == 0))) {
                return false;
            }
            if (((callingFlags == 32) 
                        && ((attributes & AccessFlags2.Admin) == 0))) {
                return false;
            }
            if (((callingKind == 5) 
                        && ((attributes & AccessFlags2.Execute) 
                        != AccessFlags2.Execute))) {
                return false;
            }
            if (((callingKind == 0) 
                        && ((attributes & AccessFlags2.Execute) 
                        != AccessFlags2.Read))) {
                return false;
            }
            IMetaProperty[] parameters = method.GetItems();
            if ((parameterCount != parameters.Length)) {
                return false;
            }
            // The return type is always read to advance the source, but it is only compared for
            // IMetaGenericType methods, against their Definition. Each parameter type is compared
            // through EmptyMarker.Call, and the first mismatch returns false.
            IMetaGenericType generic = method as IMetaGenericType;
            IMetaType returnType = this.ReadTypeSig(source);
            if ((generic != null)) {
                if ((EmptyMarker.Call(generic.Definition(), returnType) == false)) {
                    return false;
                }
            }
            if ((parameters != null)) {
                for (int i = 0; (i < parameterCount); i++) {
                    IMetaType parameterType = this.ReadTypeSig(source);
                    if ((EmptyMarker.Call(parameters[i].PropertyType(), parameterType) == false)) {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Takes the stored signature from Digest for a field or from Payload for a method; with
        /// none stored, any signature matches. An exact byte-for-byte match returns true at once.
        /// Otherwise the signature is decoded and checked by the field or method comparison.
        /// </summary>
        private bool SignatureMatches(IRecord member, byte[] signature) {
            byte[] expected = null;
            IDescriptor2 field = member as IDescriptor2;
            if ((field != null)) {
                expected = field.Digest();
            }
            IDescriptor method = member as IDescriptor;
            if ((method != null)) {
                expected = method.Payload();
            }
            if ((expected == null)) {
                return true;
            }
            bool equal = false;
            int length = expected.Length;
            if ((signature.Length == length)) {
                equal = true;
                for (int i = 0; (i < length); i++) {
                    if ((expected[i] != signature[i])) {
                        equal = false;
                        break;
                    }
                }
            }
            if ((equal == true)) {
                return true;
            }
            if ((field != null)) {
                return this.FieldSignatureMatches(field, signature);
            }
            if ((method != null)) {
                return this.MethodSignatureMatches(method, signature);
            }
            return false;
        }

        /// <summary>
        /// The low nibble of the signature's first byte chooses the lookup: 6 asks FindField and 8
        /// takes the first FindAttributes result. Any other signature scans FindMembers by name and
        /// returns the first method whose signature matches, or the first IMetaField met in that
        /// order. With no hit, the search repeats on the declaring type, and null comes back when
        /// that chain ends.
        /// </summary>
        private IRecord FindMember(IMetaType owner, string name, byte[] signature) {
            if ((signature != null)) {
                if ((signature.Length != 0)) {
                    if (((signature[0] & 0x0F) == 6)) {
                        if ((owner != null)) {
                            return owner.FindField(name);
                        }
                        return null;
                    }
                    if (((signature[0] & 0x0F) == 8)) {
                        if ((owner != null)) {
                            return owner.FindAttributes(name)[0];
                        }
                        return null;
                    }
                }
            }
            if ((owner != null)) {
                IRecord[] members = owner.FindMembers(name);
                int count = members.Length;
                for (int i = 0; (i < count); i++) {
                    IDescriptor method = members[i] as IDescriptor;
                    if ((method != null)) {
                        if ((this.SignatureMatches(method, signature) == true)) {
                            return method;
                        }
                    }
                    IMetaField field = members[i] as IMetaField;
                    if ((field != null)) {
                        return field;
                    }
                }
            }
            if ((owner != null)) {
                if ((owner.DeclaringType() != null)) {
                    return this.FindMember(owner.DeclaringType(), name, signature);
                }
            }
            return null;
        }

        /// <summary>
        /// Wraps FindMember and throws ERROR0029 when nothing is found. The message uses the
        /// owner's Namespace and the MetadataNames separator before the name, or the bare name when
        /// there is no owner.
        /// </summary>
        private IRecord FindRequiredMember(IMetaType owner, string name, byte[] signature) {
            IRecord member = this.FindMember(owner, name, signature);
            if ((member == null)) {
                string fullName = name;
                if ((owner != null)) {
                    fullName = SingletonHolder04.Invoke(owner.Namespace(), (object)MetadataNames.GetSeparator(), fullName);
                }
                throw TagMarkerA.Invoke(ValueHolder38.Invoke("ERROR0029: ", fullName));
            }
            return member;
        }

        /// <summary>
        /// Per-row cache over the Passes table. The owner comes from FindOwnerType, the name from
        /// the Length column and the signature blob from Extra. The member found is kept only if it
        /// is an IRecordSet, and a missing member throws from FindRequiredMember.
        /// </summary>
        private IRecordSet ResolveProperty(int token) {
            if ((this.propertyCache == null)) {
                this.propertyCache = new IRecordSet[this.tables.Passes().Length];
            }
            int row = this.GetRowIndex(token);
            if ((this.propertyCache[row] == null)) {
                IMetaType owner = this.FindOwnerType(token);
                FormatRecord entry = this.tables.Passes()[row];
                IRecord member = this.FindRequiredMember(owner, this.ReadStringAt(entry.Length), this.GetBlob(entry.Extra));
                this.propertyCache[row] = member as IRecordSet;
            }
            return this.propertyCache[row];
        }

        /// <summary>
        /// Resolves a row of the Frames table: owner through FindOwnerType, name from Length,
        /// signature blob from Tag. GetOverrideName is asked about the owner's assembly, and its
        /// result replaces the name when DefaultHolder08.Invoke accepts it against string.Empty.
        /// </summary>
        private IDescriptor2 ResolveField(int token) {
            if ((this.fieldCache == null)) {
                this.fieldCache = new IDescriptor2[this.tables.Frames().Length];
            }
            int row = this.GetRowIndex(token);
            if ((this.fieldCache[row] == null)) {
                ItemRecord entry = this.tables.Frames()[row];
                IMetaType owner = this.FindOwnerType(token);
                string name = this.ReadStringAt(entry.Length);
                string overrideName = this.GetOverrideName(owner.Assembly(), token);
                if (DefaultHolder08.Invoke(overrideName, string.Empty)) {
                    name = overrideName;
                }
                IRecord member = this.FindRequiredMember(owner, name, this.GetBlob(entry.Tag));
                this.fieldCache[row] = member as IDescriptor2;
            }
            return this.fieldCache[row];
        }

        /// <summary>
        /// Same steps as ResolveField over the Stripes table, but only table 6 tokens are accepted
        /// (ERROR0030). The cache is allocated before that check.
        /// </summary>
        private IDescriptor ResolveMethod(int token) {
            if ((this.methodCache == null)) {
                this.methodCache = new IDescriptor[this.tables.Stripes().Length];
            }
            if ((this.GetTableId(token) != 6)) {
                throw TagMarkerA.Invoke("ERROR0030");
            }
            int row = this.GetRowIndex(token);
            if ((this.methodCache[row] == null)) {
                DetailRecord entry = this.tables.Stripes()[row];
                IMetaType owner = this.FindOwnerType(token);
                string name = this.ReadStringAt(entry.Length);
                string overrideName = this.GetOverrideName(owner.Assembly(), token);
                if (DefaultHolder08.Invoke(overrideName, string.Empty)) {
                    name = overrideName;
                }
                IRecord member = this.FindRequiredMember(owner, name, this.GetBlob(entry.Tag));
                this.methodCache[row] = member as IDescriptor;
            }
            return this.methodCache[row];
        }

        /// <summary>
        /// Resolves a Bands row through the parent token in its Group column. Parents in tables 1
        /// and 2 resolve the owner type and search it by name and signature blob. A table 0 parent
        /// throws ERROR0031, a table 6 parent ERROR0032, a table 27 parent returns null, and any
        /// other table throws ERROR0033. No cache is kept, so every call repeats the search.
        /// </summary>
        private IRecord ResolveMemberRef(int token) {
            int row = this.GetRowIndex(token);
            TagRecord entry = this.tables.Bands()[row];
            int parent = entry.Group;
            int table = this.GetTableId(parent);
            switch (table) {
                case 0: {
                        throw TagMarkerA.Invoke("ERROR0031");
                    }

                case 1:
                case 2: {
                        IMetaType owner = this.ResolveType(parent);
                        return this.FindRequiredMember(owner, this.ReadStringAt(entry.Length), this.GetBlob(entry.Tag));
                    }

                case 6: {
                        throw TagMarkerA.Invoke("ERROR0032");
                    }

                default: {
                        if ((table != 27)) {
                            throw TagMarkerA.Invoke("ERROR0033");
                        }
                        return null;
                    }
            }
        }

        /// <summary>
        /// Handles any token. The tables listed first return null without a lookup, and type tables
        /// go to ResolveType. Tables 4, 6, 10, 20 and 23 go to their own resolvers. Any other table
        /// throws ERROR0034 with the token passed to PendingMarker.Invoke with "X8".
        /// </summary>
        public object ResolveToken(int token) {
            int table = this.GetTableId(token);
            switch (table) {
                case 0:
                case 8:
                case 9:
                case 14:
                case 17:
                case 26:
                case 32:
                case 35:
                case 38:
                case 40: {
                        return null;
                    }

                case 1:
                case 2:
                case 27: {
                        return this.ResolveType(token);
                    }

                case 4: {
                        return this.ResolveField(token);
                    }

                case 6: {
                        return this.ResolveMethod(token);
                    }

                case 10: {
                        return this.ResolveMemberRef(token);
                    }

                case 20: {
                        return this.ResolveEvent(token);
                    }

                case 23: {
                        return this.ResolveProperty(token);
                    }
            }
            throw TagMarkerA.Invoke(ValueHolder38.Invoke("ERROR0034: ", PendingMarker.Invoke(ref token, "X8", SingletonHolder07.Invoke())));
        }

        /// <summary>
        /// Gives the parent type of a table 10 token by name only, when that parent is in table 1.
        /// It wraps the namespace and name strings of the Segments row in a new ReflectedType
        /// without resolving the scope. Any other token returns null.
        /// </summary>
        public IMetaType ResolveMemberRefType(int token) {
            if ((this.GetTableId(token) == 10)) {
                int row = this.GetRowIndex(token);
                int parent = this.tables.Bands()[row].Group;
                if ((this.GetTableId(parent) == 1)) {
                    int parentRow = this.GetRowIndex(parent);
                    SegmentHeader entry = this.tables.Segments()[parentRow];
                    return new ReflectedType(this.ReadStringAt(entry.Checksum), this.ReadStringAt(entry.Length));
                }
            }
            return null;
        }

        /// <summary>
        /// Narrower than ResolveToken: types, fields, methods and member references resolve, and
        /// table 17 returns null. Everything else, tables 20 and 23 included, throws ERROR0035.
        /// </summary>
        public IRecord ResolveMemberToken(int token) {
            int table = this.GetTableId(token);
            switch (table) {
                case 1:
                case 2:
                case 27: {
                        return this.ResolveType(token);
                    }

                case 4: {
                        return this.ResolveField(token);
                    }

                case 6: {
                        return this.ResolveMethod(token);
                    }

                case 10: {
                        return this.ResolveMemberRef(token);
                    }

                case 17: {
                        return null;
                    }
            }
            throw TagMarkerA.Invoke(ValueHolder38.Invoke("ERROR0035: ", PendingMarker.Invoke(ref token, "X8", SingletonHolder07.Invoke())));
        }

        /// <summary>
        /// Reads one value of the given type from an attribute blob and leaves source just past it.
        /// When IsSerializable is true, the value is an array: a GetHash count, then each element
        /// by recursion. The list is passed to ValueHolder13.Call with the runtime type that
        /// SingletonHolder27.Invoke gives for the element's label. Primitive types are then tested
        /// one after another through EmptyMarker.Call.
        /// </summary>
        private object ReadAttributeValue(IMetaType type, ByteSource source) {
            if (type.IsSerializable()) {
                IMetaType elementType = type.ElementType();
                uint count = source.GetHash();
                System.Collections.ArrayList values = SingletonHolder22.Invoke();
                for (uint i = 0; (i < count); i++) {
                    SharedHolder18.Call(values, this.ReadAttributeValue(elementType, source));
                }
                System.Type runtimeType = SingletonHolder27.Invoke(elementType.Label());
                return ValueHolder13.Call(values, runtimeType);
            }
            if (EmptyMarker.Call(type, global::MemberFlags.BooleanType())) {
                return source.ReadBoolean();
            }
            if (EmptyMarker.Call(type, global::MemberFlags.CharType())) {
                return source.ReadChar();
            }
            if (EmptyMarker.Call(type, global::MemberFlags.SByteType())) {
                return source.ReadSByte();
            }
            if (EmptyMarker.Call(type, global::MemberFlags.ByteType())) {
                return source.ReadByte();
            }
            if (EmptyMarker.Call(type, global::MemberFlags.Int16Type())) {
                return source.ReadInt16();
            }
            if (EmptyMarker.Call(type, global::MemberFlags.UInt16Type())) {
                return source.GetShortCode();
            }
            if (EmptyMarker.Call(type, global::MemberFlags.Int32Type())) {
                return source.ReadInt32();
            }
            if (EmptyMarker.Call(type, global::MemberFlags.UInt32Type())) {
                return source.GetHash();
            }
            if (EmptyMarker.Call(type, global::MemberFlags.Int64Type())) {
                return source.ReadInt64();
            }
            if (EmptyMarker.Call(type, global::MemberFlags.UInt64Type())) {
                return source.ReadUInt64();
            }
            if (EmptyMarker.Call(type, global::MemberFlags.SingleType())) {
                return source.ReadSingle();
            }
            if (EmptyMarker.Call(type, global::MemberFlags.DoubleType())) {
                return source.ReadDouble();
            }
            if (EmptyMarker.Call(type, global::MemberFlags.StringType())) {
                // A first byte of 0xFF gives an empty string. Otherwise the saved position is
                // passed back to ValueHolder55.Call, and a compressed length and that many bytes
                // are decoded through ValueHolder65.Call with DefaultHolder13.Invoke.
                long start = LongMarker.Call(source);
                if ((source.ReadByte() == 0xFF)) {
                    return string.Empty;
                }
                ValueHolder55.Call(source, start);
                int length = this.ReadCompressedUInt(source);
                return ValueHolder65.Call(DefaultHolder13.Invoke(), source.ReadBytes(length));
            }
            if (EmptyMarker.Call(type, global::MemberFlags.SystemType())) {
                // A type value is stored as its name string, and an empty name returns null. The
                // module is searched first. Only after that is MemberFlags.FindType called, with
                // element 0 of InstanceHolder49.Call on the name and ','.
                string typeName = ((string)(this.ReadAttributeValue(global::MemberFlags.StringType(), source)));
                if (ValueHolder04.Invoke(typeName, string.Empty)) {
                    return null;
                }
                IMetaType resolved = this.ModuleDef().Find(typeName);
                if ((resolved == null)) {
                    resolved = global::MemberFlags.FindType(InstanceHolder49.Call(typeName, new char[] {
                                        ','})[0]);
                }
                return resolved;
            }
            if (ValueHolder04.Invoke(type.Namespace(), "System.Object")) {
                // A boxed value begins with its own type. A compressed 0x55 is followed by an enum
                // type name, looked up in the module and then in MemberFlags. Any other code is
                // read again from the saved position as a full type signature. The value is then
                // read with the type found.
                long start = LongMarker.Call(source);
                if ((this.ReadCompressedUInt(source) == 0x55)) {
                    string typeName = ((string)(this.ReadAttributeValue(global::MemberFlags.StringType(), source)));
                    IMetaType enumType = this.ModuleDef().Find(typeName);
                    if ((enumType == null)) {
                        enumType = global::MemberFlags.FindType(typeName);
                    }
                    type = enumType;
                }
                else {
                    ValueHolder55.Call(source, start);
                    type = this.ReadTypeSig(source);
                }
                return this.ReadAttributeValue(type, source);
            }
            // A type whose IsFinal is true is read as its BaseType. A type that matches none of
            // these rules returns null without reading any bytes.
            if ((type.IsFinal() == true)) {
                return this.ReadAttributeValue(type.BaseType(), source);
            }
            return null;
        }

        /// <summary>
        /// Reads the first string argument of an attribute blob. Offset 0 means no blob and returns
        /// null. The blob must start with a GetShortCode value of 1, else ERROR0036 is thrown with
        /// the offset passed to ValueHolder31.Invoke with "x8".
        /// </summary>
        internal string ReadCustomAttributeString(int offset) {
            if ((offset == 0)) {
                return null;
            }
            ByteSource source = new ByteSource(this.GetBlob(offset));
            if ((source.GetShortCode() != 0x1)) {
                throw TagMarkerA.Invoke(ValueHolder38.Invoke("ERROR0036: ", ValueHolder31.Invoke(ref offset, "x8")));
            }
            object value = this.ReadAttributeValue(global::MemberFlags.StringType(), source);
            if ((value != null)) {
                return InstanceHolder13.Call(value);
            }
            return null;
        }

        /// <summary>
        /// Reverse of MapToPointerToken. With pointer tables, a field or method token's row indexes
        /// Blocks or Slices, and the Weight or Amount stored there is returned. An empty pointer
        /// table, another table, or no pointer tables give the token back as passed. A token of -1
        /// and a row of 0 give -1.
        /// </summary>
        private int MapFromPointerToken(int token) {
            if ((this.usesPointerTables == false)) {
                return token;
            }
            if ((token == -1)) {
                return -1;
            }
            int table = this.GetTableId(token);
            int row = this.GetRowIndex(token);
            if ((row == -1)) {
                return -1;
            }
            switch (table) {
                case 4: {
                        if ((this.tables.Blocks().Length == 0)) {
                            return token;
                        }
                        return this.tables.Blocks()[row].Weight;
                    }

                case 6: {
                        if ((this.tables.Slices().Length == 0)) {
                            return token;
                        }
                        return this.tables.Slices()[row].Amount;
                    }
            }
            return token;
        }

        /// <summary>
        /// Builds attributes from flags in the method's Stripes row. The token comes from the
        /// method's Length and is mapped from pointer form first. Only the first Marks row whose
        /// Width equals the token produces the DllImportAttribute, because the loop breaks after
        /// it. PreserveSig and MethodImpl follow from the Mode column.
        /// </summary>
        private System.Collections.ArrayList GetMethodAttributes(IDescriptor method) {
            System.Collections.ArrayList result = SingletonHolder22.Invoke();
            AttributeArgumentList arguments = new AttributeArgumentList();
            int token = method.Length();
            token = this.MapFromPointerToken(token);
            int row = this.GetRowIndex(token);
            if ((((this.tables.Stripes()[row].Kind 
                        & MemberFlags.RtSpecialName) 
                        == MemberFlags.RtSpecialName))) {
                int count = this.tables.Marks().Length;
                for (int i = 0; (i < count); i++) {
                    TaggedRecord entry = this.tables.Marks()[i];
                    if ((entry.Width == token)) {
                        // The Marks row's Depth is a table 26 token whose Cells row holds the
                        // module name. The module name becomes the unnamed first argument, and
                        // Height supplies EntryPoint.
                        LengthOnly moduleRef = this.tables.Cells()[this.GetRowIndex(entry.Depth)];
                        string moduleName = this.ReadStringAt(moduleRef.Length);
                        arguments.Add(new AttributeArgument((object)moduleName));
                        string entryPoint = this.ReadStringAt(entry.Height);
                        arguments.Add(new AttributeArgument("EntryPoint", (object)entryPoint));
                        // The ReadWrite mask selects CharSet: Write gives Ansi, Execute gives
                        // Unicode, anything else Auto. The ArchivedMask bits choose the calling
                        // convention in the same way, and the default is Winapi.
                        RecordOptions flags = (entry.Kind & RecordOptions.ReadWrite);
                        object value = System.Runtime.InteropServices.CharSet.Auto;
                        if ((flags == RecordOptions.Write)) {
                            value = System.Runtime.InteropServices.CharSet.Ansi;
                        }
                        else {
                            if ((flags == RecordOptions.Execute)) {
                                value = System.Runtime.InteropServices.CharSet.Unicode;
                            }
                        }
                        arguments.Add(new AttributeArgument("CharSet", value));
                        if ((((entry.Kind & RecordOptions.Read) 
                                    == RecordOptions.Read))) {
                            arguments.Add(new AttributeArgument("ExactSpelling", (object)true));
                        }
                        object convention = System.Runtime.InteropServices.CallingConvention.Winapi;
                        flags = (entry.Kind & RecordOptions.ArchivedMask);
                        if ((flags == RecordOptions.Locked)) {
                            convention = System.Runtime.InteropServices.CallingConvention.Cdecl;
                        }
                        if ((flags == RecordOptions.LockedMask)) {
                            convention = System.Runtime.InteropServices.CallingConvention.StdCall;
                        }
                        if ((flags == RecordOptions.Deleted)) {
                            convention = System.Runtime.InteropServices.CallingConvention.ThisCall;
                        }
                        if ((flags == RecordOptions.DeletedMask)) {
                            convention = System.Runtime.InteropServices.CallingConvention.FastCall;
                        }
                        arguments.Add(new AttributeArgument("CallingConvention", convention));
                        // The remaining flags each add one named argument set to true, and only
                        // when the flag is present.
                        value = true;
                        flags = (entry.Kind & RecordOptions.CompressedEncrypted);
                        if ((flags == RecordOptions.Compressed)) {
                            arguments.Add(new AttributeArgument("ThrowOnUnmappableChar", value));
                        }
                        flags = (entry.Kind & RecordOptions.SystemHidden);
                        if ((flags == RecordOptions.Hidden)) {
                            arguments.Add(new AttributeArgument("BestFitMapping", value));
                        }
                        if ((((entry.Kind & RecordOptions.Archived) 
                                    == RecordOptions.Archived))) {
                            arguments.Add(new AttributeArgument("SetLastError ", value));
                        }
                        SharedHolder18.Call(result, new CustomAttribute(global::MemberFlags.FindType(ErrorValue.Invoke(typeof(System.Runtime.InteropServices.DllImportAttribute).TypeHandle)), ((object)(method)), arguments, true));
                        break;
                    }
                }
            }
            if ((((this.tables.Stripes()[row].Mode 
                        & AccessFlags.FlagOneTwentyEight) 
                        == AccessFlags.FlagOneTwentyEight))) {
                SharedHolder18.Call(result, new CustomAttribute(global::MemberFlags.FindType(ErrorValue.Invoke(typeof(System.Runtime.InteropServices.PreserveSigAttribute).TypeHandle)), ((object)(method)), new AttributeArgumentList(), true));
            }
            // MethodImpl options are combined from five Mode bits. A MethodImplAttribute is added
            // only when at least one bit is set, and the combined options are its single argument.
            System.Runtime.CompilerServices.MethodImplOptions options = 0;
            if ((((this.tables.Stripes()[row].Mode 
                        & AccessFlags.FlagSixteen) 
                        == AccessFlags.FlagSixteen))) {
                options = (options | System.Runtime.CompilerServices.MethodImplOptions.ForwardRef);
            }
            if ((((this.tables.Stripes()[row].Mode 
                        & AccessFlags.FlagThirtyTwo) 
                        == AccessFlags.FlagThirtyTwo))) {
                options = (options | System.Runtime.CompilerServices.MethodImplOptions.Synchronized);
            }
            if ((((this.tables.Stripes()[row].Mode 
                        & AccessFlags.FlagFour) 
                        == AccessFlags.FlagFour))) {
                options = (options | System.Runtime.CompilerServices.MethodImplOptions.Unmanaged);
            }
            if ((((this.tables.Stripes()[row].Mode 
                        & AccessFlags.FlagEight) 
                        == AccessFlags.FlagEight))) {
                options = (options | System.Runtime.CompilerServices.MethodImplOptions.NoInlining);
            }
            if ((((this.tables.Stripes()[row].Mode 
                        & AccessFlags.FlagFourThousandNinetySix) 
                        == AccessFlags.FlagFourThousandNinetySix))) {
                options = (options | System.Runtime.CompilerServices.MethodImplOptions.InternalCall);
            }
            if ((options != 0)) {
                IMetaType attributeType = global::MemberFlags.FindType("System.Runtime.CompilerServices.MethodImplAttribute");
                arguments = new AttributeArgumentList();
                CustomAttribute attribute = new CustomAttribute(attributeType, ((object)(method)), arguments, true);
                arguments.Add(new AttributeArgument((object)options));
                SharedHolder18.Call(result, attribute);
            }
            return result;
        }

        /// <summary>
        /// Maps a native type code from a marshalling blob to UnmanagedType. Several codes share a
        /// target: Code16, Code24 and Code25 all give IUnknown, and Code1, Code14 and Code40 all
        /// give AsAny. A code without a case throws through SingletonHolder14.Invoke.
        /// </summary>
        private System.Runtime.InteropServices.UnmanagedType ToUnmanagedType(OpcodeKind kind) {
            switch (kind) {
                case OpcodeKind.Code35: {
                        return System.Runtime.InteropServices.UnmanagedType.AnsiBStr;
                    }

                case OpcodeKind.Code40: {
                        return System.Runtime.InteropServices.UnmanagedType.AsAny;
                    }

                case OpcodeKind.Code2: {
                        return System.Runtime.InteropServices.UnmanagedType.Bool;
                    }

                case OpcodeKind.Code19: {
                        return System.Runtime.InteropServices.UnmanagedType.BStr;
                    }

                case OpcodeKind.Code34: {
                        return System.Runtime.InteropServices.UnmanagedType.ByValTStr;
                    }

                case OpcodeKind.Code15: {
                        return System.Runtime.InteropServices.UnmanagedType.Currency;
                    }

                case OpcodeKind.Code18: {
                        return System.Runtime.InteropServices.UnmanagedType.R8;
                    }

                case OpcodeKind.Code17: {
                        return System.Runtime.InteropServices.UnmanagedType.R8;
                    }

                case OpcodeKind.Code45: {
                        return System.Runtime.InteropServices.UnmanagedType.Error;
                    }

                case OpcodeKind.Code23: {
                        return System.Runtime.InteropServices.UnmanagedType.VBByRefStr;
                    }

                case OpcodeKind.Code3: {
                        return System.Runtime.InteropServices.UnmanagedType.I1;
                    }

                case OpcodeKind.Code5: {
                        return System.Runtime.InteropServices.UnmanagedType.I2;
                    }

                case OpcodeKind.Code7: {
                        return System.Runtime.InteropServices.UnmanagedType.I4;
                    }

                case OpcodeKind.Code9: {
                        return System.Runtime.InteropServices.UnmanagedType.I8;
                    }

                case OpcodeKind.Code26: {
                        return System.Runtime.InteropServices.UnmanagedType.IDispatch;
                    }

                case OpcodeKind.Code31: {
                        return System.Runtime.InteropServices.UnmanagedType.SysInt;
                    }

                case OpcodeKind.Code28: {
                        return System.Runtime.InteropServices.UnmanagedType.Interface;
                    }

                case OpcodeKind.Code25: {
                        return System.Runtime.InteropServices.UnmanagedType.IUnknown;
                    }

                case OpcodeKind.Code20: {
                        return System.Runtime.InteropServices.UnmanagedType.LPStr;
                    }

                case OpcodeKind.Code43: {
                        return System.Runtime.InteropServices.UnmanagedType.LPStruct;
                    }

                case OpcodeKind.Code22: {
                        return System.Runtime.InteropServices.UnmanagedType.LPTStr;
                    }

                case OpcodeKind.Code21: {
                        return System.Runtime.InteropServices.UnmanagedType.LPWStr;
                    }

                case OpcodeKind.Code33: {
                        return System.Runtime.InteropServices.UnmanagedType.Struct;
                    }

                case OpcodeKind.Code24: {
                        return System.Runtime.InteropServices.UnmanagedType.IUnknown;
                    }

                case OpcodeKind.Code16: {
                        return System.Runtime.InteropServices.UnmanagedType.IUnknown;
                    }

                case OpcodeKind.Code38: {
                        return System.Runtime.InteropServices.UnmanagedType.FunctionPtr;
                    }

                case OpcodeKind.Code11: {
                        return System.Runtime.InteropServices.UnmanagedType.R4;
                    }

                case OpcodeKind.Code12: {
                        return System.Runtime.InteropServices.UnmanagedType.R8;
                    }

                case OpcodeKind.Code27: {
                        return System.Runtime.InteropServices.UnmanagedType.Struct;
                    }

                case OpcodeKind.Code36: {
                        return System.Runtime.InteropServices.UnmanagedType.TBStr;
                    }

                case OpcodeKind.Code4: {
                        return System.Runtime.InteropServices.UnmanagedType.U1;
                    }

                case OpcodeKind.Code6: {
                        return System.Runtime.InteropServices.UnmanagedType.U2;
                    }

                case OpcodeKind.Code8: {
                        return System.Runtime.InteropServices.UnmanagedType.U4;
                    }

                case OpcodeKind.Code10: {
                        return System.Runtime.InteropServices.UnmanagedType.U8;
                    }

                case OpcodeKind.Code32: {
                        return System.Runtime.InteropServices.UnmanagedType.SysUInt;
                    }

                case OpcodeKind.Code14: {
                        return System.Runtime.InteropServices.UnmanagedType.AsAny;
                    }

                case OpcodeKind.Code37: {
                        return System.Runtime.InteropServices.UnmanagedType.VariantBool;
                    }

                case OpcodeKind.Code1: {
                        return System.Runtime.InteropServices.UnmanagedType.AsAny;
                    }
            }
            throw SingletonHolder14.Invoke("IType");
        }

        /// <summary>
        /// Reads a length-prefixed string from source. A first byte of 0xFF gives an empty string.
        /// Otherwise the saved start is restored, and a compressed length and that many bytes are
        /// decoded. The shared reader's position, taken through LongMarker.Call, is passed back to
        /// ValueHolder55.Call after a full read.
        /// </summary>
        internal string ReadMarshalString(ByteSource source) {
            long savedPosition = LongMarker.Call(this.reader);
            long start = LongMarker.Call(source);
            if ((source.ReadByte() == 0xFF)) {
                return string.Empty;
            }
            ValueHolder55.Call(source, start);
            int length = this.ReadCompressedUInt(source);
            string text = ValueHolder65.Call(DefaultHolder13.Invoke(), source.ReadBytes(length));
            ValueHolder55.Call(this.reader, savedPosition);
            return text;
        }

        /// <summary>
        /// Builds a MarshalAsAttribute for owner from the blob at offset; the arguments list is
        /// filled after the attribute is made. The first byte selects the layout of the rest.
        /// Trailing values are read only while LongMarker.Call on the source stays below
        /// InstanceHolder14.Call. A short blob therefore yields fewer named arguments instead of an
        /// error.
        /// </summary>
        private CustomAttribute ReadMarshalAttribute(int offset, object owner) {
            ByteSource source = new ByteSource(this.GetBlob(offset));
            AttributeArgumentList arguments = new AttributeArgumentList();
            CustomAttribute attribute = new CustomAttribute(global::MemberFlags.FindType(ErrorValue.Invoke(typeof(System.Runtime.InteropServices.MarshalAsAttribute).TypeHandle)), owner, arguments, true);
            OpcodeKind kind = ((OpcodeKind)(source.ReadByte()));
            switch (kind) {
                case OpcodeKind.Code23: {
                        arguments.Add(new AttributeArgument((object)System.Runtime.InteropServices.UnmanagedType.ByValTStr));
                        // ByValTStr may carry a SizeConst, and SafeArray below a SafeArraySubType.
                        // Each is read only when data remains.
                        if ((LongMarker.Call(source) >= InstanceHolder14.Call(source))) {
                            break;
                        }
                        int sizeConst = this.ReadCompressedUInt(source);
                        arguments.Add(new AttributeArgument("SizeConst", (object)sizeConst));
                        break;
                    }

                case OpcodeKind.Code29: {
                        arguments.Add(new AttributeArgument((object)System.Runtime.InteropServices.UnmanagedType.SafeArray));
                        if ((LongMarker.Call(source) >= InstanceHolder14.Call(source))) {
                            break;
                        }
                        System.Runtime.InteropServices.VarEnum subType = ((System.Runtime.InteropServices.VarEnum)(this.ReadCompressedUInt(source)));
                        arguments.Add(new AttributeArgument("SafeArraySubType", (object)subType));
                        break;
                    }

                // An element code of Code80 ends the entry without an ArraySubType. Up to three
                // compressed values follow, and the second is read and dropped. An exception while
                // reading them is caught, and the values read so far are kept. A SizeParamIndex or
                // SizeConst of 0 counts as absent and adds no argument.
                case OpcodeKind.Code42: {
                        OpcodeKind elementKind = ((OpcodeKind)(source.ReadByte()));
                        arguments.Add(new AttributeArgument((object)System.Runtime.InteropServices.UnmanagedType.LPArray));
                        if ((elementKind == OpcodeKind.Code80)) {
                            break;
                        }
                        arguments.Add(new AttributeArgument("ArraySubType", (object)this.ToUnmanagedType(elementKind)));
                        int sizeParamIndex = 0;
                        int sizeConst = 0;
                        try {
                            if ((InstanceHolder14.Call(source) > LongMarker.Call(source))) {
                                sizeParamIndex = this.ReadCompressedUInt(source);
                            }
                            if ((InstanceHolder14.Call(source) > LongMarker.Call(source))) {
                                this.ReadCompressedUInt(source);
                            }
                            if ((InstanceHolder14.Call(source) > LongMarker.Call(source))) {
                                sizeConst = this.ReadCompressedUInt(source);
                            }
                        }
                        catch (System.Exception) {
                        }
                        if ((sizeParamIndex != 0)) {
                            arguments.Add(new AttributeArgument("SizeParamIndex", (object)sizeParamIndex));
                        }
                        if ((sizeConst == 0)) {
                            break;
                        }
                        arguments.Add(new AttributeArgument("SizeConst", (object)sizeConst));
                        break;
                    }

                // SizeConst comes first, then an element code. A size of 0 adds no argument, and
                // Code80 or the end of data stops before ArraySubType.
                case OpcodeKind.Code30: {
                        arguments.Add(new AttributeArgument((object)System.Runtime.InteropServices.UnmanagedType.ByValArray));
                        if ((LongMarker.Call(source) >= InstanceHolder14.Call(source))) {
                            break;
                        }
                        int sizeConst = this.ReadCompressedUInt(source);
                        if ((sizeConst != 0)) {
                            arguments.Add(new AttributeArgument("SizeConst", (object)sizeConst));
                        }
                        if ((LongMarker.Call(source) >= InstanceHolder14.Call(source))) {
                            break;
                        }
                        OpcodeKind elementKind = ((OpcodeKind)(source.ReadByte()));
                        if ((elementKind == OpcodeKind.Code80)) {
                            break;
                        }
                        arguments.Add(new AttributeArgument("ArraySubType", (object)this.ToUnmanagedType(elementKind)));
                        break;
                    }

                // A custom marshaler holds up to four strings. When DefaultHolder08.Invoke accepts
                // a later string against string.Empty, ValueHolder38.Invoke combines it into
                // marshalType. In an accepted cookie, each position where HiddenMarker.Call gives
                // 0 becomes a backslash and 0, and the result is reported as MarshalType. Without
                // such a cookie, the collected text is reported under "[Uncompleted Custom
                // Marshaler]".
                case OpcodeKind.Code44: {
                        bool hasGuid = false;
                        arguments.Add(new AttributeArgument((object)System.Runtime.InteropServices.UnmanagedType.CustomMarshaler));
                        string marshalType = this.ReadMarshalString(source);
                        if (DefaultHolder08.Invoke(marshalType, string.Empty)) {
                            hasGuid = true;
                        }
                        if ((LongMarker.Call(source) < InstanceHolder14.Call(source))) {
                            if ((hasGuid == true)) {
                                string nativeType = this.ReadMarshalString(source);
                                if (DefaultHolder08.Invoke(nativeType, string.Empty)) {
                                    marshalType = ValueHolder38.Invoke(marshalType, nativeType);
                                }
                            }
                            if ((LongMarker.Call(source) < InstanceHolder14.Call(source))) {
                                string typeName = this.ReadMarshalString(source);
                                if (DefaultHolder08.Invoke(typeName, string.Empty)) {
                                    marshalType = ValueHolder38.Invoke(marshalType, typeName);
                                }
                                if ((LongMarker.Call(source) < InstanceHolder14.Call(source))) {
                                    string cookie = this.ReadMarshalString(source);
                                    if (DefaultHolder08.Invoke(cookie, string.Empty)) {
                                        System.Text.StringBuilder escaped = DefaultHolder21.Invoke();
                                        int length = ImportMarker.Call(cookie);
                                        for (int i = 0; (i < length); i++) {
                                            if ((HiddenMarker.Call(cookie, i) == 0)) {
                                                ValueHolder83.Call(escaped, "\\0");
                                            }
                                            else {
                                                SharedHolder24.Call(escaped, HiddenMarker.Call(cookie, i));
                                            }
                                        }
                                        marshalType = ValueHolder38.Invoke(marshalType, InstanceHolder13.Call(escaped));
                                        arguments.Add(new AttributeArgument("MarshalType", (object)marshalType));
                                        break;
                                    }
                                }
                            }
                        }
                        arguments.Add(new AttributeArgument("[Uncompleted Custom Marshaler]", (object)marshalType));
                        break;
                    }

                // Any other code is a plain native type passed through ToUnmanagedType, which
                // throws for codes it does not know.
                default: {
                        arguments.Add(new AttributeArgument((object)this.ToUnmanagedType(kind)));
                        break;
                    }
            }
            return attribute;
        }

        /// <summary>
        /// Builds field attributes from flags. A negative token after pointer mapping returns an
        /// empty list. With the Inherited bit, the first Aliases entry for the token becomes a
        /// MarshalAs attribute. A HideBySig bit adds NonSerialized.
        /// </summary>
        private System.Collections.ArrayList GetFieldAttributes(IDescriptor2 field) {
            System.Collections.ArrayList result = SingletonHolder22.Invoke();
            AttributeArgumentList arguments = new AttributeArgumentList();
            int token = field.Length();
            token = this.MapFromPointerToken(token);
            if ((token < 0)) {
                return result;
            }
            int row = this.GetRowIndex(token);
            ItemRecord entry = this.tables.Frames()[row];
            if ((((entry.Kind 
                        & ParamFlags.Inherited) 
                        == ParamFlags.Inherited))) {
                System.Collections.ArrayList marshals = InstanceHolder39.Call(this.tables.Aliases(), (object)token) as System.Collections.ArrayList;
                if ((marshals != null)) {
                    LevelRecord marshal = ((LevelRecord)(ValueHolder47.Call(marshals, 0)));
                    CustomAttribute attribute = this.ReadMarshalAttribute(marshal.Extra, field);
                    SharedHolder18.Call(result, attribute);
                }
            }
            // A parent type whose Kind has the Hidden bit, the same bit that GetCustomAttributes
            // reports as explicit layout, gives this field a FieldOffset attribute. The
            // attribute's value is the Stamp of the first Links row whose Level equals the token.
            int parentToken = field.Parent().Length();
            parentToken = this.MapFromPointerToken(parentToken);
            if ((parentToken > 0)) {
                row = this.GetRowIndex(parentToken);
                if ((((this.tables.Sections()[row].Kind 
                            & AccessFlags4.Hidden) 
                            == AccessFlags4.Hidden))) {
                    LevelStamp[] layouts = this.tables.Links();
                    int count = layouts.Length;
                    for (int i = 0; (i < count); i++) {
                        if ((layouts[i].Level == token)) {
                            arguments = new AttributeArgumentList();
                            arguments.Add(new AttributeArgument((object)layouts[i].Stamp));
                            SharedHolder18.Call(result, new CustomAttribute(global::MemberFlags.FindType(ErrorValue.Invoke(typeof(System.Runtime.InteropServices.FieldOffsetAttribute).TypeHandle)), ((object)(field)), arguments, true));
                            break;
                        }
                    }
                }
            }
            if ((((entry.Kind 
                        & ParamFlags.HideBySig) 
                        == ParamFlags.HideBySig))) {
                SharedHolder18.Call(result, new CustomAttribute(global::MemberFlags.FindType(ErrorValue.Invoke(typeof(System.NonSerializedAttribute).TypeHandle)), ((object)(field)), new AttributeArgumentList(), true));
            }
            return result;
        }

        /// <summary>
        /// Only rows inside the Runs table are examined. With the Reserved flag, the first Aliases
        /// entry for the token becomes a MarshalAs attribute. Negative or out-of-range tokens give
        /// an empty list.
        /// </summary>
        private System.Collections.ArrayList GetParameterAttributes(IMetaProperty parameter) {
            System.Collections.ArrayList result = SingletonHolder22.Invoke();
            int token = parameter.Token();
            token = this.MapFromPointerToken(token);
            if ((token < 0)) {
                return result;
            }
            int row = this.GetRowIndex(token);
            if ((row < this.tables.Runs().Length)) {
                if ((((this.tables.Runs()[row].Flags 
                            & TypeFlags.Reserved) 
                            == TypeFlags.Reserved))) {
                    System.Collections.ArrayList marshals = InstanceHolder39.Call(this.tables.Aliases(), (object)token) as System.Collections.ArrayList;
                    if ((marshals != null)) {
                        LevelRecord marshal = ((LevelRecord)(ValueHolder47.Call(marshals, 0)));
                        CustomAttribute attribute = this.ReadMarshalAttribute(marshal.Extra, parameter);
                        SharedHolder18.Call(result, attribute);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns only attributes built from row flags. Types are handled here, methods, fields
        /// and parameters by their helpers, and any other member gives an empty array. The type's
        /// token is used without pointer mapping.
        /// </summary>
        internal CustomAttribute[] GetCustomAttributes(object member) {
            System.Collections.ArrayList result = SingletonHolder22.Invoke();
            AttributeArgumentList arguments = new AttributeArgumentList();
            if ((member is IMetaType)) {
                int token = ((IMetaType)(member)).Length();
                int row = this.GetRowIndex(token);
                ExtendedRecord typeDef = this.tables.Sections()[row];
                // The Offline bit adds ComImport and the NotIndexed bit adds Serializable, both
                // with no arguments.
                if ((((typeDef.Kind 
                            & AccessFlags4.Offline) 
                            == AccessFlags4.Offline))) {
                    SharedHolder18.Call(result, new CustomAttribute(global::MemberFlags.FindType(ErrorValue.Invoke(typeof(System.Runtime.InteropServices.ComImportAttribute).TypeHandle)), member, new AttributeArgumentList(), true));
                }
                if ((((typeDef.Kind 
                            & AccessFlags4.NotIndexed) 
                            == AccessFlags4.NotIndexed))) {
                    SharedHolder18.Call(result, new CustomAttribute(global::MemberFlags.FindType(ErrorValue.Invoke(typeof(System.SerializableAttribute).TypeHandle)), member, new AttributeArgumentList(), true));
                }
                // Archive layout is reported as Sequential and Hidden as Explicit. CharSet comes
                // from the Combined bits: 0 gives Ansi, Virtual gives Unicode, and any other value
                // Auto. Pack and Size come from the first Spans row whose Base equals the token.
                // Other layouts add no StructLayoutAttribute.
                AccessFlags4 layout = typeDef.Kind 
                        & AccessFlags4.Extended;
                if ((layout == AccessFlags4.Archive) || (layout == AccessFlags4.Hidden)) {
                    arguments.Add(new AttributeArgument((object)(layout == AccessFlags4.Archive
                                                        ? System.Runtime.InteropServices.LayoutKind.Sequential
                                                        : System.Runtime.InteropServices.LayoutKind.Explicit)));
                    AccessFlags4 charSet = typeDef.Kind 
                            & AccessFlags4.Combined;
                    object value = System.Runtime.InteropServices.CharSet.Auto;
                    if ((charSet == 0)) {
                        value = System.Runtime.InteropServices.CharSet.Ansi;
                    }
                    else {
                        if ((charSet == AccessFlags4.Virtual)) {
                            value = System.Runtime.InteropServices.CharSet.Unicode;
                        }
                    }
                    arguments.Add(new AttributeArgument("CharSet", value));
                    EntryRecord[] classLayouts = this.tables.Spans();
                    int count = classLayouts.Length;
                    for (int i = 0; (i < count); i++) {
                        EntryRecord classLayout = classLayouts[i];
                        if ((classLayout.Base == token)) {
                            arguments.Add(new AttributeArgument("Pack", (object)classLayout.Code));
                            arguments.Add(new AttributeArgument("Size", (object)classLayout.Stamp));
                            break;
                        }
                    }
                    SharedHolder18.Call(result, new CustomAttribute(global::MemberFlags.FindType(ErrorValue.Invoke(typeof(System.Runtime.InteropServices.StructLayoutAttribute).TypeHandle)), member, arguments, true));
                }
            }
            else {
                if ((member is IDescriptor)) {
                    IDescriptor method = member as IDescriptor;
                    result = this.GetMethodAttributes(method);
                }
                else {
                    if ((member is IDescriptor2)) {
                        result = this.GetFieldAttributes(member as IDescriptor2);
                    }
                    else {
                        if ((member is IMetaProperty)) {
                            result = this.GetParameterAttributes(member as IMetaProperty);
                        }
                    }
                }
            }
            // The returned array is sized from SharedHolder33.Call on the list and filled by
            // ValueHolder71.Call from index 0.
            CustomAttribute[] attributes = new CustomAttribute[SharedHolder33.Call(result)];
            ValueHolder71.Call(result, attributes, 0);
            return attributes;
        }

        /// <summary>
        /// The resource's Token is an offset from the start of the CliHeader's resources directory.
        /// A length read with ReadInt32 comes before the data, and DefaultHolder23.Invoke receives
        /// exactly that many bytes, starting at index 0.
        /// </summary>
        internal System.IO.Stream GetResourceStream(SectionRecord resource) {
            uint offset = this.RvaToOffset(this.Strings().Resources().GetAddress());
            ValueHolder55.Call(this.reader, (int)(offset + resource.Token));
            int length = this.reader.ReadInt32();
            return DefaultHolder23.Invoke(this.reader.ReadBytes(length), 0, length);
        }

        /// <summary>
        /// Returns string.Empty for every provider and token. ResolveField and ResolveMethod pass
        /// this result to DefaultHolder08.Invoke before choosing a member name.
        /// </summary>
        private string GetOverrideName(IRecordProvider provider, int token) {
            return string.Empty;
        }

        /// <summary>
        /// Type codes that ReadTypeSig and ReadConstantValue read from signature and constant
        /// blobs. A code with no case throws in ReadTypeSig, and ReadConstantValue returns its raw
        /// bytes. The numbering skips 0x17 and 0x1A.
        /// </summary>
        internal enum ElementType {
            End = 0x0,
            Void = 0x1,
            Boolean = 0x2,
            Char = 0x3,
            I1 = 0x4,
            U1 = 0x5,
            I2 = 0x6,
            U2 = 0x7,
            I4 = 0x8,
            U4 = 0x9,
            I8 = 0xA,
            U8 = 0xB,
            R4 = 0xC,
            R8 = 0xD,
            String = 0xE,
            Ptr = 0xF,
            ByRef = 0x10,
            ValueType = 0x11,
            Class = 0x12,
            Var = 0x13,
            Array = 0x14,
            GenericInst = 0x15,
            TypedByRef = 0x16,
            IntPtr = 0x18,
            UIntPtr = 0x19,
            FnPtr = 0x1B,
            Object = 0x1C,
            SZArray = 0x1D,
            MVar = 0x1E,
            CModReqd = 0x1F,
            CModOpt = 0x20,
            Internal = 0x21,
            Module = 0x22,
            Pinned = 0x40,
            Sentinel = 0x41,
            Enum = 0x45,
            IntPtrSized = 0x46,
            Pointer = 0x47,
            Handle = 0x50,
            Attribute = 0x51,
            Structure = 0x53,
            Delegate = 0x54,
            Nullable = 0x55,
        }
    }
}
