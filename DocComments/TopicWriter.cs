/*
 * Builds documentation-comment ID strings for code elements, each starting with a kind prefix such
 * as "M:", "P:", "E:" or "N:". Elements from the TalreLio code model already carry a
 * ReflectionName, which is returned as is. For EnvDTE code model elements, a StringBuilder
 * collects the containing type, the member name and, for methods and indexers, a generic arity and
 * a parenthesized parameter list. GetReflectionName dispatches on the runtime type of the element,
 * and the Build methods can also be called directly. IncrementNameSuffix is a separate helper that
 * raises a trailing numeric suffix.
 */
namespace DocComments {
    using TalreLio.CodeObjectModel.Reflection;
    using TalreLio.Core.Services;
    using TalreLio.GhostDoc;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Text;

    internal static partial class TopicWriter
    {
        private static readonly string ArraySuffix;
        private static readonly string ClosingBracket;
        private static readonly string CommaSeparator;
        private static readonly string[] conversionOperatorNames;
        /// <summary>
        /// Lookups use an exact typeof key, so each Build method indexes with the declared type it
        /// stands for and not with the runtime type of the element.
        /// </summary>
        private static readonly IDictionary<Type, string> reflectionPrefixByType;

        static TopicWriter()
        {
            ArraySuffix = "[]";
            ClosingBracket = "0:";
            CommaSeparator = ClosingBracket + ',';
            string[] textArray1 = new string[] { "op_Explicit", "op_Implicit" };
            conversionOperatorNames = textArray1;
            // Code model interfaces and EnvDTE types that describe the same kind of element share
            // one prefix, so both paths write the same letter.
            reflectionPrefixByType = new Dictionary<Type, string>();
            reflectionPrefixByType.Add(typeof(IEvent), "E:");
            reflectionPrefixByType.Add(typeof(IPropertyBase), "P:");
            reflectionPrefixByType.Add(typeof(IMethod), "M:");
            reflectionPrefixByType.Add(typeof(IField), "F:");
            reflectionPrefixByType.Add(typeof(IType), "T:");
            reflectionPrefixByType.Add(typeof(EnvDTE80.CodeEvent), "E:");
            reflectionPrefixByType.Add(typeof(EnvDTE.CodeProperty), "P:");
            reflectionPrefixByType.Add(typeof(EnvDTE.CodeFunction), "M:");
            reflectionPrefixByType.Add(typeof(INamespaceDeclaration), "N:");
            reflectionPrefixByType.Add(typeof(INamespace), "N:");
        }

        internal static string GetReflectionName(object element, CodeLanguage language)
        {
            IClassBase parent;
            INamespace namespace2;
            // Checks run in order and the first match wins; a null element matches none of them
            // and yields the empty string.
            if (element is ITypeDeclaration)
            {
                // A type declaration is named through its parent read as IClassBase; any other
                // parent falls through to the empty result at the end.
                parent = ((ITypeDeclaration) element).Parent as IClassBase;
                if (parent != null)
                {
                    return parent.ReflectionName;
                }
            }
            else if (element is INamespaceDeclaration)
            {
                // The flag is true for every language except Basic; a null namespace gives the
                // empty result.
                namespace2 = ((INamespaceDeclaration) element).GetNamespace(language != CodeLanguage.Basic);
                if (namespace2 != null)
                {
                    return namespace2.ReflectionName;
                }
            }
            else
            {
                if (element is INamespace)
                {
                    return ((INamespace) element).ReflectionName;
                }
                if (element is IMember)
                {
                    return ((IMember) element).ReflectionName;
                }
                // Every EnvDTE branch passes CodeLanguage.CPlusPlus, whatever language the caller
                // supplied.
                if (element is EnvDTE.CodeNamespace)
                {
                    return BuildNamespaceReflectionName((EnvDTE.CodeNamespace) element, CodeLanguage.CPlusPlus);
                }
                if (element is EnvDTE.CodeProperty)
                {
                    return BuildPropertyReflectionName((EnvDTE.CodeProperty) element, CodeLanguage.CPlusPlus);
                }
                if (element is EnvDTE80.CodeFunction2)
                {
                    return BuildFunctionReflectionName(((EnvDTE80.CodeFunction2) element), CodeLanguage.CPlusPlus);
                }
                if (element is EnvDTE80.CodeVariable2)
                {
                    // The element is cast to its EnvDTE type and passed back to GetReflectionName,
                    // so the call binds to whichever overload best matches that static type.
                    return GetReflectionName(((EnvDTE80.CodeVariable2) element), CodeLanguage.CPlusPlus);
                }
                if (element is EnvDTE80.CodeEvent)
                {
                    return BuildEventReflectionName((EnvDTE80.CodeEvent) element, CodeLanguage.CPlusPlus);
                }
                if (element is EnvDTE80.CodeInterface2)
                {
                    return GetReflectionName((EnvDTE80.CodeInterface2) element, CodeLanguage.CPlusPlus);
                }
                if (element is EnvDTE.CodeDelegate)
                {
                    return GetReflectionName((EnvDTE.CodeDelegate) element, CodeLanguage.CPlusPlus);
                }
                if (element is EnvDTE.CodeEnum)
                {
                    return GetReflectionName((EnvDTE.CodeEnum) element, CodeLanguage.CPlusPlus);
                }
                if (element is EnvDTE80.CodeClass2)
                {
                    return GetReflectionName((EnvDTE80.CodeClass2) element, CodeLanguage.CPlusPlus);
                }
                if (element is EnvDTE80.CodeStruct2)
                {
                    return GetReflectionName((EnvDTE80.CodeStruct2) element, CodeLanguage.CPlusPlus);
                }
            }
            return string.Empty;
        }

        public static string BuildEventReflectionName(EnvDTE80.CodeEvent element, CodeLanguage language)
        {
            StringBuilder builder = new StringBuilder();
            // AppendType writes the containing type first, and the prefix is then inserted at
            // position 0; if it writes "NS.Widget", an event "Changed" becomes
            // "E:NS.Widget.Changed".
            AppendType(builder, element.Parent, language).Insert(0, reflectionPrefixByType[typeof(EnvDTE80.CodeEvent)]).Append('.').Append(element.Name);
            return builder.ToString();
        }

        public static string BuildPropertyReflectionName(EnvDTE.CodeProperty element, CodeLanguage language)
        {
            int length;
            StringBuilder builder = new StringBuilder();
            string fullName = element.FullName;
            if ((fullName != null) && (fullName.Length > 0))
            {
                if (fullName.IndexOf("::") >= 0)
                {
                    fullName = fullName.Replace("::", ".");
                }
                // The member's own name is cut off to leave the container: "NS::Widget::Size"
                // becomes "NS.Widget.Size" and then "NS.Widget"; a name with no dot is kept whole.
                length = fullName.LastIndexOf('.');
                if (length >= 0)
                {
                    fullName = fullName.Substring(0, length);
                }
            }
            string name = element.Name;
            // C# indexers ("this", "@this", or a name ending in ".this") and Basic "Item"
            // properties are all renamed "Item"; the null-coalescing keeps EndsWith from failing
            // on a null name.
            if (((language == CodeLanguage.CSharp) && (((name == "this") || (name == "@this")) || (name ?? "").EndsWith(".this"))) || ((language == CodeLanguage.Basic) && ((name == "Item") || (name ?? "").EndsWith(".Item"))))
            {
                name = "Item";
            }
            AppendType(builder, fullName, language).Insert(0, reflectionPrefixByType[typeof(EnvDTE.CodeProperty)]).Append('.').Append(name);
            if (name == "Item")
            {
                // Parameters are read from the getter only, so an indexer without a getter or with
                // no parameters gets no parentheses.
                EnvDTE.CodeElements parameters = (element.Getter != null) ? element.Getter.Parameters : null;
                if ((parameters != null) && (parameters.Count > 0))
                {
                    builder.Append('(');
                    string[] names = ExtractTypeArguments(fullName, language);
                    AppendParameterList(builder, parameters, names, null, language).Append(')');
                }
            }
            return builder.ToString();
        }

        public static string BuildFunctionReflectionName(EnvDTE.CodeFunction element, CodeLanguage language)
        {
            StringBuilder builder = new StringBuilder();
            try
            {
                StringBuilder builder2 = new StringBuilder();
                // When AppendType writes nothing, the result is "M:" followed directly by the
                // name, with no dot.
                builder2 = AppendType(builder2, element.Parent, language);
                if (builder2.Length > 0)
                {
                    builder = builder2;
                    builder.Insert(0, reflectionPrefixByType[typeof(EnvDTE.CodeFunction)]).Append('.');
                }
                else
                {
                    builder.Append(reflectionPrefixByType[typeof(EnvDTE.CodeFunction)]);
                }
                try
                {
                    // A constructor is written as "#ctor" whatever its declared name.
                    if ((element.FunctionKind & EnvDTE.vsCMFunction.vsCMFunctionConstructor) == EnvDTE.vsCMFunction.vsCMFunctionConstructor)
                    {
                        builder.Append("#ctor");
                    }
                    else if (language == CodeLanguage.Basic)
                    {
                        // "Convert(Of T)" becomes "Convert"; because the test is > 0, a name that
                        // starts with the marker is kept whole.
                        builder.Append((element.Name.IndexOf("(Of ") > 0) ? element.Name.Substring(0, element.Name.IndexOf("(Of ")) : element.Name);
                    }
                    else
                    {
                        builder.Append((element.Name.IndexOf('<') > 0) ? element.Name.Substring(0, element.Name.IndexOf('<')) : element.Name);
                    }
                }
                catch (Exception)
                {
                    // If reading the kind or trimming the name throws, the raw name is written
                    // instead.
                    builder.Append(element.Name);
                }
                EnvDTE.CodeElements parameters = element.Parameters;
                // The arity suffix is written for any generic method, and the parentheses only
                // when the method has at least one parameter. With neither, the result looks like
                // "M:NS.Widget.Run".
                string[] genericArgs = ExtractTypeArguments(element as EnvDTE80.CodeFunction2, language);
                if ((genericArgs != null) && (genericArgs.Length > 0))
                {
                    // Two method type arguments append "``2".
                    builder.Append("``" + genericArgs.Length.ToString());
                }
                if ((parameters != null) && (parameters.Count > 0))
                {
                    // The parent type's generic parameter names and the method's own type
                    // arguments are passed separately to AppendParameterList.
                    string[] realOrEmptyGenericParameterNames = GetTypeArguments(element.Parent, language);
                    builder.Append('(');
                    AppendParameterList(builder, parameters, realOrEmptyGenericParameterNames, genericArgs, language).Append(')');
                }
            }
            catch (Exception exception)
            {
                // The error is only traced, and whatever has been built so far is returned, for
                // example "M:NS.Widget." if the failure comes after the type was written.
                Trace.TraceError("GetReflectionName error: {0}", exception);
            }
            return builder.ToString();
        }

        public static string BuildPropertyBaseReflectionName(IPropertyBase element, CodeLanguage language)
        {
            StringBuilder builder = new StringBuilder();
            // The fully qualified name is passed to AppendType unchanged, with no "::" replacement
            // and no trimming of the last segment.
            string fullyQualifiedName = element.FullyQualifiedName;
            string str2 = element.Name;
            if (element is IIndexer)
            {
                // Every indexer is named "Item" regardless of its declared name, which brings the
                // parameter list below into play.
                str2 = "Item";
            }
            AppendType(builder, fullyQualifiedName, language).Insert(0, reflectionPrefixByType[typeof(IPropertyBase)]).Append('.').Append(str2);
            // A non-indexer property whose name is literally "Item" also gets a parameter list
            // when it has parameters.
            if (str2 == "Item")
            {
                ParameterCollection parameters = element.Parameters;
                if ((parameters != null) && (parameters.Count > 0))
                {
                    builder.Append('(');
                    string[] names = ExtractTypeArguments(fullyQualifiedName, language);
                    AppendParameterList(builder, parameters, names, null, language).Append(')');
                }
            }
            return builder.ToString();
        }

        public static string BuildNamespaceReflectionName(EnvDTE.CodeNamespace element, CodeLanguage language)
        {
            StringBuilder builder = new StringBuilder();
            // A null namespace gives the empty string, not a bare "N:".
            if (element != null)
            {
                string fullName = element.FullName;
                if ((fullName != null) && (fullName.Length > 0))
                {
                    // Backticks and apostrophes are removed, so "NS`1" becomes "NS1".
                    fullName = fullName.Replace("`", string.Empty);
                    fullName = fullName.Replace("'", string.Empty);
                    // The service is looked up only for a non-empty name, and
                    // "anonymous-namespace" is replaced with the GlobalNamespaceAlias value, with
                    // "global" passed as the second argument.
                    IPropertyService service = (IPropertyService) ServiceManager.Services.GetService(typeof(IPropertyService));
                    fullName = fullName.Replace("anonymous-namespace", service.GetProperty("GlobalNamespaceAlias", "global"));
                }
                builder.Append(fullName);
                // The prefix is inserted last, so a null or empty FullName still yields "N:".
                builder.Insert(0, reflectionPrefixByType[typeof(INamespace)]);
            }
            return builder.ToString();
        }

        /// <summary>
        /// Examples: "Item_3" becomes "Item_4", "Item_007" becomes "Item_8", "Item_x" becomes
        /// "Item_x_1" and "Item" becomes "Item_1"; "Item_" and "_5" get "_1" too.
        /// </summary>
        public static string IncrementNameSuffix(string name)
        {
            // Only the text after the last underscore is tested, and only when that underscore is
            // neither the first nor the last character; a null name throws here.
            int num = name.LastIndexOf('_');
            if ((num > 0) && (num < (name.Length - 1)))
            {
                string substring = name.Substring(num + 1);
                int length = -1;
                // TryParse accepts a leading sign and surrounding whitespace, so "Item_+5" becomes
                // "Item_6" and "Item_-2" becomes "Item_-1". Digits too large for an int fail to
                // parse and get "_1". In the default unchecked context, "Item_2147483647" wraps to
                // "Item_-2147483648".
                if (int.TryParse(substring, out length))
                {
                    string str2 = name.Substring(0, num + 1);
                    int index = ++length;
                    return str2 + index.ToString();
                }
                return (name + "_1");
            }
            return name + "_1";
        }
    }
}
