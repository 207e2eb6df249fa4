/*
 * Turns code-model objects (usings, types, members, parameters and type references) into C# source
 * text, and builds larger C# snippets for code generation: properties made from fields or methods,
 * whole interfaces, method and accessor bodies, namespace wrappers, region blocks and attributes.
 * Almost every method fills a StringBuilder and returns an empty string when its input is null.
 * Member converters pass type references to Convert(IReturnType, ICompilationUnit) and parameters
 * to Convert(IParameter), and those in turn recurse for nested and generic types. Inherited option
 * checks decide whether access text, modifiers, kind keywords, full names, base lists and
 * parameter names appear. ConvertToInterface and the interface branch of ConvertToMethod add
 * UseForInterfaceDeclaration to the shared Conversions flags while they convert members.
 */
namespace ErrorReporting
{
    using System;
    using System.Collections;
    using System.Globalization;
    using System.Text;

    using TalreLio.CodeObjectModel.Reflection;
    using TalreLio.CodeObjectModel;
    using TalreLio.Core.Services;

    /// <summary>
    /// Converts C# code into strings
	/// http://msdn.microsoft.com/en-us/library/y5b434w4.aspx
	/// http://msdn.microsoft.com/en-us/library/cscsdfbt.aspx
    /// </summary>
    internal sealed class CSharpCodeGenerator : AbstractAmbience
    {
        /// <summary>
        /// Mapping of types to aliases and vice-versa (CLR types)
        /// </summary>
        private static readonly string[,] _primitiveTypes = new[,] 
        { 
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

        /// <summary>
        /// Filled once from _primitiveTypes and keyed by CLR full name, so "System.Int32" looks up
        /// "int"; a missing key reads as null, and callers use that null to tell primitive names
        /// from all others. The table is static, so every instance shares it.
        /// </summary>
        private static Hashtable _primitiveCache;

        /// <summary>
        /// The runtime runs this once before the type is first used, so the cache is complete
        /// before any Convert call reads it.
        /// </summary>
        static CSharpCodeGenerator()
        {
            // Only the CLR-to-alias direction is stored here; the reverse check against aliases is
            // done by IsSpecifiedKeyword scanning the array directly.
            _primitiveCache = new Hashtable();
            // GetLength(0) is the row count, 16 here; column 0 holds the CLR name and column 1 the
            // alias.
            for (int k = 0; k < _primitiveTypes.GetLength(0); k++) 
            {
                _primitiveCache[_primitiveTypes[k, 0]] = _primitiveTypes[k, 1];
            }
        }

        /// <summary>
        /// Gets the user visible string of the "use static method" menu item.
        /// </summary>
        public override string UseStaticMethodMessage
        {
            get
            {
                // The ampersand marks the access-key letter of a menu caption, the same convention
                // used by the strings from GetModifierString.
                return "&Make method Static";
            }
        }

        /// <summary>
        /// Convert the modifier to string
        /// </summary>
        /// <param name="modifier"></param>
        /// <returns></returns>
        public string GetAccessModifierText(MemberModifiers modifier)
        {
            // Returns a single access keyword followed by a space, or an empty string when the
            // HasOptionSixteen check fails.
            StringBuilder text = new StringBuilder();
            if (HasOptionSixteen()) 
            {
                // The tests run in a fixed order, and the combined Protected|Internal test comes
                // before Internal and Protected alone. For Protected|Internal the first two tests
                // fail, the third matches, and the result is "protected internal " rather than
                // "internal ". Public takes priority over any other access bit.
                if ((modifier & MemberModifiers.Public) == MemberModifiers.Public)
                {
                    text.Append("public");
                }
                else if ((modifier & MemberModifiers.Private) == MemberModifiers.Private)
                {
                    text.Append("private");
                }
                else if ((modifier & (MemberModifiers.Protected | MemberModifiers.Internal)) == (MemberModifiers.Protected | MemberModifiers.Internal))
                {
                    text.Append("protected internal");
                }
                else if ((modifier & MemberModifiers.Internal) == MemberModifiers.Internal)
                {
                    text.Append("internal");
                }
                else if ((modifier & MemberModifiers.Protected) == MemberModifiers.Protected)
                {
                    text.Append("protected");
                }
                // The space is added even when no access bit matched, so a value without access
                // flags yields a lone space; callers such as ConvertModifiers trim it.
                text.Append(' ');
            }
            return text.ToString();
        }

        /// <summary>
        /// Converts the modifier to string.
        /// </summary>
        /// <param name="modifier">The modifier.</param>
        /// <returns></returns>
        public override string ConvertModifiers(MemberModifiers modifier)
        {
            // Produces a space-separated keyword list in C# declaration order. For
            // Public|Static|ReadOnly it gives "public static readonly"; for an empty value every
            // part is empty and the result is "".
            StringBuilder text = new StringBuilder();

            // see http://msdn.microsoft.com/en-us/library/wak0wfyt.aspx
            text.Append(GetAccessModifierText(modifier).Trim());
            // const is written only when both Const and Literal are set, and because this is an
            // if/else, a const member never also gets "static".
            if ((modifier & (MemberModifiers.Const | MemberModifiers.Literal)) == (MemberModifiers.Const | MemberModifiers.Literal))
            {
                text.Append(" const");
            }
            else if ((modifier & MemberModifiers.Static) == MemberModifiers.Static)
            {
                text.Append(" static");
            }
            // Each remaining flag is tested on its own and written in the fixed order readonly,
            // sealed, abstract, virtual, override, new, extern, unsafe, volatile, partial, async,
            // whatever order the flags were combined in.
            if ((modifier & MemberModifiers.ReadOnly) == MemberModifiers.ReadOnly)
            {
                text.Append(" readonly");
            }
            if ((modifier & MemberModifiers.Sealed) == MemberModifiers.Sealed)
            {
                text.Append(" sealed");
            }
            if ((modifier & MemberModifiers.Abstract) == MemberModifiers.Abstract)
            {
                text.Append(" abstract");
            }
            if ((modifier & MemberModifiers.Virtual) == MemberModifiers.Virtual)
            {
                text.Append(" virtual");
            }
            if ((modifier & MemberModifiers.Override) == MemberModifiers.Override)
            {
                text.Append(" override");
            }
            if ((modifier & MemberModifiers.New) == MemberModifiers.New)
            {
                text.Append(" new");
            }
            if ((modifier & MemberModifiers.Extern) == MemberModifiers.Extern)
            {
                text.Append(" extern");
            }
            if ((modifier & MemberModifiers.Unsafe) == MemberModifiers.Unsafe)
            {
                text.Append(" unsafe");
            }
            if ((modifier & MemberModifiers.Volatile) == MemberModifiers.Volatile)
            {
                text.Append(" volatile");
            }
            if ((modifier & MemberModifiers.Partial) == MemberModifiers.Partial)
            {
                text.Append(" partial");
            }
            if ((modifier & MemberModifiers.Async) == MemberModifiers.Async)
            {
                text.Append(" async");
            }
            // Every keyword after the access part starts with a space, so the final Trim removes
            // the leading space left when the access text is empty; for Static alone this turns "
            // static" into "static".
            return text.ToString().Trim();
        }

        /// <summary>
        /// Convert the using to string
        /// </summary>
        /// <param name="us">the using</param>
        /// <returns>the string</returns>
        public override string Convert(IUsing us)
        {
            // Writes one "using X;" line per plain using, then one "using Alias = X;" line per
            // alias entry; a null IUsing gives "".
            StringBuilder text = new StringBuilder();
            if (null != us)
            {
                // list normal usings
                UsingMemberCollection normalUsings = us.Usings;
                // Plain usings and alias usings are kept in separate collections, so all plain
                // lines come before any alias line whatever their order in the source.
                int count = normalUsings.Count;
                for (var i = 0; i < count; i++)
                {
                    IUsingMember normalUsing = normalUsings[i];

                    text.Append("using ");
                    text.Append(normalUsing.FullyQualifiedName);
                    // http://msdn.microsoft.com/en-us/library/aa664765.aspx - statement is invalid, but try to fix
                    if (normalUsing.FullyQualifiedName.IndexOf(';') == -1)
                    {
                        // The semicolon is added only when the name has none anywhere in it, so a
                        // name that already carries its own terminator is not given a second one.
                        text.Append(";");
                    }
                    // Likewise a newline is added only when the name doesn't already end with one,
                    // so each entry ends in exactly one line break.
                    if (!normalUsing.FullyQualifiedName.EndsWith(Environment.NewLine))
                    {
                        text.Append(Environment.NewLine);
                    }
                }

                // list alias usings
                UsingMemberListDictionary aliasUsingMembers = us.Aliases;
                // count is reused for the alias collection.
                count = aliasUsingMembers.Count;
                // The alias usings are written as "using Key = Name;", with the same semicolon and
                // newline handling as the plain usings above. Index 0 is skipped: the parsers keep
                // the enclosing namespace there under an empty alias.
                for (var i = 1; i < count; i++)
                {
                    IUsingMember aliasUsing = aliasUsingMembers[i];

                    text.Append("using ");
                    // Key is written in the alias position of "using Key = Target;" and
                    // FullyQualifiedName in the target position.
                    text.Append(aliasUsing.Key);
                    text.Append(" = ");
                    text.Append(aliasUsing.FullyQualifiedName);
                    // http://msdn.microsoft.com/en-us/library/aa664765.aspx - statement is invalid, but try to fix
                    if (aliasUsing.FullyQualifiedName.IndexOf(';') == -1)
                    {
                        // The same semicolon and newline rules as for the plain usings apply here.
                        text.Append(";");
                    }
                    if (!aliasUsing.FullyQualifiedName.EndsWith(Environment.NewLine))
                    {
                        text.Append(Environment.NewLine);
                    }
                }
            }

            return text.ToString();
        }

        /// <summary>
        /// Convert the class or interface to string
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        public override string Convert(IClassInterface c)
        {
            // Builds a type header of access text, optional sealed or abstract, the kind keyword,
            // the name and a base list, each part controlled by its own option check; a null type
            // gives "".
            StringBuilder text = new StringBuilder();

            if (null != c)
            {
                text.Append(GetAccessModifierText(c.Modifiers));

                // http://msdn.microsoft.com/en-us/library/sf0df423.aspx
                if (HasOptionFour())
                {
                    // sealed wins over abstract, so a type flagged as both gets only "sealed ".
                    if (c.IsSealed)
                    {
                        text.Append("sealed ");
                    }
                    else if (c.IsAbstract)
                    {
                        text.Append("abstract ");
                    }
                }

                // A ClassType other than Class, Struct or Interface writes no keyword but still
                // gets the trailing space.
                if (HasOptionFour())
                {
                    switch (c.ClassType)
                    {
                        case ClassType.Class:
                            text.Append("class");
                            break;
                        case ClassType.Struct:
                            text.Append("struct");
                            break;
                        case ClassType.Interface:
                            text.Append("interface");
                            break;
                    }
                    text.Append(' ');
                }

                // The HasOptionTwo check picks the fully qualified name over the short name.
                if (HasOptionTwo())
                {
                    text.Append(c.FullyQualifiedName);
                }
                else
                {
                    text.Append(c.Name);
                }

                // The base list needs a compilation unit, because Convert(IReturnType,
                // ICompilationUnit) uses it for keyword checks and name resolution; with no
                // qualifying unit no base list is written.
                if (HasOptionEight())
                {
                    if (null != c.TypeDeclarations)
                    {
                        if (c.TypeDeclarations.Count > 0)
                        {
                            // use the unit of the first declaration that belongs to a C# project
                            ICompilationUnit unit = null;
                            // The scan stops at the first declaration whose unit belongs to a C#
                            // project; declarations that are null, or lack a unit or project, or
                            // come from another language are passed over.
                            for (int declarationCount = c.TypeDeclarations.Count, j = 0; j < declarationCount; j++)
                            {
                                ITypeDeclaration declaration = c.TypeDeclarations[j];
                                if (null != declaration && null != declaration.Unit && null != declaration.Unit.Project && declaration.Unit.Project.Language == ProjectLanguage.CSharp)
                                {
                                    unit = declaration.Unit;
                                    break;
                                }
                            }
                            if (null != unit)
                            {
                                // Example: base types IComparable and IDisposable give " :
                                // IComparable, IDisposable", each rendered against the chosen unit
                                // and separated by ", ".
                                if (c.BaseTypes.Count > 0)
                                {
                                    text.Append(" : ");
                                    // use base types of all type declarations
                                    for (var i = 0; i < c.BaseTypes.Count; i++)
                                    {
                                        text.Append(Convert(c.BaseTypes[i], unit));
                                        if (i + 1 < c.BaseTypes.Count)
                                        {
                                            text.Append(", ");
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return text.ToString();
        }

        /// <summary>
        /// Converts the enum to string.
        /// </summary>
        /// <param name="en">The it.</param>
        /// <returns></returns>
        public override string Convert(IEnum en)
        {
            // An enum header follows the same steps as a class header but uses the "enum" keyword
            // and has no base list; a null enum gives "".
            StringBuilder text = new StringBuilder();
            if (null != en)
            {
                text.Append(GetAccessModifierText(en.Modifiers));

                // http://msdn.microsoft.com/en-us/library/sf0df423.aspx
                if (HasOptionFour())
                {
                    // As for classes, sealed takes precedence over abstract.
                    if (en.IsSealed)
                    {
                        text.Append("sealed ");
                    }
                    else if (en.IsAbstract)
                    {
                        text.Append("abstract ");
                    }
                }

                if (HasOptionFour())
                {
                    text.Append("enum");
                    text.Append(' ');
                }

                // The HasOptionTwo check chooses the full name over the short name, as in the
                // other headers.
                if (HasOptionTwo())
                {
                    text.Append(en.FullyQualifiedName);
                }
                else
                {
                    text.Append(en.Name);
                }
            }
            return text.ToString();
        }

        /// <summary>
        /// Converts the delegate to string.
        /// </summary>
        /// <param name="d">The d.</param>
        /// <returns></returns>
        public override string Convert(IDelegate d)
        {
            // Builds "modifiers delegate ReturnType Name(params)", with the return type and
            // parameters taken from InvokeMethod; a null delegate gives "".
            StringBuilder text = new StringBuilder();
            if (null != d)
            {
                text.Append(GetAccessModifierText(d.Modifiers));

                // http://msdn.microsoft.com/en-us/library/sf0df423.aspx
                if (HasOptionFour())
                {
                    if (d.IsSealed)
                    {
                        text.Append("sealed ");
                    }
                    else if (d.IsAbstract)
                    {
                        text.Append("abstract ");
                    }
                }

                if (HasOptionFour())
                {
                    text.Append("delegate");
                    text.Append(' ');
                }

                // The return type is rendered against the unit of the first type declaration. When
                // InvokeMethod is null, neither the return type nor any parameter is written, but
                // the parentheses still are, giving "Name()".
                if (null != d.InvokeMethod)
                {
                    text.Append(Convert(d.InvokeMethod.ReturnType, d.TypeDeclarations.FirstDeclaration.Unit));
                    text.Append(' ');
                }

                if (HasOptionTwo())
                {
                    text.Append(d.FullyQualifiedName);
                }
                else
                {
                    text.Append(d.Name);
                }

                text.Append('(');
                if (null != d.InvokeMethod)
                {
                    // Each parameter goes through Convert(IParameter), and ", " is placed between
                    // entries but not after the last one.
                    for (var i = 0; i < d.InvokeMethod.Parameters.Count; i++)
                    {
                        text.Append(Convert(d.InvokeMethod.Parameters[i]));
                        if (i + 1 < d.InvokeMethod.Parameters.Count)
                        {
                            text.Append(", ");
                        }
                    }
                }
                text.Append(')');
            }
            return text.ToString();
        }

        /// <summary>
        /// Convert the field to string
        /// </summary>
        /// <param name="field"></param>
        /// <returns></returns>
        public override string Convert(IField field)
        {
            // Builds a field declaration ending in ';', with the initializer copied from the
            // source file instead of being rebuilt from the model; a null field gives "".
            StringBuilder text = new StringBuilder();
            if (null != field)
            {
                text.Append(GetAccessModifierText(field.Modifiers));

                // http://msdn.microsoft.com/en-us/library/acdd6hb7.aspx
                if (HasOptionFour())
                {
                    // static together with literal yields "const " instead of "static "; readonly
                    // is tested separately, so it can follow either one or stand alone.
                    if (field.IsStatic && field.IsLiteral)
                    {
                        text.Append("const ");
                    }
                    else if (field.IsStatic)
                    {
                        text.Append("static ");
                    }
                    if (field.IsReadonly)
                    {
                        text.Append("readonly ");
                    }
                }

                // The type is rendered relative to the field's own unit, so keyword handling and
                // name resolution use that file's context.
                if (null != field.ReturnType)
                {
                    text.Append(Convert(field.ReturnType, field.Unit));
                    text.Append(' ');
                }
                if (HasOptionTwo())
                {
                    text.Append(field.FullyQualifiedName);
                }
                else
                {
                    text.Append(field.Name);
                }
                if (null != field.InitExpression)
                {
                    text.Append(" = ");
                    // The initializer is the raw text of the expression's region in the project
                    // file, so it keeps its original spelling and formatting.
                    string init = FileUtilityService.GetProjectFileRegionContent(field.ProjectFile, field.InitExpression.Region);
                    // A single trailing comma is removed, e.g. region text "5," becomes "5", so
                    // the ';' appended below follows the value directly.
                    if (init.EndsWith(","))
                    {
                        init = init.Substring(0, init.Length - 1);
                    }
                    text.Append(init);
                }

                text.Append(';');
            }
            return text.ToString();
        }

        /// <summary>
        /// Convert the constant to string
        /// </summary>
        /// <param name="constant"></param>
        /// <returns></returns>
        public override string Convert(IConstant constant)
        {
            // Passing a null literal means no initializer and no terminating ';' are written.
            return Convert(constant, null);
        }

        /// <summary>
        /// Convert the constant to string
        /// </summary>
        /// <param name="constant"></param>
        /// <param name="literal"></param>
        /// <returns></returns>
        public override string Convert(IConstant constant, ILiteral literal)
        {
            // Follows the same steps as Convert(IField) up to the name, but the value comes from
            // the literal argument instead of source text; a null constant gives "".
            StringBuilder text = new StringBuilder();
            if (null != constant)
            {
                text.Append(GetAccessModifierText(constant.Modifiers));

                // http://msdn.microsoft.com/en-us/library/acdd6hb7.aspx
                if (HasOptionFour())
                {
                    // The const, static and readonly rules here match those for fields.
                    if (constant.IsStatic && constant.IsLiteral)
                    {
                        text.Append("const ");
                    }
                    else if (constant.IsStatic)
                    {
                        text.Append("static ");
                    }
                    if (constant.IsReadonly)
                    {
                        text.Append("readonly ");
                    }
                }

                if (null != constant.ReturnType)
                {
                    text.Append(Convert(constant.ReturnType, constant.Unit));
                    text.Append(' ');
                }
                if (HasOptionTwo())
                {
                    text.Append(constant.FullyQualifiedName);
                }
                else
                {
                    text.Append(constant.Name);
                }

                // " = value;" is added only when a literal is given; without one the text stops at
                // the name with no ';', unlike the field form.
                if (null != literal)
                {
                    text.Append(" = ");
                    text.Append(literal.Value);
                    text.Append(';');
                }
            }
            return text.ToString();
        }

        /// <summary>
        /// Builds "const Type name = init;" for a constant declared inside a member, which is
        /// reached through constant.Parent; a null constant gives "".
        /// </summary>
        public override string Convert(ILocalConstant constant)
        {
            StringBuilder text = new StringBuilder();
            if (null != constant)
            {
                // Locals have no access text or other modifiers, so only "const " precedes the
                // type.
                text.Append("const ");
                if (null != constant.ReturnType)
                {
                    // This reads Parent.Unit, so Parent must be set whenever ReturnType is; the
                    // null checks on Parent further down apply only to the name.
                    text.Append(Convert(constant.ReturnType, constant.Parent.Unit));
                    text.Append(' ');
                }

                string name = constant.Name;
                if (null != constant.Parent)
                {
                    if (null != constant.Parent.Unit)
                    {
                        // A name that the parent's unit reports as a keyword is passed through
                        // AttributeFormat; any other name is written as it is.
                        if (constant.Parent.Unit.IsKeyword(name))
                        {
                            name = string.Format(CultureInfo.InvariantCulture, AttributeFormat, name);
                        }
                    }
                }
                text.Append(name);
                if (null != constant.InitExpression)
                {
                    text.Append(" = ");
                    string content = string.Empty;
                    // The whole text of the parent's project file is loaded, and the initializer
                    // is cut out of it by offsets.
                    FileUtilityService.GetProjectItemContent(constant.Parent.ProjectFile, out content);
                    // The slice starts at the expression's start offset but ends at the end offset
                    // of the whole constant's region. Example: expression start 40 and constant
                    // end 45 give Substring(40, 5), the characters from 40 to 44.
                    string init = content.Substring(constant.InitExpression.Region.StartOffset, constant.Region.EndOffset - constant.InitExpression.Region.StartOffset);
                    // A single trailing comma in that slice is dropped before the ';' is added.
                    if (init.EndsWith(","))
                    {
                        init = init.Substring(0, init.Length - 1);
                    }
                    text.Append(init);
                }
                text.Append(';');
            }
            return text.ToString();
        }

        /// <summary>
        /// Converts the var.
        /// </summary>
        /// <param name="var">The var.</param>
        /// <returns></returns>
        public override string Convert(IVariable var)
        {
            // Builds a local variable declaration "Type name = init;" or "var name = init;"; a
            // null variable gives "".
            var text = new StringBuilder();
            if (null != var)
            {
                // A type counts as known only when it exists and has a full name; otherwise "var "
                // is written, so a variable of unknown type still gets a declaration keyword.
                if (null != var.ReturnType && null != var.ReturnType.FullyQualifiedName)
                {
                    // This reads Parent.Unit, so Parent must be set whenever a known type is
                    // present.
                    text.Append(Convert(var.ReturnType, var.Parent.Unit));
                    text.Append(' ');
                }
                else
                {
                    text.Append("var ");
                }
                string name = var.Name;
                if (null != var.Parent)
                {
                    if (null != var.Parent.Unit)
                    {
                        // A name that is a keyword is passed through AttributeFormat, as for local
                        // constants.
                        if (var.Parent.Unit.IsKeyword(name))
                        {
                            name = string.Format(CultureInfo.InvariantCulture, AttributeFormat, name);
                        }
                    }
                }
                text.Append(name);
                if (null != var.InitExpression)
                {
                    text.Append(" = ");
                    string content = string.Empty;
                    FileUtilityService.GetProjectItemContent(var.Parent.ProjectFile, out content);
                    // As for local constants, the slice runs from the initializer's start to the
                    // end of the whole variable region, and one trailing comma is then removed.
                    string init = content.Substring(var.InitExpression.Region.StartOffset, var.Region.EndOffset - var.InitExpression.Region.StartOffset);
                    if (init.EndsWith(","))
                    {
                        init = init.Substring(0, init.Length - 1);
                    }
                    text.Append(init);
                }
                text.Append(';');
            }
            return text.ToString();
        }

        /// <summary>
        /// Converts the enum member to string.
        /// </summary>
        /// <param name="em">The em.</param>
        /// <returns></returns>
        public override string Convert(IEnumMember em)
        {
            // Only the member name is produced; no value or separator is written.
            var text = new StringBuilder();
            if (null != em)
            {
                text.Append(em.Name);
            }
            return text.ToString();
        }

        /// <summary>
        /// Converts the property to string.
        /// </summary>
        /// <param name="property">The property.</param>
        /// <returns></returns>
        public override string Convert(IProperty property)
        {
            // Uses the property's own modifiers; ConvertToProperty passes its modifiers to the
            // same private overload instead.
            return property == null ? string.Empty : Convert(property, property.Modifiers);
        }

        /// <summary>
        /// Convert the event to string
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        public override string Convert(IEvent e)
        {
            // The private event overload never reads its parameter argument, so passing null
            // changes nothing in the result.
            return Convert(e, null);
        }

        /// <summary>
        /// Convert the indexer to string
        /// </summary>
        /// <param name="indx"></param>
        /// <returns></returns>
        public override string Convert(IIndexer indx)
        {
            // NOTE: Indexers really should not reuse the parameters they implement, but for simplicity...
            return indx == null ? string.Empty : Convert(indx, indx.Parameters);
        }

        /// <summary>
        /// Converts the method to string.
        /// </summary>
        /// <param name="m">The m.</param>
        /// <returns></returns>
        public override string Convert(IMethod m)
        {
            // Uses the method's own parameter collection; the two-argument overload lets a caller
            // supply a different one.
            return m == null ? string.Empty : Convert(m, m.Parameters);
        }

        /// <summary>
        /// Converts the return type to string.
        /// </summary>
        /// <param name="returnType">Type of the return.</param>
        /// <param name="unit"></param>
        /// <returns></returns>
        public override string Convert(IReturnType returnType, ICompilationUnit unit)
        {
            // Renders a type reference in this order: enclosing type, the name (built from
            // identifier parts or from the full name), generic arguments, pointer stars, array
            // brackets and a nullable '?'. A null type returns "", so callers can append the
            // result without checking.
            if (null == returnType)
            {
                return string.Empty;
            }

            var text = new StringBuilder();

            // Nested types recurse through ParentReturnType, so Outer.Inner renders "Outer" first
            // and then joins with a dot; no dot is added if the parent produced no text.
            if (null != returnType.ParentReturnType)
            {
                text.Append(Convert(returnType.ParentReturnType, unit));
                if (text.Length > 0)
                {
                    text.Append(".");
                }
            }

            // When the type has declaration identifiers, each part is rendered and the parts are
            // joined by dots; otherwise the branches below work from the full name.
            var ids = returnType.DeclarationIdentifiers;

            int count = ids.Count;
            if (count > 0)
            {
                for (var i = 0; i < count; i++)
                {
                    string s = ids[i].Name;
                    // Parts with a null or empty name are skipped entirely, with no text and no
                    // dot.
                    if (null != s)
                    {
                        // this is happening for generic parameters
                        if (s.Length != 0)
                        {
                            // A part that is a CLR primitive name, such as "System.String", is
                            // replaced by its alias "string" and skips the keyword, resolution and
                            // backtick steps.
                            if (_primitiveCache[s] != null)
                            {
                                text.Append((string)_primitiveCache[s]);
                            }
                            else
                            {
                                // Keyword names are passed through AttributeFormat, except the
                                // primitive aliases (checked by IsSpecifiedKeyword) and "global",
                                // which are left as they are.
                                if  (unit != null && unit.IsKeyword(s) && !IsSpecifiedKeyword(s))
                                {
                                    if (s != "global") 
                                    {
                                        s = string.Format(CultureInfo.InvariantCulture, AttributeFormat, s);
                                    }
                                }

                                // Under the HasOptionSixtyFour check, a name with a dot after its
                                // first character is looked up through the parser service; if it
                                // resolves, the type's ShortName replaces it, and if it doesn't,
                                // the dotted name is kept.
                                if (HasOptionSixtyFour())
                                {
                                    if (s.IndexOf('.') > 0)
                                    {
                                        IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
                                        if (null != unit)
                                        {
                                            // Resolution needs the first entry of the unit's
                                            // TypesTable as context together with the project
                                            // file; an empty table or a missing file skips the
                                            // lookup.
                                            if (null != unit.TypesTable && unit.TypesTable.Count > 0 && null != unit.ProjectFile)
                                            {
                                                IType resolvedType = parserService.ResolveTypeByName(unit.TypesTable[0], unit.ProjectFile, s);
                                                if (null != resolvedType)
                                                {
                                                    s = resolvedType.ShortName;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            IType resolvedType = parserService.ResolveTypeByName(null != unit && null != unit.Project ? unit.Project.Name : null, s);
                                            if (null != resolvedType)
                                            {
                                                s = resolvedType.ShortName;
                                            }
                                        }
                                    }
                                }

                                // Everything from the first backtick onwards is cut, turning a CLR
                                // arity name such as "List`1" into "List"; the type arguments are
                                // added later from GenericArguments.
                                int index = s.IndexOf('`');
                                if (index >= 0)
                                {
                                    s = s.Substring(0, index);
                                }
                                text.Append(s);
                            }
                            if (null != s)
                            {
                                // A dot follows each non-empty part except the last one; parts
                                // "System", "Text" and "StringBuilder" give
                                // "System.Text.StringBuilder".
                                if (s.Length > 0 && i < count - 1) 
                                {
                                    text.Append(".");
                                }
                            }
                        }
                    }
                }
            }
            // if intrinsic type (e.g., string, int), use its alias
            else if (_primitiveCache[returnType.FullyQualifiedName] != null)
            {
                // Without identifiers, a primitive full name maps straight to its alias, e.g.
                // "System.Int32" becomes "int".
                text.Append((string)_primitiveCache[returnType.FullyQualifiedName]);
            }
            else 
            {
                // Otherwise the HasOptionTwo check chooses the full or the short name, which then
                // goes through the same keyword, resolution and backtick steps as an identifier
                // part.
                string returnTypeName = HasOptionTwo() ? returnType.FullyQualifiedName : returnType.Name;
                if (null != unit && unit.IsKeyword(returnTypeName) && !IsSpecifiedKeyword(returnTypeName))
                {
                    returnTypeName = string.Format(CultureInfo.InvariantCulture, AttributeFormat, returnTypeName);
                }

                if (HasOptionSixtyFour())
                {
                    if (returnTypeName.IndexOf('.') > 0)
                    {
                        IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
                        if (null != unit)
                        {
                            if (null != unit.TypesTable && unit.TypesTable.Count > 0 && null != unit.ProjectFile)
                            {
                                IType resolvedType = parserService.ResolveTypeByName(unit.TypesTable[0], unit.ProjectFile, returnTypeName);
                                if (null != resolvedType)
                                {
                                    returnTypeName = resolvedType.ShortName;
                                }
                            }
                        }
                        else
                        {
                            IType resolvedType = parserService.ResolveTypeByName(null != unit && null != unit.Project ? unit.Project.Name : null, returnTypeName);
                            if (null != resolvedType)
                            {
                                returnTypeName = resolvedType.ShortName;
                            }
                        }
                    }
                }

                int index = returnTypeName.IndexOf('`');
                if (index >= 0) 
                {
                    returnTypeName = returnTypeName.Substring(0, index);
                }
                text.Append(returnTypeName);
            }

            // include any generic parameters
            ReturnTypeCollection typeArguments = returnType.GenericArguments;
            // Generic arguments recurse with the same unit and are joined with ", " inside angle
            // brackets, so "List`1" with argument System.String becomes "List<string>".
            if (null != typeArguments && typeArguments.Count > 0) 
            {
                text.Append("<");
                for (int count2 = typeArguments.Count, i2 = 0; i2 < count2; i2++)
                {
                    if (i2 > 0) 
                    {
                        text.Append(", ");
                    }
                    text.Append(Convert(typeArguments[i2], unit));
                }
                text.Append(">");
            }

            // The suffixes come in a fixed order: pointer stars first, then array ranks, then '?'.
            for (var i = 0; i < returnType.PointerNestingLevel; i++)
            {
                text.Append('*');
            }
            for (var i = 0; i < returnType.ArrayCount; i++)
            {
                text.Append('[');
                // Each rank writes one comma fewer than its dimension count. ArrayCount 2 with
                // dimensions {1, 3} gives "[][,,]": the first rank adds no comma and the second
                // adds two.
                for (var j = 1; j < returnType.GetArrayDimensions()[i]; j++)
                {
                    text.Append(',');
                }
                text.Append(']');
            }

            // http://msdn.microsoft.com/en-us/library/2cf62fcy.aspx
            if (returnType.IsNullable)
            {
                // The nullable mark goes after any array brackets, so a nullable int renders as
                // "int?".
                text.Append('?');
            }

            return text.ToString();
        }

        /// <summary>
        /// Converts the parameter to string.
        /// </summary>
        /// <param name="param">The param.</param>
        /// <returns></returns>
        public override string Convert(IParameter param)
        {
            // Builds "prefix Type name" for one parameter. The ref, out and params prefixes are
            // tested as an if/else chain, so ref takes precedence and at most one of them is
            // written; a null parameter gives "".
            var text = new StringBuilder();
            if (null != param)
            {
                if (param.IsRef)
                {
                    text.Append("ref ");
                }
                else if (param.IsOut)
                {
                    text.Append("out ");
                }
                else if (param.IsParams)
                {
                    text.Append("params ");
                }

                // The type is rendered against the parent member's unit when there is a parent,
                // and without a unit otherwise, which turns off keyword checks and resolution for
                // that type.
                text.Append(Convert(param.ReturnType, null != param.Parent ? param.Parent.Unit : null));

                // The name is written only under the HasOptionOne check, so the same parameter
                // gives "ref int count" or just "ref int".
                if (HasOptionOne())
                {
                    text.Append(' ');
                    string name = param.Name;
                    if (null != param.Parent)
                    {
                        if (null != param.Parent.Unit)
                        {
                            // A parameter name that is a keyword is passed through
                            // AttributeFormat.
                            if (param.Parent.Unit.IsKeyword(name))
                            {
                                name = string.Format(CultureInfo.InvariantCulture, AttributeFormat, name);
                            }
                        }
                    }
                    text.Append(name);
                }
            }
            return text.ToString();
        }

        /// <summary>
        /// Converts the parameter collection to string.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <returns></returns>
        public override string Convert(ParameterCollection parameters)
        {
            // Joins the converted parameters with ", "; a null or empty collection gives "".
            var text = new StringBuilder();

            if (null != parameters)
            {
                for (int count = parameters.Count, i = 0; i < count; i++)
                {
                    text.Append(Convert(parameters[i]));
                    if (i + 1 < parameters.Count)
                    {
                        text.Append(", ");
                    }
                }
            }
            return text.ToString();
        }

        /// <summary>
        /// Convert the method to string
        /// </summary>
        /// <param name="m"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public override string Convert(IMethod m, ParameterCollection parameters)
        {
            // Forwards the method's own modifiers; ConvertToMethod with modifiers calls the same
            // private overload with caller-supplied ones.
            return m == null ? string.Empty : Convert(m, m.Modifiers, parameters);
        }

        /// <summary>
        /// Convert the indexer to string
        /// </summary>
        /// <param name="indx"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public override string Convert(IIndexer indx, ParameterCollection parameters)
        {
            // Forwards the indexer's own modifiers together with the supplied parameters.
            return indx == null ? string.Empty : Convert(indx, indx.Modifiers, parameters);
        }

        /// <summary>
        /// Convert the event to string
        /// </summary>
        /// <param name="e"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public override string Convert(IEvent e, ParameterCollection parameters)
        {
            // Forwards the event's own modifiers; the parameters are passed along but not read.
            return e == null ? string.Empty : Convert(e, e.Modifiers, parameters);
        }

        /// <summary>
        /// Convert the local variable to string as a parameter
        /// </summary>
        /// <param name="var"></param>
        /// <param name="isOptional"></param>
        /// <param name="defaultValue"></param>
        /// <param name="newName"></param>
        /// <returns></returns>
        public override string ConvertToParameter(ILocalVariable var, bool isOptional, string defaultValue, string newName)
        {
            // Turns a local variable into parameter text "Type name"; newName replaces the
            // variable's name when it is not null. A null variable gives "".
            var text = new StringBuilder();
            if (null != var)
            {
                // The type is rendered against the variable's parent unit, so Parent must be set.
                text.Append(Convert(var.ReturnType, var.Parent.Unit));
                text.Append(' ');
                if (null != newName)
                {
                    text.Append(newName);
                }
                else
                {
                    text.Append(var.Name);
                }
            }
            return text.ToString();
        }

        /// <summary>
        /// Convert the field to property string
        /// </summary>
        /// <param name="newFieldName"></param>
        /// <param name="field"></param>
        /// <param name="property"></param>
        /// <param name="indentText"></param>
        /// <returns></returns>
        public override string ConvertFieldToProperty(string newFieldName, IField field, IProperty property, string indentText)
        {
            // Generates a full property that wraps the field named newFieldName: a getter
            // returning it and, when property.CanSet, a setter that assigns value to it. A null
            // property gives "".
            var text = new StringBuilder();
            if (null != property)
            {
                // http://msdn.microsoft.com/en-us/library/65zfake3.aspx
                text.Append(indentText);
                // Access text, then decorations such as "static " under the HasOptionFour check.
                text.Append(GetAccessModifierText(property.Modifiers));
                if (HasOptionFour())
                {
                    text.Append(ConvertDecoration(property));
                }
                // A single separating space is added only when the prefix doesn't already end with
                // one; both GetAccessModifierText and ConvertDecoration already end their text
                // with a space.
                if (text.Length > 0)
                {
                    if (text[text.Length - 1] != ' ')
                    {
                        text.Append(' ');
                    }
                }

                if (null != property.ReturnType)
                {
                    text.Append(Convert(property.ReturnType, property.Unit));
                    text.Append(' ');
                }

                text.Append(property.Name);

                // indentText is repeated to nest the code: once for the declaration and outer
                // braces, twice for accessor lines, and three times for the statements inside
                // them.
                text.Append(Environment.NewLine);
                text.Append(indentText);
                text.Append("{");
                text.Append(Environment.NewLine);

                text.Append(indentText);
                text.Append(indentText);
                text.Append("get {");
                text.Append(Environment.NewLine);
                text.Append(indentText);
                text.Append(indentText);
                text.Append(indentText);
                text.Append("return ");
                if (null != newFieldName)
                {
                    text.Append(newFieldName);
                }
                text.Append(';');
                text.Append(Environment.NewLine);
                text.Append(indentText);
                text.Append(indentText);
                text.Append('}');
                text.Append(Environment.NewLine);

                // Example with an indent of four spaces, a public int property Count, field
                // "_count" and CanSet: "public int Count" and "{" at 4, "get {" at 8, "return
                // _count;" at 12, "}" at 8, then the same shape for set with "_count = value;",
                // and a final "}" at 4 with no trailing newline.
                if (property.CanSet)
                {
                    text.Append(indentText);
                    text.Append(indentText);
                    text.Append("set {");
                    text.Append(Environment.NewLine);
                    text.Append(indentText);
                    text.Append(indentText);
                    text.Append(indentText);

                    if (null != newFieldName)
                    {
                        text.Append(newFieldName);
                    }

                    text.Append(" = value;");

                    text.Append(Environment.NewLine);
                    text.Append(indentText);
                    text.Append(indentText);
                    text.Append('}');
                    text.Append(Environment.NewLine);
                }

                text.Append(indentText);
                text.Append('}');
            }
            return text.ToString();
        }

        /// <summary>
        /// Convert the method to property string
        /// </summary>
        /// <param name="method"></param>
        /// <param name="property"></param>
        /// <param name="indentText"></param>
        /// <returns></returns>
        public override string ConvertMethodToProperty(IMethod method, IProperty property, string indentText)
        {
            // Builds a property skeleton from a method. Outside interface content the result is a
            // composite format template: braces are doubled, and the accessor bodies are the
            // placeholders {0} and {1}, which string.Format later fills in and collapses to single
            // braces.
            var text = new StringBuilder();
            if (null != property)
            {
                text.Append(indentText);
                // Interface content gets no access text or decorations, only indentation before
                // the type.
                if (!method.InterfaceContent)
                {
                    // http://msdn.microsoft.com/en-us/library/65zfake3.aspx
                    text.Append(GetAccessModifierText(property.Modifiers));
                    if (HasOptionFour())
                    {
                        text.Append(ConvertDecoration(property));
                    }
                    if (text.Length > 0)
                    {
                        if (text[text.Length - 1] != ' ')
                        {
                            text.Append(' ');
                        }
                    }
                }

                if (null != property.ReturnType)
                {
                    // With a getter the type is the property's type. For a set-only property it is
                    // the type of the method's first parameter, falling back to the property type
                    // when there are no parameters.
                    if (property.CanGet)
                    {
                        text.Append(Convert(property.ReturnType, property.Unit));
                    }
                    else if (property.CanSet)
                    {
                        if (null != method && method.Parameters.Count > 0) 
                        {
                            text.Append(Convert(method.Parameters[0].ReturnType, method.Unit));
                        }
                        else 
                        {
                            text.Append(Convert(property.ReturnType, property.Unit));
                        }
                    }
                    text.Append(' ');
                }

                text.Append(property.Name);

                text.Append(Environment.NewLine);
                text.Append(indentText);
                if (!method.InterfaceContent)
                {
                    // "{{" is an escaped brace for the later format call; for interface content
                    // the brace is literal because no formatting follows.
                    text.Append("{{");
                }
                else
                {
                    text.Append("{");
                }
                text.Append(Environment.NewLine);

                if (property.CanGet)
                {
                    text.Append(indentText);
                    if (!method.InterfaceContent)
                    {
                        // The accessor keyword gets one indent and its body two, unlike
                        // ConvertFieldToProperty, which uses two and three.
                        text.Append("get {{");
                        text.Append(Environment.NewLine);
                        text.Append(indentText);
                        text.Append(indentText);
                        text.Append("{0}");
                        text.Append(Environment.NewLine);
                        text.Append(indentText);
                        text.Append("}}");
                    }
                    else
                    {
                        // For interface content, accessors are bare declarations "get;" with no
                        // body slot.
                        text.Append("get;");
                    }
                    text.Append(Environment.NewLine);
                }

                if (property.CanSet)
                {
                    text.Append(indentText);
                    if (!method.InterfaceContent)
                    {
                        text.Append("set {{");
                        text.Append(Environment.NewLine);
                        text.Append(indentText);
                        text.Append(indentText);

                        // The setter takes slot {1} only when the getter already holds {0}; a
                        // set-only property uses {0}, so the template's placeholders start at zero
                        // in each case.
                        if (property.CanGet)
                        {
                            text.Append("{1}");
                        }
                        else
                        {
                            text.Append("{0}");
                        }

                        text.Append(Environment.NewLine);
                        text.Append(indentText);
                        text.Append("}}");
                    }
                    else
                    {
                        text.Append("set;");
                    }
                    text.Append(Environment.NewLine);
                }

                text.Append(indentText);
                // The closing brace is doubled or single to match the opening brace written above.
                if (!method.InterfaceContent)
                {
                    text.Append("}}");
                }
                else
                {
                    text.Append("}");
                }
            }
            return text.ToString();
        }

        /// <summary>
        /// Get the values of a comment for C#.
        /// </summary>
        /// <returns>The value of a comment for the language.</returns>
        public override string ConvertToComment()
        {
            // Callers that prefix generated lines with a comment marker get the C# line-comment
            // token.
            return "//";
        }

        /// <summary>
        /// Gets the values of the Return keyword
        /// </summary>
        /// <returns>The value of a return for the language.</returns>
        public override string ConvertToReturn()
        {
            return "return";
        }

        /// <summary>
        /// Convert the type parameters to string
        /// </summary>
        /// <param name="typeParameters"></param>
        /// <returns></returns>
        public override string Convert(ClassBaseCollection typeParameters)
        {
            // Renders a type parameter list such as "<TKey, TValue>" from each entry's
            // DisplayName; a null or empty collection gives "", so callers can append the result
            // without checking.
            StringBuilder text = new StringBuilder();

            if (null != typeParameters)
            {
                if (typeParameters.Count > 0)
                {
                    text.Append("<");
                    for (int count = typeParameters.Count, i = 0; i < count; i++)
                    {
                        text.Append(typeParameters[i].DisplayName);
                        if (i < count - 1)
                        {
                            text.Append(", ");
                        }
                    }
                    text.Append(">");
                }
            }
            return text.ToString();
        }

        /// <summary>
        /// Convert the member to interface 
        /// </summary>
        /// <param name="namespaceDeclaration"></param>
        /// <param name="usings"></param>
        /// <param name="members"></param>
        /// <param name="interfaceName"></param>
        /// <param name="typeParameters"></param>
        /// <returns></returns>
        public override string ConvertToInterface(INamespaceDeclaration namespaceDeclaration, UsingMemberListDictionary usings, MemberCollection members, string interfaceName, ClassBaseCollection typeParameters)
        {
            // Builds a whole interface source: using lines, an optional namespace block, a "public
            // interface Name<T>" header, the member signatures and closing braces.
            var text = new StringBuilder();
            int usingCount = 0;

            if (null != usings)
            {
                usingCount = usings.Count;
                // Every entry is written as "using X;" from index 0 on, with the ';' and newline
                // added unconditionally and no alias form.
                for (int i = 0; i < usingCount; i++)
                {
                    IUsingMember member = usings[i];
                    text.Append("using ");
                    text.Append(member.FullyQualifiedName);
                    text.Append(";");
                    text.Append(Environment.NewLine);
                }
            }
            // A blank line separates the usings from the namespace or interface only when at least
            // one using was written.
            if (usingCount > 0)
            {
                text.Append(Environment.NewLine);
            }

            IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
            if (null != namespaceDeclaration)
            {
                // The namespace block opens only when the declaration is not the parser service's
                // global namespace; the same test at the end decides whether the closing brace is
                // written, so the braces stay balanced.
                if (!string.Equals(namespaceDeclaration.FullyQualifiedName, parserService.GlobalNamespace))
                {
                    text.Append("namespace ");
                    text.Append(namespaceDeclaration.FullyQualifiedName);
                    text.Append(Environment.NewLine);
                    text.Append("{");
                    text.Append(Environment.NewLine);
                }
            }

            // Passing Public means the header gets "public " only when GetAccessModifierText's
            // option check allows access text.
            text.Append(GetAccessModifierText(MemberModifiers.Public));
            text.Append("interface");
            text.Append(' ');
            text.Append(interfaceName);

            // The type parameter list goes straight after the interface name, e.g.
            // "IRepository<T>".
            text.Append(Convert(typeParameters));
            text.Append(Environment.NewLine);
            text.Append("{");
            text.Append(Environment.NewLine);
            // UseForInterfaceDeclaration is added to the shared Conversions flags before any
            // member is converted, and the flag is toggled off with XOR once the members are done.
            Conversions |= Conversions.UseForInterfaceDeclaration;
            if (null != members)
            {
                int memberCount = members.Count;
                int i = 0;
                // Members are emitted by kind rather than in source order: all properties first,
                // then all methods, then all events; other member kinds are left out.
                for (i = 0; i < memberCount; i++)
                {
                    IProperty p = members[i] as IProperty;
                    if (null != p)
                    {
                        text.Append(Convert(p));
                        // The newline test uses the index in the whole member list, so a property
                        // followed only by methods or events still gets its newline.
                        if (i + 1 < memberCount)
                        {
                            text.Append(Environment.NewLine);
                        }
                    }
                }

                for (i = 0; i < memberCount; i++)
                {
                    IMethod m = members[i] as IMethod;
                    if (null != m)
                    {
                        text.Append(Convert(m));
                    }
                }

                // isMethod records that an event has been written, so only the first event is
                // preceded by a separating newline.
                bool isMethod = false;
                for (i = 0; i < memberCount; i++)
                {
                    IEvent ev = members[i] as IEvent;
                    if (null != ev)
                    {
                        if (!isMethod)
                        {
                            text.Append(Environment.NewLine);
                        }
                        text.Append(Convert(ev));
                        isMethod = true;
                    }
                }
            }
            Conversions ^= Conversions.UseForInterfaceDeclaration;
            text.Append("}");
            text.Append(Environment.NewLine);

            if (null != namespaceDeclaration)
            {
                // This closes the namespace block opened earlier, under the same global-namespace
                // test.
                if (!string.Equals(namespaceDeclaration.FullyQualifiedName, parserService.GlobalNamespace))
                {
                    text.Append("}");
                    text.Append(Environment.NewLine);
                }
            }

            return text.ToString();
        }

        /// <summary>
        /// Converts the type implements.
        /// </summary>
        /// <param name="currentTypeDeclaration">The type declaration.</param>
        /// <param name="currentType">Current type.</param>
        /// <param name="fullClassBaseName">Full name of the class base.</param>
        /// <param name="typeParameters">The type parameters.</param>
        /// <returns></returns>
        public override string ConvertTypeImplements(ITypeDeclaration currentTypeDeclaration, IClassInterface currentType, string fullClassBaseName, ClassBaseCollection typeParameters)
        {
            // Returns text to append to an existing type header: " : Base" when the declaration
            // lists no base identifiers yet, otherwise ", Base", followed by any type parameters.
            // Example: no bases, "IComparable" and parameter T give " : IComparable<T>".
            var text = new StringBuilder();

            if (null != currentTypeDeclaration)
            {
                if (currentTypeDeclaration.BaseIdentifiers.Count == 0) 
                {
                    text.Append(" : ");
                }
                else 
                {
                    text.Append(", ");
                }
                text.Append(fullClassBaseName);
                if (null != typeParameters) 
                {
                    text.Append(Convert(typeParameters));
                }
            }

            return text.ToString();
        }

        /// <summary>
        /// Converts the method implements.
        /// </summary>
        /// <param name="member">The member.</param>
        /// <param name="fullClassBaseName">Full name of the class base.</param>
        /// <returns></returns>
        public override string ConvertMethodImplements(IMember member, string fullClassBaseName)
        {
            // Always empty, because a C# method declaration carries no clause naming the member it
            // implements.
            return string.Empty;
        }

        /// <summary>
        /// Convert the method to string
        /// </summary>
        /// <param name="method"></param>
        /// <param name="methodBody"></param>
        /// <param name="indentText"></param>
        /// <returns></returns>
        public override string ConvertToMethod(IMethod method, string methodBody, string indentText)
        {
            // An interface method is written as its signature only, while
            // UseForInterfaceDeclaration is set; other methods get a body block, or ';' when they
            // are abstract. A null method gives "".
            var text = new StringBuilder();
            if (null != method)
            {
                if (null != method && method.Parent is IInterface)
                {
                    // The previous flags are saved and restored, so the interface flag does not
                    // carry over into later conversions.
                    Conversions conversions = Conversions;
                    Conversions |= Conversions.UseForInterfaceDeclaration;
                    text.Append(indentText);
                    text.Append(Convert(method));
                    Conversions = conversions;
                }
                else
                {
                    text.Append(indentText);
                    text.Append(Convert(method));
                    if (!method.IsAbstract)
                    {
                        text.Append(Environment.NewLine);
                        text.Append(indentText);
                        text.Append("{");
                        text.Append(Environment.NewLine);
                        text.Append(indentText);
                        text.Append(indentText);
                        // methodBody is appended as given after two indents; the trimmed copy
                        // below only decides whether a newline is needed, and one is added for
                        // bodies longer than one character that don't already end with a newline.
                        text.Append(methodBody);
                        if (null != methodBody)
                        {
                            if (methodBody.Length > 1)
                            {
                                methodBody = methodBody.TrimStart(' ', '\t');
                                if (!methodBody.EndsWith(Environment.NewLine))
                                {
                                    text.Append(Environment.NewLine);
                                }
                            }
                        }
                        text.Append(indentText);
                        text.Append("}");
                    }
                    else
                    {
                        // Abstract methods end their signature with ';' and get no block.
                        text.Append(";");
                    }
                }
            }

            return text.ToString();
        }

        /// <summary>
        /// Convert the method to string
        /// </summary>
        /// <param name="method"></param>
        /// <param name="modifiers"></param>
        /// <param name="methodBody"></param>
        /// <param name="indentText"></param>
        /// <param name="fullClassBaseNameImplementation"></param>
        /// <returns></returns>
        public override string ConvertToMethod(IMethod method, MemberModifiers modifiers, string methodBody, string indentText, string fullClassBaseNameImplementation)
        {
            // Uses the supplied modifiers instead of the method's own, and their Abstract bit
            // decides between a body block and ';'.
            var text = new StringBuilder();
            if (null != method)
            {
                text.Append(indentText);
                text.Append(Convert(method, modifiers, method.Parameters));
                if ((modifiers & MemberModifiers.Abstract) != MemberModifiers.Abstract)
                {
                    text.Append(Environment.NewLine);
                    text.Append(indentText);
                    text.Append("{");
                    text.Append(Environment.NewLine);
                    // A null or empty body gives an empty block: "{", a newline, then the indented
                    // "}".
                    if (null != methodBody)
                    {
                        if (methodBody.Length > 0)
                        {
                            text.Append(indentText);
                            text.Append(indentText);
                            text.Append(methodBody);
                            text.Append(Environment.NewLine);
                        }
                    }
                    text.Append(indentText);
                    text.Append("}");
                }
                else
                {
                    text.Append(';');
                }
            }
            return text.ToString();
        }

        /// <summary>
        /// Convert the event to string
        /// </summary>
        /// <param name="ev"></param>
        /// <param name="modifiers"></param>
        /// <param name="fullClassBaseNameImplementation"></param>
        /// <returns></returns>
        public override string ConvertToEvent(IEvent ev, MemberModifiers modifiers, string fullClassBaseNameImplementation)
        {
            // An event declaration with the supplied modifiers, closed with ';'; a null event
            // gives "".
            StringBuilder _adder = new StringBuilder();
            if (null != ev)
            {
                _adder.Append(Convert(ev, modifiers, ev.Parameters));
                _adder.Append(';');
            }
            return _adder.ToString();
        }

        /// <summary>
        /// Convert the property to string
        /// </summary>
        /// <param name="property"></param>
        /// <param name="modifiers"></param>
        /// <param name="getBody"></param>
        /// <param name="setBody"></param>
        /// <param name="indentText"></param>
        /// <param name="fullClassBaseNameImplementation"></param>
        /// <returns></returns>
        public override string ConvertToProperty(IProperty property, MemberModifiers modifiers, string getBody, string setBody, string indentText, string fullClassBaseNameImplementation)
        {
            // Builds a property with the supplied modifiers and a braced block holding get and set
            // sub-blocks, which depend on CanGet and CanSet; a null property gives "".
            var text = new StringBuilder();
            if (null != property)
            {
                text.Append(indentText);
                text.Append(Convert(property, modifiers));
                text.Append(Environment.NewLine);
                text.Append(indentText);
                text.Append("{");
                text.Append(Environment.NewLine);
                if (property.CanGet)
                {
                    // "get", "set" and their opening braces start at column zero, their closing
                    // braces get one indent and the bodies two; the outer closing brace has no
                    // indent, and the result ends with a newline.
                    text.Append("get");
                    text.Append(Environment.NewLine);
                    text.Append("{");
                    text.Append(Environment.NewLine);
                    if (null != getBody)
                    {
                        // Empty or null accessor bodies leave an empty pair of braces.
                        if (getBody.Length > 0)
                        {
                            text.Append(indentText);
                            text.Append(indentText);
                            text.Append(getBody);
                            text.Append(Environment.NewLine);
                        }
                    }
                    text.Append(indentText);
                    text.Append("}");
                    text.Append(Environment.NewLine);
                }
                if (property.CanSet)
                {
                    text.Append("set");
                    text.Append(Environment.NewLine);
                    text.Append("{");
                    text.Append(Environment.NewLine);
                    if (null != setBody)
                    {
                        if (setBody.Length > 0)
                        {
                            text.Append(indentText);
                            text.Append(indentText);
                            text.Append(setBody);
                            text.Append(Environment.NewLine);
                        }
                    }
                    text.Append(indentText);
                    text.Append("}");
                    text.Append(Environment.NewLine);
                }
                text.Append("}");
                text.Append(Environment.NewLine);
            }
            return text.ToString();
        }

        /// <summary>
        /// Convert the indexer to string
        /// </summary>
        /// <param name="indexer"></param>
        /// <param name="modifiers"></param>
        /// <param name="getBody"></param>
        /// <param name="setBody"></param>
        /// <param name="indentText"></param>
        /// <returns></returns>
        public override string ConvertToIndexer(IIndexer indexer, MemberModifiers modifiers, string getBody, string setBody, string indentText)
        {
            // Has the same layout as ConvertToProperty, but the header is the indexer signature
            // with its bracketed parameter list.
            var text = new StringBuilder();
            if (null != indexer)
            {
                text.Append(indentText);
                text.Append(Convert(indexer, modifiers, indexer.Parameters));
                text.Append(Environment.NewLine);
                text.Append(indentText);
                text.Append("{");
                text.Append(Environment.NewLine);
                // CanGet and CanSet decide which accessor blocks appear, with the same column and
                // indent rules as for properties.
                if (indexer.CanGet)
                {
                    text.Append("get");
                    text.Append(Environment.NewLine);
                    text.Append("{");
                    text.Append(Environment.NewLine);
                    if (null != getBody)
                    {
                        if (getBody.Length > 0)
                        {
                            text.Append(indentText);
                            text.Append(indentText);
                            text.Append(getBody);
                            text.Append(Environment.NewLine);
                        }
                    }
                    text.Append(indentText);
                    text.Append("}");
                    text.Append(Environment.NewLine);
                }
                if (indexer.CanSet)
                {
                    text.Append("set");
                    text.Append(Environment.NewLine);
                    text.Append("{");
                    text.Append(Environment.NewLine);
                    if (null != setBody)
                    {
                        if (setBody.Length > 0)
                        {
                            text.Append(indentText);
                            text.Append(indentText);
                            text.Append(setBody);
                            text.Append(Environment.NewLine);
                        }
                    }
                    text.Append(indentText);
                    text.Append("}");
                    text.Append(Environment.NewLine);
                }
                text.Append("}");
                text.Append(Environment.NewLine);
            }
            return text.ToString();
        }

        /// <summary>
        /// Converts to the region with content.
        /// </summary>
        /// <param name="regionCaption">The region caption.</param>
        /// <param name="regionContent">Content of the region.</param>
        /// <returns></returns>
        public override string ConvertToRegionWithContent(string regionCaption, string regionContent)
        {
            // Wraps content in "#region caption" and "#endregion" lines. When either string is
            // null or empty the result is "", not the bare content, and "#endregion" has no
            // trailing newline.
            StringBuilder sb = new StringBuilder();
            if (null != regionContent)
            {
                if (null != regionCaption)
                {
                    if (regionContent.Length > 0)
                    {
                        if (regionCaption.Length > 0)
                        {
                            sb.Append("#region ");
                            sb.Append(regionCaption);
                            sb.Append(Environment.NewLine);
                            sb.Append(regionContent);
                            sb.Append(Environment.NewLine);
                            sb.Append("#endregion");
                        }
                    }
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Converts to the method invoke.
        /// </summary>
        /// <param name="method">The method.</param>
        /// <param name="includeEndOfStatement">if set to <c>true</c> [include end of statement].</param>
        /// <returns></returns>
        public override string ConvertToMethodInvoke(IMethod method, bool includeEndOfStatement)
        {
            // Builds a call that passes the method's own parameter names as arguments; Foo(int a,
            // out string b) gives "Foo(a, out b)", plus ';' when includeEndOfStatement is set. A
            // null method gives "".
            StringBuilder text = new StringBuilder();
            if (null != method)
            {
                text.Append(method.Name);

                text.Append("(");
                ParameterCollection parameters = method.Parameters;
                for (int count = parameters.Count, i = 0; i < count; i++)
                {
                    IParameter param = parameters[i];
                    // ref and out are repeated at the call site as C# requires; params needs no
                    // marker there, so it is not written.
                    if (param.IsRef)
                    {
                        text.Append("ref ");
                    }
                    else if (param.IsOut)
                    {
                        text.Append("out ");
                    }
                    text.Append(param.Name);
                    if (i != count - 1)
                    {
                        text.Append(", ");
                    }
                }
                text.Append(")");

                if (includeEndOfStatement)
                {
                    text.Append(";");
                }
            }

            return text.ToString();
        }

        /// <summary>
        /// Assembles a file: the imports, a newline, an optional namespace block that holds
        /// namespaceImports and the type text, and a closing brace when the block was opened.
        /// </summary>
        public override string ConvertToType(string imports, string namespaceImports, string newNamespace, string type)
        {
            StringBuilder text = new StringBuilder(imports);
            text.Append(Environment.NewLine);
            if (!string.IsNullOrEmpty(newNamespace))
            {
                text.Append("namespace ");
                text.Append(newNamespace);
                text.Append(Environment.NewLine);
                text.Append("{");
                text.Append(Environment.NewLine);
            }
            // namespaceImports is placed inside the namespace block, before the type.
            if (!string.IsNullOrEmpty(namespaceImports))
            {
                text.Append(namespaceImports);
                text.Append(Environment.NewLine);
            }
            text.Append(type);
            text.Append(Environment.NewLine);
            if (!string.IsNullOrEmpty(newNamespace))
            {
                text.Append("}");
                text.Append(Environment.NewLine);
            }
            return text.ToString();
        }

        /// <summary>
        /// Converts to the start namespace declaration.
        /// </summary>
        /// <param name="newNamespace"></param>
        /// <returns></returns>
        public override string ConvertToStartNamespaceDeclaration(string newNamespace)
        {
            // Opens a namespace block; ConvertToEndNamespaceDeclaration writes the matching
            // closing brace.
            var text = new StringBuilder();
            text.Append("namespace ");
            text.Append(newNamespace);
            text.Append(Environment.NewLine);
            text.Append("{");
            text.Append(Environment.NewLine);
            return text.ToString();
        }

        /// <summary>
        /// Convert the end of namespace declaration to string.
        /// </summary>
        /// <returns></returns>
        public override string ConvertToEndNamespaceDeclaration()
        {
            // The leading newline keeps the closing brace off the last line of the content.
            var text = new StringBuilder();
            text.Append(Environment.NewLine);
            text.Append("}");
            text.Append(Environment.NewLine);
            return text.ToString();
        }

        /// <summary>
        /// Get the string of a MemberModifiers.
        /// </summary>
        /// <param name="modifier">the kind of a modifier</param>
        /// <returns>the string</returns>
        public override string GetModifierString(MemberModifiers modifier)
        {
            // Returns menu captions with access-key ampersands. The switch matches exact values
            // only, so any flag combination other than ProtectedInternal gives "".
            switch (modifier)
            {
                case MemberModifiers.Public:
                    return "&public";
                case MemberModifiers.Protected:
                    return "pr&otected";
                case MemberModifiers.Private:
                    return "pri&vate";
                case MemberModifiers.Internal:
                    return "&internal";
                case MemberModifiers.ProtectedInternal:
                    return "pro&tected internal";
            }
            return string.Empty;
        }

        /// <summary>
        /// Convert the method to constructor name
        /// </summary>
        /// <param name="method"></param>
        /// <returns></returns>
        public override string GetConstructorName(IMethod method)
        {
            // A C# constructor is named after its type, so the parent's name is returned.
            return null != method ? method.Parent.Name : string.Empty;
        }

        /// <summary>
        /// Get the end of statement charactor string.
        /// C#'s is ';'
        /// </summary>
        /// <returns></returns>
        public override string GetEndOfStatement()
        {
            return ";";
        }

        public override string ConvertToAttribute(System.AttributeTargets targets, string attributeTypeName, string[] arguments, AttributeSectionCollection existingAttributeSections)
        {
            // build up the string defining the arguments
            var arguments2 = string.Empty;
            // Arguments are joined with ", " inside parentheses; a null or empty array gives no
            // parentheses at all, e.g. "[Serializable]".
            if (null != arguments) 
            {
                if (arguments.Length > 0)
                {
                    // http://msdn.microsoft.com/en-us/library/7h8j8e9k.aspx - Literal Parameters
                    // http://msdn.microsoft.com/en-us/library/0hftxs6x.aspx - Positional Parameters
                    // http://msdn.microsoft.com/en-us/library/5h06ky49.aspx - Named Parameters
                    // http://msdn.microsoft.com/en-us/library/z40z5z32.aspx - Validating Parameters
                    arguments2 = "(";
                    for (int count = arguments.Length, i = 0; i < count; i++)
                    {
                        var argument = arguments[i];
                        // An argument that starts and ends with a double quote and has none in
                        // between gets an '@' prefix, which makes it a verbatim string literal so
                        // backslashes are not read as escapes. Arguments of two characters or
                        // fewer, such as an empty literal, are left unchanged.
                        if (argument.Length > 2)
                        {
                            // http://msdn.microsoft.com/en-us/library/aa664699(v=vs.71).aspx means magically converting to string literal
                            int index = argument.IndexOf('\"');
                            int index2 = argument.LastIndexOf('\"');
                            if (index == 0 && index2 == argument.Length - 1 && argument.IndexOf('\"', 1, argument.Length - 2) == -1)
                            {
                                argument = string.Concat("@", argument);
                            }
                        }

                        arguments2 = string.Concat(arguments2, argument);
                        if (i < count - 1)
                        {
                            arguments2 = string.Concat(arguments2, ", ");
                        }
                    }
                    arguments2 = string.Concat(arguments2, ")");
                }
            }

            var attributeName = string.Empty;
            // The target prefix, such as "return:", goes in front of the type name; an empty
            // prefix means no target is written.
            var targetAsString = ConvertAttributeTargetToString(targets);
            if (null != targetAsString)
            {
                if (targetAsString.Length > 0)
                {
                    // Inserting at index 0 is a plain prefix: "return: " + "MarshalAs" +
                    // "(UnmanagedType.Bool)".
                    attributeName = attributeTypeName.Insert(0, targetAsString + " ") + arguments2;
                }
                else
                {
                    attributeName = attributeTypeName + arguments2;
                }
            }
            else
            {
                attributeName = attributeTypeName + arguments2;
            }

            // The attribute ends with a newline, so it sits on its own line above the declaration.
            return "[" + attributeName + "]" + Environment.NewLine;
        }

        public override string ConvertToPartType(string fullTypeName)
        {
            // Maps a CLR full name to its alias through the cache; the as-cast returns null, not
            // "", for anything that is not one of the sixteen names in the table.
            return _primitiveCache[fullTypeName] as string;
        }

        private static string ConvertAttributeTargetToString( AttributeTargets target )
        {
            // The switch matches single values only, so combined AttributeTargets flags fall
            // through to the empty result; Class maps to "type:".
            switch (target)
            {
                case AttributeTargets.Assembly:
                    return "assembly:";
                case AttributeTargets.Module:
                    return "module:";
                case AttributeTargets.Method:
                    return "method:";
                case AttributeTargets.Property:
                    return "property:";
                case AttributeTargets.Class:
                    return "type:";
                case AttributeTargets.Field:
                    return "field:";
                case AttributeTargets.Event:
                    return "event:";
                case AttributeTargets.Parameter:
                    return "param:";
                case AttributeTargets.ReturnValue:
                    return "return:";
            }
            // default is okay--don't need to specify
            return string.Empty;
        }

        /// <summary>
        /// Reports whether s matches an alias in the primitive table, ignoring case, so "INT" also
        /// matches. The type renderer uses it to keep aliases out of AttributeFormat even when the
        /// unit reports them as keywords.
        /// </summary>
        private static bool IsSpecifiedKeyword(string s)
        {
            if (null != s)
            {
                for (int count = _primitiveTypes.GetLength(0), i = 0; i < count; i++)
                {
                    if (string.Compare(s, _primitiveTypes[i, 1], StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        #region Private Methods

        /// <summary>
        /// Convert the overding modifier to string
        /// </summary>
        /// <param name="member"></param>
        /// <returns></returns>
        private static string ConvertDecoration(IDecoration member)
        {
            // static,virtual,abstract,override,new
            var text = new StringBuilder();

            // see http://msdn.microsoft.com/en-us/library/knfw3ezd.aspx
            if (member.IsStatic)
            {
                text.Append("static ");
            }
            if (member.IsVirtual)
            {
                text.Append("virtual ");
            }
            if (member.IsAbstract)
            {
                text.Append("abstract ");
            }
            if (member.IsOverride)
            {
                text.Append("override ");
            }
            if (member.IsNew)
            {
                text.Append("new ");
            }
            // A non-empty result ends with a space and keeps the order static, virtual, abstract,
            // override, new; IsStatic together with IsNew gives "static new ".
            return text.ToString();
        }

        /// <summary>
        /// Convert the method to string
        /// </summary>
        /// <param name="m"></param>
        /// <param name="modifiers"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        private string Convert(IMethod m, MemberModifiers modifiers, ParameterCollection parameters)
        {
            // Builds the method signature shared by the public method overloads and
            // ConvertToMethod: modifiers, return type, name, type parameters, parameter list and,
            // under the HasOptionThirtyTwo check, ';' plus a newline.
            var text = new StringBuilder();
            if (null != m)
            {
                if (HasOptionFour())
                {
                    // the modifiers are stylistic and useless with interface members
                    if (!HasOptionThirtyTwo())
                    {
                        text.Append(ConvertModifiers(modifiers));
                    }                   
                }

                // Ensures one space between the modifiers and the return type; ConvertModifiers
                // returns trimmed text, so it usually needs one.
                if (text.Length > 0)
                {
                    if (text[text.Length - 1] != ' ')
                    {
                        text.Append(' ');
                    }
                }

                // A null return type and System.Void are both written as "void ".
                if (null != m.ReturnType && !"System.Void".Equals(m.ReturnType.FullyQualifiedName))
                {
                    text.Append(Convert(m.ReturnType, m.Unit));
                    text.Append(' ');
                }
                else
                {
                    text.Append("void ");
                }

                string name = m.DisplayName;
                // The names "ctor", "cctor" and "#ctor" are replaced by the parent type's name, or
                // by "New" when there is no parent; keyword escaping is applied only to ordinary
                // names.
                if (string.Equals(m.Name, "ctor")
                    || string.Equals(m.Name, "cctor")
                    || string.Equals(m.Name, "#ctor"))
                {
                    if (null != m.Parent)
                    {
                        name = m.Parent.Name;
                    }
                    else
                    {
                        name = "New";
                    }
                }
                else if (null != m.Unit)
                {
                    if (m.Unit.IsKeyword(name))
                    {
                        name = string.Format(CultureInfo.InvariantCulture, AttributeFormat, name);
                    }
                }
                text.Append(name);

                // Example: Public|Static modifiers, return type System.Int32, name Max, type
                // parameter T and parameters (T a, T b), with names shown, give "public static int
                // Max<T>(T a, T b)".
                text.Append(Convert(m.TypeParameters));

                text.Append('(');
                if (null != parameters)
                {
                    for (var i = 0; i < parameters.Count; i++)
                    {
                        text.Append(Convert(parameters[i]));
                        if (i + 1 < parameters.Count)
                        {
                            text.Append(", ");
                        }
                    }
                }
                text.Append(')');

                // Under this check the signature becomes a complete declaration ending in ';' and
                // a newline.
                if (HasOptionThirtyTwo())
                {
                    text.Append(';');
                    text.Append(Environment.NewLine);
                }
            }
            return text.ToString();
        }

        /// <summary>
        /// Convert the property to string
        /// </summary>
        /// <param name="property"></param>
        /// <param name="modifiers"></param>
        /// <returns></returns>
        private string Convert(IProperty property, MemberModifiers modifiers)
        {
            // Builds the property signature: modifiers, type and name, plus an accessor block
            // under the HasOptionThirtyTwo check.
            var text = new StringBuilder();
            if (null != property)
            {
                if (HasOptionFour())
                {
                    // modifiers not valid for interface members
                    if (!HasOptionThirtyTwo())
                    {
                        text.Append(ConvertModifiers(modifiers));
                    }
                }
                if (text.Length > 0)
                {
                    if (text[text.Length - 1] != ' ')
                    {
                        text.Append(' ');
                    }
                }

                if (null != property.ReturnType)
                {
                    text.Append(Convert(property.ReturnType, property.Unit));
                    text.Append(' ');
                }

                // The HasOptionTwo check picks the full name, and keyword names go through
                // AttributeFormat.
                string name = HasOptionTwo() ? property.FullyQualifiedName : property.Name;
                if (null != property.Unit)
                {
                    if (property.Unit.IsKeyword(name))
                    {
                        name = string.Format(CultureInfo.InvariantCulture, AttributeFormat, name);
                    }
                }
                text.Append(name);

                // The accessor block lists "get;" and "set;" according to CanGet and CanSet, one
                // per line, with the braces on lines of their own.
                if (HasOptionThirtyTwo())
                {
                    text.Append(Environment.NewLine);
                    text.Append("{");
                    text.Append(Environment.NewLine);
                    if (property.CanGet)
                    {
                        text.Append("get;");
                        text.Append(Environment.NewLine);
                    }
                    if (property.CanSet)
                    {
                        text.Append("set;");
                        text.Append(Environment.NewLine);
                    }
                    text.Append("}");
                    text.Append(Environment.NewLine);
                }
            }
            return text.ToString();
        }

        /// <summary>
        /// Convert the indexer to string
        /// </summary>
        /// <param name="indexer"></param>
        /// <param name="modifiers"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        private string Convert(IIndexer indexer, MemberModifiers modifiers, ParameterCollection parameters)
        {
            // Builds the indexer signature: modifiers, type, name and the parameters in square
            // brackets, plus an accessor block under the HasOptionThirtyTwo check.
            var text = new StringBuilder();
            if (null != indexer)
            {
                if (HasOptionFour())
                {
                    // the modifiers are stylistic and useless with interface members
                    if (!HasOptionThirtyTwo())
                    {
                        text.Append(ConvertModifiers(modifiers));
                    }
                }
                if (text.Length > 0)
                {
                    if (text[text.Length - 1] != ' ')
                    {
                        text.Append(' ');
                    }
                }

                if (null != indexer.ReturnType)
                {
                    text.Append(Convert(indexer.ReturnType, indexer.Unit));
                    text.Append(' ');
                }

                if (HasOptionTwo())
                {
                    text.Append(indexer.FullyQualifiedName);
                }
                else
                {
                    text.Append(indexer.Name);
                }

                // The parameters are joined with ", " inside square brackets instead of
                // parentheses; null parameters give empty brackets.
                text.Append('[');
                if (null != parameters)
                {
                    for (int count = parameters.Count, i = 0; i < count; i++)
                    {
                        text.Append(Convert(parameters[i]));
                        if (i + 1 < count)
                        {
                            text.Append(", ");
                        }
                    }
                }
                text.Append(']');

                // The accessor block follows the same get;/set; rules as for properties.
                if (HasOptionThirtyTwo())
                {
                    text.Append(Environment.NewLine);
                    text.Append("{");
                    text.Append(Environment.NewLine);
                    if (indexer.CanGet)
                    {
                        text.Append("get;");
                        text.Append(Environment.NewLine);
                    }
                    if (indexer.CanSet)
                    {
                        text.Append("set;");
                        text.Append(Environment.NewLine);
                    }
                    text.Append("}");
                    text.Append(Environment.NewLine);
                }
            }
            return text.ToString();
        }

        /// <summary>
        /// Convert the event to string
        /// </summary>
        /// <param name="e"></param>
        /// <param name="modifiers"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        private string Convert(IEvent e, MemberModifiers modifiers, ParameterCollection parameters)
        {
            // Builds an event signature in which "event" comes after the modifiers and before the
            // delegate type, e.g. "public event EventHandler Changed".
            var text = new StringBuilder();
            if (null != e)
            {
                if (HasOptionFour())
                {
                    // the modifiers are stylistic and useless with interface members
                    if (!HasOptionThirtyTwo())
                    {
                        text.Append(ConvertModifiers(modifiers));
                    }
                }
                if (text.Length > 0)
                {
                    if (text[text.Length - 1] != ' ')
                    {
                        text.Append(' ');
                    }
                }

                text.Append("event ");

                if (null != e.ReturnType)
                {
                    text.Append(Convert(e.ReturnType, e.Unit));
                    text.Append(' ');
                }

                // The HasOptionTwo check picks the full name, and a keyword name goes through
                // AttributeFormat.
                string name = HasOptionTwo() ? e.FullyQualifiedName : e.Name;
                if (null != e.Unit)
                {
                    if (e.Unit.IsKeyword(name))
                    {
                        name = string.Format(CultureInfo.InvariantCulture, AttributeFormat, name);
                    }
                }
                text.Append(name);

                // Under this check the signature ends with ';' and a newline, the form used for a
                // member declaration.
                if (HasOptionThirtyTwo())
                {
                    text.Append(';');
                    text.Append(Environment.NewLine);
                }
            }
            return text.ToString();
        }

        #endregion
    }
}
