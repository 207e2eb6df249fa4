/*
 * Describes a struct for a code model and writes its reflection XML for documentation topics. The
 * constructor builds a declaration model, records the parent type, compilation unit and modifiers,
 * and keeps any non-empty attribute sections. WriteReflectionInfo writes the struct's own topic:
 * its id, topic, API and type data, then base types and type parameters, before the base class
 * adds the rest. WriteMembersReflectionInfo writes a member-list topic that points back to that
 * type topic.
 */
using System;
using System.Xml;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
namespace CodeParsing{
 class StructTopic:ClassModelBase,IStruct,
IClassInterface,
IClassBase,
IDecoration,
System.IComparable,
IType,
IClassContent,
ITypeParameters{

 public StructTopic(
  IRegion region,
  INamespaceDeclaration namespaceDeclaration,
  IType parentType,
  ICompilationUnit compilationUnit,
  AttributeSectionCollection attributes,
  MemberModifiers modifiers,
  IRegion modifiersRegion
 ){
  // A type record is created only when the database flag is on, and its id is stored; otherwise
  // DatabaseId is not set here.
  if(SqlService.UseDB){
   DatabaseId=SqlService.CreateTypeRecord(string.Empty);
  }
  CurrentDeclaration=new TypeDeclarationModel(compilationUnit,this);
  CurrentDeclaration.Region=region;
  CurrentDeclaration.NamespaceDeclaration=namespaceDeclaration;
  CurrentDeclaration.Modifiers=modifiers;
  CurrentDeclaration.ModifiersRegion=modifiersRegion;
  ParentType=parentType;
  Unit=compilationUnit;
  Modifiers=modifiers;
  TypeKind=ClassType.Struct;
  // Only a non-null, non-empty attribute collection is kept and reparented to this struct; an
  // empty one leaves attributeSections unset.
  if(attributes!=null){
   if(attributes.Count>0){
    this.attributeSections=attributes;
    this.attributeSections.SetParent(this);
   }
  }
 }

 public override void WriteReflectionInfo(
  HelpFileNamingMethod method, 
  XmlWriter writer,
  bool documentInheritedMembers
  ){
   // The id is written onto an element the caller has already opened, so a start element must be
   // open before this call.
   writer.WriteAttributeString("id", ReflectionName);
   writer.WriteStartElement("topicdata");
   writer.WriteAttributeString("group", "api");
   // With inner members present, the topic links to "AllMembers." plus ReflectionName, so a
   // ReflectionName of "Pair" gives "AllMembers.Pair".
   if(InnerMembers!=null){
    if(InnerMembers.Count>0){
     writer.WriteAttributeString("allMembersTopicId", string.Concat("AllMembers.", ReflectionName));
    }
   }
   writer.WriteEndElement();
  writer.WriteStartElement("apidata");
  // The generic arity suffix is cut off, so "Pair`2" becomes "Pair"; a name with no backtick, or
  // with one at index 0, is written unchanged.
  writer.WriteAttributeString("name", Name.IndexOf('`')>0 ?
  Name.Substring(0, Name.IndexOf('`')):
  Name);
  writer.WriteAttributeString("group", "type");
  writer.WriteAttributeString("subgroup", "structure");
  writer.WriteEndElement();
  writer.WriteStartElement("typedata");  
  writer.WriteAttributeString("visibility", ClassCore.GetAccessText(
Modifiers
  ));
  // Sealed, layout and format are fixed values for every struct; only serializable depends on the
  // declared attributes.
  writer.WriteAttributeString("sealed", "true");
  writer.WriteAttributeString("serializable", ReflectionMemberBase.HasNamedAttribute(this,"System.SerializableAttribute"));
  writer.WriteAttributeString("layout", "sequential");
  writer.WriteAttributeString("format", "ansi");
  writer.WriteEndElement();
  bool isDeclaration=this is StructDeclaration2;
  // Base classes are refreshed through the parser service before they are written, and the call is
  // told whether this instance is a StructDeclaration2.
  IParserService parserService=(IParserService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IParserService));
  parserService.UpdateBaseClasses(this,isDeclaration);
  if(BaseClasses!=null){
   BaseClasses.WriteReflectionInfo(
writer,
 this,
 BaseTypes,
 true
   );
  }
  // The templates element is written only when there is at least one type parameter.
  if(TypeParameters!=null){
   if(TypeParameters.Count>0){
    writer.WriteStartElement("templates");
    TypeParameters.WriteReflectionInfo(
method,
writer,
false
    );
    writer.WriteEndElement();
   }
  }
  base.WriteReflectionInfo(method,writer,
documentInheritedMembers);
 }


 public override void WriteMembersReflectionInfo(
  HelpFileNamingMethod method,
  XmlWriter writer,
  string prefix,
  string subgroup,
  MemberCollection members,
  MemberCollection inheritedMembers,
  bool documentInheritedMembers){
  writer.WriteAttributeString("id", string.Concat(prefix, ReflectionName));
  writer.WriteStartElement("topicdata");
  writer.WriteAttributeString("name", Name.IndexOf('`')>0 ?
  Name.Substring(0, Name.IndexOf('`')):
  Name);
  writer.WriteAttributeString("group", "list");
  writer.WriteAttributeString("subgroup", subgroup);
  // typeTopicId points the list topic back to the id that WriteReflectionInfo writes for the type.
  writer.WriteAttributeString("typeTopicId", ReflectionName);
  writer.WriteEndElement();
  writer.WriteStartElement("apidata");
  writer.WriteAttributeString("name", Name.IndexOf('`')>0 ?
  Name.Substring(0, Name.IndexOf('`')):
  Name);
  writer.WriteAttributeString("group", "type");
  writer.WriteAttributeString("subgroup", "structure");
  writer.WriteEndElement();
  writer.WriteStartElement("typedata");  
  writer.WriteAttributeString("visibility", ClassCore.GetAccessText(
Modifiers
  ));
  writer.WriteAttributeString("sealed", "true");
  writer.WriteAttributeString("serializable", ReflectionMemberBase.HasNamedAttribute(this,"System.SerializableAttribute"));
  writer.WriteAttributeString("layout", "sequential");
  writer.WriteAttributeString("format", "ansi");
  writer.WriteEndElement();
  // Base classes are neither refreshed nor written for the member-list topic.
  if(TypeParameters!=null){
   if(TypeParameters.Count>0){
    writer.WriteStartElement("templates");
    TypeParameters.WriteReflectionInfo(
method,
writer,
false
    );
    writer.WriteEndElement();
   }
  }
  base.WriteMembersReflectionInfo(
   method,
   writer,
   prefix,
   subgroup,
   members,
   inheritedMembers,
   documentInheritedMembers
  );
 }

}
}
