/*
 * Declares internal bit-flag enums and the interfaces for a node, group and item hierarchy, in
 * which IArchiveGroup joins INodeFlags and IArchiveItem and adds Root and Clone. In several enums
 * more than one name shares a value, so a flag test cannot tell those names apart.
 */
using System;
using System.IO;

namespace Metadata
{
	[Flags]
	internal enum AccessOptions : int
	{
		/// <summary>
		/// Both and ReadWrite both equal Read|Write (1|2 = 3), and Execute and Append share the bit
		/// 4.
		/// </summary>
		Both = 3,
		None = 0,
		Read = 1,
		Write = 2,
		ReadWrite = 3,
		Execute = 4,
		Append = 4,
		Empty = 0,
		Hidden = 16,
		Normal = 128,
		Archive = 4096,
		Temporary = 32,
		Compressed = 8,
		/// <summary>
		/// All is 65535, the low 16 bits, so it covers every flag named above.
		/// </summary>
		All = 65535
	}

	[Flags]
	internal enum ArchiveLevels : int
	{
		Everything = 7,
		Nothing = 0,
		First = 1,
		Second = 2,
		/// <summary>
		/// Third to Sixth are combinations rather than separate bits, for example Fifth = 5 =
		/// First|Fourth, and Everything = 7 sets all three low bits.
		/// </summary>
		Third = 3,
		Fourth = 4,
		Fifth = 5,
		Sixth = 6,
		Sixteen = 16,
		ThirtyTwo = 32,
		SixtyFour = 64,
		OneTwentyEight = 128,
		FiveTwelve = 512,
		EightKilo = 8192,
		/// <summary>
		/// Mixed = 38144 = ThirtyTwoKilo|FourKilo|OneKilo|TwoFiftySix (32768+4096+1024+256).
		/// </summary>
		Mixed = 38144,
		OneKilo = 1024,
		FourKilo = 4096,
		ThirtyTwoKilo = 32768,
		TwoFiftySix = 256
	}

	internal interface IEntryWriter : IBinaryWritable
	{
		string Title { get; }
		void WriteHeader(BinaryWriter writer, uint offset);
	}

	internal interface IArchiveNode
	{
		string DisplayName();
		string Description();
		string Identifier();
		ITypeInfo[] GetChildren();
		ITypeInfo FindChild(string name);
		AssemblyDescriptor Parent();
		AssemblyDescriptor[] GetAncestors();
		CustomAttribute[] GetAttributes();
		ResourceDirectory[] GetLinks();
		ResourceDirectory FindLink(string name);
		IArchiveGroup Owner();
		string[] GetTags();
		ResourceEntry OpenEntry(string name);
		Stream OpenStream(string name);
	}

	internal interface IArchiveGroup : INodeFlags, IArchiveItem
	{
		ITypeInfo Root();
		IArchiveGroup Clone();
	}

	[Flags]
	internal enum ArchiveSeverity : int
	{
		None = 0,
		Minimal = 1,
		Low = 1,
		Medium = 2,
		/// <summary>
		/// Mixed = Low|Medium (1|2); Extended = 9 = 8|1, Custom = 11 = 8|2|1, and Full = 15 sets
		/// the low four bits.
		/// </summary>
		Mixed = 3,
		High = 4,
		Critical = 5,
		Severe = 6,
		Maximum = 7,
		Extended = 9,
		Custom = 11,
		Alternate = 5,
		Full = 15,
		Strict = 16,
		Relaxed = 32,
		Lenient = 64
	}

	[Flags]
	internal enum EntryTraits : int
	{
		Unset = 0,
		Primary = 1,
		Secondary = 2,
		Tertiary = 4,
		Quaternary = 8,
		Quinary = 16,
		Senary = 32,
		Septenary = 64,
		Octary = 128,
		Nonary = 256,
		Denary = 512,
		Undenary = 1024,
		Duodenary = 2048,
		Tredenary = 4096,
		Quattuordenary = 8192,
		/// <summary>
		/// Mask12 = Tertiary|Quaternary (4|8); Mask32896 = Sexdenary|Octary (32768+128).
		/// </summary>
		Mask12 = 12,
		Quindenary = 16384,
		Sexdenary = 32768,
		Mask32896 = 32896,
		Bit65536 = 65536,
		Bit131072 = 131072,
		Bit262144 = 262144,
		Bit524288 = 524288,
		Bit1048576 = 1048576,
		Bit2097152 = 2097152,
		Bit4194304 = 4194304,
		Bit8388608 = 8388608,
		Bit16777216 = 16777216,
		Bit33554432 = 33554432,
		Bit67108864 = 67108864,
		Bit134217728 = 134217728
	}

	internal interface IArchiveItem
	{
		string Caption();
		int Level();
		ITypeInfo Source();
		CustomAttribute[] GetValues();
	}

	[Flags]
	internal enum FileAttributesMask : ushort
	{
		Alpha = 1,
		/// <summary>
		/// Beta and Epsilon both equal Gamma|Delta (2|4 = 6); FortyEight = Sixteen|ThirtyTwo.
		/// </summary>
		Beta = 6,
		None = 0,
		Gamma = 2,
		Delta = 4,
		Epsilon = 6,
		Zero = 0,
		Sixteen = 16,
		ThirtyTwo = 32,
		FortyEight = 48,
		Clear = 0,
		Bit4096 = 4096,
		Bit8192 = 8192,
		/// <summary>
		/// Mask12288 = Bit4096|Bit8192; Mask1792 = 256|512|1024, Mask768 = 256|512 and Mask1280 =
		/// 256|1024.
		/// </summary>
		Mask12288 = 12288,
		Bit64 = 64,
		Mask1792 = 1792,
		Bit256 = 256,
		Bit512 = 512,
		Mask768 = 768,
		Bit1024 = 1024,
		Mask1280 = 1280
	}
}
