/*
 * Models a type read from a module's metadata tables, or one built by name as a nested type,
 * generic parameter or generic instance, and answers reflection-style queries about it. Most data
 * is computed on first request from the rows the module's provider exposes and then cached in
 * fields: namespace, base type, enclosing type, interfaces, nested types, events and properties.
 * Methods, constructors and fields are loaded together by EnsureMembersLoaded. That call also
 * fills the token-keyed members table read by GetMemberAt, GetMember and GetMembers. Flag queries
 * mask the stored TypeFlags, while kind queries such as IsEnum or IsValueType walk the BaseType
 * chain and compare full names with System types.
 */
using System;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using System.Text;
#pragma warning disable 1591
namespace Metadata
{
 internal sealed class RuntimeTypeInfo : NamedReference, ITypeInfo, IArchiveItem
 {
  /// <summary>
  /// The TypeDef row this type came from. Its NamespaceIndex, Extends, MethodList and FieldList
  /// drive the lazy loaders. The name-based constructors leave it unset.
  /// </summary>
  private NodeTableEntry rawInfo;
  /// <summary>
  /// Null means not read yet; Namespace() fills it on first call.
  /// </summary>
  private string namespaceName = null;//namespace
  /// <summary>
  /// Built once by FullName() when null. The generic-parameter constructors set it to an empty
  /// string, so it is never rebuilt for them. AppendGenericArgumentNames overwrites it.
  /// </summary>
  private string fullName;
  private TypeFlags attributes;
  /// <summary>
  /// Enclosing-type cache. sourceResolved separates "not looked up" from "looked up and none
  /// found", so a top-level type scans the nested-class rows only once.
  /// </summary>
  private ITypeInfo source = null;
  private bool sourceResolved;
  private ITypeInfo[] interfaces;
  private ITypeInfo baseType = null;
  /// <summary>
  /// Filled together with constructors by LoadMethods: constructors go to one array and every other
  /// method to this one.
  /// </summary>
  private IArchiveGroup[] methods = null;
  private IArchiveGroup[] constructors;
  private ITypeInfo[] nestedTypes = null;
  private IFieldSource[] fields = null;
  private ICustomAttributes[] properties = null;
  private IPropertySource[] events = null;
  /// <summary>
  /// Set to this by the metadata constructor when the type has generic parameters, and to the
  /// definition by the instance constructor. ContainsGenericParameters and GetElementType return
  /// it.
  /// </summary>
  private ITypeInfo genericTypeDefinition;
  private ITypeInfo[] genericArguments;
  private bool isGenericDefinition = false;
  /// <summary>
  /// Position of a generic parameter; ElementSize returns it.
  /// </summary>
  private int genericParameterPosition = 0;
  private SignatureCallingConvention callingConvention;
  private IArchiveGroup declaringMethod;
  /// <summary>
  /// Every loaded method and field, keyed by its token (Level()). EnsureMembersLoaded treats an
  /// empty table as "not loaded yet".
  /// </summary>
  private Hashtable members = new Hashtable();
  /// <summary>
  /// Builds a type from a TypeDef entry, copying its name and flags. It then asks the provider for
  /// the generic parameters of this token; a non-empty result makes the type its own generic
  /// definition.
  /// </summary>
  internal RuntimeTypeInfo(SiteNodeBase site, NodeTableEntry entry, int token)
   : base((ITypeInfo)null, token, entry.Name, site)
  {
      this.rawInfo = entry;
      this.attributes = entry.Flags;
      this.namespaceName = null;
      // Namespace() runs here while namespaceName is null, so the namespace is read from the
      // module and cached before the constructor returns.
      this.genericArguments = site.Provider().GetGenericParameters(token, Namespace(), this);
      if (this.genericArguments.Length > 0)
      {
          this.genericTypeDefinition = this;
      }
      
  }
  /// <summary>
  /// When the name contains a dot, the text after the last dot becomes the caption and the text
  /// before it the namespace, and nameSpace is ignored. For example, "System.Collections.List"
  /// gives namespace "System.Collections" and caption "List". Otherwise nameSpace is used and must
  /// be non-null: ("N", "C") gives "N.C", and ("", "C") gives "C".
  /// </summary>
  internal RuntimeTypeInfo(string nameSpace, string name) : base(name) 
  {
   int i = name.LastIndexOf('.');
   if (i >= 0)
   {
    this.SetName(name.Substring(i + 1));
    this.namespaceName = name.Substring(0, i);
    this.fullName = name;
   }
   else
   {
    this.namespaceName = nameSpace;
    this.fullName = string.Concat(nameSpace.Length == 0 ? "" : string.Concat(nameSpace, "."), name);
   }
   this.attributes = TypeFlags.Default;
  }
  /// <summary>
  /// Nested-type constructor: the full name is the enclosing type's full name, the separator
  /// character from SymbolType.DescriptorChars[3], then the name. Setting sourceResolved means
  /// Source() never scans the nested-class table for this type.
  /// </summary>
  internal RuntimeTypeInfo(string nameSpace, string name, ITypeInfo source) : base(name) 
  {
   this.namespaceName = nameSpace;
   this.source = source;
   this.sourceResolved = true;
   this.fullName = string.Concat(source.FullName(), (object)SymbolType.DescriptorChars[3], name);
   this.attributes = TypeFlags.Default;
  }
  /// <summary>
  /// Generic-parameter placeholder identified only by name and position, with empty namespace and
  /// full name.
  /// </summary>
  internal RuntimeTypeInfo(string name, int position)
   : base(name, position)
  {
   this.namespaceName = string.Empty;
   this.fullName = string.Empty;
   this.attributes = TypeFlags.Default;
   this.genericParameterPosition = position;
  }
  /// <summary>
  /// Generic-parameter definition. It first runs the name-based constructor and then replaces the
  /// full name when an owner is known. With a declaring type "N.C" and name "T" the result is
  /// "N.C.T". With a declaring method M whose source is "N.C" and genericCount 2 the result is
  /// "N.C.M`2.T". Without either, or when genericCount is 0, the name-based full name stays.
  /// </summary>
  internal RuntimeTypeInfo(string nameSpace, string name, uint callingConvention, int position, RuntimeTypeInfo declaringType, IArchiveGroup method, int genericCount)
   : this(nameSpace, name)
  {
   if (declaringType != null)
   {
    this.fullName = string.Concat(declaringType.FullName(), ".", name);
   }
   else if (method != null)
   {
    if (method.Source() != null && genericCount > 0)
    {
     string s = string.Concat(method.Source().FullName(), ".", method.Caption(), "`", genericCount.ToString());
     this.fullName = string.Concat(s, ".", name);
    }
   }
   this.isGenericDefinition = true;
   this.callingConvention = (SignatureCallingConvention)callingConvention;
   this.genericParameterPosition = position;
   this.declaringMethod = method;
  }
  /// <summary>
  /// Generic instance of definition: it shares the definition's caption, module, namespace, full
  /// name and TypeDef row, and holds the given arguments.
  /// </summary>
  internal RuntimeTypeInfo(RuntimeTypeInfo definition, ITypeInfo[] arguments) : base(definition.Caption(), (SiteNodeBase)(object)definition.Module())
  {
   this.genericTypeDefinition = definition;
   this.genericArguments = arguments;
   this.namespaceName = definition.Namespace();
   this.fullName = definition.FullName(); 
   this.rawInfo = definition.RawInfo();
  }
  [System.Runtime.CompilerServices.SpecialName]
  public ResourceDirectory Module()
  {
   return this.GetModule();
  }

  [System.Runtime.CompilerServices.SpecialName]
  public IArchiveNode Assembly()
  {
   // Goes through GetModule(), so a module is required.
   return this.GetModule().Owner();
  }
  /// <summary>
  /// Built once when not cached. A type with an enclosing type gets "enclosing" + separator +
  /// caption. Otherwise it gets "namespace.caption", or just the caption when the namespace is
  /// empty.
  /// </summary>
  [System.Runtime.CompilerServices.SpecialName]
  public string FullName()
  {
   if (this.fullName == null)
   {
    if (this.Source() != null)
    {
     this.fullName = string.Concat(this.Source().FullName(), (object)SymbolType.DescriptorChars[3], this.Caption());
    }
    else
    {
     string n = this.Namespace();
     this.fullName = string.Concat(n.Length == 0 ? "" : string.Concat(n, '.'), this.Caption());
    }
   }
   return this.fullName;
  }
  /// <summary>
  /// Reads the row's namespace string on first call. When that string is empty and the type has an
  /// enclosing type, the enclosing type's namespace is used instead.
  /// </summary>
  [System.Runtime.CompilerServices.SpecialName]
  public string Namespace()
  {
   if (this.namespaceName == null)
   {
    this.namespaceName = this.GetModule().Provider().ReadString(this.rawInfo.NamespaceIndex);
    if (this.namespaceName.Length == 0)
    {
     if (this.Source() != null)
     {
      this.namespaceName = this.Source().Namespace();
     }
    }
   }
   return this.namespaceName;
  }
  /// <summary>
  /// An Extends value of zero means the row names no base type, so null is returned. Only non-null
  /// results are cached, so a type without a base rechecks the row on each call.
  /// </summary>
  [System.Runtime.CompilerServices.SpecialName]
  public ITypeInfo BaseType()
  {
   if (this.baseType == null)
   {
    if (this.rawInfo.Extends != 0)
    {
     this.baseType = this.GetModule().GetNodeAt(this.rawInfo.Extends);
    }
   }
   return this.baseType;
  }
  /// <summary>
  /// Keeps constructors whose parameter count equals types.Length. It compares each parameter's
  /// DeclaringType() with types[j] by reference. The flag is set on the first mismatch, and the
  /// first constructor with no mismatch is returned. An empty types array therefore matches the
  /// first parameterless constructor. modifiers is not consulted.
  /// </summary>
  public IArchiveGroup GetConstructor(ITypeInfo[] types, BitSet[] modifiers)
  {
   int length = types.Length;
   IArchiveGroup[] methods = GetConstructors();
   for (int i = 0, iCount = methods.Length; i<iCount; i++)
   {
    IParameterInfo[] pars = methods[i].GetChildren();
    if (length == pars.Length)
    {
     bool isSameParamList = false;
     for (int j = 0; j < length; j++)
     {
      if ((object)pars[j].DeclaringType() != (object)types[j])
      {
       isSameParamList = true;
       break;
      }
     }
     if (isSameParamList == false)
     {
      return methods[i];
     }
    }
   }
   return null;
  }
  public IArchiveGroup[] GetConstructors()
  {
   if (this.constructors == null)
   {
    this.EnsureMembersLoaded();
   }
   return this.constructors;
  }
  /// <summary>
  /// Same reference-based parameter check as GetConstructor, but only among methods whose caption
  /// equals name. Among matching overloads, the first one in table order wins.
  /// </summary>
  public IArchiveGroup GetMethod(string name, ITypeInfo[] types, BitSet[] modifiers)
  {
   int length = types.Length;
   IArchiveGroup[] methods = GetMethods();
   for (int i = 0, iCount = methods.Length; i < iCount; i++)
   {
    if (methods[i].Caption() == name)
    {
     IParameterInfo[] pars = methods[i].GetChildren();
     if (length == pars.Length)
     {
      bool isSameParamList = false;
      for (int j = 0; j < length; j++)
      {
       if ((object)pars[j].DeclaringType() != (object)types[j])
       {
        isSameParamList = true;
        break;
       }
      }
      if (isSameParamList == false)
      {
       return methods[i];
      }
     }
    }
   }
   return null;
  }
  /// <summary>
  /// Returns the first method with that caption, whatever its parameters, or null.
  /// </summary>
  public IArchiveGroup GetMethod(string name)
  {
   IArchiveGroup[] methods = GetMethods();
   for (int i = 0, iCount = methods.Length; i < iCount; i++)
   {
    if (methods[i].Caption() == name)
    {
     return methods[i];
    }
   }
   return null;
  }
  public IArchiveGroup[] GetMethods()
  {
   if (this.methods == null)
   {
    this.EnsureMembersLoaded();
   }
   return this.methods;
  }
  public IFieldSource GetField(string name)
  {
   IFieldSource[] fields = GetFields();
   for (int i = 0, iCount = fields.Length; i < iCount;i++)
   {
    if (fields[i].Caption() == name)
    {
     return fields[i];
    }
   }
   return null;
  }
  public IFieldSource[] GetFields()
  {
   if (this.fields == null)
   {
    this.EnsureMembersLoaded();
   }
   return this.fields;
  }
  /// <summary>
  /// Matches on FullName() rather than caption. Returns null when the type has no module, because
  /// GetInterfaces() is then null.
  /// </summary>
  public ITypeInfo GetInterface(string name)
  {
   ITypeInfo[] templates = this.GetInterfaces();
   if (templates != null)
   {
    for (int i = 0, iCount = templates.Length; i < iCount; i++)
    {
     if (templates[i].FullName() == name)
     {
      return templates[i];
     }
    }
   }
   return null;
  }
  /// <summary>
  /// Collects the nested-class rows whose Parent is this type's token and resolves each Nested
  /// token through the module. Without a module nothing is cached and null is returned.
  /// </summary>
  public ITypeInfo[] GetNestedTypes()
  {
   if (this.nestedTypes == null)
   {
    ArrayList temps = new ArrayList();
    if (this.GetModule() != null)
    {
     NestedClassRow[] generics = this.GetModule().Provider().Tables().GetNestedClassRows();
     for (int i = 0, iCount = generics.Length; i < iCount; i++)
     {
      if (generics[i].Parent == this.Level())
      {
       int ind = temps.Add(this.GetModule().GetNodeAt(generics[i].Nested));
      }
     }
     this.nestedTypes = new ITypeInfo[temps.Count];
     temps.CopyTo(this.nestedTypes, 0); 
    }
   }
   return this.nestedTypes;
  }
  /// <summary>
  /// Compares captions, so callers pass the bare nested name without the enclosing prefix.
  /// </summary>
  public ITypeInfo GetNestedType(string name)
  {
   ITypeInfo[] templates = this.GetNestedTypes();
   for (int i = 0, iCount = templates.Length; i < iCount; i++)
   {
    if (templates[i].Caption() == name)
    {
     return templates[i];
    }
   }
   return null;
  }
  public IArchiveItem GetMemberAt(int token)
  {
   this.EnsureMembersLoaded();
   // Loads members first; a token not in the table yields null from the Hashtable indexer.
   return (IArchiveItem)this.members[token];
  }
  public IPropertySource GetEvent(string name)
  {
   IPropertySource[] events = GetEvents();
   for (int i = 0, iCount = events.Length; i < iCount; i++)
   {
    if (events[i].Caption() == name)
    {
     return events[i];
    }
   }
   return null;
  }
  /// <summary>
  /// Each EventMap row links a parent type to the first row of its run in the Event table. The run
  /// ends at the next map row's EventList, or, for the last map row, at a token built from the
  /// table length. Both ends become row indexes. For example, start 4 and end 7 give events 4, 5
  /// and 6. The result is cached, and an empty array is cached when no map row names this type.
  /// </summary>
  public IPropertySource[] GetEvents()
  {
   if (this.events == null)
   {
    MetadataReader ilBasedMetadataDecoder = this.GetModule().Provider();
    EventMapRow[] ecs = ilBasedMetadataDecoder.Tables().EventMaps();
    for (int i = 0, icount = ecs.Length; i < icount; i++)
    {
     if (ecs[i].Parent == this.Level())
     {
      int startRowNo = ecs[i].EventList;
      int endRowNo = ilBasedMetadataDecoder.MakeToken(20, ilBasedMetadataDecoder.Tables().Events().Length);
      // This relies on map rows listing their runs in ascending order; the next row's start is
      // this row's end.
      if (i != icount - 1)
      {
       endRowNo = ecs[i + 1].EventList;
      }
      startRowNo = ilBasedMetadataDecoder.GetRowIndex(startRowNo);
      endRowNo = ilBasedMetadataDecoder.GetRowIndex(endRowNo);
      PropertyDefinition[] cs = ilBasedMetadataDecoder.Tables().Events();
      this.events = new IPropertySource[endRowNo - startRowNo];
      for (int j = startRowNo; j < endRowNo; j++)
      {
       // Each event gets its own token rebuilt from the row index j, not from the map row.
       this.events[j - startRowNo] = new PropertyReference(this, cs[j], ilBasedMetadataDecoder.MakeToken(20, j));
      }
      return this.events;
     }
    }
    this.events = new IPropertySource[0];
   }
   return this.events;
  }
  /// <summary>
  /// Returns every property with that caption, since a type can declare several with one name. The
  /// array is empty when none match.
  /// </summary>
  public ICustomAttributes[] GetPropertiesByName(string name)
  {
   ArrayList temps = new ArrayList();
   ICustomAttributes[] properties = this.GetProperties();
   for (int i = 0, iCount = properties.Length; i < iCount; i++)
   {
    string caption = properties[i].Caption();
    if (string.Equals(caption, name))
    {
     int in1=temps.Add(properties[i]);
    }
   }
   return (ICustomAttributes[])temps.ToArray(typeof(ICustomAttributes));
  }
  /// <summary>
  /// Same run scheme as GetEvents, over PropertyMap rows and the Property table. Each row is
  /// wrapped in a LazyMemberInfo with a token rebuilt from its index.
  /// </summary>
  public ICustomAttributes[] GetProperties()
  {
   if (this.properties == null)
   {
    MetadataReader ilBasedMetadataDecoder = this.GetModule().Provider();
    PropertyMapRow[] pms = ilBasedMetadataDecoder.Tables().PropertyMaps();
    for (int i = 0, icount = pms.Length; i < icount; i++)
    {
     if (pms[i].Parent == this.Level())
     {
      int startRowNo = pms[i].PropertyList;
      int endRowNo = ilBasedMetadataDecoder.MakeToken(23, ilBasedMetadataDecoder.Tables().Properties().Length);
      // The last map row has no successor, so its run extends to the end of the Property table.
      if (i != pms.Length - 1)
      {
       endRowNo = pms[i + 1].PropertyList;
      }
      startRowNo = ilBasedMetadataDecoder.GetRowIndex(startRowNo);
      endRowNo = ilBasedMetadataDecoder.GetRowIndex(endRowNo);
      PropertyRow[] ps = ilBasedMetadataDecoder.Tables().Properties();
      this.properties = new ICustomAttributes[endRowNo - startRowNo];
      for (int j = startRowNo; j < endRowNo; j++)
      {
       this.properties[j - startRowNo] = new LazyMemberInfo(this, ps[j], ilBasedMetadataDecoder.MakeToken(23, j));
      }
      return this.properties;
     }
    }
    this.properties = new ICustomAttributes[0];
   }
   return this.properties;
  }
  public ITypeInfo[] GetInterfaces()
  {
   if (this.interfaces == null)
   {
    // Interfaces are the InterfaceImpl rows whose Class is this type; Source() reads the same
    // table the other way round. A type without a module (a reference) keeps a null cache.
    if (this.GetModule() == null)
    {
     return null;
    }
    InterfaceImplRow[] gps = this.GetModule().Provider().Tables().GetInterfaceImplRows();
    int igpslength = gps.Length;
    ArrayList temps = new ArrayList();
    for (int i = 0;i<igpslength;i++)
    {
     if (gps[i].Class == this.Level())
     {
       int ind =temps.Add(this.GetModule().GetNodeAt(gps[i].Interface));
     }
    }
    // An empty array is cached when no rows match, so the table is not scanned again.
    this.interfaces = new ITypeInfo[temps.Count];
    if (temps.Count != 0)
    {
     temps.CopyTo(this.interfaces, 0);
    }
   }
   return this.interfaces;
  }
  /// <summary>
  /// Scans every loaded method, constructor and field for a caption match. The result follows the
  /// Hashtable's enumeration order, not declaration order.
  /// </summary>
  IArchiveItem[] ITypeInfo.GetMember(string name)
  {
   this.EnsureMembersLoaded();
   ArrayList arraylist = new ArrayList();
   IArchiveItem temp;
   IEnumerator enumerator = this.members.Values.GetEnumerator();
   try
   {
    while (enumerator.MoveNext())
    {
     temp = (IArchiveItem)enumerator.Current;
     if (temp.Caption() == name)
     {
      {
        int intt = arraylist.Add(temp);
      }
     }
    }
   }
   finally
   {
    // Disposes the enumerator when it supports IDisposable, as a foreach would.
    System.IDisposable disposable = enumerator as System.IDisposable;
    if (disposable != null)
    {
     disposable.Dispose();
    }
   } 
   return (IArchiveItem[])arraylist.ToArray(typeof(IArchiveItem));
  }
  /// <summary>
  /// Returns a fresh copy of the member table in Hashtable order. It holds only methods,
  /// constructors and fields.
  /// </summary>
  public IArchiveItem[] GetMembers()
  {
   this.EnsureMembersLoaded();
   IArchiveItem[] temp = new IArchiveItem[this.members.Count];
   this.members.Values.CopyTo(temp, 0);
   return temp;
  }
  public IArchiveItem[] GetDeclaredMembers()
  {
   return new IArchiveItem[0];
  }
  [System.Runtime.CompilerServices.SpecialName]
  public TypeFlags Flags()
  {
   return this.attributes;
  }
  [System.Runtime.CompilerServices.SpecialName]
  public bool IsNotPublic()
  {
   // A value of zero in the visibility bits.
   return (this.attributes & TypeFlags.VisibilityMask) == 0;
  }
  [System.Runtime.CompilerServices.SpecialName]
  public bool IsPublic()
  {
   return (this.attributes & TypeFlags.VisibilityMask) == TypeFlags.Public;
  }
  public bool IsPublicClass
  {
   // Any public type without the interface flag, so value types count too.
   get { return this.IsPublic() && (this.attributes & TypeFlags.Interface) == 0; }
  }
  public bool IsPublicInterface
  {
   get { return this.IsPublic() && this.IsInterface(); }
  }
  [System.Runtime.CompilerServices.SpecialName]
  public bool IsNestedPublic()
  {
   return (this.attributes & TypeFlags.VisibilityMask) == TypeFlags.NestedPublic;
  }
  [System.Runtime.CompilerServices.SpecialName]
  public bool IsNestedPrivate()
  {
   return (this.attributes & TypeFlags.VisibilityMask) == TypeFlags.NestedPrivate;
  }
  [System.Runtime.CompilerServices.SpecialName]
  public bool IsNestedFamily()
  {
   return (this.attributes & TypeFlags.VisibilityMask) == TypeFlags.NestedFamily;
  }
  [System.Runtime.CompilerServices.SpecialName]
  public bool IsNestedAssembly()
  {
   return (this.attributes & TypeFlags.VisibilityMask) == TypeFlags.NestedAssembly;
  }
  [System.Runtime.CompilerServices.SpecialName]
  public bool IsNestedFamANDAssem()
  {
   return (this.attributes & TypeFlags.VisibilityMask) == TypeFlags.NestedFamANDAssem;
  }
  [System.Runtime.CompilerServices.SpecialName]
  public bool IsNestedFamORAssem()
  {
   // Family-or-assembly is the value that fills the whole visibility mask.
   return (this.attributes & TypeFlags.VisibilityMask) == TypeFlags.VisibilityMask;
  }
  [System.Runtime.CompilerServices.SpecialName]
  public bool IsAutoLayout()
  {
   return (this.attributes & TypeFlags.LayoutMask) == 0;
  }
  [System.Runtime.CompilerServices.SpecialName]
  public bool IsSequentialLayout()
  {
   return (this.attributes & TypeFlags.LayoutMask) == TypeFlags.SequentialLayout;
  }
  [System.Runtime.CompilerServices.SpecialName]
  public bool IsExplicitLayout()
  {
   return (this.attributes & TypeFlags.LayoutMask) == TypeFlags.ExplicitLayout;
  }
  [System.Runtime.CompilerServices.SpecialName]
  public bool IsClass()
  {
    // Non-interface types count as classes unless they derive from AttributeKinds.GetValueType().
    // IsSubclassOf is strict, so that type itself still counts as a class.
    if ((this.attributes & TypeFlags.Interface) == 0)
    {
      return !this.IsSubclassOf(AttributeKinds.GetValueType());
   }
   return false;
  }
  [System.Runtime.CompilerServices.SpecialName]
  public bool HasSpecialName()
  {
    return !((this.attributes & TypeFlags.SpecialName) == 0);
  }
  [System.Runtime.CompilerServices.SpecialName]
  public bool HasSecurity()
  {
    return !((this.attributes & TypeFlags.HasSecurity) == 0);
  }
  [System.Runtime.CompilerServices.SpecialName]
  public bool IsInterface()
  {
    return (this.attributes & TypeFlags.Interface) == TypeFlags.Interface;
  }
  /// <summary>
  /// System.ValueType and System.Enum themselves are excluded. Any other type whose base chain
  /// reaches System.ValueType by full name is a value type, so enums are included.
  /// </summary>
  [System.Runtime.CompilerServices.SpecialName]
  public bool IsValueType()
  {
    ITypeInfo p = this;
    if (p.FullName() == typeof(System.ValueType).FullName || p.FullName() == typeof(System.Enum).FullName)
    {
      return false;
    }
    return ((ITypeInfo)this).IsSubclassOf(typeof(System.ValueType));
  }
  [System.Runtime.CompilerServices.SpecialName]
  public bool IsAbstract()
  {
    return !((this.attributes & TypeFlags.Abstract) == 0);
  }
  [System.Runtime.CompilerServices.SpecialName]
  public bool IsSealed()
  {
    return !((this.attributes & TypeFlags.Sealed) == 0);
  }
  [System.Runtime.CompilerServices.SpecialName]
  public bool IsEnum()
  {
   // Unlike IsValueType, System.Enum itself counts here.
   if (this.FullName() == typeof(System.Enum).FullName)
   {
    return true;
   }
   return ((ITypeInfo)this).IsSubclassOf(typeof(System.Enum));
  }
  [System.Runtime.CompilerServices.SpecialName]
  public bool IsImport()
  {
    return !((this.attributes & TypeFlags.Import) == 0);
  }
  [System.Runtime.CompilerServices.SpecialName]
  public bool IsSerializable()
  {
    // Without the serializable flag, enums and delegates still count as serializable.
    if ((this.attributes & TypeFlags.Serializable) == 0)
    {
      return this.IsEnumOrDelegate(); 
    }
    return true;
  }
  /// <summary>
  /// Starts from GetUnderlyingType() and walks the BaseType chain, returning true on the first type
  /// named System.Enum or System.Delegate.
  /// </summary>
  private bool IsEnumOrDelegate()
  {
   ITypeInfo p;
   for (p = this.GetUnderlyingType(); p != null; p = p.BaseType())
   {
    if (p.FullName() == typeof(System.Enum).FullName || p.FullName() == typeof(System.Delegate).FullName)
     {
      return true;
     }
   }
   return false;
  }
  [System.Runtime.CompilerServices.SpecialName]
  public bool HasSpecialFlag()
  {
   return !((this.attributes & TypeFlags.RTSpecialName) == 0);
  }
  [System.Runtime.CompilerServices.SpecialName]
  public bool IsAnsiClass()
  {
   return (this.attributes & TypeFlags.StringFormatMask) == 0;
  }
  [System.Runtime.CompilerServices.SpecialName]
  public bool IsUnicodeClass()
  {
   return (this.attributes & TypeFlags.StringFormatMask) == TypeFlags.UnicodeClass;
  }
  [System.Runtime.CompilerServices.SpecialName]
  public bool IsAutoClass()
  {
   return (this.attributes & TypeFlags.StringFormatMask) == TypeFlags.AutoClass;
  }
  [System.Runtime.CompilerServices.SpecialName]
  public bool IsArray()
  {
   if (this.FullName() == typeof(System.Array).FullName)
   {
    return true;
   }
   return ((ITypeInfo)this).IsSubclassOf(typeof(System.Array));
  }
  [System.Runtime.CompilerServices.SpecialName]
  public bool IsGenericParameter()
  {
   return false;
  }
  [System.Runtime.CompilerServices.SpecialName]
  public bool ContainsGenericParameters()
  {
   // True whenever a generic definition is recorded. That covers the metadata constructor with
   // parameters, the instance constructor, and AppendGenericArgumentNames.
   return this.genericTypeDefinition != null;
  }
  [System.Runtime.CompilerServices.SpecialName]
  public bool IsPointerType()
  {
   return false;
  }
  [System.Runtime.CompilerServices.SpecialName]
  public bool IsByRefType()
  {
   return false;
  }
  [System.Runtime.CompilerServices.SpecialName]
  public bool IsGenericType()
  {
    return PrimitiveTypeChecker.IsPrimitive(this);
  }
  [System.Runtime.CompilerServices.SpecialName]
  public bool IsGenericTypeDefinition()
  {
    return false;
  }
  [System.Runtime.CompilerServices.SpecialName]
  public bool IsMarshalByRef()
  {
    return false;
  }
  [System.Runtime.CompilerServices.SpecialName]
  public bool IsVisible()
  {
    return false;
  }
  [System.Runtime.CompilerServices.SpecialName]
  public bool IsCOMObject()
  {
    return false;
  }
  [System.Runtime.CompilerServices.SpecialName]
  public bool IsByRefLike()
  {
    // True for System.MarshalByRefObject itself and for any type whose base chain reaches it by
    // full name.
    if (this.FullName() == typeof(System.MarshalByRefObject).FullName)
    {
      return true;
    }
    return ((ITypeInfo)this).IsSubclassOf(typeof(System.MarshalByRefObject));
  }
  [System.Runtime.CompilerServices.SpecialName]
  public bool IsSecurityCritical()
  {
   // Only the generic-parameter definition constructor sets this flag.
   return this.isGenericDefinition;
  }
  [System.Runtime.CompilerServices.SpecialName]
  public int ElementSize()
  {
   return this.genericParameterPosition;
  }
  public ITypeInfo GetElementType()
  {
    return this.genericTypeDefinition;
  }
   /// <summary>
   /// A null argument list is reported as a new empty array.
   /// </summary>
   public ITypeInfo[] GetGenericArguments()
  {
   if (this.genericArguments == null)
   {
    return new ITypeInfo[0];
   }
   return this.genericArguments;
  }
  [System.Runtime.CompilerServices.SpecialName]
  public IArchiveGroup DeclaringMethod()
  {
   return this.declaringMethod;
  }
  [System.Runtime.CompilerServices.SpecialName]
  public ITypeInfo GetUnderlyingType()
  {
   // For an enum, this looks for a field marked with the runtime special name and captioned
   // "value__", and returns that field's GetFieldDeclaringType(). Non-enums, and enums without
   // such a field, return this. Reading the fields loads all members.
   if (this.IsEnum())
   {
    foreach (IFieldSource field in this.GetFields())
    {
     if (field.HasRuntimeSpecialName())
     {
      if (field.Caption() == "value__")
      {
       return field.GetFieldDeclaringType();
      }
     }
    }
   }
   return this;
  }
  [System.Runtime.CompilerServices.SpecialName]
  public ArrayShapeFactory GetArrayShape()
  {
   return new ArrayShapeFactory();
  }
  [System.Runtime.CompilerServices.SpecialName]
  public ITypeInfo GetWrappedType()
  {
   return this;
  }
  public ITypeInfo[] GetGenericParameters()
  {
   return new ITypeInfo[0];
  }
  public ITypeInfo GetEnclosingType()
  {
   return null;
  }
  /// <summary>
  /// Strict subclass test using Equals, which compares full name and owner. It returns false for
  /// the type itself and for a chain that ends in null. For C : B : A, IsSubclassOf(A) steps C to B
  /// to A and returns true.
  /// </summary>
  public bool IsSubclassOf(ITypeInfo type)
  {
    ITypeInfo p = this;
    if (p.Equals(type))
    {
      return false;
    }
    while (!p.Equals(type))
    {
      p = p.BaseType();
      if (null == p)
      {
        return false;
      }
    }
    return true;
  }
  /// <summary>
  /// Compares full names only, ignoring the owner. The length check is a cheap filter before the
  /// string comparison. A type whose own name equals type.FullName is not its own subclass.
  /// </summary>
  public bool IsSubclassOf(System.Type type)
  {
    ITypeInfo p = this;
    string name = type.FullName;
    if (p.FullName().Length == name.Length)
    {
      if (p.FullName() == name)
      {
        return false;
      }
    }
    for (p = p.BaseType(); p != null; p = p.BaseType())
    {
      if (p.FullName().Length == name.Length)
      {
        if (p.FullName() == name)
        {
          return true;
        }
      }
    }
    return false;
  }
  [System.Runtime.CompilerServices.SpecialName]
  public override ITypeInfo Source()
  {
   // Computed once; for a top-level type, or one without a module, the source stays null after the
   // lookup.
   if (!this.sourceResolved)
   {
     if(GetModule()!=null)
     {
      NestedClassRow[] generics = GetModule().Provider().Tables().GetNestedClassRows();
      for (int i = 0, iCount = generics.Length; i < iCount; i++)
      {
       // The source is the enclosing type: the Parent of the NestedClass row whose Nested is
       // this type.
       if (generics[i].Nested == this.Level())
       {
         this.source = GetModule().GetNodeAt(generics[i].Parent);
         break;
       }
      }
     }
     this.sourceResolved = true;
   }
   return this.source;
  }
  [System.Runtime.CompilerServices.SpecialName]
  public NodeTableEntry RawInfo()
  {
   return this.rawInfo;
  }
  /// <summary>
  /// A TypeDef row's MethodList marks where its run starts in the Method table. The run ends where
  /// the next TypeDef row's run begins, or at the end of the table for the last row. endIndex is
  /// capped at the last TypeDef index; when it equals index, the table length is used. For example,
  /// start 12 and next start 15 give methods 12, 13 and 14.
  /// </summary>
  private void LoadMethods()
  {
   int index = this.GetModule().Provider().GetRowIndex(this.Level());
   int endIndex = index + 1;
   endIndex = this.GetModule().Provider().Tables().TypeDefs().Length - 1 > endIndex ? endIndex : this.GetModule().Provider().Tables().TypeDefs().Length - 1;
   NodeTableEntry t = this.GetModule().Provider().Tables().TypeDefs()[endIndex];
   int nextFieldListIndex = endIndex == index ? this.GetModule().Provider().Tables().Methods().Length : this.GetModule().Provider().GetRowIndex(t.MethodList);
   int fieldListIndex = this.GetModule().Provider().GetRowIndex(this.rawInfo.MethodList);
   NodeDescriptor[] fs = this.GetModule().Provider().Tables().Methods();
   ArrayList temps = new ArrayList();
   ArrayList temps2 = new ArrayList();
   for (int i = fieldListIndex; i < nextFieldListIndex; i++)
   {
    // The token is rebuilt from the row index with MakeToken, and the same token keys the members
    // table.
    IArchiveGroup fm = new NodeEntry(this, fs[i], this.GetModule().Provider().MakeToken(6, i));
    // Constructors go into the constructor list; all others go into the method
    // list. GetConstructor searches the first group.
    if (fm.IsConstructor())
    {
     int forwardindex = temps2.Add(fm);
    }
    else
    {
     int index2 = temps.Add(fm); 
    }
    // Hashtable.Add throws on a duplicate key, so this loader must run at most once while members
    // holds entries.
    this.members.Add(fm.Level(), fm);
   }
   this.methods = new IArchiveGroup[temps.Count];
   temps.CopyTo(this.methods, 0);
   this.constructors = new IArchiveGroup[temps2.Count];
   temps2.CopyTo(this.constructors, 0);
  }
  /// <summary>
  /// Same run scheme as LoadMethods, using FieldList and the Field table. Fields are added to the
  /// shared members table.
  /// </summary>
  private void LoadFields()
  {
   int index = this.GetModule().Provider().GetRowIndex(this.Level());
   int endIndex = index + 1;
   endIndex = this.GetModule().Provider().Tables().TypeDefs().Length - 1 > endIndex ? endIndex : this.GetModule().Provider().Tables().TypeDefs().Length - 1;
   NodeTableEntry t = this.GetModule().Provider().Tables().TypeDefs()[endIndex];
   int nextFieldListIndex = endIndex == index ? this.GetModule().Provider().Tables().Fields().Length : this.GetModule().Provider().GetRowIndex(t.FieldList);
   int fieldListIndex = this.GetModule().Provider().GetRowIndex(this.rawInfo.FieldList);
   FieldDefinition[] fs = this.GetModule().Provider().Tables().Fields();
   ArrayList temps = new ArrayList();
   for (int i = fieldListIndex; i < nextFieldListIndex; i++)
   {
       IFieldSource f = new FieldReference(this, fs[i], this.GetModule().Provider().MakeToken(4, i));
       int index3=temps.Add(f);
       this.members.Add(f.Level(), f);
   }
   this.fields = new IFieldSource[temps.Count];
   temps.CopyTo(this.fields,0); 
  }
  public void EnsureMembersLoaded()
  {
   // Methods load before fields. A type with no methods and no fields leaves members empty, so
   // both loaders run again on later calls. They add nothing, so no duplicate keys arise.
   if (this.members.Count != 0) return;
   LoadMethods();
   LoadFields();
  }
  /// <summary>
  /// An ITypeInfo is equal when full names match and, if the other type has a module and owner,
  /// owner descriptions also match. A System.Type is equal when its FullName matches and, if this
  /// type has a module and owner, its assembly's simple name equals the owner's Description(). Any
  /// other object is unequal.
  /// </summary>
  public override bool Equals(object obj)
  {
   if (object.ReferenceEquals(obj, this)) return true;
   if (obj == null) return false;
   ITypeInfo a = obj as ITypeInfo;
   if (a == null)
   {
    var runtimeType = obj as System.Type;
    if ((object)runtimeType == null) return false;
    if ((object)runtimeType != null)
    {
     if (runtimeType.FullName != FullName()) 
      return false;
    }
    if (Module() != null)
    {
     if (Assembly() != null && (object)runtimeType != null)
     {
      if (runtimeType.Assembly.GetName().Name != Assembly().Description())
       return false;
     }
    }
   }
   else
   {
    if (a.FullName() != FullName()) 
     return false;
    // Owners are compared only when the other type has a module and owner. Assembly() of
    // this type is then used without a null check.
    if (a.Module() != null)
    {
     if (a.Assembly() != null)
     {
      if (a.Assembly().Description() != Assembly().Description())
       return false;
     }
    }
   }
   return true;
  }
  public override int GetHashCode()
  {
   // Combines the full name's hash with the owner identifier's hash by XOR. Assembly() needs a
   // module here.
   return FullName().GetHashCode() ^ Assembly().Identifier().GetHashCode();
  }
  /// <summary>
  /// Makes this type its own generic definition and puts other's arguments ahead of any it already
  /// holds. For example, other [A, B] and existing [C] give [A, B, C]. When other has arguments,
  /// the full name is rebuilt as enclosing full name + separator + caption + "&lt;...&gt;".
  /// Source() must therefore be non-null. Nothing changes beyond the definition when other has no
  /// arguments.
  /// </summary>
  public void AppendGenericArgumentNames(RuntimeTypeInfo other)
  {
   this.genericTypeDefinition = this;
   ITypeInfo[] newarr = other.GetGenericArguments();
   if (newarr != null)
   {
    int cl = newarr.Length;
    if (cl > 0)
    {
     if (this.genericArguments == null)
     {
      this.genericArguments = new ITypeInfo[cl];
      newarr.CopyTo(this.genericArguments, 0);
     }
     else
     {
      ITypeInfo[] combinedArguments = new ITypeInfo[cl + this.genericArguments.Length];
      newarr.CopyTo(combinedArguments, 0);
      this.genericArguments.CopyTo(combinedArguments, cl);
      this.genericArguments = combinedArguments;
     }
     cl = this.genericArguments.Length;
     var sb = new StringBuilder("<");
     for (int i = 0; i < cl; i++)
     {
      // Null arguments are skipped. Each other argument is written by full name, falling back to
      // its caption when the full name is null.
      ITypeInfo argument = this.genericArguments[i];
      if (argument != null)
      {
       if (i > 0)
       {
        sb.Append(",");
       }
       if (argument.FullName() == null)
       {
        sb.Append(argument.Caption());
       }
       else
       {
        sb.Append(argument.FullName());
       }
      }
     }
     sb.Append(">");
     this.fullName = string.Concat(this.Source().FullName(), (object)SymbolType.DescriptorChars[3], this.Caption(), sb.ToString());
    }
   }
  }
 }
}
#pragma warning restore 1591
