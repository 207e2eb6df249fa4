/*
 * Declares the contracts and constants of the Catalog namespace: three interfaces, three enums and
 * a long run of sealed holder classes. IDescriptor extends IRecord with flag queries, a byte
 * payload and two child lists, and reports its attributes as AccessFlags2. IResource hands out
 * IMetaType children by name or by index, along with a Stream for its content. IPositionSource
 * turns an int position into another int through Lookup or Remap. Each holder class has one static
 * readonly field, named Instance or Default, set to a new object of its own class, and declares
 * nothing else. None of this code runs logic or shares mutable state, so no call order is
 * required.
 */
namespace Catalog
{
   using System;
   using System.IO;
   using System.Runtime.CompilerServices;
   
   /// <summary>
   /// An implementer must supply every member inherited from IRecord as well as the members below.
   /// </summary>
   internal interface IDescriptor : IRecord
    {
       /// <summary>
       /// Both list members return arrays, so callers get a fixed-length collection; whether it is
       /// a fresh copy or shared with the implementer depends on the implementing class.
       /// </summary>
       IMetaProperty[] GetItems();
       /// <summary>
       /// The [SpecialName] attribute from System.Runtime.CompilerServices marks each parameterless
       /// query below, but each one is still declared as a method, so callers write Owner() with
       /// parentheses and implementers supply matching methods.
       /// </summary>
       [SpecialName]
       AccessFlags Owner();
       [SpecialName]
       MemberFlags Schema();
       [SpecialName]
       bool IsReadOnly();
       [SpecialName]
       bool IsHidden();
       [SpecialName]
       bool IsSealed();
       [SpecialName]
       bool IsAbstract();
       [SpecialName]
       bool IsStatic();
       [SpecialName]
       bool IsPublic();
       [SpecialName]
       bool IsPrivate();
       [SpecialName]
       bool IsVirtual();
       [SpecialName]
       bool IsNullable();
       [SpecialName]
       bool IsOptional();
       [SpecialName]
       bool IsFlagged();
       [SpecialName]
       bool IsCached();
       [SpecialName]
       bool IsDeleted();
       /// <summary>
       /// Attributes is the one member typed as AccessFlags2, the flags enum declared later in this
       /// file; Owner returns a different type, AccessFlags, so the two results cannot be combined
       /// without a cast.
       /// </summary>
       [SpecialName]
       AccessFlags2 Attributes();
       [SpecialName]
       byte[] Payload();
       [SpecialName]
       bool IsDirty();
       /// <summary>
       /// GetEntries returns IMetaType items, the same element type that IResource.GetChildren and
       /// both Find overloads return, so descriptor entries and resource children can go through
       /// the same code.
       /// </summary>
       IMetaType[] GetEntries();
    }

   /// <summary>
   /// Each holder class has one shape: a sealed class whose only member is a static readonly field
   /// set to a new instance of itself, giving one shared object reachable as
   /// InstanceHolder01.Instance.
   /// </summary>
   internal sealed class InstanceHolder01
    {
       /// <summary>
       /// No class can derive from a sealed class, so protected internal grants only its internal
       /// half, access from this assembly. The runtime runs the field initializer once per type, so
       /// every read sees the same reference.
       /// </summary>
       protected internal static readonly InstanceHolder01 Instance = new InstanceHolder01();
    }

   internal sealed class InstanceHolder02
    {
       protected internal static readonly InstanceHolder02 Instance = new InstanceHolder02();
    }

   internal sealed class InstanceHolder03
    {
       protected internal static readonly InstanceHolder03 Instance = new InstanceHolder03();
    }

   /// <summary>
   /// Default holders differ from Instance holders only in the field's name and its plain internal
   /// modifier; code in this assembly reaches both kinds the same way.
   /// </summary>
   internal sealed class DefaultHolder01
    {
       /// <summary>
       /// No constructor is declared, so C# supplies a public parameterless one; new
       /// DefaultHolder01() elsewhere would make a separate object, and Default is the shared
       /// reference only for code that reads this field.
       /// </summary>
       internal static readonly DefaultHolder01 Default = new DefaultHolder01();
    }

   internal sealed class InstanceHolder04
    {
       protected internal static readonly InstanceHolder04 Instance = new InstanceHolder04();
    }

   internal sealed class DefaultHolder02
    {
       internal static readonly DefaultHolder02 Default = new DefaultHolder02();
    }

   internal sealed class InstanceHolder05
    {
       protected internal static readonly InstanceHolder05 Instance = new InstanceHolder05();
    }

   internal sealed class InstanceHolder06
    {
       protected internal static readonly InstanceHolder06 Instance = new InstanceHolder06();
    }

   internal sealed class InstanceHolder07
    {
       protected internal static readonly InstanceHolder07 Instance = new InstanceHolder07();
    }

   /// <summary>
   /// Lookup and Remap have the same signature, int in and int out, so the compiler accepts either
   /// at a call site and the caller must choose by name.
   /// </summary>
   internal interface IPositionSource
    {
       ushort GetShortCode();
       uint GetHash();
       int GetSize();
       /// <summary>
       /// GetOffset and GetLength both return int, so an end position computed as their sum wraps
       /// in unchecked code, e.g. 2147483000 + 1000 gives -2147483296.
       /// </summary>
       int GetOffset();
       int GetLength();
       int Lookup(int position);
       int Remap(int position);
    }

   internal sealed class DefaultHolder03
    {
       /// <summary>
       /// No holder declares a static constructor, so the runtime may run this initializer at any
       /// point before the first read of Default, not exactly at that read.
       /// </summary>
       internal static readonly DefaultHolder03 Default = new DefaultHolder03();
    }

   internal sealed class InstanceHolder08
    {
       protected internal static readonly InstanceHolder08 Instance = new InstanceHolder08();
    }

   internal sealed class InstanceHolder09
    {
       protected internal static readonly InstanceHolder09 Instance = new InstanceHolder09();
    }

   internal sealed class DefaultHolder04
    {
       internal static readonly DefaultHolder04 Default = new DefaultHolder04();
    }

   internal sealed class InstanceHolder10
    {
       protected internal static readonly InstanceHolder10 Instance = new InstanceHolder10();
    }

   /// <summary>
   /// With [Flags], ToString and Enum.Parse treat a value as a set of named bits; an exact name
   /// still wins, so Write | Append (2 | 4 = 6) prints as Delete.
   /// </summary>
   [Flags]
   internal enum AccessFlags2 : int
    {
       None = 0,
       Read = 1,
       /// <summary>
       /// Query reuses value 1 and Run reuses value 5, making them aliases of Read and Execute;
       /// comparisons cannot tell them apart, and ToString returns one of the two names.
       /// </summary>
       Query = 1,
       Write = 2,
       ReadWrite = 3,
       Append = 4,
       /// <summary>
       /// Several values share bits: Execute 5 is Read|Append (1|4), Delete 6 is Write|Append,
       /// Manage 7 is Read|Write|Append, Share 9 is Read|8 and Lock 11 is Read|Write|8, so
       /// HasFlag(Execute) is true for Manage as well.
       /// </summary>
       Execute = 5,
       Delete = 6,
       Manage = 7,
       Share = 9,
       Lock = 11,
       Run = 5,
       /// <summary>
       /// All is 15, the bits 1, 2, 4 and 8, so it leaves out Create 16, Admin 32 and Extended 64;
       /// setting every named bit gives 127.
       /// </summary>
       All = 15,
       Create = 16,
       Admin = 32,
       Extended = 64,
    }

   internal sealed class DefaultHolder05
    {
       internal static readonly DefaultHolder05 Default = new DefaultHolder05();
    }

   internal sealed class InstanceHolder11
    {
       protected internal static readonly InstanceHolder11 Instance = new InstanceHolder11();
    }

   internal sealed class InstanceHolder12
    {
       /// <summary>
       /// Comparing an object to Instance with == tests reference identity, since the class
       /// declares no operator and no Equals override.
       /// </summary>
       protected internal static readonly InstanceHolder12 Instance = new InstanceHolder12();
    }

   internal sealed class DefaultHolder06
    {
       internal static readonly DefaultHolder06 Default = new DefaultHolder06();
    }

   internal sealed class InstanceHolder13
    {
       protected internal static readonly InstanceHolder13 Instance = new InstanceHolder13();
    }

   internal sealed class InstanceHolder14
    {
       protected internal static readonly InstanceHolder14 Instance = new InstanceHolder14();
    }

   internal sealed class InstanceHolder15
    {
       protected internal static readonly InstanceHolder15 Instance = new InstanceHolder15();
    }

   internal sealed class InstanceHolder16
    {
       protected internal static readonly InstanceHolder16 Instance = new InstanceHolder16();
    }

   internal sealed class DefaultHolder07
    {
       internal static readonly DefaultHolder07 Default = new DefaultHolder07();
    }

   internal sealed class InstanceHolder17
    {
       protected internal static readonly InstanceHolder17 Instance = new InstanceHolder17();
    }

   internal sealed class InstanceHolder18
    {
       protected internal static readonly InstanceHolder18 Instance = new InstanceHolder18();
    }

   internal sealed class InstanceHolder19
    {
       protected internal static readonly InstanceHolder19 Instance = new InstanceHolder19();
    }

   internal sealed class InstanceHolder20
    {
       protected internal static readonly InstanceHolder20 Instance = new InstanceHolder20();
    }

   internal sealed class InstanceHolder21
    {
       protected internal static readonly InstanceHolder21 Instance = new InstanceHolder21();
    }

   internal sealed class InstanceHolder22
    {
       protected internal static readonly InstanceHolder22 Instance = new InstanceHolder22();
    }

   /// <summary>
   /// Each ShortLevel value is a single bit from 1 to 32 stored as a short, but the enum has no
   /// [Flags], so Alpha | Gamma gives 5, which ToString prints as "5"; default(ShortLevel) is 0,
   /// which has no name.
   /// </summary>
   internal enum ShortLevel : short
    {
       Alpha = 1,
       Beta = 2,
       Gamma = 4,
       Delta = 8,
       Epsilon = 16,
       Zeta = 32,
    }

   internal sealed class InstanceHolder23
    {
       protected internal static readonly InstanceHolder23 Instance = new InstanceHolder23();
    }

   [Flags]
   internal enum Behavior : int
    {
       Enabled = 1,
       /// <summary>
       /// Disabled is 0, so HasFlag(Behavior.Disabled) is true for every value; testing for the
       /// disabled state takes a check such as (value &amp; Enabled) == 0.
       /// </summary>
       Disabled = 0,
       /// <summary>
       /// Mask 48 (0x30) covers the bits 16 and 32, so value &amp; Mask keeps only those two, e.g.
       /// 0x8031 &amp; 48 = 48 and 0x8011 &amp; 48 = 16.
       /// </summary>
       Mask = 48,
       Extra = 256,
       /// <summary>
       /// High 32768 (0x8000) and Medium 16384 (0x4000) are separate bits, so one value can carry
       /// both; Extra 256 (0x100) shares no bit with Mask or Enabled.
       /// </summary>
       High = 32768,
       Medium = 16384,
    }

   internal sealed class InstanceHolder24
    {
       protected internal static readonly InstanceHolder24 Instance = new InstanceHolder24();
    }

   internal sealed class DefaultHolder08
    {
       internal static readonly DefaultHolder08 Default = new DefaultHolder08();
    }

   internal sealed class InstanceHolder25
    {
       protected internal static readonly InstanceHolder25 Instance = new InstanceHolder25();
    }

   internal interface IResource
    {
       /// <summary>
       /// Name, Location, Content and IsLoaded carry [SpecialName] like the IDescriptor queries,
       /// but GetChildren and both Find overloads do not.
       /// </summary>
       [SpecialName]
       string Name();
       IMetaType[] GetChildren();
       /// <summary>
       /// Overload resolution picks Find by argument type: a string selects the name lookup and an
       /// int the index lookup, and a null literal binds to the string overload because int cannot
       /// be null.
       /// </summary>
       IMetaType Find(string name);
       IMetaType Find(int index);
       [SpecialName]
       IRecordProvider Location();
       [SpecialName]
       Stream Content();
       [SpecialName]
       bool IsLoaded();
    }

   internal sealed class DefaultHolder09
    {
       internal static readonly DefaultHolder09 Default = new DefaultHolder09();
    }

   internal sealed class InstanceHolder26
    {
       protected internal static readonly InstanceHolder26 Instance = new InstanceHolder26();
    }

   internal sealed class InstanceHolder27
    {
       protected internal static readonly InstanceHolder27 Instance = new InstanceHolder27();
    }

   internal sealed class InstanceHolder28
    {
       protected internal static readonly InstanceHolder28 Instance = new InstanceHolder28();
    }

   internal sealed class InstanceHolder29
    {
       protected internal static readonly InstanceHolder29 Instance = new InstanceHolder29();
    }

   internal sealed class InstanceHolder30
    {
       protected internal static readonly InstanceHolder30 Instance = new InstanceHolder30();
    }

   internal sealed class InstanceHolder31
    {
       protected internal static readonly InstanceHolder31 Instance = new InstanceHolder31();
    }

   internal sealed class InstanceHolder32
    {
       protected internal static readonly InstanceHolder32 Instance = new InstanceHolder32();
    }

   internal sealed class InstanceHolder33
    {
       protected internal static readonly InstanceHolder33 Instance = new InstanceHolder33();
    }

   internal sealed class DefaultHolder10
    {
       /// <summary>
       /// Only the initializer assigns a readonly static field here, since there is no static
       /// constructor, so after type initialization the reference never changes.
       /// </summary>
       internal static readonly DefaultHolder10 Default = new DefaultHolder10();
    }

   internal sealed class InstanceHolder34
    {
       protected internal static readonly InstanceHolder34 Instance = new InstanceHolder34();
    }

   internal sealed class DefaultHolder11
    {
       internal static readonly DefaultHolder11 Default = new DefaultHolder11();
    }

   internal sealed class DefaultHolder12
    {
       internal static readonly DefaultHolder12 Default = new DefaultHolder12();
    }

   internal sealed class DefaultHolder13
    {
       internal static readonly DefaultHolder13 Default = new DefaultHolder13();
    }

   internal sealed class DefaultHolder14
    {
       internal static readonly DefaultHolder14 Default = new DefaultHolder14();
    }

   internal sealed class DefaultHolder15
    {
       internal static readonly DefaultHolder15 Default = new DefaultHolder15();
    }

   internal sealed class InstanceHolder35
    {
       protected internal static readonly InstanceHolder35 Instance = new InstanceHolder35();
    }

   internal sealed class DefaultHolder16
    {
       internal static readonly DefaultHolder16 Default = new DefaultHolder16();
    }

   internal sealed class InstanceHolder36
    {
       protected internal static readonly InstanceHolder36 Instance = new InstanceHolder36();
    }

   internal sealed class InstanceHolder37
    {
       protected internal static readonly InstanceHolder37 Instance = new InstanceHolder37();
    }

   internal sealed class InstanceHolder38
    {
       protected internal static readonly InstanceHolder38 Instance = new InstanceHolder38();
    }

   internal sealed class DefaultHolder17
    {
       internal static readonly DefaultHolder17 Default = new DefaultHolder17();
    }

   internal sealed class InstanceHolder39
    {
       protected internal static readonly InstanceHolder39 Instance = new InstanceHolder39();
    }

   internal sealed class InstanceHolder40
    {
       protected internal static readonly InstanceHolder40 Instance = new InstanceHolder40();
    }

   internal sealed class InstanceHolder41
    {
       protected internal static readonly InstanceHolder41 Instance = new InstanceHolder41();
    }

   internal sealed class InstanceHolder42
    {
       protected internal static readonly InstanceHolder42 Instance = new InstanceHolder42();
    }

   internal sealed class DefaultHolder18
    {
       internal static readonly DefaultHolder18 Default = new DefaultHolder18();
    }

   internal sealed class InstanceHolder43
    {
       protected internal static readonly InstanceHolder43 Instance = new InstanceHolder43();
    }

   internal sealed class DefaultHolder19
    {
       internal static readonly DefaultHolder19 Default = new DefaultHolder19();
    }

   internal sealed class InstanceHolder44
    {
       protected internal static readonly InstanceHolder44 Instance = new InstanceHolder44();
    }

   internal sealed class InstanceHolder45
    {
       protected internal static readonly InstanceHolder45 Instance = new InstanceHolder45();
    }

   internal sealed class InstanceHolder46
    {
       protected internal static readonly InstanceHolder46 Instance = new InstanceHolder46();
    }

   internal sealed class DefaultHolder20
    {
       internal static readonly DefaultHolder20 Default = new DefaultHolder20();
    }

   internal sealed class InstanceHolder47
    {
       protected internal static readonly InstanceHolder47 Instance = new InstanceHolder47();
    }

   internal sealed class DefaultHolder21
    {
       internal static readonly DefaultHolder21 Default = new DefaultHolder21();
    }

   internal sealed class DefaultHolder22
    {
       internal static readonly DefaultHolder22 Default = new DefaultHolder22();
    }

   internal sealed class InstanceHolder48
    {
       protected internal static readonly InstanceHolder48 Instance = new InstanceHolder48();
    }

   internal sealed class DefaultHolder23
    {
       internal static readonly DefaultHolder23 Default = new DefaultHolder23();
    }

   internal sealed class InstanceHolder49
    {
       protected internal static readonly InstanceHolder49 Instance = new InstanceHolder49();
    }

   internal sealed class DefaultHolder24
    {
       internal static readonly DefaultHolder24 Default = new DefaultHolder24();
    }

   internal sealed class InstanceHolder50
    {
       protected internal static readonly InstanceHolder50 Instance = new InstanceHolder50();
    }

   internal sealed class InstanceHolder51
    {
       /// <summary>
       /// Like every holder above, InstanceHolder51 has no instance fields, so its shared object
       /// carries no data of its own, only its type and its reference.
       /// </summary>
       protected internal static readonly InstanceHolder51 Instance = new InstanceHolder51();
    }
}
