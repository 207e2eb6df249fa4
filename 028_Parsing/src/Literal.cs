/*
 * Represents a literal found in parsed source: its kind, its region, its parent and an optional
 * owning expression. Value rebuilds the literal's text by reading the region back out of the
 * project file and reworking it. For C# it turns control characters into escape text; char
 * literals are wrapped in single quotes; and content tested against an at sign and double quotes
 * is then reworked through helper calls. ConvertToReturnType and ConvertToType map the literal
 * kind onto the matching System type name. The first builds a new ReturnType and the second
 * fetches a class from the parser service.
 */
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeObjectModel.Serialization;
using TalreLio.Core.Services;

namespace Parsing
{
    internal abstract class Literal : ILiteral
    {
        protected TalreLio.CodeObjectModel.Reflection.IRegion region = null;
        protected object parent;
        /// <summary>
        /// This kind drives the char wrapping in Value and the type chosen in both conversion
        /// methods.
        /// </summary>
        protected TalreLio.CodeObjectModel.Reflection.LiteralType literalType;
        protected TalreLio.CodeObjectModel.Reflection.IExpression expression = null;

        protected Literal()
        {
        }
        #region IScope
        public virtual TalreLio.CodeObjectModel.Reflection.IRegion Region
        {
            get
            {
                return region;
            }
            set
            {
                region = value;
            }
        }
        #endregion
        public string Value
        {
            get
            {
                // Starts empty and is replaced only when both a region and a project file are
                // known.
                string content = string.Empty;
                IProjectFile projectFile = null;
                // C# is assumed when none of the parent or expression checks below match.
                TalreLio.CodeObjectModel.Reflection.ProjectLanguage language = ProjectLanguage.CSharp;

                // The sources are tried in a fixed order: an IMember parent first, then the owning
                // expression, then an ICompilationUnit parent. Example: a literal with both an
                // IMember parent and an expression reads from the member's file, never from the
                // expression's.
                if (parent is IMember)
                {
                    projectFile = (parent as IMember).ProjectFile;
                    language = projectFile.Project.Language;
                }
                else if (expression != null)
                {
                    projectFile = expression.ProjectFile;
                    language = projectFile.Project.Language;
                }
                else if (parent is ICompilationUnit)
                {
                    projectFile = (parent as ICompilationUnit).ProjectFile;
                    // Here the language comes from the compilation unit's own Project instead of
                    // from the project file.
                    language = (parent as ICompilationUnit).Project.Language;
                }

                if (region != null && projectFile != null)
                {
                    // Reads the raw text covered by the region out of the file; every later step
                    // reworks this text.
                    content = FileUtilityService.GetProjectFileRegionContent(projectFile, region);
                }

                // A null result from the file read is returned unchanged.
                if (content != null)
                {
                    // None of the rewriting below runs unless Grouper reports a value above zero
                    // for the content.
                    if (Grouper.Invoke(content) > 0)
                    {
                        // Only C# sources get control characters rewritten. Each of the seven
                        // checks runs only when StringSearch finds its character, and it then
                        // replaces that character with the matching escape text, such as \n or \t,
                        // through SingletonHolder105.
                        if (language.Equals(ProjectLanguage.CSharp))
                        {
                            if (StringSearch.Invoke(content, "\u0007") >= 0)
                            {
                                content = SingletonHolder105.Invoke(content, "\u0007", "\\a");
                            }
                            if (StringSearch.Invoke(content, "\u0008") >= 0)
                            {
                                content = SingletonHolder105.Invoke(content, "\u0008", "\\b");
                            }
                            if (StringSearch.Invoke(content, "\u000C") >= 0)
                            {
                                content = SingletonHolder105.Invoke(content, "\u000C", "\\f");
                            }
                            if (StringSearch.Invoke(content, "\n") >= 0)
                            {
                                content = SingletonHolder105.Invoke(content, "\n", "\\n");
                            }
                            if (StringSearch.Invoke(content, "\r") >= 0)
                            {
                                content = SingletonHolder105.Invoke(content, "\r", "\\r");
                            }
                            if (StringSearch.Invoke(content, "\t") >= 0)
                            {
                                content = SingletonHolder105.Invoke(content, "\t", "\\t");
                            }
                            if (StringSearch.Invoke(content, "\u000B") >= 0)
                            {
                                content = SingletonHolder105.Invoke(content, "\u000B", "\\v");
                            }
                        }

                        // Char literals are wrapped after escaping, through SingletonHolder1082
                        // with the pattern '{0}', so the escape text ends up inside the quotes.
                        if (literalType.Equals(LiteralType.Char))
                        {
                            content = SingletonHolder1082.Call("'{0}'", content);
                        }

                        // The at-sign and double-quote handling runs only when Grouper reports
                        // more than one for the content.
                        if (Grouper.Invoke(content) > 1)
                        {
                            // The at-sign test runs before the first double-quote test, so content
                            // that matches both is reworked by Factory.Invoke twice, in that
                            // order. The closing test uses SuffixChecker and then Layer.Invoke,
                            // called with 0 and one less than Grouper's value. SingletonHolder1192
                            // is applied last to whatever remains.
                            if (SingletonHolder118.Invoke(content, "@"))
                            {
                                content = Factory.Invoke(content, 1);
                            }
                            if (SingletonHolder118.Invoke(content, "\""))
                            {
                                content = Factory.Invoke(content, 1);
                            }
                            if (SuffixChecker.Invoke(content, "\""))
                            {
                                content = Layer.Invoke(content, 0, Grouper.Invoke(content) - 1);
                            }
                            content = SingletonHolder1192.Invoke(content);
                        }
                    }
                }
                return content;
            }
        }
        public object Parent
        {
            get
            {
                return parent;
            }
        }
        public TalreLio.CodeObjectModel.Reflection.LiteralType Type
        {
            get
            {
                return literalType;
            }
        }
        public TalreLio.CodeObjectModel.Reflection.IExpression Expression
        {
            get
            {
                return expression;
            }
        }
        /// <summary>
        /// Maps each literal kind to a System type name with no further arguments. Any kind without
        /// a case becomes System.Object. This table must be kept in step with the one in
        /// ConvertToType.
        /// </summary>
        public TalreLio.CodeObjectModel.Reflection.IReturnType ConvertToReturnType()
        {
            switch (literalType)
            {
                case TalreLio.CodeObjectModel.Reflection.LiteralType.Char:
                    return new ReturnType("System.Char", null, 0);
                case TalreLio.CodeObjectModel.Reflection.LiteralType.DateTime:
                    return new ReturnType("System.DateTime", null, 0);
                case TalreLio.CodeObjectModel.Reflection.LiteralType.Decimal:
                    return new ReturnType("System.Decimal", null, 0);
                case TalreLio.CodeObjectModel.Reflection.LiteralType.Double:
                    return new ReturnType("System.Double", null, 0);
                case TalreLio.CodeObjectModel.Reflection.LiteralType.Integer:
                    return new ReturnType("System.Int32", null, 0);
                case TalreLio.CodeObjectModel.Reflection.LiteralType.UnsignedInteger:
                    return new ReturnType("System.UInt32", null, 0);
                case TalreLio.CodeObjectModel.Reflection.LiteralType.Long:
                    return new ReturnType("System.Int64", null, 0);
                case TalreLio.CodeObjectModel.Reflection.LiteralType.UnsignedLong:
                    return new ReturnType("System.UInt64", null, 0);
                case TalreLio.CodeObjectModel.Reflection.LiteralType.String:
                    return new ReturnType("System.String", null, 0);
                case TalreLio.CodeObjectModel.Reflection.LiteralType.Single:
                    return new ReturnType("System.Single", null, 0);
                default:
                    return new ReturnType("System.Object", null, 0);
            }
        }
        public TalreLio.CodeObjectModel.Reflection.IType ConvertToType()
        {
            // The parser service is looked up from ServiceManager.Services on every call, keyed by
            // what SingletonHolder093 returns for IParserService's type handle.
            IParserService parserService = (IParserService)ServiceManager.Services.GetService(SingletonHolder093.Call(typeof(IParserService).TypeHandle));

            // Same kind-to-name table as ConvertToReturnType, but each name is resolved through
            // GetSystemClass with true, so the result is the parser's class for that name.
            switch (literalType)
            {
                case TalreLio.CodeObjectModel.Reflection.LiteralType.Char:
                    return parserService.GetSystemClass("System.Char", true);
                case TalreLio.CodeObjectModel.Reflection.LiteralType.DateTime:
                    return parserService.GetSystemClass("System.DateTime", true);
                case TalreLio.CodeObjectModel.Reflection.LiteralType.Decimal:
                    return parserService.GetSystemClass("System.Decimal", true);
                case TalreLio.CodeObjectModel.Reflection.LiteralType.Double:
                    return parserService.GetSystemClass("System.Double", true);
                case TalreLio.CodeObjectModel.Reflection.LiteralType.Integer:
                    return parserService.GetSystemClass("System.Int32", true);
                case TalreLio.CodeObjectModel.Reflection.LiteralType.UnsignedInteger:
                    return parserService.GetSystemClass("System.UInt32", true);
                case TalreLio.CodeObjectModel.Reflection.LiteralType.Long:
                    return parserService.GetSystemClass("System.Int64", true);
                case TalreLio.CodeObjectModel.Reflection.LiteralType.UnsignedLong:
                    return parserService.GetSystemClass("System.UInt64", true);
                case TalreLio.CodeObjectModel.Reflection.LiteralType.String:
                    return parserService.GetSystemClass("System.String", true);
                case TalreLio.CodeObjectModel.Reflection.LiteralType.Single:
                    return parserService.GetSystemClass("System.Single", true);
                default:
                    return parserService.GetSystemClass("System.Object", true);
            }
        }

        /// <summary>
        /// Only the owning expression is cleaned; the region, parent and kind stay as they are.
        /// </summary>
        public void PartialCleanup()
        {
            if (expression != null)
            {
                expression.PartialCleanup();
            }
        }
    }
}
