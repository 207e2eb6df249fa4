/*
 * Holds one metadata row whose signature blob is fetched when the entry is built but decoded only
 * on demand. Root, GetChildren and Flags trigger LoadSignature, which reads the header flags, the
 * generic element types, the return type and one MemberBinding per parameter in a single pass. The
 * access predicates compare a masked code, while the other Is methods each test one attribute bit.
 */
using System;
namespace Metadata {
internal sealed class NodeEntry : NamedReference, IArchiveGroup, INodeFlags, IArchiveItem
{
private NodeDescriptor descriptor;
private IParameterInfo[] parameters;
private ITypeInfo returnType;
private ArchiveSeverity signatureFlags;
private byte[] signature;
private bool childrenLoaded;
/// <summary>
/// Only the raw blob is fetched here; decoding waits for LoadSignature.
/// </summary>
public NodeEntry(RuntimeTypeInfo declaringType, NodeDescriptor row, int token) : base(declaringType, token, row.NameIndex, declaringType.GetModule())
{
descriptor = row;
MetadataReader reader = GetModule().Provider();
signature = reader.GetBlob(descriptor.SignatureIndex);
}
public ITypeInfo Root()
{
if (returnType == null)
{
this.LoadSignature();
}
return returnType;
}
public IArchiveGroup Clone()
{
// When no KindMask bit is set, an override found by ReflectionHelper replaces this entry;
// otherwise, or if none is found, the entry returns itself.
NodeKind kind = descriptor.Attributes & NodeKind.KindMask;
if (kind == 0)
{
IArchiveGroup overridden = ReflectionHelper.ResolveOverride(this);
if (overridden != null)
{
return overridden;
}
}
return this;
}
public byte[] RawData()
{
return signature;
}
public IParameterInfo[] GetChildren()
{
if (parameters == null)
{
this.LoadSignature();
}
return parameters;
}
public AccessOptions Descriptor()
{
return descriptor.ImplFlags;
}
public NodeKind Kind()
{
return descriptor.Attributes;
}
public bool IsPrivate()
{
// The TypeMask bits hold a single code rather than independent flags, so at most one of these six
// predicates matches a given value.
return (descriptor.Attributes & NodeKind.TypeMask) == NodeKind.Plain;
}
public bool IsFamilyAndAssembly()
{
return (descriptor.Attributes & NodeKind.TypeMask) == NodeKind.Separator;
}
public bool IsAssembly()
{
return (descriptor.Attributes & NodeKind.TypeMask) == NodeKind.Folder;
}
public bool IsFamily()
{
return (descriptor.Attributes & NodeKind.TypeMask) == NodeKind.Link;
}
public bool IsFamilyOrAssembly()
{
return (descriptor.Attributes & NodeKind.TypeMask) == NodeKind.Header;
}
public bool IsPublic()
{
return (descriptor.Attributes & NodeKind.TypeMask) == NodeKind.Group;
}
public bool IsStatic()
{
return !((descriptor.Attributes & NodeKind.Visible) == 0);
}
public bool IsFinal()
{
return !((descriptor.Attributes & NodeKind.Enabled) == 0);
}
public bool IsVirtual()
{
return !((descriptor.Attributes & NodeKind.Selected) == 0);
}
public bool IsHideBySig()
{
return !((descriptor.Attributes & NodeKind.Checked) == 0);
}
public bool IsAbstract()
{
return !((descriptor.Attributes & NodeKind.Expanded) == 0);
}
public bool IsSpecialName()
{
return !((descriptor.Attributes & NodeKind.HasChildrenFlag) == 0);
}
public bool ChildrenLoaded()
{
return childrenLoaded;
}
public ITypeInfo[] GetChildNodes()
{
// ElementTypes is set only by LoadSignature, so this returns an empty array until Root,
// GetChildren or Flags has run, or when the header lacks the Strict bit.
if (ElementTypes == null)
{
return new ITypeInfo[0];
}
return ElementTypes;
}
public bool IsConstructor()
{
if (!((descriptor.Attributes & NodeKind.HasChildrenFlag) == 0))
{
if (!(this.Caption() == MemberNames.ConstructorName))
{
return this.Caption() == MemberNames.StaticConstructorName;
}
return true;
}
return false;
}
public ArchiveSeverity Flags()
{
if (returnType == null)
{
this.LoadSignature();
}
return signatureFlags;
}
private void LoadSignature()
{
MetadataReader reader = GetModule().Provider();
BufferedByteStream input = new BufferedByteStream(signature);
byte header = input.ReadUInt8();
signatureFlags = (ArchiveSeverity)header;
// A header with no Full bit gets Minimal added, so the stored flags can differ from the raw byte.
if ((signatureFlags & ArchiveSeverity.Full) == 0)
{
signatureFlags |= ArchiveSeverity.Minimal;
}
int genericCount = 0;
// The generic count comes before the parameter count in the blob, so it is read first;
// ChildrenLoaded becomes true only on this path.
if ((signatureFlags & ArchiveSeverity.Strict) != 0)
{
childrenLoaded = true;
genericCount = reader.ReadCompressedUInt(input);
ElementTypes = GetModule().Provider().GetGenericParameters(Level(), Source().Namespace(), (RuntimeTypeInfo)null, (IArchiveGroup)this, genericCount);
}
int parameterCount = reader.ReadCompressedUInt(input);
returnType = ResolveGenericType(reader.ReadTypeSignature(input));
parameters = new IParameterInfo[parameterCount];
int paramRow = reader.GetRowIndex(descriptor.ParamList);
if (parameterCount > 0)
{
if (paramRow < reader.Tables().Params().Length)
{
NodeOffset first = reader.Tables().Params()[paramRow];
// A first row with Sequence 0 is not a positional parameter and is skipped; for example, ParamList
// row 5 with sequence 0 makes the first parameter use row 6.
if (first.Sequence == 0)
{
paramRow++;
}
}
for (int position = 0; position < parameterCount; position++)
{
ITypeInfo parameterType = ResolveGenericType(reader.ReadTypeSignature(input));
// Parameters take consecutive rows and 1-based sequences: with paramRow 6 and two parameters, rows
// 6 and 7 get sequences 1 and 2.
parameters[position] = new MemberBinding(this, reader.MakeToken(8, paramRow + position), parameterType, position + 1, GetModule());
}
}
}
}
}
