/*
 * Exposes one module's metadata for lookup: ChildNodes builds a type entry per type-definition
 * row, GetNodeAt routes a token by its table id, and GetRecords gathers and caches custom
 * attributes per target. ChildNodes and GetNodeAt return empty or null until SetProvider has
 * supplied a reader.
 */
using System.Collections;
using System.IO;

namespace Metadata {
internal class SiteNodeBase : ResourceDirectory
{
private MetadataRecord record;
private BufferedByteStream stream;
private MetadataReader provider;
protected string title;
protected AssemblyResources container;
protected ITypeInfo[] children;
private Hashtable attributeCache;
public SiteNodeBase(AssemblyResources resources, MetadataRecord moduleRecord) : base()
{
container = resources;
record = moduleRecord;
}
protected SiteNodeBase(AssemblyResources resources, BufferedByteStream input) : base()
{
container = resources;
stream = input;
}
public virtual string Title()
{
if (title == null)
{
// Relies on the record from the record-based constructor; the stream-based RootNode overrides
// this.
title = this.container.GetImage().ReadString(record.NameIndex);
}
return title;
}
public ITypeInfo[] ChildNodes()
{
if (children == null)
{
if (Provider() == null)
{
return children = new ITypeInfo[0];
}
NodeTableEntry[] rows = Provider().Tables().TypeDefs();
int count = rows.Length;
children = new ITypeInfo[count];
int index, token;
// Row i gets token MakeToken(2, i), which lets GetNodeAt map a table-2 token back here by row
// index; a row whose construction throws leaves a null slot.
for (index = 0; index < count; index++)
{
token = Provider().MakeToken(2, index);
try
{
children[index] = new RuntimeTypeInfo(this, rows[index], token);
}
catch
{
}
}
}
return children;
}
public ITypeInfo FindNodeByName(string name)
{
return this.Owner().FindChild(name);
}
public IArchiveNode Owner()
{
return container;
}
public Stream GetStream()
{
// The stream is shared, so each call rewinds it to 0 for every holder.
this.GetReader().Position = 0;
return this.GetReader();
}
public virtual bool IsRoot()
{
return false;
}
public ITypeInfo GetNodeAt(int token)
{
// The fixed token and a missing provider both yield null before any table lookup.
if ((token == 33554433) || (Provider() == null))
{
return null;
}
int table = Provider().GetTableId(token);
switch (table)
{
case 1:
return Provider().GetTypeDef(token);
case 2:
return this.ChildNodes()[Provider().GetRowIndex(token)];
case 27:
return Provider().GetSignatureType(token);
}
return null;
}
internal MetadataReader Provider()
{
return provider;
}
internal void SetProvider(MetadataReader reader)
{
provider = reader;
}
internal AssemblyResources GetContainer()
{
return container;
}
internal BufferedByteStream GetReader()
{
return stream;
}
public CustomAttribute[] GetRecords(object target, int key)
{
// Results are cached by target alone, so a later call with the same target returns the first
// result whatever key it passes.
if (attributeCache == null)
{
attributeCache = new Hashtable();
}
ArrayList list;
if (!attributeCache.ContainsKey(target))
{
Hashtable map = provider.Tables().GetCustomAttributeIndex();
ArrayList rows;
int count;
int index;
ChildRecord row;
CustomAttribute attribute;
ITypeInfo owner;
IArchiveItem parent;
if (map.ContainsKey(key))
{
rows = map[key] as ArrayList;
if (rows != null)
{
count = rows.Count;
for (index = 0; index < count; index++)
{
row = (ChildRecord)rows[index];
try
{
if (!attributeCache.ContainsKey(target))
{
list = new ArrayList();
attributeCache[target] = list;
}
list = (ArrayList)attributeCache[target];
attribute = null;
// An owner for the constructor token supplies the type and value index; otherwise the
// member-reference parent's Source() supplies the type.
owner = provider.GetInterfaceOwner(row.ConstructorToken);
if (owner == null)
{
parent = provider.ResolveMemberRefParent(row.ConstructorToken);
attribute = new CustomAttribute(parent.Source(), target, null, false);
}
else
{
attribute = new CustomAttribute(owner, target, null, false, row.ValueIndex);
}
list.Add(attribute);
}
catch
{
throw;
}
}
}
}
CustomAttribute[] direct = provider.GetCustomAttributesFor(target);
if (direct.Length > 0)
{
if (!attributeCache.ContainsKey(target))
{
list = new ArrayList();
attributeCache[target] = list;
}
list = (ArrayList)attributeCache[target];
list.AddRange(direct);
}
}
if (attributeCache.ContainsKey(target))
{
if (attributeCache[target] == null)
{
return new CustomAttribute[0];
}
list = (ArrayList)attributeCache[target];
// Returns a copy, leaving the cached list unchanged.
CustomAttribute[] result = new CustomAttribute[list.Count];
list.CopyTo(result, 0);
return result;
}
// A target with no attributes is cached as null, so later calls return an empty array without
// rescanning.
attributeCache[target] = null;
return new CustomAttribute[0];
}
}
}
