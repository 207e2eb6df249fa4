using System;
using System.Collections;

namespace Metadata
{
    /// <summary>
    /// The #~ (or #-) stream of the metadata: row counts, heap index sizes and the rows of each
    /// table, read on first request. Joined from the twin's TableDecoder, in the names the reader
    /// uses; it reads the row columns for the row types (ValueReader).
    /// </summary>
    internal sealed class MetadataTables : ValueReader
    {
        /// <summary>
        /// The number of tag bits of a coded index that can point into n tables.
        /// </summary>
        private static readonly int[] tagBits = { 0, 1, 1, 2, 2, 3, 3, 3, 3, 4, 4, 4, 4, 4, 4, 4, 4, 5, 5, 5, 5, 5, 5 };

        private BufferedByteStream reader;
        private int stringIndexSize;
        private int guidIndexSize;
        private int blobIndexSize;
        private int[] rowCounts;
        private long[] tableOffsets;
        private int[] indexSizes;
        private ModuleRow[] getModulesRows;
        private TypeRefRow[] typeRefsRows;
        private NodeTableEntry[] typeDefsRows;
        private FieldPtrRow[] fieldPtrsRows;
        private FieldDefinition[] fieldsRows;
        private MethodPtrRow[] methodPtrsRows;
        private NodeDescriptor[] methodsRows;
        private NodeOffset[] paramsRows;
        private InterfaceImplRow[] getInterfaceImplRowsRows;
        private MemberRefRow[] memberRefsRows;
        private ConstantRow[] constantsRows;
        private ClassLayoutRow[] classLayoutsRows;
        private FieldLayoutRow[] fieldLayoutsRows;
        private EventMapRow[] eventMapsRows;
        private PropertyDefinition[] eventsRows;
        private PropertyMapRow[] propertyMapsRows;
        private PropertyRow[] propertiesRows;
        private ModuleRefRow[] moduleRefsRows;
        private TypeSpecRow[] typeSpecsRows;
        private ImplMapRow[] implMapsRows;
        private FieldRvaRow[] fieldRvasRows;
        private AssemblyHeader[] getAssemblyRowsRows;
        private ManifestRecord[] assemblyRefsRows;
        private MetadataRecord[] getFileRowsRows;
        private FileHeader[] getExportedTypeRowsRows;
        private SectionHeader[] getManifestResourceRowsRows;
        private NestedClassRow[] getNestedClassRowsRows;
        private Hashtable getCustomAttributeIndexIndex;
        private Hashtable fieldMarshalsIndex;
        private Hashtable getSemanticsIndex;
        private Hashtable genericParamsIndex;

        public MetadataTables(BufferedByteStream source)
        {
            rowCounts = new int[64];
            tableOffsets = new long[64];
            indexSizes = new int[128];
            reader = source;
            reader.ReadUInt32();
            reader.ReadUInt8();
            reader.ReadUInt8();
            byte heapSizes = reader.ReadUInt8();
            reader.ReadUInt8();
            ulong presentTables = reader.ReadUInt64();
            reader.ReadUInt64();
            stringIndexSize = ((heapSizes & 1) == 0) ? 2 : 4;
            guidIndexSize = ((heapSizes & 2) == 0) ? 2 : 4;
            blobIndexSize = ((heapSizes & 4) == 0) ? 2 : 4;
            for (int table = 0; table < 64; table++)
            {
                rowCounts[table] = ((presentTables >> table & 1ul) != 0ul) ? reader.ReadInt32() : 0;
                if (rowCounts[table] < 0)
                {
                    throw new BadImageFormatException();
                }
            }

            int s = stringIndexSize, g = guidIndexSize, b = blobIndexSize;
            int[] rowSizes = new int[] {
                2 + s + g + g + g,
                CodedIndexSize(68) + s + s,
                4 + s + s + CodedIndexSize(64) + TableIndexSize(4) + TableIndexSize(6),
                TableIndexSize(4),
                2 + s + b,
                TableIndexSize(6),
                8 + s + b + TableIndexSize(8),
                TableIndexSize(8),
                4 + s,
                TableIndexSize(2) + CodedIndexSize(64),
                CodedIndexSize(71) + s + b,
                2 + CodedIndexSize(65) + b,
                CodedIndexSize(81) + CodedIndexSize(66) + b,
                CodedIndexSize(69) + b,
                2 + CodedIndexSize(70) + b,
                6 + TableIndexSize(2),
                4 + TableIndexSize(4),
                b,
                TableIndexSize(2) + TableIndexSize(20),
                TableIndexSize(20),
                2 + s + CodedIndexSize(64),
                TableIndexSize(2) + TableIndexSize(23),
                TableIndexSize(23),
                2 + s + b,
                2 + TableIndexSize(6) + CodedIndexSize(67),
                TableIndexSize(2) + CodedIndexSize(72) + CodedIndexSize(72),
                s,
                b,
                2 + CodedIndexSize(73) + s + TableIndexSize(26),
                4 + TableIndexSize(4),
                8,
                4,
                16 + b + s + s,
                4,
                12,
                12 + b + s + s + b,
                4 + TableIndexSize(35),
                12 + TableIndexSize(35),
                4 + s + b,
                8 + s + s + CodedIndexSize(80),
                8 + s + CodedIndexSize(80),
                TableIndexSize(2) + TableIndexSize(2),
                4 + CodedIndexSize(82) + s,
                CodedIndexSize(72) + b,
                TableIndexSize(42) + CodedIndexSize(64)
            };

            long offset = reader.Position;
            for (int table = 0; table < rowSizes.Length; table++)
            {
                tableOffsets[table] = offset;
                offset += (long)rowCounts[table] * rowSizes[table];
            }
        }

        public ModuleRow[] GetModules()
        {
            if (getModulesRows == null)
            {
                int count = SeekToTable(0);
                getModulesRows = new ModuleRow[count];
                for (int i = 0; i < count; i++)
                {
                    getModulesRows[i] = new ModuleRow(this);
                }
            }
            return getModulesRows;
        }

        public TypeRefRow[] TypeRefs()
        {
            if (typeRefsRows == null)
            {
                int count = SeekToTable(1);
                typeRefsRows = new TypeRefRow[count];
                for (int i = 0; i < count; i++)
                {
                    typeRefsRows[i] = new TypeRefRow(this);
                }
            }
            return typeRefsRows;
        }

        public NodeTableEntry[] TypeDefs()
        {
            if (typeDefsRows == null)
            {
                int count = SeekToTable(2);
                typeDefsRows = new NodeTableEntry[count];
                for (int i = 0; i < count; i++)
                {
                    typeDefsRows[i] = new NodeTableEntry(this);
                }
            }
            return typeDefsRows;
        }

        public FieldPtrRow[] FieldPtrs()
        {
            if (fieldPtrsRows == null)
            {
                int count = SeekToTable(3);
                fieldPtrsRows = new FieldPtrRow[count];
                for (int i = 0; i < count; i++)
                {
                    fieldPtrsRows[i] = new FieldPtrRow(this);
                }
            }
            return fieldPtrsRows;
        }

        public FieldDefinition[] Fields()
        {
            if (fieldsRows == null)
            {
                int count = SeekToTable(4);
                fieldsRows = new FieldDefinition[count];
                for (int i = 0; i < count; i++)
                {
                    fieldsRows[i] = new FieldDefinition(this);
                }
            }
            return fieldsRows;
        }

        public MethodPtrRow[] MethodPtrs()
        {
            if (methodPtrsRows == null)
            {
                int count = SeekToTable(5);
                methodPtrsRows = new MethodPtrRow[count];
                for (int i = 0; i < count; i++)
                {
                    methodPtrsRows[i] = new MethodPtrRow(this);
                }
            }
            return methodPtrsRows;
        }

        public NodeDescriptor[] Methods()
        {
            if (methodsRows == null)
            {
                int count = SeekToTable(6);
                methodsRows = new NodeDescriptor[count];
                for (int i = 0; i < count; i++)
                {
                    methodsRows[i] = new NodeDescriptor(this);
                }
            }
            return methodsRows;
        }

        public NodeOffset[] Params()
        {
            if (paramsRows == null)
            {
                int count = SeekToTable(8);
                paramsRows = new NodeOffset[count];
                for (int i = 0; i < count; i++)
                {
                    paramsRows[i] = new NodeOffset(this);
                }
            }
            return paramsRows;
        }

        public InterfaceImplRow[] GetInterfaceImplRows()
        {
            if (getInterfaceImplRowsRows == null)
            {
                int count = SeekToTable(9);
                getInterfaceImplRowsRows = new InterfaceImplRow[count];
                for (int i = 0; i < count; i++)
                {
                    getInterfaceImplRowsRows[i] = new InterfaceImplRow(this);
                }
            }
            return getInterfaceImplRowsRows;
        }

        public MemberRefRow[] MemberRefs()
        {
            if (memberRefsRows == null)
            {
                int count = SeekToTable(10);
                memberRefsRows = new MemberRefRow[count];
                for (int i = 0; i < count; i++)
                {
                    memberRefsRows[i] = new MemberRefRow(this);
                }
            }
            return memberRefsRows;
        }

        public ConstantRow[] Constants()
        {
            if (constantsRows == null)
            {
                int count = SeekToTable(11);
                constantsRows = new ConstantRow[count];
                for (int i = 0; i < count; i++)
                {
                    constantsRows[i] = new ConstantRow(this);
                }
            }
            return constantsRows;
        }

        public ClassLayoutRow[] ClassLayouts()
        {
            if (classLayoutsRows == null)
            {
                int count = SeekToTable(15);
                classLayoutsRows = new ClassLayoutRow[count];
                for (int i = 0; i < count; i++)
                {
                    classLayoutsRows[i] = new ClassLayoutRow(this);
                }
            }
            return classLayoutsRows;
        }

        public FieldLayoutRow[] FieldLayouts()
        {
            if (fieldLayoutsRows == null)
            {
                int count = SeekToTable(16);
                fieldLayoutsRows = new FieldLayoutRow[count];
                for (int i = 0; i < count; i++)
                {
                    fieldLayoutsRows[i] = new FieldLayoutRow(this);
                }
            }
            return fieldLayoutsRows;
        }

        public EventMapRow[] EventMaps()
        {
            if (eventMapsRows == null)
            {
                int count = SeekToTable(18);
                eventMapsRows = new EventMapRow[count];
                for (int i = 0; i < count; i++)
                {
                    eventMapsRows[i] = new EventMapRow(this);
                }
            }
            return eventMapsRows;
        }

        public PropertyDefinition[] Events()
        {
            if (eventsRows == null)
            {
                int count = SeekToTable(20);
                eventsRows = new PropertyDefinition[count];
                for (int i = 0; i < count; i++)
                {
                    eventsRows[i] = new PropertyDefinition(this);
                }
            }
            return eventsRows;
        }

        public PropertyMapRow[] PropertyMaps()
        {
            if (propertyMapsRows == null)
            {
                int count = SeekToTable(21);
                propertyMapsRows = new PropertyMapRow[count];
                for (int i = 0; i < count; i++)
                {
                    propertyMapsRows[i] = new PropertyMapRow(this);
                }
            }
            return propertyMapsRows;
        }

        public PropertyRow[] Properties()
        {
            if (propertiesRows == null)
            {
                int count = SeekToTable(23);
                propertiesRows = new PropertyRow[count];
                for (int i = 0; i < count; i++)
                {
                    propertiesRows[i] = new PropertyRow(this);
                }
            }
            return propertiesRows;
        }

        public ModuleRefRow[] ModuleRefs()
        {
            if (moduleRefsRows == null)
            {
                int count = SeekToTable(26);
                moduleRefsRows = new ModuleRefRow[count];
                for (int i = 0; i < count; i++)
                {
                    moduleRefsRows[i] = new ModuleRefRow(this);
                }
            }
            return moduleRefsRows;
        }

        public TypeSpecRow[] TypeSpecs()
        {
            if (typeSpecsRows == null)
            {
                int count = SeekToTable(27);
                typeSpecsRows = new TypeSpecRow[count];
                for (int i = 0; i < count; i++)
                {
                    typeSpecsRows[i] = new TypeSpecRow(this);
                }
            }
            return typeSpecsRows;
        }

        public ImplMapRow[] ImplMaps()
        {
            if (implMapsRows == null)
            {
                int count = SeekToTable(28);
                implMapsRows = new ImplMapRow[count];
                for (int i = 0; i < count; i++)
                {
                    implMapsRows[i] = new ImplMapRow(this);
                }
            }
            return implMapsRows;
        }

        public FieldRvaRow[] FieldRvas()
        {
            if (fieldRvasRows == null)
            {
                int count = SeekToTable(29);
                fieldRvasRows = new FieldRvaRow[count];
                for (int i = 0; i < count; i++)
                {
                    fieldRvasRows[i] = new FieldRvaRow(this);
                }
            }
            return fieldRvasRows;
        }

        public AssemblyHeader[] GetAssemblyRows()
        {
            if (getAssemblyRowsRows == null)
            {
                int count = SeekToTable(32);
                getAssemblyRowsRows = new AssemblyHeader[count];
                for (int i = 0; i < count; i++)
                {
                    getAssemblyRowsRows[i] = new AssemblyHeader(this);
                }
            }
            return getAssemblyRowsRows;
        }

        public ManifestRecord[] AssemblyRefs()
        {
            if (assemblyRefsRows == null)
            {
                int count = SeekToTable(35);
                assemblyRefsRows = new ManifestRecord[count];
                for (int i = 0; i < count; i++)
                {
                    assemblyRefsRows[i] = new ManifestRecord(this);
                }
            }
            return assemblyRefsRows;
        }

        public MetadataRecord[] GetFileRows()
        {
            if (getFileRowsRows == null)
            {
                int count = SeekToTable(38);
                getFileRowsRows = new MetadataRecord[count];
                for (int i = 0; i < count; i++)
                {
                    getFileRowsRows[i] = new MetadataRecord(this);
                }
            }
            return getFileRowsRows;
        }

        public FileHeader[] GetExportedTypeRows()
        {
            if (getExportedTypeRowsRows == null)
            {
                int count = SeekToTable(39);
                getExportedTypeRowsRows = new FileHeader[count];
                for (int i = 0; i < count; i++)
                {
                    getExportedTypeRowsRows[i] = new FileHeader(this);
                }
            }
            return getExportedTypeRowsRows;
        }

        public SectionHeader[] GetManifestResourceRows()
        {
            if (getManifestResourceRowsRows == null)
            {
                int count = SeekToTable(40);
                getManifestResourceRowsRows = new SectionHeader[count];
                for (int i = 0; i < count; i++)
                {
                    getManifestResourceRowsRows[i] = new SectionHeader(this);
                }
            }
            return getManifestResourceRowsRows;
        }

        public NestedClassRow[] GetNestedClassRows()
        {
            if (getNestedClassRowsRows == null)
            {
                int count = SeekToTable(41);
                getNestedClassRowsRows = new NestedClassRow[count];
                for (int i = 0; i < count; i++)
                {
                    getNestedClassRowsRows[i] = new NestedClassRow(this);
                }
            }
            return getNestedClassRowsRows;
        }

        /// <summary>
        /// The ChildRecord rows grouped by Parent: each key holds an ArrayList of its rows in table order.
        /// </summary>
        public Hashtable GetCustomAttributeIndex()
        {
            if (getCustomAttributeIndexIndex == null)
            {
                int count = SeekToTable(12);
                getCustomAttributeIndexIndex = new Hashtable(count);
                for (int i = 0; i < count; i++)
                {
                    ChildRecord record = new ChildRecord(this);
                    ArrayList list = (ArrayList)getCustomAttributeIndexIndex[record.Parent];
                    if (list == null)
                    {
                        list = new ArrayList();
                        getCustomAttributeIndexIndex[record.Parent] = list;
                    }
                    list.Add(record);
                }
            }
            return getCustomAttributeIndexIndex;
        }

        /// <summary>
        /// The FieldMarshalRow rows grouped by Parent: each key holds an ArrayList of its rows in table order.
        /// </summary>
        public Hashtable FieldMarshals()
        {
            if (fieldMarshalsIndex == null)
            {
                int count = SeekToTable(13);
                fieldMarshalsIndex = new Hashtable(count);
                for (int i = 0; i < count; i++)
                {
                    FieldMarshalRow record = new FieldMarshalRow(this);
                    ArrayList list = (ArrayList)fieldMarshalsIndex[record.Parent];
                    if (list == null)
                    {
                        list = new ArrayList();
                        fieldMarshalsIndex[record.Parent] = list;
                    }
                    list.Add(record);
                }
            }
            return fieldMarshalsIndex;
        }

        /// <summary>
        /// The SemanticEntry rows grouped by Association: each key holds an ArrayList of its rows in table order.
        /// </summary>
        public Hashtable GetSemantics()
        {
            if (getSemanticsIndex == null)
            {
                int count = SeekToTable(24);
                getSemanticsIndex = new Hashtable(count);
                for (int i = 0; i < count; i++)
                {
                    SemanticEntry record = new SemanticEntry(this);
                    ArrayList list = (ArrayList)getSemanticsIndex[record.Association];
                    if (list == null)
                    {
                        list = new ArrayList();
                        getSemanticsIndex[record.Association] = list;
                    }
                    list.Add(record);
                }
            }
            return getSemanticsIndex;
        }

        /// <summary>
        /// The VersionRecord rows grouped by Index: each key holds an ArrayList of its rows in table order.
        /// </summary>
        public Hashtable GenericParams()
        {
            if (genericParamsIndex == null)
            {
                int count = SeekToTable(42);
                genericParamsIndex = new Hashtable(count);
                for (int i = 0; i < count; i++)
                {
                    VersionRecord record = new VersionRecord(this);
                    ArrayList list = (ArrayList)genericParamsIndex[record.Index];
                    if (list == null)
                    {
                        list = new ArrayList();
                        genericParamsIndex[record.Index] = list;
                    }
                    list.Add(record);
                }
            }
            return genericParamsIndex;
        }

        private int SeekToTable(int table)
        {
            reader.Position = tableOffsets[table];
            return rowCounts[table];
        }

        private int TableIndexSize(int table)
        {
            if (table >= 64)
            {
                throw new MetadataException("ERROR0037");
            }
            int size = indexSizes[table];
            if (size == 0)
            {
                size = (rowCounts[table] <= 65535) ? 2 : 4;
                indexSizes[table] = size;
            }
            return size;
        }

        private int CodedIndexSize(int kind)
        {
            if ((kind < 64) || (kind >= 97))
            {
                throw new MetadataException("ERROR0038");
            }
            int size = indexSizes[kind];
            if (size == 0)
            {
                int[] tables = TableSelector.SelectTable(kind);
                int maxRows = 0;
                foreach (int table in tables)
                {
                    if (table != 112)
                    {
                        maxRows = (maxRows > rowCounts[table]) ? maxRows : rowCounts[table];
                    }
                }
                maxRows <<= tagBits[tables.Length];
                size = (maxRows <= 65535) ? 2 : 4;
                indexSizes[kind] = size;
            }
            return size;
        }

        public ushort ReadUInt16()
        {
            return reader.ReadUInt16();
        }

        public uint ReadUInt32()
        {
            return reader.ReadUInt32();
        }

        /// <summary>
        /// A #Strings heap index.
        /// </summary>
        public int ReadInt32()
        {
            return stringIndexSize != 4 ? reader.ReadUInt16() : reader.ReadInt32();
        }

        public int ReadGuidIndex()
        {
            return guidIndexSize != 4 ? reader.ReadUInt16() : reader.ReadInt32();
        }

        /// <summary>
        /// A #Blob heap index.
        /// </summary>
        public int ReadHeapIndex()
        {
            return blobIndexSize != 4 ? reader.ReadUInt16() : reader.ReadInt32();
        }

        /// <summary>
        /// A row index into the table, returned as a token (table in the high byte).
        /// </summary>
        public int ReadTableIndex(int table)
        {
            int row = (rowCounts[table] > 65535) ? reader.ReadInt32() : reader.ReadUInt16();
            return table << 24 | row;
        }

        /// <summary>
        /// A coded index of the kind (TableSelector), returned as a token; 0 stays 0.
        /// </summary>
        public int ReadCodedIndex(int kind)
        {
            int value = (CodedIndexSize(kind) == 4) ? reader.ReadInt32() : reader.ReadUInt16();
            if (value == 0)
            {
                return 0;
            }
            int[] tables = TableSelector.SelectTable(kind);
            int bits = tagBits[tables.Length];
            int tag = value & ~(-1 << bits);
            int row = value >> bits;
            if (tag >= tables.Length)
            {
                throw new BadImageFormatException();
            }
            return tables[tag] << 24 | row;
        }
    }
}
