/*
 * These TopicWriter helpers write the XML that places a documented code element: a "containers"
 * element with its library, namespace and declaring type, then a "file" element naming its help
 * topic. They also build the type strings used inside member identifiers. The topic file name is
 * either the element's reflection name or the absolute hash of its name. A name is hashed when the
 * naming method asks for it or when the temp html path it would produce is too long. The public
 * overload also shares a Hashtable of names already used across calls, so that method overloads
 * get distinct files. WriteType and AppendType turn class, interface and struct references into
 * full names and generic parameters into positional backtick markers, and AppendParameterList
 * joins these for each parameter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Xml;
using EnvDTE;
using EnvDTE80;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;
using TalreLio.GhostDoc;
using TalreLio.LorvoLor;

namespace DocComments
{
    internal static partial class TopicWriter
    {
        #region GenerateReflectionFileXML (x13)

        /// <summary>
        /// Handles namespace and type topics. The library element is written only when a project is
        /// given. The namespace element always appears, using the global alias when there is no
        /// namespace. A type element is added only for a class, interface or struct element. Under
        /// MemberName naming, fileName becomes the file name; otherwise its hash does.
        /// </summary>
        private static void GenerateReflectionFileXML(HelpFileNamingMethod naming,
            CodeNamespace codeNamespace,
            string fileName,
            object element,
            XmlWriter writer, IProject project)
        {
            writer.WriteStartElement("containers");

            if (project != null)
            {
                writer.WriteStartElement("library");
                writer.WriteAttributeString("assembly", project.Name);
                writer.WriteAttributeString("module", project.Name);
                
                // Any output type other than Library is written as WindowsApplication.
                if (project.OutputType == ProjectOutputType.Library)
                    writer.WriteAttributeString("kind", "DynamicallyLinkedLibrary");
                else
                    writer.WriteAttributeString("kind", "WindowsApplication");

                writer.WriteEndElement();
            }
            
            if (codeNamespace != null)
            {
                writer.WriteStartElement("namespace");
                // The "N:" prefix marks a namespace identifier, and "::" separators become dots,
                // so "Outer::Inner" is written as "N:Outer.Inner".
                writer.WriteAttributeString(
                    "api",
                    "N:" + (codeNamespace.FullName.Replace("::", ".")));
                writer.WriteEndElement();
            }
            else
            {
                writer.WriteStartElement("namespace");

                // A null namespace stands for the global one. Its name comes from the
                // GlobalNamespaceAlias property with "global" as the default, giving "N:global"
                // unless that property is set.
                IPropertyService propService = 
                    (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));

                writer.WriteAttributeString(
                    "api",                    
                    "N:" + propService.GetProperty("GlobalNamespaceAlias", "global"));
                writer.WriteEndElement();
            }

            if (element != null)
            {
                // Enums, delegates and other element kinds add no type container here. In this
                // overload ref is "true" even for structs, while the public overload writes
                // "false" for them.
                if ((element is CodeClass) ||
                    (element is CodeInterface) ||
                    (element is CodeStruct))
                {
                    writer.WriteStartElement("type");
                    writer.WriteAttributeString("api", GetReflectionName(element, CodeLanguage.CSharp));
                    writer.WriteAttributeString("ref", "true");
                    writer.WriteEndElement();
                }
            }

            writer.WriteEndElement();

            writer.WriteStartElement("file");

            if (naming == HelpFileNamingMethod.MemberName)
            {
                // This path is built only to measure how long the html topic's path would be;
                // nothing is written to it.
                string path = System.IO.Path.GetTempPath() +
                              string.Format("TalreLio.GhostDoc`XX\\html\\{0}.htm",
                                            ReflectionUtility.GetReflectionFileName(fileName));
                // Once the measured path reaches 260 characters, the name is built from the
                // absolute hash code of fileName instead. For example, a hash of -12345 gives
                // "12345", which is then passed through GetReflectionFileName.
                if (path.Length >= 260)
                {
                    int idx = Math.Abs(fileName.GetHashCode());
                    writer.WriteAttributeString("name", ReflectionUtility.GetReflectionFileName(idx.ToString()));
                }
                else
                    writer.WriteAttributeString("name", ReflectionUtility.GetReflectionFileName(fileName));
            }
            else
            {
                // Every naming method other than MemberName uses the hashed form, so equal
                // fileName strings map to the same file name.
                int idx = Math.Abs(fileName.GetHashCode());
                writer.WriteAttributeString("name", ReflectionUtility.GetReflectionFileName(idx.ToString()));
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Handles member topics. element is the member itself, element2 is its declaring type, and
        /// elementName is the base for both the readable and the hashed file name. When
        /// submittedMethods is not null, it collects every readable name handed out for functions,
        /// so repeated calls with the same table never reuse one.
        /// </summary>
        internal static void GenerateReflectionFileXML(Hashtable submittedMethods,
            HelpFileNamingMethod naming, CodeNamespace codeNamespace, object element, string elementName,
            object element2, XmlWriter writer, IProject project)
        {
            writer.WriteStartElement("containers"); 

            if (project != null)
            {
                writer.WriteStartElement("library");
                writer.WriteAttributeString("assembly", project.Name);
                writer.WriteAttributeString("module", project.Name);

                if (project.OutputType == ProjectOutputType.Library)
                    writer.WriteAttributeString("kind", "DynamicallyLinkedLibrary");
                else
                    writer.WriteAttributeString("kind", "WindowsApplication");

                writer.WriteEndElement();
            }

            // Unlike the private overload, a null namespace writes no namespace element at all.
            if (codeNamespace != null)
            {
                writer.WriteStartElement("namespace");
                writer.WriteAttributeString(
                    "api",
                    "N:" + (codeNamespace.FullName.Replace("::", ".")));
                writer.WriteEndElement();
            }

            // The declaring type's name is read from element2. A null or empty name writes no type
            // element.
            string name = CodeModelHelper.GetCodeTypeName(element2);
            if (name != null)
            {
                if (name.Length > 0)
                {
                    writer.WriteStartElement("type");
                    writer.WriteAttributeString("api", "T:" + name);
                    // Structs are marked ref "false"; every other declaring type is marked "true".
                    writer.WriteAttributeString(
                        "ref",
                        (element2 is CodeStruct2) ? "false" : "true");
                    writer.WriteEndElement();
                }
            }

            writer.WriteEndElement();

            writer.WriteStartElement("file");

            if (naming == HelpFileNamingMethod.MemberName)
            {
                // The name starts as elementName. Only a CodeFunction replaces it with its
                // reflection name without parameters, which gives all overloads of one method the
                // same base name before they are told apart.
                string fname = elementName;
                if (element != null)
                {
                    if (element is CodeFunction)
                    {
                        fname = GetReflectionNameWithoutParameters((CodeFunction) element, CodeLanguage.CSharp);

                        if (submittedMethods != null)
                        {
                            if (submittedMethods.ContainsKey(fname))
                            {
                                // IncrementNameSuffix is applied again and again until the name is
                                // not yet in the table, so each overload gets the next free
                                // suffixed form.
                                while (submittedMethods.ContainsKey(fname))
                                    fname = IncrementNameSuffix(fname);

                                IPropertyService propService =
                                    (IPropertyService) ServiceManager.Services.GetService(typeof (IPropertyService));

                                // Only after a clash, a name longer than the
                                // UseHashedMethodNameIfExceeds property (default
                                // HashedMethodNameDefaultLength) sets the local naming variable to
                                // HashedMemberName.
                                if (fname.Length > propService.GetProperty("UseHashedMethodNameIfExceeds", TalreLio.Core.Constants.Property.HashedMethodNameDefaultLength))
                                    naming = HelpFileNamingMethod.HashedMemberName;
                            }
                        }

                        // The name is recorded so that later calls sharing this table will skip
                        // it. Hashtable.Add cannot hit a duplicate here, because the loop above
                        // only ends on an unused name.
                        if (submittedMethods != null)
                            submittedMethods.Add(fname, null);
                    }
                }                

                // Same path-length check as the private overload, but measured on the possibly
                // suffixed name.
                string path = System.IO.Path.GetTempPath() +
                              string.Format("TalreLio.GhostDoc`XX\\html\\{0}.htm",
                                            ReflectionUtility.GetReflectionFileName(fname));
                if (path.Length >= 260)
                {
                    // The fallback hashes elementName rather than the suffixed fname.
                    int idx = Math.Abs(elementName.GetHashCode());
                    writer.WriteAttributeString("name", ReflectionUtility.GetReflectionFileName(idx.ToString()));
                }
                else
                    writer.WriteAttributeString("name", ReflectionUtility.GetReflectionFileName(fname));
            }
            else
            {
                // Hashed naming takes no part in the suffixing and always uses elementName's hash.
                int idx = Math.Abs(elementName.GetHashCode());
                writer.WriteAttributeString("name", ReflectionUtility.GetReflectionFileName(idx.ToString()));                
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes a parameters element only for a non-null, non-empty collection. EnvDTE
        /// collections are one-based, hence Item(i + 1), and each item is cast to CodeParameter2.
        /// </summary>
        private static void ExtractParameterInfo(CodeElements parameters, XmlWriter writer, IProject project)        
        {
            if (parameters != null)
            {
                int cnt = parameters.Count;
                if (cnt > 0)
                {
                    writer.WriteStartElement("parameters");

                    for (int i = 0; i < cnt; i++)
                    {
                        ExtractParameterInfo((CodeParameter2) parameters.Item(i + 1), writer, project);
                    }

                    writer.WriteEndElement();
                }
            }
        }

        /// <summary>
        /// A parameter with no Type is written as T:System.Void with ref "false"; otherwise
        /// WriteTypeRef writes its type.
        /// </summary>
        private static void ExtractParameterInfo(CodeParameter2 parameter, XmlWriter writer, IProject project)
        {
            writer.WriteStartElement("parameter");
            writer.WriteAttributeString(
                "name",            
                parameter.Name);

            if (parameter.Type != null)
                WriteTypeRef(writer, parameter.Type);
            else
            {
                writer.WriteStartElement("type");
                writer.WriteAttributeString("api", "T:System.Void");
                writer.WriteAttributeString("ref", "false");
                writer.WriteEndElement();
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// The flags are tested in a fixed order, so Public wins over any other flag. Protected
        /// together with Internal gives "family or assembly" before either one alone is checked;
        /// for example, Protected|Internal|Private still yields "family or assembly". If none of
        /// these flags is set, the result is an empty string.
        /// </summary>
        private static string GetAccessModifier(MemberModifiers modifiers)
        {
            if ((modifiers & (MemberModifiers.Public)) == (MemberModifiers.Public))
            {
                return "public";
            }
            else if ((modifiers & (MemberModifiers.Protected | MemberModifiers.Internal)) ==
                     (MemberModifiers.Protected | MemberModifiers.Internal))
            {
                return "family or assembly";
            }
            else if ((modifiers & (MemberModifiers.Internal)) ==
                     (MemberModifiers.Internal))
            {
                return "assembly";
            }
            else if ((modifiers & (MemberModifiers.Protected)) ==
                     (MemberModifiers.Protected))
            {
                return "family";
            }
            else if ((modifiers & (MemberModifiers.Private)) ==
                     (MemberModifiers.Private))
            {
                return "private";
            }
            else
                return string.Empty;
        }


        /// <summary>
        /// genrates type info for CodeDom types with a specified language
        /// </summary>
        private static string WriteType(CodeTypeRef typeRef, string[] types, string[] methodTypes,
                                        TalreLio.GhostDoc.CodeLanguage language)
        {
            // Class, interface and struct references are named by their full name, normalized as
            // C# whatever language was asked for. All other references go through the
            // generic-parameter lookup below.
            if (typeRef is CodeClass2)
            {
                return NormalizeTypeName(((CodeClass2) typeRef).FullName, CodeLanguage.CSharp);
            }
            else if (typeRef is CodeInterface2)
            {
                return NormalizeTypeName(((CodeInterface2) typeRef).FullName, CodeLanguage.CSharp);
            }
            else if (typeRef is CodeStruct2)
            {
                return NormalizeTypeName(((CodeStruct2) typeRef).FullName, CodeLanguage.CSharp);
            }
            else
            {
                string name;
                // Prefers AsString and falls back to AsFullName when AsString is null or empty.
                if ((typeRef.AsString != null) && (typeRef.AsString.Length > 0))
                    name = typeRef.AsString;
                else
                    name = typeRef.AsFullName;


                // For an array whose name ends with ArraySuffix, the last two characters are
                // dropped so the element type can be matched against the generic parameter lists.
                if (typeRef.TypeKind == vsCMTypeRef.vsCMTypeRefArray)
                {
                    if (name.Length > 0)
                    {
                        if (name.EndsWith(ArraySuffix))
                            name = name.Substring(0, name.Length - 2);
                    }
                }

                // Method generic parameters become "``n" and type generic parameters become "`n",
                // with n as the zero-based position. Example: in M<T,U>(U x), U becomes "``1".
                // Here, types is searched when name is not found in methodTypes.
                if (methodTypes != null)
                {
                    int pos = Array.IndexOf(methodTypes, name);

                    if (pos >= 0)
                        return "``" + pos.ToString();
                }

                if (types != null)
                {
                    int pos = Array.IndexOf(types, name);

                    if (pos >= 0)
                        return "`" + pos.ToString();
                }


                // The normal result is normalized from AsString in the requested language, not
                // from the trimmed name used for the lookup.
                return NormalizeTypeName(typeRef.AsString, language);
            }
        }

        /// <summary>
        /// genrates type info for CodeDom types with a specified language
        /// </summary>
        private static string WriteType(IReturnType type, string[] types, string[] methodTypes,
                                        TalreLio.GhostDoc.CodeLanguage language)
        {
            if (type is CodeClass2)
            {
                return NormalizeTypeName(((CodeClass2)type).FullName, CodeLanguage.CSharp);
            }
            else if (type is CodeInterface2)
            {
                return NormalizeTypeName(((CodeInterface2)type).FullName, CodeLanguage.CSharp);
            }
            else if (type is CodeStruct2)
            {
                return NormalizeTypeName(((CodeStruct2)type).FullName, CodeLanguage.CSharp);
            }
            else
            {
                // Here name is only the short name used for the generic lookup; the fallback
                // result on the last line comes from FullyQualifiedName instead.
                string name = (type != null) ? type.Name : string.Empty;

                // Any ArrayCount above zero counts as an array; the suffix is trimmed the same way
                // as in the CodeTypeRef overload.
                if (type.ArrayCount > 0)
                {
                    if (name.Length > 0)
                    {
                        if (name.EndsWith(ArraySuffix))
                            name = name.Substring(0, name.Length - 2);
                    }
                }

                int pos = -1;

                // Like the CodeTypeRef overload, this one searches both lists, with method
                // parameters checked first.
                if (methodTypes != null)
                {
                    if ((pos = Array.IndexOf(methodTypes, name)) >= 0)
                    {
                        return "``" + pos.ToString();
                    }
                }

                if (types != null)
                {
                    if ((pos = Array.IndexOf(types, name)) >= 0)
                    {
                        return "`" + pos.ToString();
                    }
                }

                return NormalizeTypeName(type.FullyQualifiedName, language);
            }
        }

        /// <summary>
        /// appends type information using a specific code language
        /// </summary>
        private static StringBuilder AppendType(StringBuilder sb, object element, TalreLio.GhostDoc.CodeLanguage language)
        {            
            // The element kinds are tried in a fixed order. Reflection IType and IMember are
            // normalized in the requested language. Then EnvDTE enum, class, delegate, interface
            // and struct are normalized as C#, and last a plain string in the requested language.
            // An unmatched element leaves sb unchanged.
            IType type = (element as TalreLio.CodeObjectModel.Reflection.IType);
            string strType;
            
            if (type != null)
            {
                strType = NormalizeTypeName(type.FullyQualifiedName, language);                
                return sb.Append(strType);
            }

            
            IMember member = (element as TalreLio.CodeObjectModel.Reflection.IMember);
            string strMember;

            if (member != null)
            {
                strMember = NormalizeTypeName(member.FullyQualifiedName, language);                
                return sb.Append(strMember);
            }

            CodeEnum eenum = element as CodeEnum;
            string strEnum;

            if (eenum != null)
            {
                strEnum = NormalizeTypeName(eenum.FullName, CodeLanguage.CSharp);
                return sb.Append(strEnum);
            }

            CodeClass2 eClass = element as CodeClass2;
            string strClass;

            if (eClass != null)
            {                
                string name = eClass.FullName;
                // The class name is cut at the first '<', so "Ns.List<T>" becomes "Ns.List".
                // Because the test is > 0, a name that starts with '<' is left whole.
                if (name.IndexOf('<') > 0)
                    name = name.Substring(0, name.IndexOf('<'));

                strClass = NormalizeTypeName(name, CodeLanguage.CSharp);
                return sb.Append(strClass);
            }

            CodeDelegate2 eDelegate = element as CodeDelegate2;
            string strDelegate;

            if (eDelegate != null)
            {
                strDelegate = NormalizeTypeName(eDelegate.FullName, CodeLanguage.CSharp);
                return sb.Append(strDelegate);
            }

            CodeInterface2 eInterface = element as CodeInterface2;
            string strInterface;

            if (eInterface != null)
            {
                strInterface = NormalizeTypeName(eInterface.FullName, CodeLanguage.CSharp);
                return sb.Append(strInterface);
            }

            CodeStruct2 eStruct = element as CodeStruct2;
            string strStruct;

            if (eStruct != null)
            {
                strStruct = NormalizeTypeName(eStruct.FullName, CodeLanguage.CSharp);
                return sb.Append(strStruct);
            }
 
            string str = element as string;
            string typeName;

            if (str != null)
            {                
                typeName = NormalizeTypeName(str, language);
                return sb.Append(typeName);
            }

            return sb;
        }
        
        /// <summary>
        /// appends type info
        /// </summary>
        private static StringBuilder AppendType(StringBuilder sb, CodeTypeRef typeRef)
        {            
            // The nested-type separator '+' becomes '.', so "Outer+Inner" is appended as
            // "Outer.Inner".
            return sb.Append(typeRef.AsString.Replace('+', '.'));
        }

        private static StringBuilder AppendParameterList(StringBuilder sb, CodeElements parameters,
            string [] types, string[] methodTypes, CodeLanguage language)
        {
            // Each parameter adds its type, an optional '@', its type-ref details and a comma. The
            // Remove at the end then drops the final character, so two int parameters would end as
            // their two type strings joined by a single comma.
            foreach (CodeParameter2 parameter in parameters)
            {
                sb.Append(
                    WriteType(
                        parameter.Type, types, 
                        methodTypes, language));
                try 
                { 
                    // The '@' out marker is added only when the parameter's Language equals this
                    // GUID. A code model that does not implement Language or ParameterKind throws
                    // NotImplementedException, which is caught here so the parameter is still
                    // listed, just without the marker.
                    if (parameter.Language == "{B5E9BD32-6D3E-4B5D-925E-8A43B79820B4}")
                    {
                        if (parameter.ParameterKind == vsCMParameterKind.vsCMParameterKindOut)
                        {
                            sb.Append('@');
                        }
                    }
                }
                catch (NotImplementedException) 
                {
                }
                // The type-ref details are added after the optional marker and before the
                // separating comma.
                AppendTypeRefDetails(sb, parameter.Type, parameter.Language);
                sb.Append(',');
            }
            // Remove the last comma
            return sb.Remove(sb.Length - 1, 1);
        }

        #endregion
    }
}
