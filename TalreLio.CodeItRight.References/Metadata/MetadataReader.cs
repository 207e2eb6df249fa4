/*
 * Reads the metadata of a managed executable image from a BufferedByteStream and turns metadata
 * tokens into the program's type, member and attribute objects. Load must run first: it walks the
 * PE headers and section table, finds the CLI header and metadata root, parses the tables stream,
 * records the string, user-string, blob and GUID heap headers, and then builds the
 * AssemblyResources module. Later calls resolve tokens through ResolveToken, ResolveTypeDefOrRef
 * and ResolveMemberRefParent, decode signature blobs with ReadTypeSignature, and rebuild
 * flag-based attributes such as DllImport, StructLayout and MarshalAs through
 * GetCustomAttributesFor. Heap, blob and resource reads all reposition the one shared buffer.
 * Resolved rows are kept in per-table caches indexed by zero-based row.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Text;

namespace Metadata
{
	internal sealed class MetadataReader
	{
		/// <summary>
		/// Passed to RuntimeTypeInfo when a Var signature element is decoded; the GenericInst case
		/// compares each argument's Caption with this value to decide which arguments to replace
		/// with the generic type's declared ones.
		/// </summary>
		internal const string ZeroBoundMarker = "`$+0";

		/// <summary>
		/// Passed to RuntimeTypeInfo when an MVar signature element is decoded; unlike
		/// ZeroBoundMarker, nothing in this class compares against it.
		/// </summary>
		internal const string OneBoundMarker = "`$+1";

		/// <summary>
		/// The whole image. Load, ReadString, GetBlob, GetStandAloneSignature and GetResourceStream
		/// each set its Position before reading, so a caller cannot rely on the position staying
		/// put across calls into this reader.
		/// </summary>
		private BufferedByteStream buffer;

		private string fileName;

		/// <summary>
		/// File offset of the PE signature, read by Load from byte 60 of the image.
		/// </summary>
		private uint peHeaderOffset;

		private Container peHeaders;

		/// <summary>
		/// Section headers read by Load. RvaToOffset scans them, so no address can be mapped until
		/// Load has filled this array.
		/// </summary>
		private NamedHeader[] sections;

		private CliHeader cliHeader;

		/// <summary>
		/// Metadata root read at metadataOffset; its Entries list the stream headers that Load
		/// sorts into the heap fields.
		/// </summary>
		private HeaderBlock metadataRoot;

		private MetadataTables tables;

		/// <summary>
		/// True when the tables stream is named "#-". Only then do MapToPointerIndex and
		/// MapFromPointerIndex translate field and method tokens through the pointer tables.
		/// </summary>
		private bool uncompressedTables;

		/// <summary>
		/// Heap stream headers. First is the heap's start relative to metadataOffset and Length is
		/// its size, which ReadString and GetBlob use as the bound for an index. Each stays null
		/// when the image has no such stream.
		/// </summary>
		private StringRecord stringsHeap;

		private StringRecord userStringsHeap;

		private StringRecord blobHeap;

		private StringRecord guidHeap;

		private AttributeKinds attributeKinds;

		/// <summary>
		/// Built at the end of Load with this reader; Module returns it and Sections forwards to
		/// it.
		/// </summary>
		private AssemblyResources module;

		/// <summary>
		/// File offset of the metadata root; heap offsets and the tables stream offset are added to
		/// it to get file positions.
		/// </summary>
		private uint metadataOffset;

		/// <summary>
		/// Set from the module's resolver in Load and replaceable through the Assembly setter; name
		/// lookups, ResolveLocalType and ResolveModuleRef go through it.
		/// </summary>
		private ResourceDirectory assembly;

		/// <summary>
		/// This and the following caches are allocated on first use with one slot per row of their
		/// table and indexed by zero-based row. A null slot means not resolved yet, so a lookup
		/// that produced null is done again on the next call.
		/// </summary>
		private ITypeInfo[] typeRefCache;

		private ITypeInfo[] typeSpecCache;

		private IArchiveNode[] assemblyRefCache;

		private IPropertySource[] eventCache;

		private ICustomAttributes[] propertyCache;

		private IFieldSource[] fieldCache;

		private INodeFlags[] methodCache;

		/// <summary>
		/// Only stores the buffer and file name; nothing is parsed until Load runs, so the members
		/// that read fields set by Load depend on it having succeeded.
		/// </summary>
		public MetadataReader(BufferedByteStream buffer, string fileName)
		{
			this.buffer = buffer;
			this.fileName = fileName;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public AssemblyResources Module()
		{
			return this.module;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public BufferedByteStream Buffer()
		{
			return this.buffer;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public ITypeInfo[] Sections()
		{
			// Load(true) calls this same method eagerly; called before Load it throws, because
			// module is still null.
			return this.module.GetChildren();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public CliHeader Header()
		{
			return this.cliHeader;
		}

		[System.Runtime.CompilerServices.SpecialName]
		internal MetadataTables Tables()
		{
			return this.tables;
		}

		[System.Runtime.CompilerServices.SpecialName]
		internal ResourceDirectory Assembly()
		{
			return this.assembly;
		}

		[System.Runtime.CompilerServices.SpecialName]
		internal void Assembly(ResourceDirectory value)
		{
			this.assembly = value;
		}

		/// <summary>
		/// Full load: the same as Load(true), which also asks the module for its children at once.
		/// </summary>
		public int Load()
		{
			return this.Load(true);
		}

		/// <summary>
		/// Parses the image headers in file order and returns 0 on success or a code for the first
		/// problem found: 1 a wrong signature at the PE offset, 2 an unexpected Value21, 3 a CLI
		/// header or metadata address outside every section, 4 a wrong metadata root signature, 5
		/// to 9 a second tables, strings, user-string, GUID or blob stream, and 10 an unrecognised
		/// stream name. A failure leaves the fields set before it in place and the later ones null.
		/// </summary>
		public int Load(bool full)
		{
			// Byte 60 holds the 32-bit offset of the PE signature, and every later header is found
			// relative to it.
			this.buffer.Position = 60L;
			this.peHeaderOffset = this.buffer.ReadUInt32();
			this.buffer.Position = (long)((ulong)this.peHeaderOffset);
			// Only the expected signature value lets parsing continue; anything else returns 1
			// before any header object is built.
			if (this.buffer.ReadUInt32() != 17744u)
			{
				return 1;
			}
			this.peHeaders = new Container(this.buffer);
			if (this.peHeaders.Extended.Value21 != 16u)
			{
				return 2;
			}
			FileHeader2 fileHeader = this.peHeaders.Header;
			// Section headers begin at End plus Count of the file header. They must be read before
			// the first RvaToOffset call below, since that method searches this array.
			this.buffer.Position = (long)((ulong)(fileHeader.End + fileHeader.Count));
			int num = fileHeader.Revision;
			this.sections = new NamedHeader[num];
			for (int i = 0; i < num; i++)
			{
				this.sections[i] = new NamedHeader(this.buffer);
			}
			// Directory entry 14 gives the CLI header's address. RvaToOffset returns 0 when no
			// section contains it, which Load treats as failure code 3.
			uint cliHeaderOffset = this.RvaToOffset(this.peHeaders.Entries[14].VirtualAddress());
			if (cliHeaderOffset == 0u)
			{
				return 3;
			}
			this.buffer.Position = (long)((ulong)cliHeaderOffset);
			this.cliHeader = new CliHeader(this.buffer);
			// The metadata root is located the same way, from the address the CLI header stores
			// for it.
			this.metadataOffset = this.RvaToOffset(this.cliHeader.Metadata().VirtualAddress());
			if (this.metadataOffset == 0u)
			{
				return 3;
			}
			this.buffer.Position = (long)((ulong)this.metadataOffset);
			this.metadataRoot = new HeaderBlock(this.buffer);
			if (this.metadataRoot.FileSize != 1112167234u)
			{
				return 4;
			}
			// Stream names are matched exactly. A null name is skipped, a repeated known name
			// returns 5 to 9, and any other name aborts with 10, even if the streams read so far
			// were valid.
			num = this.metadataRoot.Entries.Length;
			for (int j = 0; j < num; j++)
			{
				StringRecord streamHeader = this.metadataRoot.Entries[j];
				string streamName = streamHeader.Name;
				if (streamName != null)
				{
					if (string.Equals(streamName, "#-") || string.Equals(streamName, "#~"))
					{
						if (this.tables != null)
						{
							return 5;
						}
						// Only the tables stream is parsed here, at its start plus metadataOffset;
						// the heaps are just remembered and are read on demand by ReadString and
						// GetBlob.
						this.buffer.Position = streamHeader.First + this.metadataOffset;
						this.tables = new MetadataTables(this.buffer);
						this.uncompressedTables = string.Equals(streamHeader.Name, "#-");
					}
					else if (string.Equals(streamName, "#Strings"))
					{
						if (this.stringsHeap != null)
						{
							return 6;
						}
						this.stringsHeap = streamHeader;
					}
					else if (string.Equals(streamName, "#US"))
					{
						if (this.userStringsHeap != null)
						{
							return 7;
						}
						this.userStringsHeap = streamHeader;
					}
					else if (string.Equals(streamName, "#GUID"))
					{
						if (this.guidHeap != null)
						{
							return 8;
						}
						this.guidHeap = streamHeader;
					}
					else if (string.Equals(streamName, "#Blob"))
					{
						if (this.blobHeap != null)
						{
							return 9;
						}
						this.blobHeap = streamHeader;
					}
					else
					{
						return 10;
					}
				}
			}
			this.attributeKinds = new StandardAttributeKinds();
			// The module is given this reader only after all streams are recorded. With full set,
			// GetChildren is also called, so the children are produced during Load.
			this.module = new AssemblyResources(this.fileName, this);
			this.assembly = this.module.GetResolver();
			if (full)
			{
				this.module.GetChildren();
			}
			return 0;
		}

		/// <summary>
		/// Maps a relative virtual address to a file offset using the first section whose range
		/// from Number2 up to Number2 + Number3 (end excluded) contains it, adding the distance
		/// into that section to Number4. Example: Number2 = 0x2000, Number3 = 0x1000, Number4 =
		/// 0x400 and off = 0x2050 give 0x450. An address outside every section returns 0, which
		/// Load takes as not found.
		/// </summary>
		public uint RvaToOffset(uint off)
		{
			int num = this.sections.Length;
			for (int i = 0; i < num; i++)
			{
				NamedHeader section = this.sections[i];
				if (section.Number2 <= off && section.Number2 + section.Number3 > off)
				{
					return section.Number4 + (off - section.Number2);
				}
			}
			return 0u;
		}

		/// <summary>
		/// Reads a string-heap entry. index is a byte offset into the heap, so 0 reads from the
		/// heap's first byte. Throws when the heap is missing or the index is at or past the heap's
		/// Length.
		/// </summary>
		public string ReadString(int index)
		{
			if (this.stringsHeap == null)
			{
				throw new MetadataException("ERROR0006");
			}
			if (index >= (long)((ulong)this.stringsHeap.Length))
			{
				throw new MetadataException("ERROR0007");
			}
			this.buffer.Position = this.metadataOffset + this.stringsHeap.First + index;
			return this.buffer.ReadModifiedUtf8String();
		}

		internal ITypeInfo[] GetGenericParameters(int token, string classAssemblyName, RuntimeTypeInfo declaringType)
		{
			// Convenience overload with no parent group and index 0.
			return this.GetGenericParameters(token, classAssemblyName, declaringType, (IArchiveGroup)null, 0);
		}

		/// <summary>
		/// Looks up the generic parameter rows for token in the GenericParams hashtable and builds
		/// one RuntimeTypeInfo per row. Each result is stored at the slot given by the row's Major
		/// value rather than by list order, so rows may come in any order but Major must be below
		/// the row count. A token with no rows gives an empty array.
		/// </summary>
		internal ITypeInfo[] GetGenericParameters(int token, string classAssemblyName, RuntimeTypeInfo declaringType, IArchiveGroup parent, int index)
		{
			int num = 0;
			System.Collections.ArrayList parameters = (System.Collections.ArrayList)this.tables.GenericParams()[(object)token];
			if (parameters != null && (num = parameters.Count) > 0)
			{
				ITypeInfo[] array = new ITypeInfo[num];
				for (int i = 0; i < num; i++)
				{
					VersionRecord record = (VersionRecord)parameters[i];
					string text = this.ReadString(record.Offset);
					array[(int)record.Major] = new RuntimeTypeInfo(classAssemblyName, text, (uint)record.Minor, (int)record.Major, declaringType, parent, index);
				}
				return array;
			}
			return new ITypeInfo[0];
		}

		/// <summary>
		/// Takes the low 24 bits of a token as a one-based row number and returns it zero-based:
		/// 0x02000005 gives 4, and a token whose row is 0 gives -1.
		/// </summary>
		internal int GetRowIndex(int coded_index)
		{
			return (coded_index & 16777215) - 1;
		}

		/// <summary>
		/// Inverse of GetRowIndex: the table id goes in the top byte and one is added to the
		/// zero-based row, since + binds tighter than |. MakeToken(2, 4) gives 0x02000005.
		/// </summary>
		internal int MakeToken(int type, int rid)
		{
			return (type & 255) << 24 | rid + 1;
		}

		/// <summary>
		/// Returns the top byte of a token as the table id, for example 1 for 0x01000003.
		/// </summary>
		internal int GetTableId(int coded_index)
		{
			return coded_index >> 24;
		}

		/// <summary>
		/// Decodes the compressed unsigned integer used for signature elements and blob lengths. A
		/// first byte below 0x80 is the value itself; 10 in its top two bits means two bytes
		/// carrying 14 value bits; any other top pattern takes four bytes carrying 30 value bits.
		/// Examples: 0x03 gives 3, 0x81 0x02 gives 258, and 0xC0 0x00 0x40 0x00 gives 16384.
		/// </summary>
		internal int ReadCompressedUInt(BufferedByteStream br)
		{
			int num = (int)br.ReadUInt8();
			if ((num & 128) == 0)
			{
				return num;
			}
			if ((num & 192) == 128)
			{
				return (num & 63) << 8 | (int)br.ReadUInt8();
			}
			return (num & 63) << 24 | (int)br.ReadUInt8() << 16 | (int)br.ReadUInt8() << 8 | (int)br.ReadUInt8();
		}

		/// <summary>
		/// Reads a blob-heap entry: index is a byte offset into the heap, where a compressed length
		/// comes before the bytes. Throws when the heap is missing, when the index is at or past
		/// the heap's Length, or when the length exceeds what remains of the whole buffer.
		/// </summary>
		public byte[] GetBlob(int index)
		{
			if (this.blobHeap == null)
			{
				throw new MetadataException("ERROR0008");
			}
			if (index >= (long)((ulong)this.blobHeap.Length))
			{
				throw new MetadataException("ERROR0009");
			}
			this.buffer.Position = this.metadataOffset + this.blobHeap.First + index;
			int count = this.ReadCompressedUInt(this.buffer);
			this.EnsureAvailable(this.buffer, count, "ERROR0009");
			return this.buffer.ReadBytes(count);
		}

		/// <summary>
		/// Rejects a count that is negative or larger than the bytes left after the current
		/// position. Callers use it before ReadBytes and before allocating arrays whose items each
		/// take at least one byte, so an oversized count fails before any array is allocated for
		/// it.
		/// </summary>
		private void EnsureAvailable(BufferedByteStream br, int count, string error)
		{
			if (count < 0 || count > br.Length - br.Position)
			{
				throw new MetadataException(error);
			}
		}

		/// <summary>
		/// Scans the Constant table for the first row whose Owner equals index and decodes its blob
		/// by the row's Kind. Primitive kinds read one value from the start of the blob, Class
		/// gives null, String goes through StringDecoder with ConstantEncoding, and any other kind
		/// returns the raw bytes. No matching row also gives null, so a null result does not tell a
		/// null constant from a missing one.
		/// </summary>
		internal object GetConstant(int index)
		{
			ConstantRow[] array = this.Tables().Constants();
			int num = array.Length;
			for (int i = 0; i < num; i++)
			{
				if (array[i].Owner == index)
				{
					byte[] array2 = this.GetBlob(array[i].Blob);
					BufferedByteStream reader = new BufferedByteStream(array2);
					switch ((ElementType)array[i].Kind)
					{
					case ElementType.Boolean:
						return reader.ReadBoolean();
					case ElementType.Char:
						return reader.ReadChar();
					case ElementType.I1:
						return reader.ReadSByte();
					case ElementType.U1:
						return reader.ReadUInt8();
					case ElementType.I2:
						return reader.ReadInt16();
					case ElementType.U2:
						return reader.ReadUInt16();
					case ElementType.I4:
						return reader.ReadInt32();
					case ElementType.U4:
						return reader.ReadUInt32();
					case ElementType.I8:
						return reader.ReadInt64();
					case ElementType.U8:
						return reader.ReadUInt64();
					case ElementType.R4:
						return reader.ReadSingle();
					case ElementType.R8:
						return reader.ReadDouble();
					case ElementType.Class:
						return null;
					case ElementType.String:
						return StringDecoder.Invoke(ConstantEncoding.Call(), array2);
					}
					return array2;
				}
			}
			return null;
		}

		/// <summary>
		/// Finds the FieldRVA row for the field index and returns a stream over everything from
		/// that field's data offset to the end of the file, since no length is read; the caller
		/// decides how much to consume. Returns null when the field has no row.
		/// </summary>
		internal object GetStandAloneSignature(int index)
		{
			FieldRvaRow[] array = this.Tables().FieldRvas();
			int num = array.Length;
			for (int i = 0; i < num; i++)
			{
				if (array[i].Field == index)
				{
					uint num2 = this.RvaToOffset(array[i].Rva);
					this.buffer.Position = (long)((ulong)num2);
					byte[] array2 = this.buffer.ReadBytes((int)(this.buffer.Length - (long)((ulong)num2)));
					return new BufferedByteStream(array2);
				}
			}
			return null;
		}

		/// <summary>
		/// Accepts only tokens with table id 26, reads that ModuleRefs row's name and asks the
		/// owning directory's FindLink for it; throws when the id differs or no link of that name
		/// exists.
		/// </summary>
		private ResourceDirectory ResolveModuleRef(int coded_index)
		{
			int num = this.GetRowIndex(coded_index);
			if (this.GetTableId(coded_index) != 26)
			{
				throw new MetadataException("ERROR0010");
			}
			ModuleRefRow moduleRef = this.tables.ModuleRefs()[num];
			string text = this.ReadString(moduleRef.Name);
			ResourceDirectory directory = this.Assembly().Owner().FindLink(text);
			if (directory == null)
			{
				throw new MetadataException(string.Concat("ERROR0011: ", text));
			}
			return directory;
		}

		/// <summary>
		/// Builds an AssemblyDescriptor from the AssemblyRefs row of a table-35 token. A zero
		/// culture index means the invariant culture and a zero key index means no key blob;
		/// otherwise the culture name comes from the string heap and goes to CultureInfo, which
		/// throws for a name it does not know.
		/// </summary>
		public AssemblyDescriptor GetFieldDefinition(int coded_index)
		{
			int num = this.GetTableId(coded_index);
			if (num != 35)
			{
				throw new MetadataException("ERROR0012");
			}
			int num2 = this.GetRowIndex(coded_index);
			ManifestRecord record = this.Tables().AssemblyRefs()[num2];
			System.Globalization.CultureInfo culture = (record.Culture == 0) ? CultureInfo.InvariantCulture : new CultureInfo(this.ReadString((int)record.Culture));
			byte[] binSig = (record.PublicKeyOrToken == 0) ? null : this.GetBlob((int)record.PublicKeyOrToken);
			AssemblyDescriptor result = new AssemblyDescriptor(this.ReadString((int)record.Name), new Version((int)record.MajorVersion, (int)record.MinorVersion, (int)record.BuildNumber, (int)record.RevisionNumber), binSig, culture);
			return result;
		}

		/// <summary>
		/// Checks that the token is from table 35 and returns the cache slot for its row.
		/// </summary>
		private IArchiveNode GetAssemblyRefNode(int coded_index)
		{
			if (this.assemblyRefCache == null)
			{
				this.assemblyRefCache = new IArchiveNode[this.tables.AssemblyRefs().Length];
			}
			int num = this.GetTableId(coded_index);
			if (num != 35)
			{
				throw new MetadataException("ERROR0013");
			}
			int num2 = this.GetRowIndex(coded_index);
			if (this.assemblyRefCache[num2] == null)
			{
				return null;
			}
			return this.assemblyRefCache[num2];
		}

		/// <summary>
		/// Resolves and caches a TypeRefs row chosen by the token's row, according to the table id
		/// of its ResolutionScope: 0 picks an entry of the owner's link list by row, 1 means a
		/// nested type whose enclosing reference is resolved first by recursion, 26 goes through
		/// ResolveModuleRef, 35 through the assembly-ref node, and any other id throws. Full names
		/// are namespace, NameSeparator and name, with the separator left out for an empty
		/// namespace.
		/// </summary>
		internal ITypeInfo GetTypeDef(int coded_index)
		{
			if (this.typeRefCache == null)
			{
				this.typeRefCache = new ITypeInfo[this.tables.TypeRefs().Length];
			}
			int num = this.GetRowIndex(coded_index);
			if (this.typeRefCache[num] == null)
			{
				TypeRefRow typeRef = this.tables.TypeRefs()[num];
				int num2 = this.GetTableId(typeRef.ResolutionScope);
				switch (num2)
				{
				case 0:
				{
					int num3 = this.GetRowIndex(typeRef.ResolutionScope);
					ResourceDirectory directory = this.Assembly().Owner().GetLinks()[num3];
					string namespaceFromFullName = this.ReadString((int)typeRef.Namespace);
					if (namespaceFromFullName.Length != 0)
					{
						namespaceFromFullName = string.Concat(namespaceFromFullName, (object)MemberNames.NameSeparator);
					}
					this.typeRefCache[num] = directory.FindNodeByName(string.Concat(namespaceFromFullName, this.ReadString((int)typeRef.Name)));
					break;
				}
				case 1:
				{
					// The enclosing reference is itself resolved and cached through this method; a
					// null parent throws.
					ITypeInfo parentType = this.GetTypeDef(typeRef.ResolutionScope);
					if (parentType == null)
					{
						throw new MetadataException("ERROR0014");
					}
					string name = this.ReadString((int)typeRef.Name);
					// A parent without a module gets a name-only nested type built from its
					// namespace; otherwise the parent's own GetNestedType supplies it.
					if (parentType.Module() == null)
					{
						this.typeRefCache[num] = new RuntimeTypeInfo(parentType.Namespace(), name, parentType);
					}
					else
					{
						this.typeRefCache[num] = parentType.GetNestedType(name);
					}
					break;
				}
				case 26:
				{
					ResourceDirectory directory = this.ResolveModuleRef(typeRef.ResolutionScope);
					string namespaceFromFullName = this.ReadString((int)typeRef.Namespace);
					if (namespaceFromFullName.Length != 0)
					{
						namespaceFromFullName = string.Concat(namespaceFromFullName, (object)MemberNames.NameSeparator);
					}
					this.typeRefCache[num] = directory.FindNodeByName(string.Concat(namespaceFromFullName, this.ReadString((int)typeRef.Name)));
					break;
				}
				case 35:
				{
					string namespaceFromFullName = this.ReadString((int)typeRef.Namespace);
					IArchiveNode assemblyNode = this.GetAssemblyRefNode(typeRef.ResolutionScope);
					// Without a node for the referenced assembly, a RuntimeTypeInfo built from
					// namespace and name is cached; the namespace is passed here without the
					// separator.
					if (assemblyNode == null)
					{
						this.typeRefCache[num] = new RuntimeTypeInfo(namespaceFromFullName, this.ReadString((int)typeRef.Name));
					}
					else
					{
						if (namespaceFromFullName.Length != 0)
						{
							namespaceFromFullName = string.Concat(namespaceFromFullName, (object)MemberNames.NameSeparator);
						}
						this.typeRefCache[num] = assemblyNode.FindChild(string.Concat(namespaceFromFullName, this.ReadString((int)typeRef.Name)));
					}
					break;
				}
				default:
					throw new MetadataException("ERROR0015");
				}
			}
			return this.typeRefCache[num];
		}

		/// <summary>
		/// Passes the whole token, not a row index, to the assembly's GetNodeAt.
		/// </summary>
		private ITypeInfo ResolveLocalType(int coded_index)
		{
			return this.assembly.GetNodeAt(coded_index);
		}

		/// <summary>
		/// Decodes and caches the type described by a TypeSpecs row's signature blob; a blob that
		/// decodes to null throws, so no null is cached here.
		/// </summary>
		public ITypeInfo GetSignatureType(int index)
		{
			if (this.typeSpecCache == null)
			{
				this.typeSpecCache = new ITypeInfo[this.tables.TypeSpecs().Length];
			}
			int num = this.GetRowIndex(index);
			if (this.typeSpecCache[num] == null)
			{
				TypeSpecRow typeSpec = this.tables.TypeSpecs()[num];
				byte[] bytes = this.GetBlob((int)typeSpec.Signature);
				BufferedByteStream binSig = new BufferedByteStream(bytes);
				ITypeInfo type = this.ReadTypeSignature(binSig);
				if (type == null)
				{
					throw new MetadataException("ERROR0016");
				}
				this.typeSpecCache[num] = type;
			}
			return this.typeSpecCache[num];
		}

		/// <summary>
		/// Dispatches a type token by table id: 1 to GetTypeDef, 2 to ResolveLocalType and 27 to
		/// GetSignatureType, with any other id throwing. The single token 33554433, which equals
		/// MakeToken(2, 0), returns null before dispatch.
		/// </summary>
		public ITypeInfo ResolveToken(int coded_index)
		{
			if (coded_index == 33554433)
			{
				return null;
			}
			int num = this.GetTableId(coded_index);
			if (num == 1)
			{
				return this.GetTypeDef(coded_index);
			}
			if (num == 2)
			{
				return this.ResolveLocalType(coded_index);
			}
			if (num == 27)
			{
				return this.GetSignatureType(coded_index);
			}
			throw new MetadataException("ERROR0017");
		}

		/// <summary>
		/// Turns the compressed type-reference form into a token: the low two bits pick a table id
		/// from the array TableSelector returns for 64, and the remaining bits are the one-based
		/// row. Example: 73 has tag 1 and row 18, giving table[1] in the top byte with 18 below it.
		/// Returns -1 when the row part is 0 or no table array comes back.
		/// </summary>
		private int ReadTypeDefOrRefEncoded(BufferedByteStream br)
		{
			int num = this.ReadCompressedUInt(br);
			int[] table = TableSelector.SelectTable(64);
			if (table == null)
			{
				return -1;
			}
			int num2 = table[num & 3];
			int num3 = (num >> 2) - 1;
			if (num3 < 0)
			{
				return -1;
			}
			return num2 << 24 | num3 + 1;
		}

		/// <summary>
		/// Reads one type from a signature stream, consuming its bytes so the caller can continue
		/// with the next element, and recursing for element, pointed-to and argument types.
		/// Primitives map to the shared AttributeKinds types. Pointer, by-ref and array forms are
		/// looked up by decorated name in the element type's assembly when it has both module and
		/// assembly, else wrapped in a SymbolType. An unknown element code throws.
		/// </summary>
		internal ITypeInfo ReadTypeSignature(BufferedByteStream sig)
		{
			ElementType elementType = (ElementType)this.ReadCompressedUInt(sig);
			switch (elementType)
			{
			case ElementType.Void:
				return AttributeKinds.VoidType();
			case ElementType.Boolean:
				return AttributeKinds.BooleanType();
			case ElementType.Char:
				return AttributeKinds.CharType();
			case ElementType.I1:
				return AttributeKinds.SByteType();
			case ElementType.U1:
				return AttributeKinds.ByteType();
			case ElementType.I2:
				return AttributeKinds.Int16Type();
			case ElementType.U2:
				return AttributeKinds.UInt16Type();
			case ElementType.I4:
				return AttributeKinds.Int32Type();
			case ElementType.U4:
				return AttributeKinds.UInt32Type();
			case ElementType.I8:
				return AttributeKinds.Int64Type();
			case ElementType.U8:
				return AttributeKinds.UInt64Type();
			case ElementType.R4:
				return AttributeKinds.SingleType();
			case ElementType.R8:
				return AttributeKinds.DoubleType();
			case ElementType.String:
				return AttributeKinds.StringType();
			case ElementType.Ptr:
			{
				ITypeInfo pointedType = this.ReadTypeSignature(sig);
				if (pointedType == null)
				{
					throw new MetadataException("ERROR0018");
				}
				// Example: an element type named N.T with module and assembly is looked up as
				// N.T*, and whatever FindChild returns, null included, is returned.
				if (pointedType.Module() != null && pointedType.Assembly() != null)
				{
					return pointedType.Assembly().FindChild(string.Concat(pointedType.FullName(), "*"));
				}
				return new SymbolType(pointedType, "*");
			}
			case ElementType.ByRef:
			{
				ITypeInfo referencedType = this.ReadTypeSignature(sig);
				if (referencedType == null)
				{
					throw new MetadataException("ERROR0019");
				}
				if (referencedType.Module() != null && referencedType.Assembly() != null)
				{
					return referencedType.Assembly().FindChild(string.Concat(referencedType.FullName(), "&"));
				}
				return new SymbolType(referencedType, "&");
			}
			// ValueType and Class share handling: a compressed type-reference token follows and is
			// resolved through ResolveToken; a zero row throws.
			case ElementType.ValueType:
			case ElementType.Class:
			{
				int num = this.ReadTypeDefOrRefEncoded(sig);
				if (num == -1)
				{
					throw new MetadataException("ERROR0020");
				}
				return this.ResolveToken(num);
			}
			// Var and MVar both yield placeholders carrying the parameter position, told apart
			// only by the marker string.
			case ElementType.Var:
			{
				int position = this.ReadCompressedUInt(sig);
				return new RuntimeTypeInfo(ZeroBoundMarker, position);
			}
			case ElementType.Array:
			{
				ITypeInfo arrayElementType = this.ReadTypeSignature(sig);
				if (arrayElementType == null)
				{
					throw new MetadataException("ERROR0022");
				}
				// After the element type come the rank, a count of sizes, the sizes, a count of
				// lower bounds and the bounds, all compressed; each count is checked against the
				// remaining bytes before its array is allocated.
				int rank = this.ReadCompressedUInt(sig);
				int sizeCount = this.ReadCompressedUInt(sig);
				this.EnsureAvailable(sig, sizeCount, "ERROR0024");
				int[] sizes = new int[sizeCount];
				for (int i = 0; i < sizeCount; i++)
				{
					sizes[i] = this.ReadCompressedUInt(sig);
				}
				int boundCount = this.ReadCompressedUInt(sig);
				this.EnsureAvailable(sig, boundCount, "ERROR0024");
				int[] lowerBounds = new int[boundCount];
				for (int i = 0; i < boundCount; i++)
				{
					lowerBounds[i] = this.ReadCompressedUInt(sig);
				}
				// Builds the bracket suffix per dimension: a positive lower bound with a size
				// gives low..high, a positive bound without a size gives low..., a size alone
				// gives size - 1, and otherwise nothing. Example: rank 2, sizes [3], bounds [1]
				// gives [1..3,]; rank 1, size 5 and no bounds gives [4]. Rank 0 gives an empty
				// suffix.
				System.Text.StringBuilder stringBuilder = new StringBuilder();
				if (rank > 0)
				{
					stringBuilder.Append("[");
					bool flag = false;
					bool flag2 = false;
					for (int i = 0; i < rank; i++)
					{
						int lowerBound = 0;
						if (i < boundCount)
						{
							lowerBound = lowerBounds[i];
							flag = (lowerBound > 0);
						}
						else
						{
							flag = false;
						}
						flag2 = (i < sizeCount);
						if (flag)
						{
							if (flag2)
							{
								stringBuilder.Append(string.Concat((object)lowerBound, "..", (object)(lowerBound + sizes[i] - 1)));
							}
						}
						if (flag && !flag2)
						{
							stringBuilder.Append(string.Concat((object)lowerBound, "..."));
						}
						if (!flag)
						{
							if (flag2)
							{
								stringBuilder.Append(sizes[i] - 1);
							}
						}
						if (i < rank - 1)
						{
							stringBuilder.Append(",");
						}
					}
					stringBuilder.Append("]");
				}
				if (arrayElementType.Module() != null && arrayElementType.Assembly() != null)
				{
					return arrayElementType.Assembly().FindChild(string.Concat(arrayElementType.FullName(), stringBuilder.ToString()));
				}
				return new SymbolType(arrayElementType, stringBuilder.ToString());
			}
			case ElementType.GenericInst:
			{
				// The generic type is read first, then the argument count and that many argument
				// types. An argument whose Caption equals ZeroBoundMarker is replaced by the
				// generic type's own declared argument at the same position when one exists. With
				// zero arguments the generic type itself is returned.
				ITypeInfo genericType = this.ReadTypeSignature(sig);
				int argumentCount = this.ReadCompressedUInt(sig);
				this.EnsureAvailable(sig, argumentCount, "ERROR0024");
				if (argumentCount > 0)
				{
					ITypeInfo[] declaredArguments = genericType.GetGenericArguments();
					int declaredCount = declaredArguments.Length;
					ITypeInfo[] arguments = new ITypeInfo[argumentCount];
					for (int i = 0; i < argumentCount; i++)
					{
						ITypeInfo argument = this.ReadTypeSignature(sig);
						if (string.Equals(argument.Caption(), ZeroBoundMarker))
						{
							if (i < declaredCount)
							{
								arguments[i] = declaredArguments[i];
							}
							else
							{
								arguments[i] = argument;
							}
						}
						else
						{
							arguments[i] = argument;
						}
					}
					return new RuntimeTypeInfo((object)genericType as RuntimeTypeInfo, arguments);
				}
				return genericType;
			}
			case ElementType.TypedByRef:
				return AttributeKinds.TypedReferenceType();
			case ElementType.IntPtr:
				return AttributeKinds.IntPtrType();
			case ElementType.UIntPtr:
				return AttributeKinds.UIntPtrType();
			case ElementType.FnPtr:
			{
				// A function pointer signature is read through so the stream stays aligned: the
				// calling-convention byte, a count when bit 16 is set, the parameter count, the
				// return type and each parameter type are consumed and dropped, and IntPtr stands
				// for the whole type.
				byte callConv = sig.ReadUInt8();
				if ((callConv & 16) != 0)
				{
					this.ReadCompressedUInt(sig);
				}
				int paramCount = this.ReadCompressedUInt(sig);
				this.ReadTypeSignature(sig);
				for (int i = 0; i < paramCount; i++)
				{
					this.ReadTypeSignature(sig);
				}
				return AttributeKinds.IntPtrType();
			}
			case ElementType.Object:
				return AttributeKinds.ObjectType();
			case ElementType.SzArray:
			{
				ITypeInfo itemType = this.ReadTypeSignature(sig);
				if (itemType == null)
				{
					throw new MetadataException("ERROR0023");
				}
				if (itemType.Module() != null && itemType.Assembly() != null)
				{
					return itemType.Assembly().FindChild(string.Concat(itemType.FullName(), "[]"));
				}
				return new SymbolType(itemType, "[]");
			}
			case ElementType.MVar:
			{
				int position = this.ReadCompressedUInt(sig);
				return new RuntimeTypeInfo(OneBoundMarker, position);
			}
			// Custom modifiers are skipped: the modifier's type token is read and dropped, and the
			// modified type is returned.
			case ElementType.CModReqd:
			case ElementType.CModOpt:
				this.ReadTypeDefOrRefEncoded(sig);
				return this.ReadTypeSignature(sig);
			// Pinned and Type forward to the next element without adding anything.
			case ElementType.Pinned:
			case ElementType.Type:
				return this.ReadTypeSignature(sig);
			// TypeDefOrRef (85) is handled like Class: a compressed type-reference token follows.
			case ElementType.TypeDefOrRef:
			{
				int num = this.ReadTypeDefOrRefEncoded(sig);
				if (num == -1)
				{
					throw new MetadataException("ERROR0021");
				}
				return this.ResolveToken(num);
			}
			default:
				throw new MetadataException("ERROR0024");
			}
		}

		/// <summary>
		/// With an uncompressed tables stream, turns a field or method token into a token for the
		/// pointer-table row whose entry equals it, by linear scan. With compressed tables, for -1,
		/// for other tables or when no row matches, the token comes back unchanged.
		/// </summary>
		private int MapToPointerIndex(int typeRef_idx)
		{
			if (!this.uncompressedTables)
			{
				return typeRef_idx;
			}
			if (typeRef_idx == -1)
			{
				return typeRef_idx;
			}
			int num = this.GetTableId(typeRef_idx);
			switch (num)
			{
			case 4:
			{
				FieldPtrRow[] array = this.tables.FieldPtrs();
				int num4 = array.Length;
				for (int i = 0; i < num4; i++)
				{
					if (array[i].Field == typeRef_idx)
					{
						return this.MakeToken(4, i + 1);
					}
				}
				break;
			}
			case 6:
			{
				MethodPtrRow[] array2 = this.tables.MethodPtrs();
				int num5 = array2.Length;
				for (int i = 0; i < num5; i++)
				{
					if (array2[i].Method == typeRef_idx)
					{
						return this.MakeToken(6, i + 1);
					}
				}
				break;
			}
			}
			return typeRef_idx;
		}

		/// <summary>
		/// Finds the type that owns a member token after mapping it through MapToPointerIndex.
		/// Properties (23) and events (20) use the PropertyMaps or EventMaps rows: the first row
		/// whose list start is at or beyond the token, stepped back one row when strictly beyond,
		/// or the last row when none qualifies. The row's Parent is then resolved. Throws when
		/// nothing matches.
		/// </summary>
		private ITypeInfo FindDeclaringType(int coded_index)
		{
			coded_index = this.MapToPointerIndex(coded_index);
			NodeTableEntry[] array = this.tables.TypeDefs();
			int num = this.GetTableId(coded_index);
			if (num == 23)
			{
				PropertyMapRow[] array2 = this.Tables().PropertyMaps();
				int num2 = array2.Length;
				for (int i = 0; i < num2; i++)
				{
					PropertyMapRow propertyMap = array2[i];
					if (propertyMap.PropertyList >= (uint)coded_index || i == num2 - 1)
					{
						if (propertyMap.PropertyList > (uint)coded_index)
						{
							i--;
						}
						return this.ResolveToken(array2[i].Parent);
					}
				}
			}
			else
			{
				if (num == 20)
				{
					EventMapRow[] array3 = this.Tables().EventMaps();
					int num3 = array3.Length;
					for (int i = 0; i < num3; i++)
					{
						EventMapRow eventMap = array3[i];
						if (eventMap.EventList >= (uint)coded_index || i == num3 - 1)
						{
							if (eventMap.EventList > (uint)coded_index)
							{
								i--;
							}
							return this.ResolveToken(array3[i].Parent);
						}
					}
				}
				else
				{
					// Every other table id is treated as a field or method, with 6 comparing
					// against MethodList and anything else against FieldList; the chosen TypeDefs
					// row is the one whose start is at or below the token and whose next row's
					// start is above it, or the last row.
					int num4 = array.Length;
					for (int i = 0; i < num4; i++)
					{
						NodeTableEntry typeDef = array[i];
						if ((uint)coded_index >= ((num == 6) ? typeDef.MethodList : typeDef.FieldList))
						{
							if (i == array.Length - 1)
							{
								return this.ResolveToken(this.MakeToken(2, i));
							}
							NodeTableEntry nextTypeDef = array[i + 1];
							if ((uint)coded_index < ((num == 6) ? nextTypeDef.MethodList : nextTypeDef.FieldList))
							{
								return this.ResolveToken(this.MakeToken(2, i));
							}
						}
					}
				}
			}
			throw new MetadataException("ERROR0025");
		}

		/// <summary>
		/// Resolves an Events row by finding its declaring type and asking it for the event of that
		/// name; the result is cached only when it is an IPropertySource.
		/// </summary>
		private IPropertySource GetEvent(int coded_index)
		{
			if (this.eventCache == null)
			{
				this.eventCache = new IPropertySource[this.tables.Events().Length];
			}
			int num = this.GetRowIndex(coded_index);
			if (this.eventCache[num] == null)
			{
				PropertyDefinition eventRow = this.tables.Events()[num];
				ITypeInfo declaringType = this.FindDeclaringType(coded_index);
				IArchiveItem member = declaringType.GetEvent(this.ReadString((int)eventRow.NameIndex));
				this.eventCache[num] = ((object)member as IPropertySource);
			}
			return this.eventCache[num];
		}

		/// <summary>
		/// Reached when raw bytes differ. The blob must start with 6, the value FindMember also
		/// treats as a field signature, or it throws; the decoded field type is then compared by
		/// reference with expected.GetFieldDeclaringType().
		/// </summary>
		private bool MatchesFieldSignature(IFieldSource expected, byte[] sig)
		{
			BufferedByteStream reader = new BufferedByteStream(sig);
			if (this.ReadCompressedUInt(reader) != 6)
			{
				throw new MetadataException("ERROR0026");
			}
			ITypeInfo fieldType = this.ReadTypeSignature(reader);
			if (fieldType == null)
			{
				throw new MetadataException("ERROR0027");
			}
			return (object)fieldType == (object)expected.GetFieldDeclaringType();
		}

		/// <summary>
		/// Compares a method signature with a candidate's flags, parameter count, return type and
		/// parameter types, failing at the first difference. The first byte keeps flags in its high
		/// nibble and a kind in its low nibble: kinds above 5 throw, a high nibble of exactly 64
		/// needs Lenient and exactly 32 needs Relaxed, kind 5 needs all Critical bits, and kind 0
		/// needs the Critical bits to equal Minimal. With bit 16 set, a compressed count before the
		/// parameter count is skipped.
		/// </summary>
		private bool MatchesMethodSignature(INodeFlags expected, byte[] sig)
		{
			BufferedByteStream reader = new BufferedByteStream(sig);
			byte b = reader.ReadUInt8();
			if ((b & 16) != 0)
			{
				this.ReadCompressedUInt(reader);
			}
			int num = this.ReadCompressedUInt(reader);
			int num2 = (int)(b & 240);
			int num3 = (int)(b & 15);
			if (num3 > 5)
			{
				throw new MetadataException("ERROR0028");
			}
			ArchiveSeverity callingFlags = expected.Flags();
			if (num2 == 64 && (callingFlags & ArchiveSeverity.Lenient) == ArchiveSeverity.None)
			{
				return false;
			}
			if (num2 == 32 && (callingFlags & ArchiveSeverity.Relaxed) == ArchiveSeverity.None)
			{
				return false;
			}
			if (num3 == 5 && (callingFlags & ArchiveSeverity.Critical) != ArchiveSeverity.Critical)
			{
				return false;
			}
			if (num3 == 0 && (callingFlags & ArchiveSeverity.Critical) != ArchiveSeverity.Minimal)
			{
				return false;
			}
			// A parameter count mismatch returns before any type is decoded; the return type is
			// compared only when the candidate is an IArchiveGroup.
			IParameterInfo[] array = expected.GetChildren();
			if (num != array.Length)
			{
				return false;
			}
			IArchiveGroup group = (object)expected as IArchiveGroup;
			ITypeInfo returnType = this.ReadTypeSignature(reader);
			if (group != null)
			{
				if (!AttributeUtil.Invoke(group.Root(), returnType))
				{
					return false;
				}
			}
			if (array != null)
			{
				for (int i = 0; i < num; i++)
				{
					ITypeInfo parameterType = this.ReadTypeSignature(reader);
					if (!AttributeUtil.Invoke(array[i].DeclaringType(), parameterType))
					{
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Compares the candidate's stored blob, GetSignatureBlob for fields or RawData for
		/// methods, byte for byte with sig first, and only on a mismatch decodes the signature. A
		/// candidate with no stored blob, or one that is neither field nor method, is accepted
		/// without comparison.
		/// </summary>
		private bool MatchesSignature(IArchiveItem member, byte[] sig)
		{
			byte[] array = null;
			IFieldSource field = (object)member as IFieldSource;
			if (field != null)
			{
				array = field.GetSignatureBlob();
			}
			INodeFlags method = (object)member as INodeFlags;
			if (method != null)
			{
				array = method.RawData();
			}
			if (array == null)
			{
				return true;
			}
			bool flag = false;
			int num = array.Length;
			if (sig.Length == num)
			{
				flag = true;
				for (int i = 0; i < num; i++)
				{
					if (array[i] != sig[i])
					{
						flag = false;
						break;
					}
				}
			}
			if (flag)
			{
				return true;
			}
			if (field != null)
			{
				return this.MatchesFieldSignature(field, sig);
			}
			return method != null && this.MatchesMethodSignature(method, sig);
		}

		/// <summary>
		/// Looks for a member by name and signature in klass, then in its base types by recursion.
		/// A lead byte whose low four bits are 6 returns the field by name without comparing types,
		/// and 8 returns the first property of that name. Otherwise each same-named member is tried
		/// in order, returning the first method whose signature matches or the first event met. A
		/// null klass or no match gives null.
		/// </summary>
		private IArchiveItem FindMember(ITypeInfo klass, string name, byte[] sig)
		{
			if (sig != null && sig.Length > 0)
			{
				int num = (int)(sig[0] & 15);
				if (num == 6)
				{
					if (klass != null)
					{
						return klass.GetField(name);
					}
					return null;
				}
				else if (num == 8 && klass != null)
				{
					BufferedByteStream reader = new BufferedByteStream(sig);
					reader.ReadUInt8();
					reader.ReadUInt8();
					return klass.GetPropertiesByName(name)[0];
				}
			}
			if (klass != null)
			{
				IArchiveItem[] array = klass.GetMember(name);
				int num2 = array.Length;
				for (int i = 0; i < num2; i++)
				{
					INodeFlags method = (object)array[i] as INodeFlags;
					if (method != null)
					{
						if (this.MatchesSignature(method, sig))
						{
							return method;
						}
					}
					IPropertySource eventMember = (object)array[i] as IPropertySource;
					if (eventMember != null)
					{
						return eventMember;
					}
				}
			}
			if (klass != null && klass.BaseType() != null)
			{
				return this.FindMember(klass.BaseType(), name, sig);
			}
			return null;
		}

		/// <summary>
		/// Wraps FindMember and throws with the qualified name, FullName, NameSeparator and name,
		/// when nothing is found, so it never returns null.
		/// </summary>
		private IArchiveItem ResolveMember(ITypeInfo klass, string name, byte[] sig)
		{
			IArchiveItem member = this.FindMember(klass, name, sig);
			if (member == null)
			{
				string str = name;
				if (klass != null)
				{
					str = string.Concat(klass.FullName(), (object)MemberNames.NameSeparator, str);
				}
				throw new MetadataException(string.Concat("ERROR0029: ", str));
			}
			return member;
		}

		/// <summary>
		/// Resolves a Properties row through its declaring type, name and signature blob, caching
		/// results that are ICustomAttributes.
		/// </summary>
		private ICustomAttributes GetProperty(int coded_index)
		{
			if (this.propertyCache == null)
			{
				this.propertyCache = new ICustomAttributes[this.tables.Properties().Length];
			}
			int num = this.GetRowIndex(coded_index);
			if (this.propertyCache[num] == null)
			{
				ITypeInfo klass = this.FindDeclaringType(coded_index);
				PropertyRow property = this.tables.Properties()[num];
				IArchiveItem member = this.ResolveMember(klass, this.ReadString((int)property.NameIndex), this.GetBlob((int)property.SignatureIndex));
				this.propertyCache[num] = ((object)member as ICustomAttributes);
			}
			return this.propertyCache[num];
		}

		/// <summary>
		/// Resolves a Fields row through FindDeclaringType and ResolveMember using the row's name
		/// and signature blob; the result is cached only when it is an IFieldSource.
		/// </summary>
		private IFieldSource GetField(int coded_index)
		{
			if (this.fieldCache == null)
			{
				this.fieldCache = new IFieldSource[this.tables.Fields().Length];
			}
			int num = this.GetRowIndex(coded_index);
			if (this.fieldCache[num] == null)
			{
				FieldDefinition fieldRow = this.tables.Fields()[num];
				ITypeInfo klass = this.FindDeclaringType(coded_index);
				string text = this.ReadString((int)fieldRow.NameIndex);
				string name = this.GetOriginalName(klass.Assembly(), coded_index);
				if (string.Equals(name, string.Empty))
				{
					text = name;
				}
				IArchiveItem member = this.ResolveMember(klass, text, this.GetBlob((int)fieldRow.SignatureIndex));
				this.fieldCache[num] = ((object)member as IFieldSource);
			}
			return this.fieldCache[num];
		}

		/// <summary>
		/// Same pattern for Methods rows, but only tokens from table 6 are accepted; any other
		/// throws before a row is read.
		/// </summary>
		private INodeFlags GetMethod(int coded_index)
		{
			if (this.methodCache == null)
			{
				this.methodCache = new INodeFlags[this.tables.Methods().Length];
			}
			int num = this.GetTableId(coded_index);
			if (num != 6)
			{
				throw new MetadataException("ERROR0030");
			}
			int num2 = this.GetRowIndex(coded_index);
			if (this.methodCache[num2] == null)
			{
				NodeDescriptor methodRow = this.tables.Methods()[num2];
				ITypeInfo klass = this.FindDeclaringType(coded_index);
				string text = this.ReadString((int)methodRow.NameIndex);
				string name = this.GetOriginalName(klass.Assembly(), coded_index);
				if (string.Equals(name, string.Empty))
				{
					text = name;
				}
				IArchiveItem member = this.ResolveMember(klass, text, this.GetBlob((int)methodRow.SignatureIndex));
				this.methodCache[num2] = ((object)member as INodeFlags);
			}
			return this.methodCache[num2];
		}

		/// <summary>
		/// Resolves a MemberRefs row by its class token: table 1 or 2 resolves the type and then
		/// the member by name and signature, table 27 returns null, and 0, 6 and every other table
		/// throw with distinct errors.
		/// </summary>
		private IArchiveItem GetMemberRef(int coded_index)
		{
			int num = this.GetRowIndex(coded_index);
			MemberRefRow memberRef = this.tables.MemberRefs()[num];
			int num2 = (int)memberRef.ClassToken;
			int num3 = this.GetTableId(num2);
			if (num3 == 0)
			{
				throw new MetadataException("ERROR0031");
			}
			if (num3 != 1 && num3 != 2)
			{
				if (num3 == 6)
				{
					throw new MetadataException("ERROR0032");
				}
				if (num3 != 27)
				{
					throw new MetadataException("ERROR0033");
				}
				return null;
			}
			else
			{
				ITypeInfo klass = this.ResolveToken(num2);
				string name = this.ReadString((int)memberRef.Name);
				byte[] binSig = this.GetBlob((int)memberRef.Signature);
				return this.ResolveMember(klass, name, binSig);
			}
		}

		/// <summary>
		/// General token dispatcher: type tables go to ResolveToken, 4 to GetField, 6 to GetMethod,
		/// 10 to GetMemberRef, 20 to GetEvent and 23 to GetProperty. The listed tables with no
		/// object form return null, and any other id throws with the token as eight hex digits, so
		/// 0x4B000001 appears as 4B000001.
		/// </summary>
		public object ResolveTypeDefOrRef(int coded_index)
		{
			int num = this.GetTableId(coded_index);
			switch (num)
			{
			case 0:
			case 8:
			case 9:
			case 14:
			case 17:
			case 26:
			case 32:
			case 35:
			case 38:
			case 40:
				return null;
			case 1:
			case 2:
			case 27:
				return this.ResolveToken(coded_index);
			case 4:
				return this.GetField(coded_index);
			case 6:
				return this.GetMethod(coded_index);
			case 10:
				return this.GetMemberRef(coded_index);
			case 20:
				return this.GetEvent(coded_index);
			case 23:
				return this.GetProperty(coded_index);
			default:
				throw new MetadataException(string.Concat("ERROR0034: ", coded_index.ToString("X8", CultureInfo.InvariantCulture)));
			}
		}

		/// <summary>
		/// Only for a MemberRefs token whose class is in table 1: returns a name-only
		/// RuntimeTypeInfo from that reference's namespace and name without resolving it. Every
		/// other token gives null.
		/// </summary>
		public ITypeInfo GetInterfaceOwner(int coded_index)
		{
			int num = this.GetTableId(coded_index);
			if (num == 10)
			{
				int num2 = this.GetRowIndex(coded_index);
				MemberRefRow memberRef = this.tables.MemberRefs()[num2];
				int num3 = (int)memberRef.ClassToken;
				num = this.GetTableId(num3);
				if (num == 1)
				{
					int num4 = this.GetRowIndex(num3);
					TypeRefRow typeRef = this.tables.TypeRefs()[num4];
					return new RuntimeTypeInfo(this.ReadString((int)typeRef.Namespace), this.ReadString((int)typeRef.Name));
				}
			}
			return null;
		}

		/// <summary>
		/// Narrower than ResolveTypeDefOrRef: table 17 returns null, and tables outside the listed
		/// ones throw, events and properties included.
		/// </summary>
		public IArchiveItem ResolveMemberRefParent(int coded_index)
		{
			int num = this.GetTableId(coded_index);
			switch (num)
			{
			case 1:
			case 2:
			case 27:
				return this.ResolveToken(coded_index);
			case 4:
				return this.GetField(coded_index);
			case 6:
				return this.GetMethod(coded_index);
			case 10:
				return this.GetMemberRef(coded_index);
			case 17:
				return null;
			default:
				throw new MetadataException(string.Concat("ERROR0035: ", coded_index.ToString("X8", CultureInfo.InvariantCulture)));
			}
		}

		/// <summary>
		/// Decodes one value of the given type from an attribute blob, moving br past it. Types are
		/// tested in order: arrays, each primitive compared through AttributeUtil.Invoke, string,
		/// Type, Object and enums; any other type returns null without consuming bytes.
		/// </summary>
		private object ReadAttributeValue(ITypeInfo type, BufferedByteStream br)
		{
			if (type.IsArray())
			{
				ITypeInfo type2 = type.GetWrappedType();
				// An array is a 32-bit element count followed by the elements; the runtime type
				// for ToArray comes from Type.GetType on the element type's Caption.
				uint num = br.ReadUInt32();
				System.Collections.ArrayList arrayList = new ArrayList();
				for (uint num2 = 0u; num2 < num; num2 += 1u)
				{
					arrayList.Add(this.ReadAttributeValue(type2, br));
				}
				System.Type type3 = Type.GetType(type2.Caption());
				return arrayList.ToArray(type3);
			}
			if (AttributeUtil.Invoke(type, AttributeKinds.BooleanType()))
			{
				return br.ReadBoolean();
			}
			if (AttributeUtil.Invoke(type, AttributeKinds.CharType()))
			{
				return br.ReadChar();
			}
			if (AttributeUtil.Invoke(type, AttributeKinds.SByteType()))
			{
				return br.ReadSByte();
			}
			if (AttributeUtil.Invoke(type, AttributeKinds.ByteType()))
			{
				return br.ReadUInt8();
			}
			if (AttributeUtil.Invoke(type, AttributeKinds.Int16Type()))
			{
				return br.ReadInt16();
			}
			if (AttributeUtil.Invoke(type, AttributeKinds.UInt16Type()))
			{
				return br.ReadUInt16();
			}
			if (AttributeUtil.Invoke(type, AttributeKinds.Int32Type()))
			{
				return br.ReadInt32();
			}
			if (AttributeUtil.Invoke(type, AttributeKinds.UInt32Type()))
			{
				return br.ReadUInt32();
			}
			if (AttributeUtil.Invoke(type, AttributeKinds.Int64Type()))
			{
				return br.ReadInt64();
			}
			if (AttributeUtil.Invoke(type, AttributeKinds.UInt64Type()))
			{
				return br.ReadUInt64();
			}
			if (AttributeUtil.Invoke(type, AttributeKinds.SingleType()))
			{
				return br.ReadSingle();
			}
			if (AttributeUtil.Invoke(type, AttributeKinds.DoubleType()))
			{
				return br.ReadDouble();
			}
			if (AttributeUtil.Invoke(type, AttributeKinds.StringType()))
			{
				// A lead byte of 255 marks a null string and yields string.Empty; otherwise the
				// position is restored so that byte is read again as part of the compressed
				// length.
				long position = br.Position;
				byte b = br.ReadUInt8();
				if (b == 255)
				{
					return string.Empty;
				}
				br.Position = position;
				int count = this.ReadCompressedUInt(br);
				return StringDecoder.Invoke(NameEncoding.Call(), br.ReadBytes(count));
			}
			else
			{
				if (AttributeUtil.Invoke(type, AttributeKinds.TypeType()))
				{
					// A Type value is stored as its name: empty gives null, and the name is looked
					// up in this assembly first; failing that, the part before the first comma
					// goes to AttributeKinds.FindType, so "Ns.T, Lib" becomes "Ns.T".
					string text = (string)this.ReadAttributeValue(AttributeKinds.StringType(), br);
					if (string.Equals(text, string.Empty))
					{
						return null;
					}
					ITypeInfo resolvedType = this.Assembly().FindNodeByName(text);
					if (resolvedType == null)
					{
						char[] separators = new char[]
						{
							','
						};
						string typeName = text.Split(separators)[0];
						resolvedType = AttributeKinds.FindType(typeName);
					}
					return resolvedType;
				}
				if (string.Equals(type.FullName(), "System.Object"))
				{
					// A boxed Object value starts with its element type. TypeDefOrRef is followed
					// by a type name; any other code is reread from the saved position as a full
					// type signature. The value is then decoded with the type found.
					long value = br.Position;
					ElementType elementType = (ElementType)this.ReadCompressedUInt(br);
					if (elementType == ElementType.TypeDefOrRef)
					{
						string typeName = (string)this.ReadAttributeValue(AttributeKinds.StringType(), br);
						ITypeInfo boxedType = this.Assembly().FindNodeByName(typeName);
						if (boxedType == null)
						{
							boxedType = AttributeKinds.FindType(typeName);
						}
						type = boxedType;
					}
					else
					{
						br.Position = value;
						type = this.ReadTypeSignature(br);
					}
					return this.ReadAttributeValue(type, br);
				}
				// Enum values are stored as their underlying type.
				if (type.IsEnum())
				{
					return this.ReadAttributeValue(type.GetUnderlyingType(), br);
				}
				return null;
			}
		}

		/// <summary>
		/// Reads the first string argument of an attribute blob: index 0 gives null, the blob must
		/// begin with the 16-bit value 1 or it throws, and the string follows at once.
		/// </summary>
		internal string ReadUtf8Name(int index)
		{
			if (index == 0)
			{
				return null;
			}
			byte[] bytes = this.GetBlob(index);
			BufferedByteStream reader = new BufferedByteStream(bytes);
			ushort num = reader.ReadUInt16();
			if (num != 1)
			{
				throw new MetadataException(string.Concat("ERROR0036: ", index.ToString("x8")));
			}
			object obj = this.ReadAttributeValue(AttributeKinds.StringType(), reader);
			if (obj != null)
			{
				return obj.ToString();
			}
			return null;
		}

		/// <summary>
		/// Reverse of MapToPointerIndex: with uncompressed tables, a field or method token is
		/// replaced by the entry in its pointer-table row when that pointer table has rows. -1 and
		/// tokens whose row is 0 give -1; compressed tables, other tables and empty pointer tables
		/// leave the token unchanged.
		/// </summary>
		private int MapFromPointerIndex(int type_token)
		{
			if (!this.uncompressedTables)
			{
				return type_token;
			}
			if (type_token == -1)
			{
				return -1;
			}
			int num = this.GetTableId(type_token);
			int num2 = this.GetRowIndex(type_token);
			if (num2 == -1)
			{
				return -1;
			}
			switch (num)
			{
			case 4:
				if (this.tables.FieldPtrs().Length == 0)
				{
					return type_token;
				}
				return (int)this.tables.FieldPtrs()[num2].Field;
			case 6:
				if (this.tables.MethodPtrs().Length == 0)
				{
					return type_token;
				}
				return (int)this.tables.MethodPtrs()[num2].Method;
			default:
				return type_token;
			}
		}

		/// <summary>
		/// Rebuilds method attributes that metadata keeps as flags rather than attribute rows:
		/// DllImport from the first ImplMap row forwarding this method, PreserveSig, and one
		/// MethodImpl combining all implementation flags that are set. The token from Level is
		/// mapped through MapFromPointerIndex before its Methods row is read.
		/// </summary>
		private System.Collections.ArrayList GetMethodAttributes(INodeFlags method)
		{
			System.Collections.ArrayList arrayList = new ArrayList();
			AttributeArguments arguments = new AttributeArguments();
			int typeRef_idx = (int)method.Level();
			typeRef_idx = this.MapFromPointerIndex(typeRef_idx);
			int num = this.GetRowIndex(typeRef_idx);
			if ((this.tables.Methods()[num].Attributes & NodeKind.EightKilo) == NodeKind.EightKilo)
			{
				ImplMapRow[] array = this.tables.ImplMaps();
				int num2 = array.Length;
				for (int i = 0; i < num2; i++)
				{
					ImplMapRow implMap = array[i];
					if ((int)implMap.MemberForwarded == typeRef_idx)
					{
						ModuleRefRow moduleRef = this.tables.ModuleRefs()[this.GetRowIndex((int)implMap.ImportScope)];
						string text = this.ReadString((int)moduleRef.Name);
						arguments.Add(new AttributeArgument((object)text));
						string entryPoint = this.ReadString((int)implMap.ImportName);
						arguments.Add(new AttributeArgument("EntryPoint", (object)entryPoint));
						// Flags masked with 6 pick the character set, Auto unless Gamma or Delta
						// match; masked with 1792 they pick the calling convention, Winapi unless
						// one of the four values matches.
						FileAttributesMask valueKind = (FileAttributesMask)(ushort)((ushort)implMap.Flags & 6);
						object charSet = System.Runtime.InteropServices.CharSet.Auto;
						if (valueKind == FileAttributesMask.Gamma)
						{
							charSet = System.Runtime.InteropServices.CharSet.Ansi;
						}
						else if (valueKind == FileAttributesMask.Delta)
						{
							charSet = System.Runtime.InteropServices.CharSet.Unicode;
						}
						arguments.Add(new AttributeArgument("CharSet", charSet));
						if ((ushort)((ushort)implMap.Flags & 1) == 1)
						{
							arguments.Add(new AttributeArgument("ExactSpelling", (object)true));
						}
						object obj = System.Runtime.InteropServices.CallingConvention.Winapi;
						valueKind = (FileAttributesMask)(ushort)((ushort)implMap.Flags & 1792);
						if (valueKind == FileAttributesMask.Bit512)
						{
							obj = System.Runtime.InteropServices.CallingConvention.Cdecl;
						}
						if (valueKind == FileAttributesMask.Mask768)
						{
							obj = System.Runtime.InteropServices.CallingConvention.StdCall;
						}
						if (valueKind == FileAttributesMask.Bit1024)
						{
							obj = System.Runtime.InteropServices.CallingConvention.ThisCall;
						}
						if (valueKind == FileAttributesMask.Mask1280)
						{
							obj = System.Runtime.InteropServices.CallingConvention.FastCall;
						}
						arguments.Add(new AttributeArgument("CallingConvention", obj));
						// The remaining named arguments are added only when their bits are set,
						// each with the value true.
						bool value = true;
						valueKind = (FileAttributesMask)(ushort)((ushort)implMap.Flags & 12288);
						if (valueKind == FileAttributesMask.Bit4096)
						{
							arguments.Add(new AttributeArgument("ThrowOnUnmappableChar", value));
						}
						valueKind = (FileAttributesMask)(ushort)((ushort)implMap.Flags & 48);
						if (valueKind == FileAttributesMask.Sixteen)
						{
							arguments.Add(new AttributeArgument("BestFitMapping", value));
						}
						if ((ushort)((ushort)implMap.Flags & 64) == 64)
						{
							arguments.Add(new AttributeArgument("SetLastError", value));
						}
						arrayList.Add(new CustomAttribute(AttributeKinds.FindType(typeof(System.Runtime.InteropServices.DllImportAttribute)), (object)method, arguments, true));
						// Only the first matching ImplMap row is used.
						break;
					}
				}
			}
			if ((this.tables.Methods()[num].ImplFlags & AccessOptions.Normal) == AccessOptions.Normal)
			{
				arrayList.Add(new CustomAttribute(AttributeKinds.FindType(typeof(System.Runtime.InteropServices.PreserveSigAttribute)), (object)method, new AttributeArguments(), true));
			}
			System.Runtime.CompilerServices.MethodImplOptions methodImplOptions = (System.Runtime.CompilerServices.MethodImplOptions)0;
			if ((this.tables.Methods()[num].ImplFlags & AccessOptions.Hidden) == AccessOptions.Hidden)
			{
				methodImplOptions |= System.Runtime.CompilerServices.MethodImplOptions.ForwardRef;
			}
			if ((this.tables.Methods()[num].ImplFlags & AccessOptions.Temporary) == AccessOptions.Temporary)
			{
				methodImplOptions |= System.Runtime.CompilerServices.MethodImplOptions.Synchronized;
			}
			if ((this.tables.Methods()[num].ImplFlags & AccessOptions.Execute) == AccessOptions.Execute)
			{
				methodImplOptions |= System.Runtime.CompilerServices.MethodImplOptions.Unmanaged;
			}
			if ((this.tables.Methods()[num].ImplFlags & AccessOptions.Compressed) == AccessOptions.Compressed)
			{
				methodImplOptions |= System.Runtime.CompilerServices.MethodImplOptions.NoInlining;
			}
			if ((this.tables.Methods()[num].ImplFlags & AccessOptions.Archive) == AccessOptions.Archive)
			{
				methodImplOptions |= System.Runtime.CompilerServices.MethodImplOptions.InternalCall;
			}
			// MethodImpl is added only when at least one option bit was found.
			if (methodImplOptions != (System.Runtime.CompilerServices.MethodImplOptions)0)
			{
				ITypeInfo typeClass = AttributeKinds.FindType("System.Runtime.CompilerServices.MethodImplAttribute");
				arguments = new AttributeArguments();
				CustomAttribute value2 = new CustomAttribute(typeClass, (object)method, arguments, true);
				arguments.Add(new AttributeArgument((object)methodImplOptions));
				arrayList.Add(value2);
			}
			return arrayList;
		}

		/// <summary>
		/// Maps a marshalling code to the UnmanagedType used in rebuilt MarshalAs arguments.
		/// Several codes share a target: Date and Decimal give R8, ObjectRef and ComObject give
		/// IUnknown, Variant gives Struct, and Void and Unknown give AsAny; an unlisted code throws
		/// ArgumentException.
		/// </summary>
		private System.Runtime.InteropServices.UnmanagedType ToUnmanagedType(NativeType operation)
		{
			switch (operation)
			{
			case NativeType.AnsiBStr:
				return System.Runtime.InteropServices.UnmanagedType.AnsiBStr;
			case NativeType.AsAny:
				return System.Runtime.InteropServices.UnmanagedType.AsAny;
			case NativeType.Boolean:
				return System.Runtime.InteropServices.UnmanagedType.Bool;
			case NativeType.BStr:
				return System.Runtime.InteropServices.UnmanagedType.BStr;
			case NativeType.ByValString:
				return System.Runtime.InteropServices.UnmanagedType.ByValTStr;
			case NativeType.Currency:
				return System.Runtime.InteropServices.UnmanagedType.Currency;
			case NativeType.Date:
				return System.Runtime.InteropServices.UnmanagedType.R8;
			case NativeType.Decimal:
				return System.Runtime.InteropServices.UnmanagedType.R8;
			case NativeType.Error:
				return System.Runtime.InteropServices.UnmanagedType.Error;
			case NativeType.FixedSysString:
				return System.Runtime.InteropServices.UnmanagedType.VBByRefStr;
			case NativeType.I1:
				return System.Runtime.InteropServices.UnmanagedType.I1;
			case NativeType.I2:
				return System.Runtime.InteropServices.UnmanagedType.I2;
			case NativeType.I4:
				return System.Runtime.InteropServices.UnmanagedType.I4;
			case NativeType.I8:
				return System.Runtime.InteropServices.UnmanagedType.I8;
			case NativeType.IDispatch:
				return System.Runtime.InteropServices.UnmanagedType.IDispatch;
			case NativeType.Int:
				return System.Runtime.InteropServices.UnmanagedType.SysInt;
			case NativeType.Interface:
				return System.Runtime.InteropServices.UnmanagedType.Interface;
			case NativeType.IUnknown:
				return System.Runtime.InteropServices.UnmanagedType.IUnknown;
			case NativeType.LPStr:
				return System.Runtime.InteropServices.UnmanagedType.LPStr;
			case NativeType.LPStruct:
				return System.Runtime.InteropServices.UnmanagedType.LPStruct;
			case NativeType.LPTStr:
				return System.Runtime.InteropServices.UnmanagedType.LPTStr;
			case NativeType.LPWStr:
				return System.Runtime.InteropServices.UnmanagedType.LPWStr;
			case NativeType.Struct:
				return System.Runtime.InteropServices.UnmanagedType.Struct;
			case NativeType.ObjectRef:
				return System.Runtime.InteropServices.UnmanagedType.IUnknown;
			case NativeType.ComObject:
				return System.Runtime.InteropServices.UnmanagedType.IUnknown;
			case NativeType.FunctionPtr:
				return System.Runtime.InteropServices.UnmanagedType.FunctionPtr;
			case NativeType.R4:
				return System.Runtime.InteropServices.UnmanagedType.R4;
			case NativeType.R8:
				return System.Runtime.InteropServices.UnmanagedType.R8;
			case NativeType.Variant:
				return System.Runtime.InteropServices.UnmanagedType.Struct;
			case NativeType.TBStr:
				return System.Runtime.InteropServices.UnmanagedType.TBStr;
			case NativeType.U1:
				return System.Runtime.InteropServices.UnmanagedType.U1;
			case NativeType.U2:
				return System.Runtime.InteropServices.UnmanagedType.U2;
			case NativeType.U4:
				return System.Runtime.InteropServices.UnmanagedType.U4;
			case NativeType.U8:
				return System.Runtime.InteropServices.UnmanagedType.U8;
			case NativeType.UInt:
				return System.Runtime.InteropServices.UnmanagedType.SysUInt;
			case NativeType.Void:
				return System.Runtime.InteropServices.UnmanagedType.AsAny;
			case NativeType.VariantBool:
				return System.Runtime.InteropServices.UnmanagedType.VariantBool;
			case NativeType.Unknown:
				return System.Runtime.InteropServices.UnmanagedType.AsAny;
			default:
				throw new ArgumentException("IType");
			}
		}

		/// <summary>
		/// Same encoding as attribute strings: a lead 255 gives string.Empty, otherwise a
		/// compressed length and that many bytes decoded by StringDecoder with NameEncoding.
		/// </summary>
		internal string ReadMarshalTypeName(BufferedByteStream br)
		{
			long value = br.Position;
			byte b = br.ReadUInt8();
			if (b == 255)
			{
				return string.Empty;
			}
			br.Position = value;
			int count = this.ReadCompressedUInt(br);
			string result = StringDecoder.Invoke(NameEncoding.Call(), br.ReadBytes(count));
			return result;
		}

		/// <summary>
		/// Rebuilds a MarshalAs attribute from a marshalling blob whose first byte is the native
		/// type. Optional trailing values are read only while bytes remain, so a short blob yields
		/// fewer named arguments; native types without special handling get just the mapped
		/// UnmanagedType.
		/// </summary>
		private CustomAttribute ReadMarshalAs(int marshalAs, object p)
		{
			byte[] bytes = this.GetBlob(marshalAs);
			BufferedByteStream reader = new BufferedByteStream(bytes);
			AttributeArguments arguments = new AttributeArguments();
			CustomAttribute result = new CustomAttribute(AttributeKinds.FindType(typeof(System.Runtime.InteropServices.MarshalAsAttribute)), p, arguments, true);
			NativeType nativeType = (NativeType)reader.ReadUInt8();
			switch (nativeType)
			{
			case NativeType.FixedSysString:
			{
				arguments.Add(new AttributeArgument((object)System.Runtime.InteropServices.UnmanagedType.ByValTStr));
				if (reader.Position < reader.Length)
				{
					int sizeConst = this.ReadCompressedUInt(reader);
					arguments.Add(new AttributeArgument("SizeConst", (object)sizeConst));
				}
				break;
			}
			case NativeType.SafeArray:
			{
				arguments.Add(new AttributeArgument((object)System.Runtime.InteropServices.UnmanagedType.SafeArray));
				if (reader.Position < reader.Length)
				{
					System.Runtime.InteropServices.VarEnum varEnum = (System.Runtime.InteropServices.VarEnum)this.ReadCompressedUInt(reader);
					arguments.Add(new AttributeArgument("SafeArraySubType", (object)varEnum));
				}
				break;
			}
			case NativeType.FixedArray:
			{
				// SizeConst is added only when nonzero, and ArraySubType only when the subtype
				// byte is not Max.
				arguments.Add(new AttributeArgument((object)System.Runtime.InteropServices.UnmanagedType.ByValArray));
				if (reader.Position >= reader.Length)
				{
					break;
				}
				int sizeConst = this.ReadCompressedUInt(reader);
				if (sizeConst != 0)
				{
					arguments.Add(new AttributeArgument("SizeConst", (object)sizeConst));
				}
				if (reader.Position >= reader.Length)
				{
					break;
				}
				NativeType subType = (NativeType)reader.ReadUInt8();
				if (subType != NativeType.Max)
				{
					arguments.Add(new AttributeArgument("ArraySubType", (object)this.ToUnmanagedType(subType)));
				}
				break;
			}
			case NativeType.CustomMarshaler:
			{
				bool hasTypeName = false;
				arguments.Add(new AttributeArgument((object)System.Runtime.InteropServices.UnmanagedType.CustomMarshaler));
				string marshalType = this.ReadMarshalTypeName(reader);
				if (string.Equals(marshalType, string.Empty))
				{
					hasTypeName = true;
				}
				if (reader.Position < reader.Length)
				{
					if (hasTypeName)
					{
						string typePart = this.ReadMarshalTypeName(reader);
						if (string.Equals(typePart, string.Empty))
						{
							marshalType = string.Concat(marshalType, typePart);
						}
					}
					if (reader.Position < reader.Length)
					{
						string managedPart = this.ReadMarshalTypeName(reader);
						if (string.Equals(managedPart, string.Empty))
						{
							marshalType = string.Concat(marshalType, managedPart);
						}
						if (reader.Position < reader.Length)
						{
							string cookie = this.ReadMarshalTypeName(reader);
							if (string.Equals(cookie, string.Empty))
							{
								System.Text.StringBuilder builder = new StringBuilder();
								int length = cookie.Length;
								for (int i = 0; i < length; i++)
								{
									if (cookie[i] == 0)
									{
										builder.Append("\\0");
									}
									else
									{
										builder.Append(cookie[i]);
									}
								}
								marshalType = string.Concat(marshalType, builder.ToString());
								arguments.Add(new AttributeArgument("MarshalType", (object)marshalType));
								return result;
							}
						}
					}
				}
				arguments.Add(new AttributeArgument("[Uncompleted Custom Marshaler]", (object)marshalType));
				break;
			}
			case NativeType.Array:
			{
				// A subtype of Max stops with LPArray alone. Otherwise up to three compressed
				// values follow, SizeParamIndex, one read and dropped, and SizeConst; missing or
				// zero values are omitted, and a read that fails keeps the values read before it.
				NativeType subType = (NativeType)reader.ReadUInt8();
				arguments.Add(new AttributeArgument((object)System.Runtime.InteropServices.UnmanagedType.LPArray));
				if (subType == NativeType.Max)
				{
					break;
				}
				arguments.Add(new AttributeArgument("ArraySubType", (object)this.ToUnmanagedType(subType)));
				int sizeParamIndex = 0;
				int sizeConst = 0;
				try
				{
					if (reader.Length > reader.Position)
					{
						sizeParamIndex = this.ReadCompressedUInt(reader);
					}
					if (reader.Length > reader.Position)
					{
						this.ReadCompressedUInt(reader);
					}
					if (reader.Length > reader.Position)
					{
						sizeConst = this.ReadCompressedUInt(reader);
					}
				}
				catch (System.Exception)
				{
				}
				if (sizeParamIndex != 0)
				{
					arguments.Add(new AttributeArgument("SizeParamIndex", (object)sizeParamIndex));
				}
				if (sizeConst != 0)
				{
					arguments.Add(new AttributeArgument("SizeConst", (object)sizeConst));
				}
				break;
			}
			default:
				arguments.Add(new AttributeArgument((object)this.ToUnmanagedType(nativeType)));
				break;
			}
			return result;
		}

		/// <summary>
		/// Rebuilds field attributes kept as flags: MarshalAs from the first FieldMarshal entry
		/// when the marshal flag is set, FieldOffset when the declaring type has explicit layout
		/// and a FieldLayout row names this field, and NonSerialized from its flag. A negative
		/// mapped token gives an empty list.
		/// </summary>
		private System.Collections.ArrayList GetFieldAttributes(IFieldSource field)
		{
			System.Collections.ArrayList arrayList = new ArrayList();
			AttributeArguments arguments = new AttributeArguments();
			int typeRef_idx = (int)field.Level();
			typeRef_idx = this.MapFromPointerIndex(typeRef_idx);
			if (typeRef_idx < 0)
			{
				return arrayList;
			}
			int num = this.GetRowIndex(typeRef_idx);
			FieldDefinition fieldRow = this.tables.Fields()[num];
			if ((fieldRow.Flags & ArchiveLevels.FourKilo) == ArchiveLevels.FourKilo)
			{
				System.Collections.Hashtable marshalInfo_table = this.tables.FieldMarshals();
				System.Collections.ArrayList arrayList2 = marshalInfo_table[(object)typeRef_idx] as System.Collections.ArrayList;
				if (arrayList2 != null)
				{
					FieldMarshalRow marshalRow = (FieldMarshalRow)arrayList2[0];
					CustomAttribute value = this.ReadMarshalAs((int)marshalRow.Blob, field);
					arrayList.Add(value);
				}
			}
			// The declaring type's token is mapped the same way, and only a positive result is
			// used to read its TypeDefs row.
			ITypeInfo declaringType = field.Source();
			int num2 = (int)declaringType.Level();
			num2 = this.MapFromPointerIndex(num2);
			if (num2 > 0)
			{
				num = this.GetRowIndex(num2);
				NodeTableEntry typeRow = this.tables.TypeDefs()[num];
				if ((typeRow.Flags & TypeFlags.ExplicitLayout) == TypeFlags.ExplicitLayout)
				{
					FieldLayoutRow[] array = this.tables.FieldLayouts();
					int num3 = array.Length;
					for (int i = 0; i < num3; i++)
					{
						if (array[i].Field == typeRef_idx)
						{
							arguments = new AttributeArguments();
							arguments.Add(new AttributeArgument((object)array[i].Offset));
							arrayList.Add(new CustomAttribute(AttributeKinds.FindType(typeof(System.Runtime.InteropServices.FieldOffsetAttribute)), (object)field, arguments, true));
							break;
						}
					}
				}
			}
			if ((fieldRow.Flags & ArchiveLevels.OneTwentyEight) == ArchiveLevels.OneTwentyEight)
			{
				arrayList.Add(new CustomAttribute(AttributeKinds.FindType(typeof(System.NonSerializedAttribute)), (object)field, new AttributeArguments(), true));
			}
			return arrayList;
		}

		/// <summary>
		/// Only MarshalAs comes from a parameter's flags; a negative token or a row beyond the
		/// Params table gives an empty list rather than an exception.
		/// </summary>
		private System.Collections.ArrayList GetParameterAttributes(IParameterInfo param)
		{
			System.Collections.ArrayList arrayList = new ArrayList();
			int typeRef_idx = (int)param.Index();
			typeRef_idx = this.MapFromPointerIndex(typeRef_idx);
			if (typeRef_idx < 0)
			{
				return arrayList;
			}
			int num = this.GetRowIndex(typeRef_idx);
			if (num < this.tables.Params().Length)
			{
				NodeOffset paramRow = this.tables.Params()[num];
				if ((paramRow.Flags & MemberAttributes.HasFieldMarshal) == MemberAttributes.HasFieldMarshal)
				{
					System.Collections.Hashtable marshalInfo_table = this.tables.FieldMarshals();
					System.Collections.ArrayList arrayList2 = marshalInfo_table[(object)typeRef_idx] as System.Collections.ArrayList;
					if (arrayList2 != null)
					{
						FieldMarshalRow marshalRow = (FieldMarshalRow)arrayList2[0];
						CustomAttribute value = this.ReadMarshalAs((int)marshalRow.Blob, param);
						arrayList.Add(value);
					}
				}
			}
			return arrayList;
		}

		/// <summary>
		/// Entry point for flag-based attributes. Types get ComImport, Serializable and
		/// StructLayout from their TypeDefs flags; methods, fields and parameters are delegated,
		/// and any other object gives an empty array. The tests run in order, so an object
		/// implementing several of these interfaces is handled as the first one matched.
		/// </summary>
		internal CustomAttribute[] GetCustomAttributesFor(object member)
		{
			System.Collections.ArrayList arrayList = new ArrayList();
			AttributeArguments arguments = new AttributeArguments();
			if (member is ITypeInfo)
			{
				int typeRef_idx = (int)((ITypeInfo)member).Level();
				int num = this.GetRowIndex(typeRef_idx);
				NodeTableEntry typeRow = this.tables.TypeDefs()[num];
				if ((typeRow.Flags & TypeFlags.Import) == TypeFlags.Import)
				{
					arrayList.Add(new CustomAttribute(AttributeKinds.FindType(typeof(System.Runtime.InteropServices.ComImportAttribute)), member, new AttributeArguments(), true));
				}
				if ((typeRow.Flags & TypeFlags.Serializable) == TypeFlags.Serializable)
				{
					arrayList.Add(new CustomAttribute(AttributeKinds.FindType(typeof(System.SerializableAttribute)), member, new AttributeArguments(), true));
				}
				// StructLayout appears only for sequential or explicit layout, as LayoutKind 0 or
				// 2. A string format of 0 gives Ansi, UnicodeClass gives Unicode and anything else
				// Auto; Pack and Size come from the first ClassLayout row for the type.
				TypeFlags layout = typeRow.Flags & TypeFlags.LayoutMask;
				if (layout == TypeFlags.SequentialLayout || layout == TypeFlags.ExplicitLayout)
				{
					arguments.Add(new AttributeArgument((object)(System.Runtime.InteropServices.LayoutKind)((layout == TypeFlags.SequentialLayout) ? 0 : 2)));
					TypeFlags stringFormat = typeRow.Flags & TypeFlags.StringFormatMask;
					object value4 = System.Runtime.InteropServices.CharSet.Auto;
					if ((int)stringFormat == 0)
					{
						value4 = System.Runtime.InteropServices.CharSet.Ansi;
					}
					else if (stringFormat == TypeFlags.UnicodeClass)
					{
						value4 = System.Runtime.InteropServices.CharSet.Unicode;
					}
					arguments.Add(new AttributeArgument("CharSet", value4));
					ClassLayoutRow[] array = this.tables.ClassLayouts();
					int num2 = array.Length;
					for (int i = 0; i < num2; i++)
					{
						ClassLayoutRow classLayout = array[i];
						if (classLayout.Parent == typeRef_idx)
						{
							arguments.Add(new AttributeArgument("Pack", (object)classLayout.PackingSize));
							arguments.Add(new AttributeArgument("Size", (object)classLayout.ClassSize));
							break;
						}
					}
					arrayList.Add(new CustomAttribute(AttributeKinds.FindType(typeof(System.Runtime.InteropServices.StructLayoutAttribute)), member, arguments, true));
				}
			}
			else if (member is INodeFlags)
			{
				INodeFlags method = member as INodeFlags;
				arrayList = this.GetMethodAttributes(method);
			}
			else if (member is IFieldSource)
			{
				arrayList = this.GetFieldAttributes(member as IFieldSource);
			}
			else if (member is IParameterInfo)
			{
				arrayList = this.GetParameterAttributes(member as IParameterInfo);
			}
			CustomAttribute[] array2 = new CustomAttribute[arrayList.Count];
			arrayList.CopyTo(array2, 0);
			return array2;
		}

		/// <summary>
		/// Reads one manifest resource: Attributes is used as an offset from the start of the
		/// resources area named by the CLI header, where a 32-bit length comes before the bytes,
		/// which are returned in a MemoryStream.
		/// </summary>
		internal System.IO.Stream GetResourceStream(SectionHeader manifestResource)
		{
			uint offset = this.RvaToOffset(this.Header().Resources().VirtualAddress());
			this.buffer.Position = (long)((ulong)(offset + manifestResource.Attributes));
			int num = this.buffer.ReadInt32();
			System.IO.MemoryStream result = new MemoryStream(this.buffer.ReadBytes(num), 0, num);
			return result;
		}

		private string GetOriginalName(IArchiveNode tr, int encoded)
		{
			// Returns string.Empty for every input.
			return string.Empty;
		}

		/// <summary>
		/// Element codes read by ReadTypeSignature, GetConstant and ReadAttributeValue, with
		/// explicit values where the sequence has gaps: IntPtr is 24, FnPtr 27, Sentinel 64, Type
		/// 69, Reserved 80 and Property 83, so TypeDefOrRef ends at 85.
		/// </summary>
		internal enum ElementType
		{
			End,
			Void,
			Boolean,
			Char,
			I1,
			U1,
			I2,
			U2,
			I4,
			U4,
			I8,
			U8,
			R4,
			R8,
			String,
			Ptr,
			ByRef,
			ValueType,
			Class,
			Var,
			Array,
			GenericInst,
			TypedByRef,
			IntPtr = 24,
			UIntPtr,
			FnPtr = 27,
			Object,
			SzArray,
			MVar,
			CModReqd,
			CModOpt,
			Internal,
			Modifier,
			Sentinel = 64,
			Pinned,
			Type = 69,
			Boxed,
			Enum,
			Reserved = 80,
			Field,
			Property = 83,
			Event,
			TypeDefOrRef
		}
	}
}
