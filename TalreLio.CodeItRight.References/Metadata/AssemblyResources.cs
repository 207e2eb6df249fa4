using System;
using System.IO;
using System.Reflection;
using System.Collections;
using System.Resources;
using System.Security.Cryptography;
using System.Globalization;

namespace Metadata {
	internal sealed class AssemblyResources : IArchiveNode { private const int PublicKeyTokenLength = 8;private static byte[] knownPublicKey = { 0, 0, 0, 0, 0, 0, 0, 0, 4, 0, 0, 0, 0, 0, 0, 0 };private static byte[] knownPublicKeyToken = { 0xb7, 0x7a, 0x5c, 0x56, 0x19, 0x34, 0xe0, 0x89 };
 private BufferedByteStream buffer;
 private MetadataReader reader;
 private string filePath;
 private string assemblyName;
 private ResourceDirectory[] modules;
 private ITypeInfo[] externalFiles;
 private string[] resourceNames;
 private AssemblyDescriptor[] references;
 private AssemblyDescriptor descriptor;
 private RootNode rootNode;
 private CustomAttribute[] attributes;
 private EntryCache cache = new EntryCache();
 /// <summary>
 /// Initializes a new instance for the target assembly.
 /// </summary>
 /// <param name="path">Path for target assembly.</param>
 /// <param name="metadataReader">Reader of the assembly's metadata.</param>
 internal AssemblyResources(string path, MetadataReader metadataReader) {
 try {
 reader = metadataReader;
 buffer = metadataReader.Buffer();
 // The root node must exist before reader.Assembly runs, because it is handed to the reader.
 rootNode = new RootNode(this, buffer);
 reader.Assembly(rootNode);
 // A file with no Assembly row has no manifest and cannot be described, so construction fails
 // here.
 if (reader.Tables().GetAssemblyRows().Length == 0) {
 throw new Exception("ERROR0001: " + path);
 }
 filePath = path;
 }
 catch (FileNotFoundException notFoundEx) {
 throw notFoundEx;
 }
 }

 [System.Runtime.CompilerServices.SpecialName]
 public RootNode GetResolver() { /// <summary>
 /// Enumerator for all resources in dll.
 /// </summary>
return rootNode;
}
/// <summary>
/// Gets full path for current dll.
/// </summary>
[System.Runtime.CompilerServices.SpecialName]
public string DisplayName() {
return filePath;
}
/// <summary>
/// Gets name of the assembly.
/// </summary>
[System.Runtime.CompilerServices.SpecialName]
public string Description() {
// The name is read once from the single Assembly row and kept.
if (assemblyName == null) {
assemblyName = reader.ReadString(reader.Tables().GetAssemblyRows()[0].Name);
}
return assemblyName;
}
/// <summary>
/// Gets name of the assembly descriptor.
/// </summary>
[System.Runtime.CompilerServices.SpecialName]
public string Identifier() {
return Parent().Name();
}
/// <summary>
/// Returns all assembly file names from current dll (method will distinguish external files for both external resources and modules).
/// </summary>
/// <returns>List of assembly external files with module names</returns>
public ITypeInfo[] GetChildren() {
if (externalFiles == null) {
ResourceDirectory[] modules = GetLinks();
int modulesCount = modules.Length; ArrayList lArray = new ArrayList();
for (int i = 0; i < modulesCount; i++) { // 6) get all files externnal for modules & add them to array
ITypeInfo[] lExternalModuleFiles = modules[i].ChildNodes();
lArray.AddRange(lExternalModuleFiles);
int lExternalModuleFilesLength = lExternalModuleFiles.Length;
for (int j = 0; j < lExternalModuleFilesLength; j++) {
cache.Add(lExternalModuleFiles[j].FullName(), lExternalModuleFiles[j]);
}
}
//7) convert list of external assembly files to array
externalFiles = new ITypeInfo[lArray.Count];
lArray.CopyTo(externalFiles, 0);
}
return externalFiles;
}

public ITypeInfo FindChild(string fullName) {
string name = fullName;
// Treats text after the first comma as an assembly qualifier. For example, "A.B, X" splits into
// "A.B" and " X". It recurses on the plain name only when the rejoined qualifier equals
// Identifier(); any other qualified name gives null.
string[] lSplitedParams = name.Split(new char[]{','});
int lSplitedParamsCount = lSplitedParams.Length;
if (lSplitedParamsCount > 1) {
string lFileDotResourceName = string.Empty;
for (int i = 1; i < lSplitedParamsCount; i++) {
if (lSplitedParams[i].Length > 0) {
if (i != 1) {
lFileDotResourceName += ", ";
}
lFileDotResourceName += lSplitedParams[i];
}
}
if ( lSplitedParams[lSplitedParamsCount - 1].EndsWith(lFileDotResourceName)) {
if ( lFileDotResourceName.Equals(Identifier())) {
        return FindChild(lSplitedParams[0]);
}
return null;
}
}

// GetChildren fills the cache with every module's files, so lookups below see them.
if (externalFiles == null) {
//now lets get all external files
ITypeInfo[] lExternalFiles = GetChildren();
}
if (cache.Get(name) != null) {
return cache.Get(name);
}
// FindEntryByPath calls back into FindChild with a shorter prefix, so the recursion ends.
ITypeInfo externalFile = FindEntryByPath(name, null);
if (externalFile == null) {
// Unresolved names still yield an entry instead of null.
externalFile = new RuntimeTypeInfo(string.Empty, name);
}
return externalFile;
}

public CustomAttribute[] GetAttributes() {
return attributes;
}

public ResourceDirectory[] GetLinks() {
if (modules == null) {
ArrayList lModulesArray = new ArrayList();
// The root node is added first, so index 0 of the result is always this assembly's own manifest
// module.
int lresult = lModulesArray.Add(rootNode);
MetadataRecord[] assemblyAllModules = reader.Tables().GetFileRows();
for (int i = assemblyAllModules.Length, j = 0; j < i; j++) { // now find the modules among the files
// A File row with flags 0 contains metadata and is treated as a module. Rows with other flags are
// plain resource files and are skipped.
if (assemblyAllModules[j].Flags == (uint)0) { // if flags = 0 module
lresult = lModulesArray.Add(new SiteNodeBase(this, assemblyAllModules[j])); // convert them to modules
}
}
modules = new ResourceDirectory[lModulesArray.Count];
lModulesArray.CopyTo(modules, 0);
}
return modules; // User can use this to get modules of dll as module info
}

public ResourceDirectory FindLink(string name) {
ResourceDirectory[] lModules = GetLinks(); for (int i = lModules.Length, j = 0; j < i; j++) {
// Module titles are compared without regard to case.
if (lModules[j].Title().ToUpper() == name.ToUpper()) {
return lModules[j];
}
}
return null; // if not found
}

[System.Runtime.CompilerServices.SpecialName]
public IArchiveGroup Owner() {
uint lMainFileRef = reader.Header().GetEntryPointToken();
// An entry point token of 0 means the image has no entry point, as for a library.
if (lMainFileRef == 0) { // 0 (or nil), => for dlls no main file
return null;
}
return LoadEntryByToken(lMainFileRef);
}

public string[] GetTags() {
if (resourceNames == null) {
SectionHeader[] lMainfestResources = GetImage().Tables().GetManifestResourceRows();
int lMainfestResourcesCount = lMainfestResources.Length;
resourceNames = new String[lMainfestResourcesCount];
for (int i = 0; i < lMainfestResourcesCount; i++) {
resourceNames[i] = GetImage().ReadString(lMainfestResources[i].Offset);
}
}
// A copy is returned so callers cannot change the cached names.
return (string[])resourceNames.Clone();
}

public ResourceEntry OpenEntry(string resourceName) {
string[] lNames = GetTags();
for (int i = lNames.Length, j = 0; j < i; j++) {
if (lNames[j] == resourceName) {
SectionHeader lRes = GetImage().Tables().GetManifestResourceRows()[j];
// A zero value here means the resource lives in this file, so the entry is tagged Embedded and
// named after this assembly's path.
if (lRes.Length == (uint)0) {
ResourceEntry lNameInfo = new ResourceEntry(this, DisplayName(), ResourceKind.Embedded);
// if value of offsetToResource is 0, resource is embedded in current file.
return lNameInfo;
}
else if (GetImage().GetTableId(lRes.Length) == 0x26) {
// if value of implementation is 0x26
int index1 = GetImage().GetRowIndex(lRes.Length);

MetadataRecord lRef = GetImage().Tables().GetFileRows()[index1];
ResourceEntry lNameInfo = new ResourceEntry(this, GetImage().ReadString(lRef.NameIndex), ResourceKind.Linked);
return lNameInfo;

}
else {
// if lRes.Implementation is IsTable then it is embedded into other file declared as embedded in eternal file
int lEmbeddedIn = GetImage().GetTableId(lRes.Length);

throw new System.ArgumentException("Can`t work with resources in another files yet!");
}
}
}
return null;
}

public Stream OpenStream(string resourceName) {
string[] lResNames = GetTags();
for (int i = lResNames.Length, j = 0; j < i; j++) {
if (lResNames[j] == resourceName) { // if equals
SectionHeader lRes = GetImage().Tables().GetManifestResourceRows()[j];
// Only resources embedded in this file can be streamed. Linked (0x26) and AssemblyRef (0x23)
// implementations raise distinct errors.
if (lRes.Length == (uint)0) {
return GetImage().GetResourceStream(lRes);
}
else if (GetImage().GetTableId(lRes.Length) == 0x26) {
throw new MetadataException("ERROR0002");
}
else if (GetImage().GetTableId(lRes.Length) == 0x23) {
throw new MetadataException("ERROR0003");
}
}
}
return null;
}


public AssemblyDescriptor[] GetAncestors() {
if (references == null) {
ManifestRecord[] lResources = GetImage().Tables().AssemblyRefs(); //Get All Resources
int lResourcesCount = lResources.Length; //get count
references = new AssemblyDescriptor[lResourcesCount]; //declere embedded resource array
//now add all resources from all sub modules and assemblies (and their subs)
for (int i = 0; i < lResourcesCount; i++) { // for every resource
byte[] lPublicKeyToken = null; // create public key token
CultureInfo lAssemblyCulture = CultureInfo.InvariantCulture; // neutral culture
// A zero blob index means the reference carries no key or token.
if (lResources[i].PublicKeyOrToken != (uint)0x00000000) { // if there is a key
lPublicKeyToken = GetImage().GetBlob(lResources[i].PublicKeyOrToken);
}
// A zero string index means a neutral culture, which stays InvariantCulture.
if (lResources[i].Culture != (uint)0x00000000) { // if it has a culture
lAssemblyCulture = new CultureInfo(GetImage().ReadString(lResources[i].Culture)); // create CultureInfo
}
references[i] = new AssemblyDescriptor(GetImage().ReadString(lResources[i].Name), new Version(lResources[i].MajorVersion, lResources[i].MinorVersion, lResources[i].BuildNumber, lResources[i].RevisionNumber), lPublicKeyToken, lAssemblyCulture); // create Info for ssembly with Name, Version, PubKeyToken and Culture
}
}
return references; // return array
}



[System.Runtime.CompilerServices.SpecialName]
public AssemblyDescriptor Parent() {
//Summary:
//Gets complete name of the assembly's current implementation.
if (descriptor == null) {
//get table "Assembly"
AssemblyHeader assemblyRow = reader.Tables().GetAssemblyRows()[0];
Version lTableVer = new Version(assemblyRow.MajorVersion, assemblyRow.MinorVersion, assemblyRow.BuildNumber, assemblyRow.RevisionNumber);
CultureInfo lTableCult = CultureInfo.InvariantCulture;
// Only a non-zero string index names a specific culture.
if (assemblyRow.Culture != (uint)0x00000000) { // not neutral culture, exp: en, en-GB, (<c#, sr-SP-Latn>)
lTableCult = new CultureInfo(GetImage().ReadString(assemblyRow.Culture));
}
byte[] lTableTokValue = null;
// A zero blob index means the assembly is unsigned, so the token stays null.
if (assemblyRow.PublicKey != 0x00000000) { // if there is a key
lTableTokValue = reader.GetBlob(assemblyRow.PublicKey);
// Flag bit 0x0001 means the row holds the full public key, so the 8-byte token must be derived
// from it. Without the bit, the blob is used as it stands.
if ((assemblyRow.Flags & 0x00000001) != 0) { // if the full public key is stored
lTableTokValue = ComputePublicKeyToken(lTableTokValue, assemblyRow.HashAlgId);
}
}
descriptor = new AssemblyDescriptor(Description(), lTableVer, lTableTokValue, lTableCult); // create AssemblyInfo for target assembly
}
return descriptor;
}

 [System.Runtime.CompilerServices.SpecialName]
 internal MetadataReader GetImage() {
 return reader;
 }

 /// <summary>
 /// Loads the main file entry for the given token; not supported.
 /// </summary>
 /// <param name="token">File token</param>
 internal IArchiveGroup LoadEntryByToken(uint token) {
 throw new NotSupportedException();
 }

 /// <summary>
 /// Resolves an entry from its path.
 /// </summary>
 /// <param name="path">Path to resolve</param>
 /// <param name="context">Entry to start from</param>
 /// <returns>Resolved entry</returns>
 internal ITypeInfo FindEntryByPath(string path, ITypeInfo context) {
 if (path == "" || path == null) {
 return null;
 }
 // The path is cut at the first descriptor character. The part before it is resolved as a plain
 // name, and the rest is applied to that result.
 int indexOfDot = path.IndexOfAny(SymbolType.DescriptorChars);
 if (indexOfDot != -1) {
 ITypeInfo lResult = null;
 string lBaseRealativeDir = path.Remove(indexOfDot, path.Length - indexOfDot);
 lResult = FindChild(lBaseRealativeDir);
 if (lResult == null) {
 return null;
 }
 string lReabaseRealativeNameBase = path.Remove(0, indexOfDot);
 // This handles a nested-type separator: the leading character is dropped and the next segment is
 // looked up as a nested type of the base.
 if (path[indexOfDot] == SymbolType.DescriptorChars[3]) {
 lReabaseRealativeNameBase = lReabaseRealativeNameBase.Remove(0, 1);
 indexOfDot = lReabaseRealativeNameBase.IndexOfAny(SymbolType.DescriptorChars);
 if (indexOfDot != -1) {
 lResult = lResult.GetNestedType(lReabaseRealativeNameBase.Substring(0, indexOfDot));
 lReabaseRealativeNameBase = lReabaseRealativeNameBase.Substring(indexOfDot);
 } else {
 return lResult.GetNestedType(lReabaseRealativeNameBase);
 }
 }
 string lRealtiveName = lReabaseRealativeNameBase;
 for (int j = lReabaseRealativeNameBase.Length, i = 0; i < j - 1; i++) {
 if (lReabaseRealativeNameBase[i] == SymbolType.DescriptorChars[0]) {
 // Each later closing descriptor character widens the indirect part, wrapping the result again and
 // moving the remaining name past it.
 for (int k = i + 1; k < j; k++) {
 if (lReabaseRealativeNameBase[k] == SymbolType.DescriptorChars[1]) {
 string lIndirectPart = lReabaseRealativeNameBase.Substring(0, k + 1);
 lResult = new SymbolType(lResult, lIndirectPart); // create indirect reference
 lRealtiveName = lReabaseRealativeNameBase.Remove(0, k + 1);
 }
 }
 }
 if (lReabaseRealativeNameBase[i] == SymbolType.DescriptorChars[2]) {
 // A separator character here means the prefix up to it is a full name, so it is resolved again
 // against the base directory.
 lResult = FindChild(lBaseRealativeDir + lReabaseRealativeNameBase.Substring(0, i));
 lRealtiveName = lReabaseRealativeNameBase.Remove(0, i + 1);
 }
 if (lReabaseRealativeNameBase[i] == SymbolType.DescriptorChars[5]) {
 lResult = FindChild(lBaseRealativeDir + lReabaseRealativeNameBase.Substring(0, i));
 lRealtiveName = lReabaseRealativeNameBase.Remove(0, i + 1);
 }
 }
 ITypeInfo lResultTemp = lResult;
 // Leftover text becomes a SymbolType around the resolved entry. An empty remainder returns the
 // entry itself.
 if (lRealtiveName.Length != 0) {
 lResultTemp = new SymbolType(lResult, lRealtiveName);
 }
 // Results are cached by name so FindChild returns them without parsing the path again.
 cache.Add(lResultTemp.FullName(), lResultTemp);
 return lResultTemp;
 }
 return null;
 }

 /// <summary>
 /// Sets permament byte[] to proper value, depending on hashalgorithm and public key value.
 /// </summary>
 private byte[] ComputePublicKeyToken(byte[] publicKey, uint hashAlgorithm) { byte[] lResult=new byte[0];
switch (hashAlgorithm) {
// 0x8004 is the SHA-1 algorithm id. Any other id falls through and returns the empty array, so
// callers get a zero-length token rather than null.
case (uint)0x00008004:
// This is a fast path: a key equal to knownPublicKey gets the stored knownPublicKeyToken copied
// out instead of being hashed.
if (publicKey.Length == knownPublicKey.Length) {
bool lEquals = true;
for (int j = knownPublicKey.Length, i = 0; i < j; i++) {
if (knownPublicKey[i] != publicKey[i]) {
lEquals = false;
break;
}
}
if (lEquals) {
lResult = new byte[knownPublicKeyToken.Length];
knownPublicKeyToken.CopyTo(lResult, 0);
return lResult;
}
}
//1) Create sha1 hashalgorithm
SHA1CryptoServiceProvider sha1 = new SHA1CryptoServiceProvider();
//2) Value of PublicKeyToken is the last 8 bytes of the SHA-1 hash of the public key under which the file was signed.
lResult = new byte[PublicKeyTokenLength];
byte[] lHash = sha1.ComputeHash(publicKey); // get SHA-1 hash
//3) and grab last 8 bytes and put them into value array
for (int i = 0; i < PublicKeyTokenLength; i++) {
// The token is the last 8 bytes of the SHA-1 hash in reverse order. With a 20-byte hash, i = 0
// puts lHash[12] into lResult[7], and i = 7 puts lHash[19] into lResult[0].
lResult[PublicKeyTokenLength - (i + 1)] = lHash[i + (lHash.Length - PublicKeyTokenLength)];
}
break;
}
return lResult; // if algorithm isn't sha-1 or option is not possible return blank "byte" array
}
}
}
