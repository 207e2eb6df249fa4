/*
 * Builds reflection-style member identifiers for code elements from two models: the EnvDTE code
 * model and the parsed code object model. Each identifier is a kind prefix taken from
 * reflectionPrefixByType, then the declaring type text written by AppendType, then the member
 * name. ParseReturnType turns a cref string into a return type through the registered parser
 * service. The help-file part writes one namespace topic into an XmlWriter. It writes topic and
 * API data, one element entry per type with nested classes, interfaces and structs added by
 * recursion, and the name of the output file.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;
using EnvDTE;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.CodeObjectModel;
using TalreLio.Core.Utils;
using TalreLio.GhostDoc;
using EnvDTE80;
using TalreLio.Parser;
using IClass = TalreLio.CodeObjectModel.Reflection.IClass;

namespace DocComments
{
    internal static partial class TopicWriter
    {
        #region [ReflectionName]

        /// <summary>
        /// Returns an identifier with no parameter list. Any exception is traced and the text built
        /// so far is returned, which can be empty or hold only a prefix.
        /// </summary>
        public static string GetReflectionNameWithoutParameters(CodeFunction function, CodeLanguage language)
        {
            StringBuilder sb = new StringBuilder();

            try
            {
                StringBuilder parent = new StringBuilder();
                AppendType(parent, function.Parent, language);

                if (parent.Length > 0)
                {
                    // When AppendType wrote a parent, that builder replaces sb and gets the prefix
                    // in front and a dot after. Otherwise the result starts with just the prefix.
                    sb = parent;
                    sb.Insert(0, reflectionPrefixByType[typeof(CodeFunction)]);
                    sb.Append('.');
                }
                else
                    sb.Append(reflectionPrefixByType[typeof(CodeFunction)]);

                // A failure here, from FunctionKind or from cutting the name, falls back to the
                // full name untouched. If FullName itself throws, the outer catch handles it.
                try
                {
                    if ((function.FunctionKind & vsCMFunction.vsCMFunctionConstructor) == vsCMFunction.vsCMFunctionConstructor)
                    {
                        sb.Append("#ctor");
                    }
                    else if (language == CodeLanguage.Basic)
                    {
                        // Cuts the Visual Basic generic suffix, so "M(Of T)" becomes "M". The
                        // check is > 0, so a match at position 0 leaves the name whole.
                        sb.Append(function.FullName.IndexOf("(Of ") > 0 ?
                            function.FullName.Substring(0, function.FullName.IndexOf("(Of ")) : function.FullName);
                    }
                    else
                    {
                        // The same cut for C#-style generics: "M<T>" becomes "M".
                        sb.Append(function.FullName.IndexOf('<') > 0 ?
                            function.FullName.Substring(0, function.FullName.IndexOf('<')) : function.FullName);
                    }
                }
                catch (Exception)
                {
                    sb.Append(function.FullName);
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("ReflectionNameWithoutParameters error: " + ex);
            }

            return sb.ToString();
        }

        public static string GetReflectionName(CodeVariable variable, CodeLanguage language)
        {
            StringBuilder sb = new StringBuilder();
            // The dot is added only when a parent was written, and the prefix is inserted after
            // it. With no parent the result is the prefix followed by the variable name.
            var fieldParent = AppendType(sb, variable.Parent, language);
            if (sb.Length > 0)
                sb.Append('.');
            sb.Insert(0, reflectionPrefixByType[typeof(IField)]);
            sb.Append(variable.Name);
            return sb.ToString();
        }

        public static string GetReflectionName(CodeDelegate delegat, CodeLanguage language)
        {
            StringBuilder sb = new StringBuilder();

            // A null delegate gives an empty string. The class, interface, struct and enum
            // overloads below follow the same pattern.
            if (delegat != null)
                AppendType(sb, delegat, language).Insert(0, reflectionPrefixByType[typeof(IType)]);

            return sb.ToString();
        }

        public static string GetReflectionName(CodeEnum enumeration, CodeLanguage language)
        {
            StringBuilder sb = new StringBuilder();

            if (enumeration != null)
                AppendType(sb, enumeration, language).Insert(0, reflectionPrefixByType[typeof(IType)]);

            return sb.ToString();
        }

        public static string GetReflectionName(CodeClass2 cls, CodeLanguage language)
        {
            StringBuilder sb = new StringBuilder();

            if (cls != null)
                AppendType(sb, cls, language).Insert(0, reflectionPrefixByType[typeof(IType)]);

            return sb.ToString();
        }

        public static string GetReflectionName(CodeInterface2 inter, CodeLanguage language)
        {
            StringBuilder sb = new StringBuilder();

            if (inter != null)
                AppendType(sb, inter, language).Insert(0, reflectionPrefixByType[typeof(IType)]);

            return sb.ToString();
        }

        public static string GetReflectionName(CodeStruct2 structure, CodeLanguage language)
        {
            StringBuilder sb = new StringBuilder();

            if (structure != null)
                AppendType(sb, structure, language).Insert(0, reflectionPrefixByType[typeof(IType)]);

            return sb.ToString();
        }

        public static string GetReflectionName(ITypeDeclaration type, CodeLanguage language)
        {
            StringBuilder sb = new StringBuilder();
            // Builds the name from the declaration's Parent, not from the declaration itself. A
            // null Parent gives an empty string.
            IType parent = type.Parent;
            if (parent != null)
                AppendType(sb, parent, language).Insert(0, reflectionPrefixByType[typeof(IType)]);
            return sb.ToString();
        }

        public static string GetReflectionName(IField field, CodeLanguage language)
        {
            StringBuilder sb = new StringBuilder();

            // The field is cast to IMember for its declaring type and to IClassContent for its
            // name. Nothing here catches exceptions, so failures reach the caller.
            AppendType(sb, ((IMember)field).Parent, language).Insert(0, reflectionPrefixByType[typeof(IField)]).Append(
                '.').Append(((IClassContent)field).Name);

            return sb.ToString();
        }

        public static string GetReflectionName(IEvent ievent, CodeLanguage language)
        {
            StringBuilder sb = new StringBuilder();

            // Same layout as the field overload, using the event prefix.
            AppendType(sb, ((IMember)ievent).Parent, language).Insert(0, reflectionPrefixByType[typeof(IEvent)]).Append(
                '.').Append(((IClassContent)ievent).Name);

            return sb.ToString();
        }

        /// <summary>
        /// Returns null when the service lookup or both parse attempts fail. The failure is logged,
        /// not thrown.
        /// </summary>
        public static IReturnType ParseReturnType(string cref, ProjectLanguage language)
        {
            IReturnType type = null;
            string exHandlerMessage = null;

            try
            {
                // Raised only while parsing, and the finally block always sets it back to false
                // afterward, whatever it was before.
                UnhandledExceptionManager.ThrowExceptionOut = true;

                IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));

                try
                {
                    type = parserService.ParseReturnType(cref + " ", language);
                }
                catch (Exception ex)
                {
                    exHandlerMessage = ex.ToString();

                    // The retry uses another language: VisualBasic when the first try was not VB.
                    // When the first try was VB, it uses Unknown.
                    type = parserService.ParseReturnType(cref + " ",
                        language == ProjectLanguage.VisualBasic ? ProjectLanguage.Unknown : ProjectLanguage.VisualBasic);
                }
            }
            catch (Exception ex)
            {
                // When both attempts fail, the first attempt's error is logged instead of the
                // retry's error.
                if (exHandlerMessage != null)
                    UnhandledExceptionManager.LogHandler("UpdateCRefs->ParseReturnType error: " + cref + ", " + exHandlerMessage);
                else
                    UnhandledExceptionManager.LogHandler("UpdateCRefs->ParseReturnType error: " + cref + ", " + ex);
            }
            finally
            {
                UnhandledExceptionManager.ThrowExceptionOut = false;
            }

            return type;
        }

        /// <summary>
        /// Builds prefix, declaring type, '.', and method name. When the method has parameters, the
        /// list goes in parentheses, resolved against the declaring type's type arguments and the
        /// method's own. A null or empty parameter collection adds no parentheses. Errors are
        /// traced and the partial text is returned.
        /// </summary>
        public static string GetReflectionName(IMethod method, CodeLanguage language)
        {
            StringBuilder sb = new StringBuilder();

            try
            {
                AppendType(sb, ((IMember)method).Parent, language).Insert(0, reflectionPrefixByType[typeof(IMethod)]).Append(
                    '.').Append(((IClassContent)method).Name);

                ParameterCollection parameters = method.Parameters;
                if (parameters != null)
                {
                    if (parameters.Count > 0)
                        AppendParameterList(sb.Append('('), parameters, GetTypeArguments(method.Parent, language),
                             ExtractTypeArguments(method, language), language).
                            Append(')');
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("GetReflectionName error: " + ex);
            }

            return sb.ToString();
        }

        #endregion

        #region Help File

        /// <summary>
        /// Writes attributes and children into an element the caller has already opened, and leaves
        /// that element open. ns must have at least two characters, because the first two are cut
        /// off everywhere ns is used.
        /// </summary>
        internal static void WriteNamespaceTopic(HelpFileNamingMethod namingMethod, string ns,
            Collection<CodeNamespace> namespaces, XmlWriter writer, CodeLanguage language)
        {
            writer.WriteAttributeString("id", ns);
            writer.WriteStartElement("topicdata");
            writer.WriteAttributeString("group", "api");
            writer.WriteEndElement();

            writer.WriteStartElement("apidata");
            // Drops the leading two characters and turns C++-style "::" separators into dots, so a
            // remainder of "A::B" becomes "A.B".
            writer.WriteAttributeString("name", ns.Substring(2).Replace("::", "."));
            writer.WriteAttributeString("group", "namespace");
            writer.WriteEndElement();

            writer.WriteStartElement("elements");

            foreach (CodeNamespace cs in namespaces)
            {
                // Duplicate full names are skipped only within one CodeNamespace. A type that
                // appears in two of the given namespaces is written twice.
                Dictionary<string, string> nsElements = new Dictionary<string, string>(cs.Members.Count);

                foreach (CodeElement element in cs.Members)
                {
                    if (nsElements.ContainsKey(element.FullName))
                        continue;

                    WriteElementTopic(element, writer);
                    nsElements.Add(element.FullName, element.FullName);
                }

                nsElements.Clear();
            }

            writer.WriteEndElement();

            // The file name is derived from the namespace without its first two characters.
            writer.WriteStartElement("file");
            if (namingMethod == HelpFileNamingMethod.MemberName)
            {
                // When the help path would reach the 260-character Windows path limit, the file
                // name comes from the absolute hash of the namespace name instead. Any naming
                // method other than MemberName always uses the hashed name.
                if (Path.Combine(Path.GetTempPath(),
                    string.Format(@"TalreLio.GhostDoc`XX\html\{0}.htm", ReflectionUtility.GetReflectionFileName(ns.Substring(2)))).Length >= 260)
                    writer.WriteAttributeString("name", ReflectionUtility.GetReflectionFileName(Math.Abs(ns.Substring(2).GetHashCode()).ToString()));
                else
                    writer.WriteAttributeString("name", ReflectionUtility.GetReflectionFileName(ns.Substring(2)));
            }
            else
                writer.WriteAttributeString("name", ReflectionUtility.GetReflectionFileName(Math.Abs(ns.Substring(2).GetHashCode()).ToString()));
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes an entry only for classes, interfaces, structs, delegates and enums. Any other
        /// element is skipped.
        /// </summary>
        private static void WriteElementTopic(CodeElement element, XmlWriter writer)
        {
            if (element is CodeClass || element is CodeInterface || element is CodeStruct
                || element is CodeDelegate || element is CodeEnum)
            {
                writer.WriteStartElement("element");
                // Uses the "T:" prefix with "::" turned into dots, so nested types come out with
                // dot-separated names.
                writer.WriteAttributeString("api", "T:" + element.FullName.Replace("::", "."));
                writer.WriteEndElement();

                if (element is CodeClass || element is CodeInterface || element is CodeStruct)
                {
                    // Members is read through ReflectionUtility. Elements without it produce null
                    // and are not recursed into. Only nested classes, interfaces and structs are
                    // visited, so nested delegates and enums get no entry.
                    CodeElements elements = ReflectionUtility.GetProperty("Members", element) as CodeElements;
                    if (elements != null)
                        foreach (CodeElement e in elements)
                            if (e is CodeClass || e is CodeInterface || e is CodeStruct)
                                WriteElementTopic(e, writer);
                }
            }
        }

        #endregion
    }
}
