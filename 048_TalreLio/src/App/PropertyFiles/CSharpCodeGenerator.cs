/*
 * Renders code-model objects (types, members, parameters, type references, usings, attributes) as
 * C# source text, and builds new C# declarations such as interfaces, properties and methods from
 * them. Each public method fills a StringBuilder and consults switches inherited from
 * CodeGeneratorBase, such as EmitAssembly, EmitInterface and ShowFullClassName, to decide which
 * parts appear. Type references go through Convert(IReturnType, ICompilationUnit), which uses a
 * static table mapping CLR names to C# keywords. Member signatures funnel into private Convert
 * overloads that take explicit modifiers. ConvertToInterface and the first ConvertToMethod set the
 * instance Conversions flag UseForInterfaceDeclaration around their nested calls.
 */
using System;
using System.Text;
using System.Collections;
using System.Globalization;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace App.PropertyFiles
{
    /// <summary>
    /// C# implementation of the CodeGeneratorBase hooks. The class declares no instance fields of
    /// its own; its only state is the static keyword tables plus the inherited Conversions flags.
    /// </summary>
    internal sealed class CSharpCodeGenerator : CodeGeneratorBase
    {
        /// <summary>
        /// Each row pairs a CLR full type name (column 0) with its C# keyword (column 1).
        /// IsKeywordTranslation scans column 1 directly, so a row added here also becomes a
        /// recognised alias keyword there.
        /// </summary>
        static string[,] typeTranslations;

        /// <summary>
        /// Lookup from CLR full name to C# keyword, filled from typeTranslations. The Hashtable
        /// indexer returns null for a missing key, and every lookup here treats that null as "no
        /// alias". For example, typeTrans["System.Int32"] gives "int", while
        /// typeTrans["System.Guid"] gives null.
        /// </summary>
        static Hashtable typeTrans;
        /// <summary>
        /// The static constructor runs once before the class is first used, so both tables are
        /// ready before any conversion method reads them.
        /// </summary>
        static CSharpCodeGenerator() {
            // The declared bound must equal the number of rows (16 here); adding a row without
            // raising the bound is a compile error.
            typeTranslations = new string[16, 2] {
                                                    { "System.Void", "void" },
                                                    { "System.Object", "object" },
                                                    { "System.Boolean", "bool" },
                                                    { "System.Byte", "byte" },
                                                    { "System.SByte", "sbyte" },
                                                    { "System.Char", "char" },
                                                    { "System.Int16", "short" },
                                                    { "System.Int32", "int" },
                                                    { "System.Int64", "long" },
                                                    { "System.UInt16", "ushort" },
                                                    { "System.UInt32", "uint" },
                                                    { "System.UInt64", "ulong" },
                                                    { "System.Single", "float" },
                                                    { "System.Double", "double" },
                                                    { "System.Decimal", "decimal" },
                                                    { "System.String", "string" }
                                                };
            typeTrans = new Hashtable();
            for (int i = 0; i < typeTranslations.GetLength(0); ++i) // setup short cut lookup table
            {
                // Assigning through the indexer replaces an existing entry instead of throwing, so
                // a duplicated row would keep the later keyword.
                typeTrans[typeTranslations[i, 0]] = typeTranslations[i, 1];
            }
        }

        /// <summary>
        /// Menu-style caption; by the menu access-key convention, the '&amp;' marks the letter
        /// after it.
        /// </summary>
        public override string UseStaticMethodMessage
        {
            get
            {
                return "&Make method Static";
            }
        }

        /// <summary>
        /// Returns only the access keyword plus one trailing space, e.g. Public|Static gives
        /// "public ". The chain tests Public, Private, ProtectedInternal, Internal and Protected in
        /// that order and stops at the first match, so ProtectedInternal is checked before its
        /// parts. When EmitAccessModifier() is false the result is empty; when it is true but no
        /// access bit matches, the result is a single space.
        /// </summary>
        public string GetAccessModifierString(MemberModifiers modifier)
        {
            StringBuilder builder = new StringBuilder();
            if(EmitAccessModifier()) {
                if ((modifier & MemberModifiers.Public) == MemberModifiers.Public) {
                    builder.Append("public");
                } else if ((modifier & MemberModifiers.Private) == MemberModifiers.Private) {
                    builder.Append("private");
                } else if ((modifier & MemberModifiers.ProtectedInternal) == MemberModifiers.ProtectedInternal) {
                    builder.Append("protected internal");
                } else if ((modifier & MemberModifiers.Internal) == MemberModifiers.Internal) {
                    builder.Append("internal");
                } else if ((modifier & MemberModifiers.Protected) == MemberModifiers.Protected) {
                    builder.Append("protected");
                }
                // The space is appended whether or not a keyword matched. ConvertModifiers trims
                // it, and the type and member renderers use it as the separator before the next
                // word.
                builder.Append(' ');
            }
            return builder.ToString();
        }

        /// <summary>
        /// Builds the full modifier list in a fixed C# order: access, then const or static,
        /// readonly, sealed, abstract, virtual, override, new, extern, unsafe, volatile, partial,
        /// async. Each keyword after the access modifier brings its own leading space. Examples:
        /// Public|Static|ReadOnly gives "public static readonly"; Private|Static|Literal gives
        /// "private const".
        /// </summary>
        public override string ConvertModifiers(MemberModifiers modifier)
        {
            StringBuilder builder = new StringBuilder();
            // Trims the separator space that GetAccessModifierString adds, because every keyword
            // appended below starts with its own space.
            builder.Append(GetAccessModifierString(modifier).TrimEnd());
            // const needs both Static and Literal. Static alone falls through to static, and
            // Literal alone emits nothing.
            if ((modifier & (MemberModifiers.Static | MemberModifiers.Literal)) == (MemberModifiers.Static | MemberModifiers.Literal)) {
                builder.Append(" const");
            } else if ((modifier & MemberModifiers.Static) == MemberModifiers.Static) {
                builder.Append(" static");
            }
            if ((modifier & MemberModifiers.ReadOnly) == MemberModifiers.ReadOnly) {
                builder.Append(" readonly");
            }
            if ((modifier & MemberModifiers.Sealed) == MemberModifiers.Sealed) {
                builder.Append(" sealed");
            }
            if ((modifier & MemberModifiers.Abstract) == MemberModifiers.Abstract) {
                builder.Append(" abstract");
            }
            if ((modifier & MemberModifiers.Virtual) == MemberModifiers.Virtual) {
                builder.Append(" virtual");
            }
            if ((modifier & MemberModifiers.Override) == MemberModifiers.Override) {
                builder.Append(" override");
            }
            if ((modifier & MemberModifiers.New) == MemberModifiers.New) {
                builder.Append(" new");
            }
            if ((modifier & MemberModifiers.Extern) == MemberModifiers.Extern) {
                builder.Append(" extern");
            }
            if ((modifier & MemberModifiers.Unsafe) == MemberModifiers.Unsafe) {
                builder.Append(" unsafe");
            }
            if ((modifier & MemberModifiers.Volatile) == MemberModifiers.Volatile) {
                builder.Append(" volatile");
            }
            if ((modifier & MemberModifiers.Partial) == MemberModifiers.Partial) {
                builder.Append(" partial");
            }
            if ((modifier & MemberModifiers.Async) == MemberModifiers.Async) {
                builder.Append(" async");
            }
            // Only trailing blanks are trimmed. The private member overloads that call this still
            // test the last character before adding their own separator.
            return builder.ToString().TrimEnd();
        }

        /// <summary>
        /// Emits one using line per plain import, then one "using Key = Name;" line per alias. A
        /// line gets a ';' only if the stored name contains none, and a newline only if the name
        /// does not already end with one, so a terminator stored with the name is not doubled.
        /// Example: the import System.Text becomes "using System.Text;" plus a newline. A null
        /// argument yields an empty string.
        /// </summary>
        public override string Convert(IUsing us)
        {
            StringBuilder builder = new StringBuilder();
            if (us != null)
            {
                UsingMemberCollection usings = us.Usings;
                int count = usings.Count;
                for (int i = 0; i < count; i++)
                {
                    IUsingMember member = usings[i];
                    builder.Append("using ");
                    builder.Append(member.FullyQualifiedName);
                    if (member.FullyQualifiedName.IndexOf(";") == -1)
                    {
                        builder.Append(";");
                    }
                    if (!member.FullyQualifiedName.EndsWith(Environment.NewLine))
                    {
                        builder.Append(Environment.NewLine);
                    }
                }

                UsingMemberListDictionary aliases = us.Aliases;
                // The alias loop starts at index 1: the parsers keep the enclosing namespace at
                // index 0 under an empty alias, which is not a using directive.
                for (int i = 1, count2 = aliases.Count; i < count2; i++)
                {
                    // Key is the alias and FullyQualifiedName the target, e.g. Key IO and name
                    // System.IO give "using IO = System.IO;".
                    IUsingMember member = aliases[i];
                    builder.Append("using ");
                    builder.Append(member.Key);
                    builder.Append(" = ");
                    builder.Append(member.FullyQualifiedName);
                    if (member.FullyQualifiedName.IndexOf(";") == -1)
                    {
                        builder.Append(";");
                    }
                    if (!member.FullyQualifiedName.EndsWith(Environment.NewLine))
                    {
                        builder.Append(Environment.NewLine);
                    }
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Produces a type header such as "public sealed class Foo : Bar, IDisposable". The access
        /// keyword comes from GetAccessModifierString. sealed/abstract and the
        /// class/struct/interface keyword appear only under EmitAssembly(). The name is qualified
        /// or short per ShowFullClassName(), and the base list appears only under EmitSignature().
        /// </summary>
        public override string Convert(IClassInterface c)
        {
            StringBuilder builder = new StringBuilder();
            if (c != null)
            {
                builder.Append(GetAccessModifierString(c.Modifiers));
                if (EmitAssembly())
                {
                    // sealed wins when both sealed and abstract report true, so at most one of the
                    // two appears.
                    if (c.IsSealed)
                        builder.Append("sealed ");
                    else if (c.IsAbstract)
                        builder.Append("abstract ");
                    
                }

                if (EmitAssembly())
                {
                    // A ClassType outside these three cases writes no keyword, but the space below
                    // is still added.
                    switch (c.ClassType)
                    {
                        case ClassType.Class:
                            builder.Append("class");
                            break;
                        case ClassType.Struct:
                            builder.Append("struct");
                            break;
                        case ClassType.Interface:
                            builder.Append("interface");
                            break;
                    }
                    builder.Append(' ');
                }

                // ShowFullClassName() chooses between the qualified and the short name. The same
                // switch governs the enum, delegate, field and constant renderers below.
                if (ShowFullClassName())
                {
                    //Return fully qualified name
                    builder.Append(c.FullyQualifiedName);
                }
                else
                {
                    //Return just the name without namespace
                    builder.Append(c.Name);
                }

                if (EmitSignature())
                {
                    // Base types are rendered only when some declaration belongs to a C# project.
                    // The loop takes the compilation unit of the first such declaration, and that
                    // unit drives keyword escaping and name resolution in Convert(IReturnType,
                    // ICompilationUnit). With no C# declaration, unit stays null and the base list
                    // is omitted.
                    if (c.TypeDeclarations != null)
                    {
                        if (c.TypeDeclarations.Count > 0)
                        {
                            ICompilationUnit unit = null;
                            for (int i = 0, count = c.TypeDeclarations.Count; i < count; i++)
                            {
                                ITypeDeclaration declaration = c.TypeDeclarations[i];
                                if (declaration != null)
                                {
                                    if (declaration.Unit != null)
                                    {
                                        if (declaration.Unit.Project != null)
                                        {
                                            if (declaration.Unit.Project.Language == ProjectLanguage.CSharp)
                                            {
                                                unit = declaration.Unit;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }

                            if (unit != null)
                            {
                                // Base types are joined with ", " after a leading " : "; two bases
                                // Bar and IDisposable give " : Bar, IDisposable".
                                if (c.BaseTypes.Count > 0)
                                {
                                    builder.Append(" : ");
                                    for (int i = 0; i < c.BaseTypes.Count; i++)
                                    {
                                        builder.Append(Convert(c.BaseTypes[i], unit));
                                        if (i + 1 < c.BaseTypes.Count)
                                            builder.Append(", ");
                                    }
                                }
                            }

                        }
                    }
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Same header scheme as for classes, with the fixed keyword enum, e.g. "public enum
        /// Color". No base list is written for enums.
        /// </summary>
        public override string Convert(IEnum en)
        {
            StringBuilder builder = new StringBuilder();
            if (en != null)
            {
                builder.Append(GetAccessModifierString(en.Modifiers));
                if (EmitAssembly())
                {
                    if (en.IsSealed)
                        builder.Append("sealed ");
                    else if (en.IsAbstract)
                        builder.Append("abstract ");

                    builder.Append("enum");
                    builder.Append(' ');
                }

                if (ShowFullClassName())
                {
                    //Return fully qualified name
                    builder.Append(en.FullyQualifiedName);
                }
                else
                {
                    //Return just the name without namespace
                    builder.Append(en.Name);
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Renders a delegate signature, e.g. "public delegate void Handler(object sender,
        /// EventArgs e)". The return type and parameters come from InvokeMethod. Without
        /// InvokeMethod, the result is still the name followed by "()".
        /// </summary>
        public override string Convert(IDelegate d)
        {
            StringBuilder builder = new StringBuilder();
            if (d != null)
            {
                builder.Append(GetAccessModifierString(d.Modifiers));
                if (EmitAssembly())
                {
                    if (d.IsSealed)
                        builder.Append("sealed ");
                    else if (d.IsAbstract)
                        builder.Append("abstract ");

                    builder.Append("delegate");
                    builder.Append(' ');
                }
                if (d.InvokeMethod != null)
                {
                    // The return type is resolved against the unit of the delegate's first type
                    // declaration.
                    builder.Append(Convert(d.InvokeMethod.ReturnType, d.TypeDeclarations.FirstDeclaration.Unit));
                    builder.Append(' ');
                }
                if (ShowFullClassName())
                {
                    //Return fully qualified name
                    builder.Append(d.FullyQualifiedName);
                }
                else
                {
                    //Return just the name without namespace
                    builder.Append(d.Name);
                }

                builder.Append('(');
                if (d.InvokeMethod != null)
                {
                    for (int i = 0; i < d.InvokeMethod.Parameters.Count; i++)
                    {
                        // Each parameter goes through Convert(IParameter), so ref/out/params
                        // prefixes and keyword escaping apply here too.
                        builder.Append(Convert(d.InvokeMethod.Parameters[i]));
                        if (i + 1 < d.InvokeMethod.Parameters.Count)
                            builder.Append(", ");
                    }
                }
                builder.Append(')');
            }
            return builder.ToString();
        }

        /// <summary>
        /// Renders a field declaration ending in ';', e.g. "private static readonly int count =
        /// 5;". Static plus literal prints const instead of static, and readonly is added
        /// independently of both. The initializer is copied verbatim from the source-file region of
        /// InitExpression, not regenerated from the model.
        /// </summary>
        public override string Convert(IField field)
        {
            StringBuilder builder = new StringBuilder();
            if (field != null)
            {
                builder.Append(GetAccessModifierString(field.Modifiers));
                if (EmitAssembly())
                {
                    if (field.IsStatic && field.IsLiteral)
                    {
                        builder.Append("const ");
                    }
                    else if (field.IsStatic)
                    {
                        builder.Append("static ");
                    }

                    if (field.IsReadonly)
                    {
                        builder.Append("readonly ");
                    }
                }
                if (field.ReturnType != null)
                {
                    builder.Append(Convert(field.ReturnType, field.Unit));
                    builder.Append(' ');
                }

                if (ShowFullClassName())
                {
                    //Return fully qualified name
                    builder.Append(field.FullyQualifiedName);
                }
                else
                {
                    //Return just the name without namespace
                    builder.Append(field.Name);
                }

                if (field.InitExpression != null)
                {
                    builder.Append(" = ");
                    string text = FileUtilityService.GetProjectFileRegionContent(field.ProjectFile, field.InitExpression.Region);
                    // Exactly one trailing ',' is removed, so region text "5," yields "= 5;" and
                    // the declaration ends with a single terminator.
                    if (text.EndsWith(","))
                    {
                        text = text.Substring(0, text.Length - 1);
                    }
                    builder.Append(text);
                }
                builder.Append(";");
            }
            return builder.ToString();
        }

        public override string Convert(IConstant constant)
        {
            // Passes no literal, so the result has neither an initializer nor a ';'.
            return Convert(constant, null);
        }

        /// <summary>
        /// Works like Convert(IField), but the value comes from the literal argument. The " =
        /// value;" tail is written only when a literal is given; with null, the declaration stops
        /// at the name with no ';'. Example: a public static literal int MaxSize with literal value
        /// 10 gives "public const int MaxSize = 10;".
        /// </summary>
        public override string Convert(IConstant constant, ILiteral literal)
        {
            StringBuilder builder = new StringBuilder();
            if (constant != null)
            {
                builder.Append(GetAccessModifierString(constant.Modifiers));
                if (EmitAssembly())
                {
                    if (constant.IsStatic && constant.IsLiteral)
                    {
                        builder.Append("const ");
                    }
                    else if (constant.IsStatic)
                    {
                        builder.Append("static ");
                    }

                    if (constant.IsReadonly)
                    {
                        builder.Append("readonly ");
                    }
                }
                if (constant.ReturnType != null)
                {
                    builder.Append(Convert(constant.ReturnType, constant.Unit));
                    builder.Append(' ');
                }

                if (ShowFullClassName())
                {
                    //Return fully qualified name
                    builder.Append(constant.FullyQualifiedName);
                }
                else
                {
                    //Return just the name without namespace
                    builder.Append(constant.Name);
                }

                if (literal != null)
                {
                    builder.Append(" = ");
                    builder.Append(literal.Value);
                    builder.Append(";");
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Renders a local constant statement such as "const int limit = 10;". No access modifier
        /// is written. The name is escaped with KeywordEscapeFormat when the parent's unit reports
        /// it as a keyword.
        /// </summary>
        public override string Convert(ILocalConstant constant)
        {
            StringBuilder builder = new StringBuilder();
            if (constant != null)
            {
                builder.Append("const ");
                if (constant.ReturnType != null)
                {
                    builder.Append(Convert(constant.ReturnType, constant.Parent.Unit));
                    builder.Append(' ');
                }

                string name = constant.Name;
                if (constant.Parent != null)
                {
                    if (constant.Parent.Unit != null)
                    {
                        if (constant.Parent.Unit.IsKeyword(name))
                        {
                            name = String.Format(CultureInfo.InvariantCulture, KeywordEscapeFormat, name);
                        }
                    }
                }
                builder.Append(name);

                if (constant.InitExpression != null)
                {
                    builder.Append(" = ");
                    string text;
                    string textList;
                    // Reads the whole file text, then slices from the start of the init expression
                    // to the end of the constant's own region. Example: init start 120 and region
                    // end 125 take the 5 characters at offsets 120 to 124. One trailing ',' is
                    // dropped before the slice is appended.
                    FileUtilityService.GetProjectItemContent(constant.Parent.ProjectFile, out text);
                    textList = text.Substring(constant.InitExpression.Region.StartOffset, constant.Region.EndOffset - constant.InitExpression.Region.StartOffset);
                    if (textList.EndsWith(","))
                    {
                        textList = textList.Substring(0, textList.Length - 1);
                    }
                    builder.Append(textList);
                }
                builder.Append(";");
            }
            return builder.ToString();
        }

        /// <summary>
        /// Renders a local variable statement. If the return type is missing or has no
        /// FullyQualifiedName, "var" is written; otherwise the resolved type is written. Examples:
        /// "int total = a + b;" or "var x = Make();". The initializer is sliced from the file text
        /// the same way as in Convert(ILocalConstant).
        /// </summary>
        public override string Convert(IVariable var)
        {
            StringBuilder builder = new StringBuilder();
            if (var != null)
            {
                if (var.ReturnType != null && var.ReturnType.FullyQualifiedName != null)
                {
                    builder.Append(Convert(var.ReturnType, var.Parent.Unit));
                    builder.Append(' ');
                }
                else
                {
                    builder.Append("var ");
                }

                // The name is escaped only when a parent with a unit is present and that unit
                // calls the name a keyword.
                string name = var.Name;
                if (var.Parent != null)
                {
                    if (var.Parent.Unit != null)
                    {
                        if (var.Parent.Unit.IsKeyword(name))
                        {
                            name = String.Format(CultureInfo.InvariantCulture, KeywordEscapeFormat, name);
                        }
                    }
                }
                builder.Append(name);

                if (var.InitExpression != null)
                {
                    builder.Append(" = ");
                    string text;
                    string textList;
                    FileUtilityService.GetProjectItemContent(var.Parent.ProjectFile, out text);
                    textList = text.Substring(var.InitExpression.Region.StartOffset, var.Region.EndOffset - var.InitExpression.Region.StartOffset);
                    if (textList.EndsWith(","))
                    {
                        textList = textList.Substring(0, textList.Length - 1);
                    }
                    builder.Append(textList);
                }
                builder.Append(";");
            }
            return builder.ToString();
        }


        /// <summary>
        /// An enum member renders as its bare name; no value or separator is added.
        /// </summary>
        public override string Convert(IEnumMember em)
        {
            StringBuilder builder = new StringBuilder();
            if (em != null)
            {
                builder.Append(em.Name);
            }
            return builder.ToString();
        }

        /// <summary>
        /// Null-safe entry that forwards the property's own modifiers to the private
        /// Convert(IProperty, MemberModifiers).
        /// </summary>
        public override string Convert(IProperty property)
        {
            if (property != null)
            {
                return Convert(property, property.Modifiers);
            }
            return String.Empty;
        }

        public override string Convert(IEvent e)
        {
            // Goes through Convert(IEvent, ParameterCollection), which returns an empty string for
            // a null event.
            return Convert(e, null);
        }

        public override string Convert(IIndexer indx)
        {
            if (indx != null)
            {
                // Forwards the indexer's own parameter list, so the rendered brackets match its
                // declaration.
                return Convert(indx, indx.Parameters);
            }
            return String.Empty;
        }

        public override string Convert(IMethod m)
        {
            if (m != null)
            {
                return Convert(m, m.Parameters);
            }
            return String.Empty;
        }

        /// <summary>
        /// Renders a type reference as C# text. Any enclosing ParentReturnType is rendered first
        /// and joined with '.'. Next come the declaration identifiers, or the FullyQualifiedName
        /// when there are none, then generic arguments, pointer stars, array brackets and '?'.
        /// Example: no identifiers, FullyQualifiedName System.Int32, one array of rank 2 and not
        /// nullable gives "int[,]". A null returnType gives an empty string.
        /// </summary>
        public override string Convert(IReturnType returnType, ICompilationUnit unit)
        {
            if (returnType == null)
            {
                return String.Empty;
            }

            StringBuilder builder = new StringBuilder();
            // Recursing through ParentReturnType builds the chain from outer to inner, so Outer
            // then Inner gives "Outer.Inner". The dot is added only if the parent produced text.
            if (returnType.ParentReturnType != null)
            {
                builder.Append(Convert(returnType.ParentReturnType, unit));
                if (builder.Length > 0)
                {
                    builder.Append(".");
                }
            }

            // Identifiers are the dotted parts of the name as written; each is rendered on its own
            // and the parts are rejoined with '.'.
            IdentifierCollection identifiers = returnType.DeclarationIdentifiers;

            int count = identifiers.Count;
            if (count > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    IIdentifier identifier = identifiers[i];
                    string text = identifier.Name;
                    if (text != null)
                    {
                        if (text.Length != 0)
                        {
                            // Only an identifier whose whole text is a CLR full name in the table
                            // is replaced by its keyword. A single part such as Int32 is not a
                            // table key and takes the path below.
                            if (typeTrans[text] != null)
                            {
                                builder.Append((string) typeTrans[text]);
                            }
                            else
                            {
                                if (unit != null)
                                {
                                    // A name the unit calls a keyword is escaped with
                                    // KeywordEscapeFormat. Two exceptions stay as written: the
                                    // alias keywords from typeTranslations (compared ignoring
                                    // case) and the identifier global.
                                    if (unit.IsKeyword(text))
                                    {
                                        if (!IsKeywordTranslation(text))
                                        {
                                            if (!String.Equals(text, "global"))
                                            {
                                                text = String.Format(CultureInfo.InvariantCulture, KeywordEscapeFormat, text);
                                            }
                                        }
                                    }
                                }

                                // Resolution runs only under ResolveFullNameFromIdentifier(), and
                                // only for names with a '.' after the first character. A resolved
                                // type replaces the text with its ShortName. With a unit, the
                                // first entry of the unit's TypesTable serves as the context type;
                                // without a unit, the parser service is asked by project name
                                // instead.
                                if (ResolveFullNameFromIdentifier())
                                {
                                    if (text.IndexOf(".") > 0)
                                    {
                                        IParserService parser = (IParserService) ServiceManager.Services.GetService(typeof(IParserService));
                                        if (unit != null)
                                        {
                                            if (unit.TypesTable != null)
                                            {
                                                if (unit.TypesTable.Count > 0)
                                                {
                                                    if (unit.ProjectFile != null)
                                                    {
                                                        IType resolvedType = parser.ResolveTypeByName((IType) unit.TypesTable[0], unit.ProjectFile, text);
                                                        if (resolvedType != null)
                                                        {
                                                            text = resolvedType.ShortName;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            IParserService mtparser = parser;
                                            string resolvedProject = null;
                                            if (unit != null)
                                            {
                                                if (unit.Project != null)
                                                {
                                                    resolvedProject = unit.Project.Name;
                                                }
                                            }

                                            IType resolvedType = mtparser.ResolveTypeByName(resolvedProject, text);
                                            if (resolvedType != null)
                                            {
                                                text = resolvedType.ShortName;
                                            }
                                        }
                                    }
                                }

                                // Cuts the generic arity suffix from metadata names, so "List`1"
                                // becomes "List". The generic arguments are appended later from
                                // GenericArguments.
                                int idx = text.IndexOf('`');
                                if (idx >= 0)
                                {
                                    text = text.Substring(0, idx);
                                }
                                builder.Append(text);
                            }

                            // A '.' follows each non-empty part except the last, so parts System,
                            // Collections, Generic and List give
                            // "System.Collections.Generic.List". An empty or null part adds
                            // nothing, not even a separator.
                            if (text != null)
                            {
                                if (text.Length > 0 && i < count - 1)
                                {
                                    builder.Append(".");
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Without identifiers, the full name is tried against the alias table first, so
                // System.String gives "string". Otherwise the short or full name goes through the
                // same escaping, resolution and arity-cutting steps as the identifier path.
                if (typeTrans[returnType.FullyQualifiedName] != null)
                {
                    builder.Append((string) typeTrans[returnType.FullyQualifiedName]);
                }
                else
                {
                    string type = ShowFullClassName() ? returnType.FullyQualifiedName : returnType.Name;
                    if (unit != null)
                    {
                        if (unit.IsKeyword(type))
                        {
                            if (!IsKeywordTranslation(type))
                            {
                                type = String.Format(CultureInfo.InvariantCulture, KeywordEscapeFormat, type);
                            }
                        }
                    }
                    if (ResolveFullNameFromIdentifier())
                    {
                        if (type.IndexOf(".") > 0)
                        {
                            IParserService parser = (IParserService) ServiceManager.Services.GetService(typeof(IParserService));
                            if (unit != null)
                            {
                                if (unit.TypesTable != null)
                                {
                                    if (unit.TypesTable.Count > 0)
                                    {
                                        if (unit.ProjectFile != null)
                                        {
                                            IType resolvedType = parser.ResolveTypeByName((IType) unit.TypesTable[0], unit.ProjectFile, type);
                                            if (resolvedType != null)
                                            {
                                                type = resolvedType.ShortName;
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                IParserService mtparser = parser;
                                string resolvedProject = null;
                                if (unit != null)
                                {
                                    if (unit.Project != null)
                                    {
                                        resolvedProject = unit.Project.Name;
                                    }
                                }
                                IType resolvedType = mtparser.ResolveTypeByName(resolvedProject, type);
                                if (resolvedType != null)
                                {
                                    type = resolvedType.ShortName;
                                }
                            }
                        }
                    }
                    int idx = type.IndexOf('`');
                    if (idx >= 0)
                    {
                        type = type.Substring(0, idx);
                    }
                    builder.Append(type);
                }
            }

            // Arguments are rendered recursively with the same unit and joined with ", ". Example:
            // List with arguments System.String and System.Int32 gives "List<string, int>".
            ReturnTypeCollection arguments = returnType.GenericArguments;
            if (arguments != null)
            {
                if (arguments.Count > 0)
                {
                    builder.Append("<");
                    for (int i = 0, argCount = arguments.Count; i < argCount; i++)
                    {
                        if (i > 0)
                        {
                            builder.Append(", ");
                        }
                        builder.Append(Convert(arguments[i], unit));
                    }
                    builder.Append(">");
                }
            }

            // Suffixes come in a fixed order: one '*' per pointer level, then one bracket pair per
            // array, then '?' if nullable.
            for (int i = 0; i < returnType.PointerNestingLevel; ++i)
            {
                builder.Append('*');
            }
            for (int i = 0; i < returnType.ArrayCount; ++i)
            {
                builder.Append('[');
                // Each array writes one ',' fewer than its dimension count, so dimensions [1, 3]
                // give "[][,,]".
                for (int j = 1; j < returnType.GetArrayDimensions()[i]; ++j)
                {
                    builder.Append(',');
                }
                builder.Append(']');
            }
            if (returnType.IsNullable)
            {
                builder.Append('?');
            }


            return builder.ToString();
        }

        /// <summary>
        /// Renders one parameter as prefix, type and optional name, e.g. "ref int count". ref, out
        /// and params are mutually exclusive here and are checked in that order. The type is
        /// resolved against the parent's unit, or with a null unit when there is no parent.
        /// </summary>
        public override string Convert(IParameter param)
        {
            StringBuilder builder = new StringBuilder();
            if (param != null)
            {
                if (param.IsRef)
                {
                    builder.Append("ref ");
                }
                else if (param.IsOut)
                {
                    builder.Append("out ");
                }
                else if (param.IsParams)
                {
                    builder.Append("params ");
                }

                builder.Append(Convert(param.ReturnType, (param.Parent != null ? param.Parent.Unit : null)));

                // When ShowParameterName() is false, only the prefix and type are written, e.g.
                // "out string". Names that are keywords in the parent's unit are escaped.
                if (ShowParameterName())
                {
                    builder.Append(' ');
                    string name = param.Name;
                    if (param.Parent != null)
                    {
                        if (param.Parent.Unit != null)
                        {
                            if (param.Parent.Unit.IsKeyword(name))
                            {
                                name = String.Format(CultureInfo.InvariantCulture, KeywordEscapeFormat, name);
                            }
                        }
                    }
                    builder.Append(name);
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Joins the Convert(IParameter) results with ", "; a null or empty collection gives an
        /// empty string.
        /// </summary>
        public override string Convert(ParameterCollection parameters)
        {
            StringBuilder builder = new StringBuilder();
            if (parameters != null)
            {
                for (int i = 0, count = parameters.Count; i < count; i++)
                {
                    builder.Append(Convert(parameters[i]));
                    if (i + 1 < parameters.Count)
                    {
                        builder.Append(", ");
                    }
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// The public method, indexer and event overloads forward the member's own modifiers to the
        /// private three-argument Convert overloads at the end of the class.
        /// </summary>
        public override string Convert(IMethod m, ParameterCollection parameters)
        {
            if (m != null)
            {
                return Convert(m, m.Modifiers, parameters);
            }
            return String.Empty;
        }

        public override string Convert(IIndexer indx, ParameterCollection parameters)
        {
            if (indx != null)
            {
                return Convert(indx, indx.Modifiers, parameters);
            }
            return String.Empty;
        }

        public override string Convert(IEvent e, ParameterCollection parameters)
        {
            if (e != null)
            {
                return Convert(e, e.Modifiers, parameters);
            }
            return String.Empty;
        }

        /// <summary>
        /// Renders a local variable as a parameter declaration "type name"; newName replaces the
        /// variable's name when it is not null. Only the type and name are written, with no
        /// modifier or default value.
        /// </summary>
        public override string ConvertToParameter(ILocalVariable var, bool isOptional, string defaultValue, string newName)
        {
            StringBuilder builder = new StringBuilder();
            if (var != null)
            {
                builder.Append(Convert(var.ReturnType, var.Parent.Unit));
                builder.Append(' ');
                if (newName != null)
                {
                    builder.Append(newName);
                }
                else
                {
                    builder.Append(var.Name);
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Generates a property that wraps a field. indentText is repeated: once for the header and
        /// outer braces, twice for accessor lines, three times for bodies. Example with
        /// newFieldName _count and a settable int property Count, on successive lines: "int Count",
        /// "{", "get {", "return _count;", "}", "set {", "_count = value;", "}", "}". The header
        /// also carries the access and decoration keywords when enabled.
        /// </summary>
        public override string ConvertFieldToProperty(string newFieldName, IField field, IProperty property, string indentText)
        {
            StringBuilder builder = new StringBuilder();
            if (property != null)
            {
                builder.Append(indentText);
                builder.Append(GetAccessModifierString(property.Modifiers));
                // The static/virtual/abstract/override/new decorations are added only under
                // EmitAssembly(). The check below then ensures a space before the type.
                if (EmitAssembly())
                {
                    builder.Append(ConvertDecoration(property));
                }
                if (builder.Length > 0)
                {
                    if (builder[builder.Length - 1] != ' ')
                    {
                        builder.Append(' ');
                    }
                }
                if (property.ReturnType != null)
                {
                    builder.Append(Convert(property.ReturnType, property.Unit));
                    builder.Append(' ');
                }
                builder.Append(property.Name);
                builder.Append(Environment.NewLine);
                builder.Append(indentText);
                builder.Append("{");
                builder.Append(Environment.NewLine);
                builder.Append(indentText);
                builder.Append(indentText);
                builder.Append("get {");
                builder.Append(Environment.NewLine);
                builder.Append(indentText);
                builder.Append(indentText);
                builder.Append(indentText);
                builder.Append("return ");
                if (newFieldName != null)
                {
                    builder.Append(newFieldName);
                }
                builder.Append(";");
                builder.Append(Environment.NewLine);
                builder.Append(indentText);
                builder.Append(indentText);
                builder.Append("}");
                builder.Append(Environment.NewLine);
                // The setter is written only if the source property can be set; the getter is
                // always written.
                if (property.CanSet)
                {
                    builder.Append(indentText);
                    builder.Append(indentText);
                    builder.Append("set {");
                    builder.Append(Environment.NewLine);
                    builder.Append(indentText);
                    builder.Append(indentText);
                    builder.Append(indentText);
                    if (newFieldName != null)
                    {
                        builder.Append(newFieldName);
                    }
                    builder.Append(" = value;");
                    builder.Append(Environment.NewLine);
                    builder.Append(indentText);
                    builder.Append(indentText);
                    builder.Append("}");
                    builder.Append(Environment.NewLine);
                }
                builder.Append(indentText);
                builder.Append("}");
            }
            return builder.ToString();
        }

        /// <summary>
        /// Builds a composite format template, not final text. Doubled braces become single braces
        /// when formatted, and {0}/{1} are the slots for accessor bodies. When
        /// method.InterfaceContent is true, the output is a plain interface declaration with
        /// "get;"/"set;" and single braces, and the access and decoration keywords are left out.
        /// </summary>
        public override string ConvertMethodToProperty(IMethod method, IProperty property, string indentText)
        {
            StringBuilder builder = new StringBuilder();
            if (property != null)
            {
                builder.Append(indentText);
                if (!method.InterfaceContent)
                {
                    builder.Append(GetAccessModifierString(property.Modifiers));
                    if (EmitAssembly())
                    {
                        builder.Append(ConvertDecoration(property));
                    }
                    if (builder.Length > 0)
                    {
                        if (builder[builder.Length - 1] != ' ')
                        {
                            builder.Append(' ');
                        }
                    }
                }
                // For a setter-only property, the type comes from the method's first parameter
                // when it has one; otherwise the property's own type is used.
                if (property.ReturnType != null)
                {
                    if (property.CanGet)
                    {
                        builder.Append(Convert(property.ReturnType, property.Unit));
                    }
                    else if (property.CanSet)
                    {
                        if (method != null)
                        {
                            if (method.Parameters.Count > 0)
                            {
                                builder.Append(Convert(method.Parameters[0].ReturnType, method.Unit));
                            }
                            else
                            {
                                builder.Append(Convert(property.ReturnType, property.Unit));
                            }
                        }
                        else
                        {
                            builder.Append(Convert(property.ReturnType, property.Unit));
                        }
                    }
                    builder.Append(' ');
                }
                builder.Append(property.Name);
                builder.Append(Environment.NewLine);
                builder.Append(indentText);
                if (!method.InterfaceContent)
                {
                    builder.Append("{{");
                }
                else
                {
                    builder.Append("{");
                }
                builder.Append(Environment.NewLine);
                if (property.CanGet)
                {
                    builder.Append(indentText);
                    if (!method.InterfaceContent)
                    {
                        builder.Append("get {{");
                        builder.Append(Environment.NewLine);
                        builder.Append(indentText);
                        builder.Append(indentText);
                        builder.Append("{0}");
                        builder.Append(Environment.NewLine);
                        builder.Append(indentText);
                        builder.Append("}}");
                    }
                    else
                    {
                        builder.Append("get;");
                    }
                    builder.Append(Environment.NewLine);
                }
                if (property.CanSet)
                {
                    builder.Append(indentText);
                    if (!method.InterfaceContent)
                    {
                        builder.Append("set {{");
                        builder.Append(Environment.NewLine);
                        builder.Append(indentText);
                        builder.Append(indentText);
                        // With a getter present, the getter body takes {0}, so the setter's slot
                        // shifts to {1}; a setter-only template uses {0}.
                        if (property.CanGet)
                        {
                            builder.Append("{1}");
                        }
                        else
                        {
                            builder.Append("{0}");
                        }
                        builder.Append(Environment.NewLine);
                        builder.Append(indentText);
                        builder.Append("}}");
                    }
                    else
                    {
                        builder.Append("set;");
                    }
                    builder.Append(Environment.NewLine);
                }
                builder.Append(indentText);
                if (!method.InterfaceContent)
                {
                    builder.Append("}}");
                }
                else
                {
                    builder.Append("}");
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Returns the C# line-comment token; ConvertToReturn below returns the return keyword.
        /// </summary>
        public override string ConvertToComment()
        {
            return "//";
        }

        public override string ConvertToReturn()
        {
            return "return";
        }

        /// <summary>
        /// Renders a type-parameter list such as "&lt;TKey, TValue&gt;" from each entry's
        /// DisplayName. A null or empty collection gives an empty string, so callers can append the
        /// result unconditionally.
        /// </summary>
        public override string Convert(ClassBaseCollection typeParameters)
        {
            StringBuilder builder = new StringBuilder();
            if (typeParameters != null)
            {
                if (typeParameters.Count > 0)
                {
                    builder.Append("<");
                    for (int i = 0, count = typeParameters.Count; i < count; i++)
                    {
                        builder.Append(typeParameters[i].DisplayName);
                        if (i < (count - 1))
                        {
                            builder.Append(", ");
                        }
                    }
                    builder.Append(">");
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Writes a complete interface source unit: using lines, a blank line if any were written,
        /// and a namespace block unless the namespace is the parser's global one. Then comes
        /// "public interface Name&lt;T&gt;" with its members. Members are grouped by kind, not kept
        /// in list order: properties first, then methods, then events.
        /// </summary>
        public override string ConvertToInterface(INamespaceDeclaration namespaceDeclaration, UsingMemberListDictionary usings, MemberCollection members, string interfaceName, ClassBaseCollection typeParameters)
        {
            StringBuilder builder = new StringBuilder();
            int count = 0;
            if (usings != null)
            {
                count = usings.Count;
                for (int i = 0; i < count; i++)
                {
                    IUsingMember member = usings[i];
                    builder.Append("using ");
                    builder.Append(member.FullyQualifiedName);
                    builder.Append(";");
                    builder.Append(Environment.NewLine);
                }
            }
            // count stays 0 when usings is null, so no blank line is added.
            if (count > 0)
            {
                builder.Append(Environment.NewLine);
            }

            // The parser service is fetched once and serves both namespace checks, the opening one
            // and the closing one.
            IParserService parser = (IParserService) ServiceManager.Services.GetService(typeof(IParserService));
            if (namespaceDeclaration != null)
            {
                // The name is compared with the parser service's GlobalNamespace. A type in the
                // global namespace gets no namespace wrapper, and the same test below decides the
                // closing brace, keeping the braces balanced.
                if (!String.Equals(namespaceDeclaration.FullyQualifiedName, parser.GlobalNamespace))
                {
                    builder.Append("namespace ");
                    builder.Append(namespaceDeclaration.FullyQualifiedName);
                    builder.Append(Environment.NewLine);
                    builder.Append("{");
                    builder.Append(Environment.NewLine);
                }
            }

            // Goes through GetAccessModifierString, so "public " appears only when
            // EmitAccessModifier() is true.
            builder.Append(GetAccessModifierString(MemberModifiers.Public));
            builder.Append("interface");
            builder.Append(' ');
            // The interface name is always written, followed by the type parameters.
            builder.Append(interfaceName);
            builder.Append(Convert(typeParameters));
            builder.Append(Environment.NewLine);
            builder.Append("{");
            builder.Append(Environment.NewLine);

            // The flag stays set for all three member loops and is removed after them; XOR with a
            // bit known to be set clears that bit.
            this.Conversions |= Conversions.UseForInterfaceDeclaration;

            if (members != null)
            {
                int memberCount = members.Count;
                int i = 0;
                for (i = 0; i < memberCount; i++)
                {
                    IMember member = members[i];
                    IProperty property = member as IProperty;
                    if (property != null)
                    {
                        builder.Append(Convert(property));
                        // Properties are separated by newlines, with none after the last member of
                        // the list.
                        if (i + 1 < memberCount)
                        {
                            builder.Append(Environment.NewLine);
                        }
                    }
                }
                // Each method's text comes from the private signature writer, with no separator
                // added between methods here.
                for (i = 0; i < memberCount; i++)
                {
                    IMember member = members[i];
                    IMethod method = member as IMethod;
                    if (method != null)
                    {
                        builder.Append(Convert(method));
                    }
                }
                // isFirst becomes true after the first event, so only that first event is preceded
                // by a newline, which separates the events from the methods.
                bool isFirst = false;
                for (i = 0; i < memberCount; i++)
                {
                    IMember member = members[i];
                    IEvent ev = member as IEvent;
                    if (ev != null)
                    {
                        if (!isFirst)
                        {
                            builder.Append(Environment.NewLine);
                        }
                        builder.Append(Convert(ev));
                        isFirst = true;
                    }
                }
            }
            this.Conversions = this.Conversions ^ Conversions.UseForInterfaceDeclaration;
            builder.Append("}");
            builder.Append(Environment.NewLine);
            if (namespaceDeclaration != null)
            {
                if (!String.Equals(namespaceDeclaration.FullyQualifiedName, parser.GlobalNamespace))
                {
                    builder.Append("}");
                    builder.Append(Environment.NewLine);
                }
            }

            return builder.ToString();
        }

        /// <summary>
        /// Returns the text to append to a type header to add a base. It starts with " : " when the
        /// declaration has no base identifiers yet and with ", " otherwise, followed by the name
        /// and any type parameters. Example: with existing bases, name IComparable and parameter T
        /// give ", IComparable&lt;T&gt;". A null declaration gives an empty string.
        /// </summary>
        public override string ConvertTypeImplements(ITypeDeclaration currentTypeDeclaration, IClassInterface currentType, string fullClassBaseName, ClassBaseCollection typeParameters)
        {
            StringBuilder builder = new StringBuilder();
            if (currentTypeDeclaration != null)
            {
                if (currentTypeDeclaration.BaseIdentifiers.Count == 0)
                {
                    builder.Append(" : ");
                }
                else
                {
                    builder.Append(", ");
                }
                builder.Append(fullClassBaseName);
                if (typeParameters != null)
                {
                    builder.Append(Convert(typeParameters));
                }
            }
            return builder.ToString();
        }

        public override string ConvertMethodImplements(IMember member, string fullClassBaseName)
        {
            // C# has no per-member implements clause, so this returns an empty string for every
            // input.
            return String.Empty;
        }

        /// <summary>
        /// Generates a method declaration, with a body for non-abstract methods of types that are
        /// not interfaces. When the parent is an interface, the Conversions value is saved, the
        /// interface flag is set for the signature, and the saved value is restored exactly, so
        /// flags set earlier survive. Abstract methods end with ';' instead of a body.
        /// </summary>
        public override string ConvertToMethod(IMethod method, string methodBody, string indentText)
        {
            StringBuilder builder = new StringBuilder();
            if (method != null)
            {
                if (method != null)
                {
                    if (method.Parent is IInterface)
                    {
                        Conversions saveConversion = this.Conversions;
                        this.Conversions |= Conversions.UseForInterfaceDeclaration;
                        builder.Append(indentText);
                        builder.Append(Convert(method));
                        this.Conversions = saveConversion;
                    }
                    else
                    {
                        builder.Append(indentText);
                        builder.Append(Convert(method));
                        if (!method.IsAbstract)
                        {
                            builder.Append(Environment.NewLine);
                            builder.Append(indentText);
                            builder.Append("{");
                            builder.Append(Environment.NewLine);
                            builder.Append(indentText);
                            builder.Append(indentText);
                            // methodBody is appended as given, after two indents. The trimmed copy
                            // only decides whether a newline is still needed before the closing
                            // brace; bodies of 0 or 1 character get no added newline.
                            builder.Append(methodBody);
                            if (methodBody != null)
                            {
                                if (methodBody.Length > 1)
                                {
                                    methodBody = methodBody.TrimStart(' ', '\t');
                                    if (!methodBody.EndsWith(Environment.NewLine))
                                    {
                                        builder.Append(Environment.NewLine);
                                    }
                                }
                            }
                            builder.Append(indentText);
                            builder.Append("}");
                        }
                        else
                        {
                            builder.Append(";");
                        }
                    }
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Works like the first ConvertToMethod, but the caller's modifiers replace the method's
        /// own. The Abstract bit of those modifiers chooses between ';' and a body. A null or empty
        /// methodBody yields an empty pair of braces; a non-empty one is indented twice and
        /// followed by a newline.
        /// </summary>
        public override string ConvertToMethod(IMethod method, MemberModifiers modifiers, string methodBody, string indentText, string fullClassBaseNameImplementation)
        {
            StringBuilder builder = new StringBuilder();
            if (method != null)
            {
                builder.Append(indentText);
                builder.Append(Convert(method, modifiers, method.Parameters));
                if ((modifiers & MemberModifiers.Abstract) != MemberModifiers.Abstract)
                {
                    builder.Append(Environment.NewLine);
                    builder.Append(indentText);
                    builder.Append("{");
                    builder.Append(Environment.NewLine);
                    if (methodBody != null)
                    {
                        if (methodBody.Length > 0)
                        {
                            builder.Append(indentText);
                            builder.Append(indentText);
                            builder.Append(methodBody);
                            builder.Append(Environment.NewLine);
                        }
                    }
                    builder.Append(indentText);
                    builder.Append("}");
                }
                else
                {
                    builder.Append(";");
                }
            }
            return builder.ToString();
        }

        public override string ConvertToEvent(IEvent ev, MemberModifiers modifiers, string fullClassBaseNameImplementation)
        {
            StringBuilder builder = new StringBuilder();
            if (ev != null)
            {
                // Events get no body here: the signature from the private event overload plus ';',
                // e.g. "public event EventHandler Changed;".
                builder.Append(Convert(ev, modifiers, ev.Parameters));
                builder.Append(";");
            }
            return builder.ToString();
        }

        /// <summary>
        /// Builds a property from the caller's modifiers and explicit accessor bodies. A get or set
        /// section is written only if the property allows it. A non-empty body is indented twice
        /// and ends with a newline; an empty body leaves empty braces. The output ends with a
        /// newline after the final brace.
        /// </summary>
        public override string ConvertToProperty(IProperty property, MemberModifiers modifiers, string getBody, string setBody, string indentText, string fullClassBaseNameImplementation)
        {
            StringBuilder builder = new StringBuilder();
            if (property != null)
            {
                builder.Append(indentText);
                builder.Append(Convert(property, modifiers));
                builder.Append(Environment.NewLine);
                builder.Append(indentText);
                builder.Append("{");
                builder.Append(Environment.NewLine);
                if (property.CanGet)
                {
                    builder.Append("get");
                    builder.Append(Environment.NewLine);
                    builder.Append("{");
                    builder.Append(Environment.NewLine);
                    if (getBody != null)
                    {
                        if (getBody.Length > 0)
                        {
                            builder.Append(indentText);
                            builder.Append(indentText);
                            builder.Append(getBody);
                            builder.Append(Environment.NewLine);
                        }
                    }
                    builder.Append(indentText);
                    builder.Append("}");
                    builder.Append(Environment.NewLine);
                }
                if (property.CanSet)
                {
                    builder.Append("set");
                    builder.Append(Environment.NewLine);
                    builder.Append("{");
                    builder.Append(Environment.NewLine);
                    if (setBody != null)
                    {
                        if (setBody.Length > 0)
                        {
                            builder.Append(indentText);
                            builder.Append(indentText);
                            builder.Append(setBody);
                            builder.Append(Environment.NewLine);
                        }
                    }
                    builder.Append(indentText);
                    builder.Append("}");
                    builder.Append(Environment.NewLine);
                }
                builder.Append("}");
                builder.Append(Environment.NewLine);
            }
            return builder.ToString();
        }

        /// <summary>
        /// Same layout as ConvertToProperty, but the header comes from the private indexer overload
        /// with the indexer's own parameters, i.e. type, name and a bracketed parameter list.
        /// </summary>
        public override string ConvertToIndexer(IIndexer indexer, MemberModifiers modifiers, string getBody, string setBody, string indentText)
        {
            StringBuilder builder = new StringBuilder();
            if (indexer != null)
            {
                builder.Append(indentText);
                builder.Append(Convert(indexer, modifiers, indexer.Parameters));
                builder.Append(Environment.NewLine);
                builder.Append(indentText);
                builder.Append("{");
                builder.Append(Environment.NewLine);
                if (indexer.CanGet)
                {
                    builder.Append("get");
                    builder.Append(Environment.NewLine);
                    builder.Append("{");
                    builder.Append(Environment.NewLine);
                    if (getBody != null)
                    {
                        if (getBody.Length > 0)
                        {
                            builder.Append(indentText);
                            builder.Append(indentText);
                            builder.Append(getBody);
                            builder.Append(Environment.NewLine);
                        }
                    }
                    builder.Append(indentText);
                    builder.Append("}");
                    builder.Append(Environment.NewLine);
                }
                if (indexer.CanSet)
                {
                    builder.Append("set");
                    builder.Append(Environment.NewLine);
                    builder.Append("{");
                    builder.Append(Environment.NewLine);
                    if (setBody != null)
                    {
                        if (setBody.Length > 0)
                        {
                            builder.Append(indentText);
                            builder.Append(indentText);
                            builder.Append(setBody);
                            builder.Append(Environment.NewLine);
                        }
                    }
                    builder.Append(indentText);
                    builder.Append("}");
                    builder.Append(Environment.NewLine);
                }
                builder.Append("}");
                builder.Append(Environment.NewLine);
            }
            return builder.ToString();
        }

        /// <summary>
        /// Wraps content in "#region caption" and "#endregion" lines. If either argument is null or
        /// empty, the result is empty, so no region is produced without both a caption and a body.
        /// </summary>
        public override string ConvertToRegionWithContent(string regionCaption, string regionContent)
        {
            StringBuilder builder = new StringBuilder();
            if (regionContent != null)
            {
                if (regionCaption != null)
                {
                    if (regionContent.Length > 0)
                    {
                        if (regionCaption.Length > 0)
                        {
                            builder.Append("#region ");
                            builder.Append(regionCaption);
                            builder.Append(Environment.NewLine);
                            builder.Append(regionContent);
                            builder.Append(Environment.NewLine);
                            builder.Append("#endregion");
                        }
                    }
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Builds a call that passes each parameter by its own name, keeping ref and out so the
        /// call matches the signature. Example: Swap(ref a, ref b), plus ';' when
        /// includeEndOfStatement is true. A params parameter is passed as a plain name.
        /// </summary>
        public override string ConvertToMethodInvoke(IMethod method, bool includeEndOfStatement)
        {
            StringBuilder builder = new StringBuilder();
            if (method != null)
            {
                builder.Append(method.Name);
                builder.Append("(");

                ParameterCollection parameters = method.Parameters;
                int count = parameters.Count;
                for (int i = 0; i < count; ++i)
                {
                    IParameter param = parameters[i];
                    if (param.IsRef)
                    {
                        builder.Append("ref ");
                    }
                    else if (param.IsOut)
                    {
                        builder.Append("out ");
                    }
                    builder.Append(param.Name);
                    if (i != count - 1)
                    {
                        builder.Append(", ");
                    }
                }
                builder.Append(")");

                if (includeEndOfStatement)
                {
                    builder.Append(";");
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Assembles a whole file: the imports, a newline, an optional namespace block,
        /// namespace-level imports inside it, the type text, and the closing brace. A null imports
        /// string starts an empty builder. A null or empty newNamespace leaves the type at top
        /// level with no braces.
        /// </summary>
        public override string ConvertToType(string imports, string namespaceImports, string newNamespace, string type)
        {
            StringBuilder builder = new StringBuilder(imports);
            builder.Append(Environment.NewLine);
            if (newNamespace != null)
            {
                if (newNamespace.Length > 0)
                {
                    builder.Append("namespace ");
                    builder.Append(newNamespace);
                    builder.Append(Environment.NewLine);
                    builder.Append("{");
                    builder.Append(Environment.NewLine);
                }
            }
            if (namespaceImports != null)
            {
                if (namespaceImports.Length > 0)
                {
                    builder.Append(namespaceImports);
                    builder.Append(Environment.NewLine);
                }
            }
            builder.Append(type);
            builder.Append(Environment.NewLine);
            if (newNamespace != null)
            {
                if (newNamespace.Length > 0)
                {
                    builder.Append("}");
                    builder.Append(Environment.NewLine);
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Opening half of a namespace block. ConvertToEndNamespaceDeclaration writes the matching
        /// close, starting with a newline so the brace lands on its own line even after content
        /// that has no line end.
        /// </summary>
        public override string ConvertToStartNamespaceDeclaration(string newNamespace)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("namespace ");
            builder.Append(newNamespace);
            builder.Append(Environment.NewLine);
            builder.Append("{");
            builder.Append(Environment.NewLine);
            return builder.ToString();
        }

        public override string ConvertToEndNamespaceDeclaration()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(Environment.NewLine);
            builder.Append("}");
            builder.Append(Environment.NewLine);
            return builder.ToString();
        }

        /// <summary>
        /// Menu-style captions for an access level, with '&amp;' before the access-key letter. The
        /// switch matches exact values only, so a combined value such as Public|Static gives an
        /// empty string.
        /// </summary>
        public override string GetModifierString(MemberModifiers modifier)
        {
            switch (modifier)
            {
                case MemberModifiers.Public:
                    {
                        return "&public";
                    }
                case MemberModifiers.Internal:
                    {
                        return "&internal";
                    }
                case MemberModifiers.Protected:
                    {
                        return "pr&otected";
                    }
                case MemberModifiers.ProtectedInternal:
                    {
                        return "pro&tected internal";
                    }
                case MemberModifiers.Private:
                    {
                        return "pri&vate";
                    }
            }
            return String.Empty;
        }

        public override string GetConstructorName(IMethod method)
        {
            if (method != null)
            {
                // A C# constructor is named after its type, so the parent type's name is returned.
                return method.Parent.Name;
            }
            return String.Empty;
        }

        public override string GetEndOfStatement()
        {
            return ";";
        }

        /// <summary>
        /// Builds an attribute line such as "[assembly: AssemblyTitle(@"Tools")]" followed by a
        /// newline. Arguments are joined with ", " inside parentheses, and the parentheses are
        /// omitted when there are no arguments. A target prefix from GetAttributeTargetString is
        /// placed before the type name, separated by a space.
        /// </summary>
        public override string ConvertToAttribute(AttributeTargets targets, string attributeTypeName, string[] arguments, AttributeSectionCollection existingAttributeSections)
        {
            string args = String.Empty;
            if (arguments != null)
            {
                if (arguments.Length > 0)
                {
                    args = "(";
                    for (int i = 0, count = arguments.Length; i < count; i++)
                    {
                        string arg = arguments[i];
                        // A literal argument gets an '@' prefix to become verbatim, so backslashes
                        // are kept literally, when it is longer than 2 characters and has a quote
                        // at both ends with none inside; a quoted a\b becomes @ followed by that
                        // quoted a\b. The empty literal, two quote characters, has length 2 and
                        // stays as is.
                        if (arg.Length > 2)
                        {
                            int frontQuote = arg.IndexOf("\"");
                            int backQuote = arg.LastIndexOf("\"");
                            if (frontQuote == 0)
                            {
                                if ((backQuote == arg.Length - 1))
                                {
                                    // The search covers positions 1 to Length-2, i.e. everything
                                    // between the outer quotes.
                                    if (arg.IndexOf("\"", 1, arg.Length - 2) == -1)
                                    {
                                        arg = String.Concat("@", arg);
                                    }
                                }
                            }
                        }
                        // Arguments that are not simple quoted literals are copied unchanged.
                        args = String.Concat(args, arg);
                        if (i < count - 1)
                        {
                            args = String.Concat(args, ", ");
                        }
                    }
                    args = String.Concat(args, ")");
                }
            }

            string target = String.Empty;
            // A null or empty prefix leaves the name and argument list on their own; a non-empty
            // prefix such as "field:" gives "field: Name(args)".
            string strTarget = GetAttributeTargetString(targets);
            if (strTarget != null)
            {
                if (strTarget.Length > 0)
                {
                    target = String.Format(CultureInfo.InvariantCulture, "{0} {1}{2}", strTarget, attributeTypeName, args);
                }
                else
                {
                    target = String.Concat(attributeTypeName, args);
                }
            }
            else
            {
                target = String.Concat(attributeTypeName, args);
            }
            // The result is always wrapped in brackets and followed by a newline.
            return target = String.Format(CultureInfo.InvariantCulture, "{0}{1}{2}{3}", "[", target, "]", Environment.NewLine);
        }

        public override string ConvertToPartType(string fullTypeName)
        {
            // Returns the C# keyword for a CLR full name, e.g. "System.Double" gives "double". A
            // name missing from the table gives null, not an empty string.
            return (string) typeTrans[fullTypeName];
        }

        /// <summary>
        /// Maps a single AttributeTargets value to its C# target prefix; Class maps to "type:". A
        /// combined or unlisted value gives an empty string, which ConvertToAttribute treats as no
        /// target.
        /// </summary>
        static string GetAttributeTargetString(AttributeTargets targets)
        {
            switch (targets)
            {
                case AttributeTargets.Assembly:
                    {
                        return "assembly:";
                    }
                case AttributeTargets.Module:
                    {
                        return "module:";
                    }
                case AttributeTargets.Method:
                    {
                        return "method:";
                    }
                case AttributeTargets.Property:
                    {
                        return "property:";
                    }
                case AttributeTargets.Class:
                    {
                        return "type:";
                    }
                case AttributeTargets.Field:
                    {
                        return "field:";
                    }
                case AttributeTargets.Event:
                    {
                        return "event:";
                    }
                case AttributeTargets.Parameter:
                    {
                        return "param:";
                    }
                case AttributeTargets.ReturnValue:
                    {
                        return "return:";
                    }
            }
            return String.Empty;
        }

        /// <summary>
        /// True when value equals one of the C# alias keywords from typeTranslations, ignoring
        /// case, e.g. "Int" or "STRING". It keeps such keywords inside type names from being
        /// escaped. Null gives false.
        /// </summary>
        static bool IsKeywordTranslation(string value)
        {
            if (value != null)
            {
                for (int i = 0, count = typeTranslations.GetLength(0); i < count; i++)
                {
                    if (String.Equals(value, typeTranslations[i, 1], StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Writes the decoration keywords in the order static, virtual, abstract, override, new,
        /// each followed by a space, so the result is either empty or ends in a space.
        /// </summary>
        static string ConvertDecoration(IDecoration setting)
        {
            StringBuilder builder = new StringBuilder();
            if (setting.IsStatic)
            {
                builder.Append("static ");
            }

            if (setting.IsVirtual)
            {
                builder.Append("virtual ");
            }

            if (setting.IsAbstract)
            {
                builder.Append("abstract ");
            }

            if (setting.IsOverride)
            {
                builder.Append("override ");
            }

            if (setting.IsNew)
            {
                builder.Append("new ");
            }

            return builder.ToString();
        }

        /// <summary>
        /// Core signature writer shared by the method overloads. Modifiers appear only when
        /// EmitAssembly() is true and EmitInterface() is false. A null or System.Void return type
        /// prints "void". The names "ctor", "cctor" and "#ctor" are replaced by the parent type's
        /// name, or by "New" when there is no parent; other names are escaped if the unit calls
        /// them keywords. In interface mode the signature ends with ';' and a newline, e.g. "int
        /// Count(string key);".
        /// </summary>
        string Convert(IMethod m, MemberModifiers modifiers, ParameterCollection parameters)
        {
            StringBuilder builder = new StringBuilder();
            if (m != null)
            {
                if (EmitAssembly())
                {
                    if (!EmitInterface())
                    {
                        builder.Append(ConvertModifiers(modifiers));
                    }
                }
                // Adds one space between the modifiers and the return type when modifiers were
                // written without a trailing blank.
                if (builder.Length > 0)
                {
                    if (builder[builder.Length - 1] != ' ')
                    {
                        builder.Append(' ');
                    }
                }
                if (m.ReturnType != null && !String.Equals(m.ReturnType.FullyQualifiedName, "System.Void"))
                {
                    builder.Append(Convert(m.ReturnType, m.Unit));
                    builder.Append(' ');
                }
                else
                {
                    builder.Append("void ");
                }
                string name = m.DisplayName;
                if (String.Equals(m.Name, "ctor") || String.Equals(m.Name, "cctor") || String.Equals(m.Name, "#ctor"))
                {
                    if (m.Parent != null)
                    {
                        name = m.Parent.Name;
                    }
                    else
                    {
                        name = "New";
                    }
                }
                else if (m.Unit != null)
                {
                    if (m.Unit.IsKeyword(name))
                    {
                        name = String.Format(CultureInfo.InvariantCulture, KeywordEscapeFormat, name);
                    }
                }
                builder.Append(name);
                // Type parameters come right after the name, so a generic method renders as "T
                // Get<T>(string key)".
                builder.Append(Convert(m.TypeParameters));
                builder.Append('(');
                if (parameters != null)
                {
                    for (int i = 0; i < parameters.Count; i++)
                    {
                        builder.Append(Convert(parameters[i]));
                        if (i + 1 < parameters.Count)
                        {
                            builder.Append(", ");
                        }
                    }
                }
                builder.Append(")");
                if (EmitInterface())
                {
                    builder.Append(";");
                    builder.Append(Environment.NewLine);
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Property signature writer: modifiers, type, and a name escaped if it is a keyword. In
        /// interface mode it also writes a brace block with "get;" and/or "set;" lines matching
        /// CanGet and CanSet. Otherwise only the header is returned, and ConvertToProperty adds the
        /// body.
        /// </summary>
        string Convert(IProperty p, MemberModifiers modifiers)
        {
            StringBuilder builder = new StringBuilder();
            if (p != null)
            {
                if (EmitAssembly())
                {
                    if (!EmitInterface())
                    {
                        builder.Append(ConvertModifiers(modifiers));
                    }
                }
                if (builder.Length > 0)
                {
                    if (builder[builder.Length - 1] != ' ')
                    {
                        builder.Append(' ');
                    }
                }
                if (p.ReturnType != null)
                {
                    builder.Append(Convert(p.ReturnType, p.Unit));
                    builder.Append(' ');
                }
                // ShowFullClassName() picks the qualified or short name, and the chosen string is
                // what gets tested as a keyword.
                string name = ShowFullClassName() ? p.FullyQualifiedName : p.Name;
                if (p.Unit != null)
                {
                    if (p.Unit.IsKeyword(name))
                    {
                        name = String.Format(CultureInfo.InvariantCulture, KeywordEscapeFormat, name);
                    }
                }
                builder.Append(name);
                if (EmitInterface())
                {
                    builder.Append(Environment.NewLine);
                    builder.Append("{");
                    builder.Append(Environment.NewLine);
                    if (p.CanGet)
                    {
                        builder.Append("get;");
                        builder.Append(Environment.NewLine);
                    }
                    if (p.CanSet)
                    {
                        builder.Append("set;");
                        builder.Append(Environment.NewLine);
                    }
                    builder.Append("}");
                    builder.Append(Environment.NewLine);
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Indexer signature writer: modifiers, type and name, then the parameters in square
        /// brackets joined with ", ". In interface mode it adds the same accessor block as the
        /// property writer, driven by CanGet and CanSet.
        /// </summary>
        string Convert(IIndexer i, MemberModifiers modifiers, ParameterCollection parameters)
        {
            StringBuilder builder = new StringBuilder();
            if (i != null)
            {
                if (EmitAssembly())
                {
                    if (!EmitInterface())
                    {
                        builder.Append(ConvertModifiers(modifiers));
                    }
                }
                if (builder.Length > 0)
                {
                    if (builder[builder.Length - 1] != ' ')
                    {
                        builder.Append(' ');
                    }
                }
                if (i.ReturnType != null)
                {
                    builder.Append(Convert(i.ReturnType, i.Unit));
                    builder.Append(' ');
                }
                if (ShowFullClassName())
                {
                    builder.Append(i.FullyQualifiedName);
                }
                else
                {
                    builder.Append(i.Name);
                }
                builder.Append('[');
                if (parameters != null)
                {
                    for (int j = 0, count = parameters.Count; j < count; j++)
                    {
                        builder.Append(Convert(parameters[j]));
                        if (j + 1 < count)
                        {
                            builder.Append(", ");
                        }
                    }
                }
                builder.Append(']');
                if (EmitInterface())
                {
                    builder.Append(Environment.NewLine);
                    builder.Append("{");
                    builder.Append(Environment.NewLine);
                    if (i.CanGet)
                    {
                        builder.Append("get;");
                        builder.Append(Environment.NewLine);
                    }
                    if (i.CanSet)
                    {
                        builder.Append("set;");
                        builder.Append(Environment.NewLine);
                    }
                    builder.Append("}");
                    builder.Append(Environment.NewLine);
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Event signature writer: modifiers, the event keyword, the delegate type, and a name
        /// escaped if it is a keyword. Only in interface mode are ';' and a newline added here;
        /// ConvertToEvent adds the ';' otherwise.
        /// </summary>
        string Convert(IEvent e, MemberModifiers modifiers, ParameterCollection parameters)
        {
            StringBuilder builder = new StringBuilder();
            if (e != null)
            {
                if (EmitAssembly())
                {
                    if (!EmitInterface())
                    {
                        builder.Append(ConvertModifiers(modifiers));
                    }
                }
                if (builder.Length > 0)
                {
                    if (builder[builder.Length - 1] != ' ')
                    {
                        builder.Append(' ');
                    }
                }
                builder.Append("event ");
                if (e.ReturnType != null)
                {
                    builder.Append(Convert(e.ReturnType, e.Unit));
                    builder.Append(' ');
                }
                string name = ShowFullClassName() ? e.FullyQualifiedName : e.Name;
                if (e.Unit != null)
                {
                    if (e.Unit.IsKeyword(name))
                    {
                        name = String.Format(CultureInfo.InvariantCulture, KeywordEscapeFormat, name);
                    }
                }
                builder.Append(name);
                if (EmitInterface())
                {
                    builder.Append(";");
                    builder.Append(Environment.NewLine);
                }
            }
            return builder.ToString();
        }
    }
}
