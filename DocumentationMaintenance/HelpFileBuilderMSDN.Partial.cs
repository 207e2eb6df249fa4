/*
 * Writes reflection-style XML describing a type or member for a help topic. It reads Visual Studio
 * code-model (EnvDTE) objects and writes topicdata, apidata, typedata, elements, containers and
 * file elements through an XmlWriter supplied by the caller. WriteTypeReflectionInfo writes a
 * type's data and then calls WriteContainers. WriteMemberContainers does the same container and
 * file work for members, using an overload table the caller passes to every call so that overloads
 * get distinct file names. File names come from the topic path unless the resulting html path
 * would reach 260 characters or a hashed naming method is chosen, in which case a hash of the path
 * is used; reflection reads that throw are logged and writing continues without that value.
 */
using System;
using TalreLio.CodeObjectModel.Reflection;
using System.Xml;
using TalreLio.Core.Utils;
using TalreLio.GhostDoc;
using EnvDTE;
using System.Collections.ObjectModel;
using System.Collections;
using EnvDTE80;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;

namespace DocumentationMaintenance
{
    internal static partial class HelpTopicWriter
    {
        /// <summary>
        /// The caller must already have an element open, because the first write is an attribute on
        /// that element rather than a new element.
        /// </summary>
        internal static void WriteTypeReflectionInfo(HelpFileNamingMethod namingMethod, XmlWriter xml,
            string path, string subgroup, object cMember, 
            string typeTopicId, Collection<CodeElement> parameters,
            IProject project,CodeLanguage language)
        {
            // The same path + typeTopicId string is later passed to WriteContainers as the path,
            // so the id and the file name derive from one value.
            xml.WriteAttributeString("id", path + typeTopicId);

            xml.WriteStartElement("topicdata");
            string memberName;
            try
            {
                // cMember is untyped, so Name is read by reflection; if the read throws, the error
                // is logged and an empty name is used.
                memberName = ReflectionUtility.GetProperty("Name", cMember) as string;
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.LogHandler("WriteTypeMembersReflectionInfo Name: ",ex.ToString());
                memberName = String.Empty;
            }
            // Strips the generic arity suffix, so "Dictionary`2" becomes "Dictionary"; a name with
            // no backtick, or with one only at position 0, is written unchanged.
            xml.WriteAttributeString("name", (memberName.IndexOf('`') > 0) ?
                    memberName.Substring(0, memberName.IndexOf('`')) : memberName);
            xml.WriteAttributeString("group", "list");
            xml.WriteAttributeString("subgroup", subgroup);
            xml.WriteAttributeString("typeTopicId", typeTopicId);
            xml.WriteEndElement();

            xml.WriteStartElement("apidata");
            xml.WriteAttributeString("name", (memberName.IndexOf('`') > 0) ?
                    memberName.Substring(0, memberName.IndexOf('`')) : memberName);
            xml.WriteAttributeString("group", "type");
            xml.WriteAttributeString("subgroup", subgroup);
            xml.WriteEndElement();

            xml.WriteStartElement("typedata");
            try
            {
                // Access is read by reflection and mapped through MemberModifiers; if any step
                // throws, the error is logged and the visibility attribute is left out.
                xml.WriteAttributeString("visibility", GetVisibilityName(CodeDomHelper.ToMemberModifiers((vsCMAccess)ReflectionUtility.GetProperty("Access", cMember))));
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.LogHandler("WriteTypeMembersReflectionInfo visibility: ", ex.ToString());
            }
            // A static class (IsShared) is marked both abstract and sealed, which is how static
            // classes appear in .NET metadata.
            if (cMember is CodeClass2)
            {
                if (((CodeClass)cMember).IsAbstract || ((CodeClass2)cMember).IsShared)
                {
                    xml.WriteAttributeString("abstract", "true");
                }
                if (((CodeClass2)cMember).InheritanceKind ==
                     vsCMInheritanceKind.vsCMInheritanceKindSealed
                    || ((CodeClass2)cMember).IsShared)
                {
                    xml.WriteAttributeString("sealed", "true");
                }
            }
            else if (cMember is CodeInterface)
            {
                xml.WriteAttributeString("abstract", "true");
            }
            else if (cMember is CodeStruct)
            {
                xml.WriteAttributeString("sealed", "true");
            }
            // These three attributes are fixed values and are not read from cMember.
            xml.WriteAttributeString("serializable", "false");
            xml.WriteAttributeString("layout", "auto");
            xml.WriteAttributeString("format", "ansi");
            xml.WriteEndElement();

            // The elements block is written only for a non-null, non-empty list; null and empty
            // lists both produce no element.
            if (parameters != null)
            {
                if (parameters.Count > 0)
                {
                    xml.WriteStartElement("elements");
                    WriteMemberElements(xml, parameters, language);
                    xml.WriteEndElement();
                }
            }
            try
            {
                // If reading Parent throws, the catch below logs it and writes the containers
                // again with a null parent, so the output still gets containers and file elements
                // but no enclosing type element.
                WriteContainers(namingMethod, CodeDomHelper.GetContainingNamespace(cMember),
                     path + typeTopicId, ReflectionUtility.GetProperty("Parent", cMember),
                     xml, ResolveProject(cMember, project));
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.LogHandler("WriteTypeMembersReflectionInfo Parent: ", ex.ToString());
                WriteContainers(namingMethod, CodeDomHelper.GetContainingNamespace(cMember),
                     path + typeTopicId, null, xml, ResolveProject(cMember, project));
            }
        }

        /// <summary>
        /// Writes containers and then file as sibling elements inside the caller's current element.
        /// </summary>
        private static void WriteContainers(HelpFileNamingMethod namingMethod, CodeNamespace codeNamespace,
            string path, object parent, XmlWriter xml, IProject assemblyInfo)
        {
            xml.WriteStartElement("containers");
            if (assemblyInfo != null)
            {
                xml.WriteStartElement("library");
                xml.WriteAttributeString("assembly", assemblyInfo.Name);
                xml.WriteAttributeString("module", assemblyInfo.Name);
                // Any output type other than Library is reported as WindowsApplication.
                if (assemblyInfo.OutputType==ProjectOutputType.Library)
                {
                    xml.WriteAttributeString("kind", "DynamicallyLinkedLibrary");
                }
                else
                {
                    xml.WriteAttributeString("kind", "WindowsApplication");
                }
                xml.WriteEndElement();
            }
            
            if (codeNamespace !=null)
            {
                xml.WriteStartElement("namespace");
                // C++ scope separators become dots, so "Outer::Inner" is written as
                // "N:Outer.Inner".
                xml.WriteAttributeString("api",
                    "N:" + codeNamespace.Name.Replace("::", "."));
                xml.WriteEndElement();
            }
            else
            {
                xml.WriteStartElement("namespace");
                // With no namespace, the alias comes from the GlobalNamespaceAlias property,
                // defaulting to "global", which gives "N:global".
                IPropertyService pService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
                xml.WriteAttributeString("api", "N:" + pService.GetProperty("GlobalNamespaceAlias", "global"));
                xml.WriteEndElement();
            }
            if (parent!=null)
            {
                // Only class, interface or struct parents produce a type element, and the name is
                // always built with C++ rules whatever the project language.
                if (parent is CodeClass || parent is CodeInterface || parent is CodeStruct)
                {
                    xml.WriteStartElement("type");
                    xml.WriteAttributeString("api", GetReflectionName(parent, CodeLanguage.CPlusPlus, null));
                    xml.WriteAttributeString("ref", "true");
                    xml.WriteEndElement();
                }
            }
            xml.WriteEndElement();
            xml.WriteStartElement("file");
            if (namingMethod == HelpFileNamingMethod.MemberName)
            {
                // The full html path is the root path, the 26-character fixed folder prefix, the
                // file name and ".htm"; with a 50-character root, names up to 179 characters give
                // 259 and pass, while 180 reaches 260 and falls back to the hash.
                if (ProgramFolder.GetRootPath().Length + ("TalreLio.GhostDoc`XX\\html\\" + ReflectionUtility.GetReflectionFileName(path) + ".htm").Length < 260)
                {
                    xml.WriteAttributeString("name",
                            ReflectionUtility.GetReflectionFileName(path));
                }
                else
                {
                    // The fallback name is the decimal string of the absolute hash code of the
                    // path.
                    xml.WriteAttributeString("name",
                            ReflectionUtility.GetReflectionFileName(Math.Abs(path.GetHashCode()).ToString()));
                }
            }
            else
            {
                // Any naming method other than MemberName always uses the hashed path.
                xml.WriteAttributeString("name",
                        ReflectionUtility.GetReflectionFileName(Math.Abs(path.GetHashCode()).ToString()));
            }
            xml.WriteEndElement();
        }

        /// <summary>
        /// Writes the member's containers and file name. For functions in MemberName naming, the
        /// overload table is used to give each overload its own file name.
        /// </summary>
        internal static void WriteMemberContainers
            (System.Collections.Hashtable overloadMethodHashtable,
            HelpFileNamingMethod namingMethod,
            CodeNamespace codeNamespace, object codeObject,string path, 
            object typeRef,XmlWriter xml,IProject assemblyInfo)
        {
            xml.WriteStartElement("containers");
            if (assemblyInfo!=null)
            {
                xml.WriteStartElement("library");
                xml.WriteAttributeString("assembly", assemblyInfo.Name);
                xml.WriteAttributeString("module", assemblyInfo.Name);
                if (assemblyInfo.OutputType==ProjectOutputType.Library)
                {
                    xml.WriteAttributeString("kind", "DynamicallyLinkedLibrary");
                }
                else
                {
                    xml.WriteAttributeString("kind", "WindowsApplication");
                }
                xml.WriteEndElement();
            }
            // Unlike WriteContainers, a null namespace here writes no namespace element at all.
            if (codeNamespace !=null)
            {
                xml.WriteStartElement("namespace");
                xml.WriteAttributeString("api",
                    "N:" + codeNamespace.Name.Replace("::", "."));
                xml.WriteEndElement();
            }
            // A type element is written only when the full name is non-null and non-empty; ref is
            // "false" only for CodeStruct2 values.
            string name = CodeDomHelper.GetTypeFullName(typeRef);
            if (name != null)
            {
                if (name.Length > 0)
                {
                    xml.WriteStartElement("type");
                    xml.WriteAttributeString("api", "T:" + name);
                    xml.WriteAttributeString("ref", (!(typeRef is CodeStruct2)) ?
                        "true" : "false");
                    xml.WriteEndElement();
                }
            }
            xml.WriteEndElement();
            xml.WriteStartElement("file");
            string fileName;
            if (namingMethod == HelpFileNamingMethod.MemberName)
            {
                // The path is the default file name; for functions it is replaced by the name
                // without parameters, so overloads of one method start with the same key in the
                // table.
                fileName = path;
                if (codeObject != null && codeObject is CodeFunction)
                {
                    fileName = GetReflectionNameWithoutParameters((CodeFunction)codeObject,CodeLanguage.CPlusPlus);
                    if (overloadMethodHashtable != null)
                    {
                        if (overloadMethodHashtable.ContainsKey(fileName))
                        {
                            // NormalizeTypeSuffix is applied repeatedly until the name is not yet
                            // in the table; this loop ends only if each call eventually yields an
                            // unused name.
                            while (overloadMethodHashtable.ContainsKey(fileName))
                            {
                                fileName = NormalizeTypeSuffix(fileName);
                            }
                            IPropertyService pService=
                                ((IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService)));
                            if (fileName.Length > pService.GetProperty("UseHashedMethodNameIfExceeds", 
                                TalreLio.Core.Constants.Property.HashedMethodNameDefaultLength))
                            {
                                namingMethod = HelpFileNamingMethod.HashedMemberName;
                            }
                        }
                    }
                    if (overloadMethodHashtable != null)
                    {
                        // Recording the name makes the next overload with the same base name take
                        // a changed name, so the first overload processed keeps the plain name and
                        // call order decides which overload that is.
                        overloadMethodHashtable.Add(fileName, null);
                    }

                }

                if (ProgramFolder.GetRootPath().Length + ("TalreLio.GhostDoc`XX\\html\\" + 
                    ReflectionUtility.GetReflectionFileName(fileName) + ".htm").Length < 260)
                {
                    xml.WriteAttributeString("name",
                            ReflectionUtility.GetReflectionFileName(fileName));
                }
                else
                {
                    // When the path is too long, the hash is taken from path rather than from the
                    // adjusted fileName.
                    xml.WriteAttributeString("name",
                            ReflectionUtility.GetReflectionFileName(Math.Abs(path.GetHashCode()).ToString()));
                }
            }
            else
            {
                xml.WriteAttributeString("name",
                        ReflectionUtility.GetReflectionFileName(Math.Abs(path.GetHashCode()).ToString()));
            }

            xml.WriteEndElement();
        }

        /// <summary>
        /// CodeElements indexes from 1, hence i + 1; each item is cast to CodeParameter2, and no
        /// parameters element is written for a null or empty collection.
        /// </summary>
        private static void WriteParameters(CodeElements parameters, XmlWriter w, IProject project)
        {
            if (parameters != null)
            {
                int count = parameters.Count;
                if (count > 0)
                {
                    w.WriteStartElement("parameters");
                    for (int i = 0; i < count; i++)
                    {
                        WriteParameter((CodeParameter2)parameters.Item(i + 1), w, project);
                    }
                    w.WriteEndElement();
                }
            }
        }

        private static void WriteParameter(CodeParameter2 parameter, XmlWriter w, IProject project)
        {
            w.WriteStartElement("parameter");
            w.WriteAttributeString("name", parameter.Name);
            if (parameter.Type != null)
            {
                // WriteTypeReference writes the type child for the parameter's type.
                WriteTypeReference(w, parameter.Type);
            }
            else
            {
                // A parameter with no type is written as System.Void with ref "false".
                w.WriteStartElement("type");
                w.WriteAttributeString("api", "T:System.Void");
                w.WriteAttributeString("ref", "false");
                w.WriteEndElement();
            }
            w.WriteEndElement();
        }

        /// <summary>
        /// The checks run in order, so Public wins over any other flags, and Protected together
        /// with Internal gives "family or assembly" before the Internal-only test is reached; a
        /// value with none of these flags gives an empty string.
        /// </summary>
        internal static string GetVisibilityName(MemberModifiers accessModifier)
        {
            if ((accessModifier & MemberModifiers.Public) == MemberModifiers.Public)
            {
                return "public";
            }
            if ((accessModifier & (MemberModifiers.Protected | MemberModifiers.Internal)) ==
                (MemberModifiers.Protected | MemberModifiers.Internal))
            {
                return "family or assembly";
            }
            if ((accessModifier & (MemberModifiers.Internal)) ==
                (MemberModifiers.Internal))
            {
                return "assembly";
            }
            if ((accessModifier & (MemberModifiers.Protected)) ==
                (MemberModifiers.Protected))
            {
                return "family";
            }
            if ((accessModifier & (MemberModifiers.Private)) ==
                (MemberModifiers.Private))
            {
                return "private";
            }
            return String.Empty;
        }

        private static string GetTypeRefName(CodeTypeRef codeTypeRef, string[] typeNames, 
            string[] typeNameswithParams, CodeLanguage language)
        {
            // Class, interface and struct values are named from their FullName using C++ rules,
            // whatever the language argument says.
            if (codeTypeRef is CodeClass2)
            {
                return ToCrefName(((CodeClass2)codeTypeRef).FullName,CodeLanguage.CPlusPlus);
            }
            else if (codeTypeRef is CodeInterface2)
            {
                return ToCrefName(((CodeInterface2)codeTypeRef).FullName,CodeLanguage.CPlusPlus);
            }
            else if (codeTypeRef is CodeStruct2)
            {
                return ToCrefName(((CodeStruct2)codeTypeRef).FullName,CodeLanguage.CPlusPlus);
            }
            else
            {
                // AsString is preferred; AsFullName is used when AsString is null or empty.
                string typeRefName = (codeTypeRef.AsString == null || codeTypeRef.AsString.Length <= 0) ?
                    codeTypeRef.AsFullName : codeTypeRef.AsString;
                string codeTypeName = typeRefName;
                if (codeTypeRef.TypeKind == vsCMTypeRef.vsCMTypeRefArray)
                {
                    if (codeTypeName.Length > 0)
                    {
                        // For arrays, the last two characters are dropped when the name ends with
                        // ArraySuffix, so the element type name can be matched against the type
                        // parameter lists below.
                        if (codeTypeName.EndsWith(ArraySuffix))
                        {
                            codeTypeName = codeTypeName.Substring(0, (codeTypeName.Length - 2));
                        }
                    }
                }
                // The method type parameter list is consulted first, then the type's own list.
                // Indexes are zero-based, so the second method type parameter becomes
                // "``1" and the first type parameter becomes "`0".
                if (typeNameswithParams != null)
                {
                    int typeArrayIndex = Array.IndexOf(typeNameswithParams, codeTypeName);
                    if (typeArrayIndex >= 0)
                    {
                        return "``" + typeArrayIndex;

                    }
                }
                if (typeNames != null)
                {
                    int typeArrayIndex = Array.IndexOf(typeNames, codeTypeName);
                    if (typeArrayIndex >= 0)
                    {
                        return "`" + typeArrayIndex;
                    }
                }
                // If no type parameter matches, typeRefName is converted with the caller's
                // language, with any array suffix kept.
                return ToCrefName(typeRefName,language);
            }
        }
    }
}
