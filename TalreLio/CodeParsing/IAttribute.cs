/*
 * Models literals and attribute sections read from parsed source, for a code object model. A
 * literal's text is not stored: Value finds the project file through the parent member, the
 * expression or the compilation unit, reads the source covered by the literal's region, then
 * escapes control characters and strips quotes. Attribute sections order themselves by project
 * file, target and attribute list, and each attribute orders by name, then positional arguments,
 * then named arguments. SetParent on a section passes the new parent to every attribute and on
 * through their positional argument expression trees. Serialize hands the writer to the
 * collections and then nulls them.
 */
using System;
using System.Collections;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace CodeParsing
{
    #region LiteralBase
    internal abstract class LiteralBase : ILiteral, IScope
    {
        #region Protected member fields
        /// <summary>
        /// Source span whose text becomes Value; while it is null, Value is always the empty
        /// string.
        /// </summary>
        protected IRegion region;
        /// <summary>
        /// Used by Value as an IMember or ICompilationUnit to locate the source file.
        /// </summary>
        protected object parent;
        protected LiteralType literalType;
        /// <summary>
        /// Second way to reach the project file, tried when the parent is not a member.
        /// </summary>
        protected IExpression expression;
        #endregion

        #region Base class constructor
        protected LiteralBase()
        {
        }
        #endregion

        #region Properties
        public virtual IRegion Region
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

        public string Value
        {
            get
            {
                string val = string.Empty;

                IProjectFile pf = null;
                // The language keeps this default when no source is found, but in that case pf
                // stays null, the region is never read and Value returns the empty string.
                ProjectLanguage lang = ProjectLanguage.CSharpIndependent;

                //member of type
                IMember mbr = parent as IMember;
                // The source is looked up in a fixed order: member parent first, then the
                // expression, then a compilation unit parent. The first that matches wins even if
                // a later one would also apply.
                if (mbr != null)
                {
                    pf = mbr.ProjectFile;
                    lang = pf.Project.Language;
                }
                else
                {
                    //expression
                    if (expression != null)
                    {
                        pf = expression.ProjectFile;
                        lang = pf.Project.Language;
                    }
                    else
                    {
                        //compilation unit
                        ICompilationUnit cu = parent as ICompilationUnit;
                        if (cu != null)
                        {
                            pf = cu.ProjectFile;
                            // Here the language comes from the compilation unit's project, not
                            // from the project file's project as in the two branches above.
                            lang = cu.Project.Language;
                        }
                    }
                }

                // Both a span and a file are needed to read text; otherwise val keeps its empty
                // start value.
                if (region != null && pf != null)
                {
                    val = FileUtilityService.GetProjectFileRegionContent(pf, region);
                }

                if (val != null)
                {
                    if (val.Length > 0)
                    {
                        // Real control characters in the source text become two-character escapes
                        // only for this language. For example, a literal spanning a line break
                        // shows "\r\n" as backslash-r backslash-n instead of the raw break.
                        if (lang == ProjectLanguage.CSharpIndependent)
                        {
                            if (val.IndexOf("\a") >= 0)
                                val = val.Replace("\a", "\\a");

                            if (val.IndexOf("\b") >= 0)
                                val = val.Replace("\b", "\\b");

                            if (val.IndexOf("\f") >= 0)
                                val = val.Replace("\f", "\\f");

                            if (val.IndexOf("\n") >= 0)
                                val = val.Replace("\n", "\\n");

                            if (val.IndexOf("\r") >= 0)
                                val = val.Replace("\r", "\\r");

                            if (val.IndexOf("\t") >= 0)
                                val = val.Replace("\t", "\\t");

                            if (val.IndexOf("\v") >= 0)
                                val = val.Replace("\v", "\\v");
                        }

                        // Char literals are wrapped in single quotes, for example x becomes 'x'.
                        // The stripping below removes only @ and double quotes, so these single
                        // quotes survive.
                        if (literalType == LiteralType.Char)
                        {
                            val = string.Format("'{0}'", val);
                        }

                        // The length guard keeps a one-character value, such as a lone quote, from
                        // being stripped down to nothing.
                        if (val.Length > 1)
                        {
                            if (val.StartsWith("@"))
                                val = val.Substring(1);

                            if (val.StartsWith("\""))
                                val = val.Substring(1);

                            if (val.EndsWith("\""))
                                val = val.Substring(0, val.Length - 1);

                            // Trim runs after the quotes are gone, so spaces that were inside the
                            // quotes are lost too. For example, @" ab " becomes " ab " after the
                            // first two strips, then " ab ", and finally ab.
                            val = val.Trim();
                        }
                    }
                }

                return val;
            }
        }

        public object Parent
        {
            get
            {
                return parent;
            }
        }

        public LiteralType Type
        {
            get
            {
                return literalType;
            }
        }

        public IExpression Expression
        {
            get
            {
                return expression;
            }
        }
        #endregion

        #region Behaviors
        /// <summary>
        /// Maps the literal kind to a System type reference with no type arguments and rank 0. Any
        /// other kind falls back to System.Object.
        /// </summary>
        public IReturnType ConvertToReturnType()
        {
            switch (literalType)
            {
                case LiteralType.DateTime:
                    return new RankedTypeReference("System.DateTime", null, 0);
                case LiteralType.String:
                    return new RankedTypeReference("System.String", null, 0);
                case LiteralType.Char:
                    return new RankedTypeReference("System.Char", null, 0);
                case LiteralType.Integer:
                    return new RankedTypeReference("System.Int32", null, 0);
                case LiteralType.UnsignedInteger:
                    return new RankedTypeReference("System.UInt32", null, 0);
                case LiteralType.Long:
                    return new RankedTypeReference("System.Int64", null, 0);
                case LiteralType.UnsignedLong:
                    return new RankedTypeReference("System.UInt64", null, 0);
                case LiteralType.Single:
                    return new RankedTypeReference("System.Single", null, 0);
                case LiteralType.Double:
                    return new RankedTypeReference("System.Double", null, 0);
                case LiteralType.Decimal:
                    return new RankedTypeReference("System.Decimal", null, 0);
                default:
                    return new RankedTypeReference("System.Object", null, 0);
            }
        }

        /// <summary>
        /// Uses the same mapping as ConvertToReturnType, so the two switches must be kept in step.
        /// The parser service is fetched from the service manager on every call.
        /// </summary>
        public IType ConvertToType()
        {
            IParserService svc = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));

            switch (literalType)
            {
                case LiteralType.DateTime:
                    return svc.GetSystemClass("System.DateTime", true);
                case LiteralType.String:
                    return svc.GetSystemClass("System.String", true);
                case LiteralType.Char:
                    return svc.GetSystemClass("System.Char", true);
                case LiteralType.Integer:
                    return svc.GetSystemClass("System.Int32", true);
                case LiteralType.UnsignedInteger:
                    return svc.GetSystemClass("System.UInt32", true);
                case LiteralType.Long:
                    return svc.GetSystemClass("System.Int64", true);
                case LiteralType.UnsignedLong:
                    return svc.GetSystemClass("System.UInt64", true);
                case LiteralType.Single:
                    return svc.GetSystemClass("System.Single", true);
                case LiteralType.Double:
                    return svc.GetSystemClass("System.Double", true);
                case LiteralType.Decimal:
                    return svc.GetSystemClass("System.Decimal", true);
                default:
                    return svc.GetSystemClass("System.Object", true);
            }
        }
        #endregion

        #region Cleanup
        public void PartialCleanup()
        {
            if (expression != null)
            {
                expression.PartialCleanup();
            }
        }
        #endregion
    }
    #endregion

    #region Literal
    internal sealed class Literal : LiteralBase
    {
        #region Public constructor
        /// <summary>
        /// The value argument is not stored; Value always recomputes the text from region and
        /// parent, so a literal without a region reads as empty.
        /// </summary>
        public Literal(LiteralType literalType, string value, IRegion region, object parent, IExpression expression)
        {
            this.literalType = literalType;
            this.region = region;
            this.parent = parent;
            this.expression = expression;
        }
        #endregion
    }
    #endregion

    #region AttributeSectionBase
    internal class AttributeSectionBase : IAttributeSection, IComparable, IScope
    {
        #region Protected member fields
        protected IProjectFile projectFile;
        protected AttributeTargets attributeTarget;
        /// <summary>
        /// Created up front so Attributes, SetParent and CompareSection see a collection until
        /// Serialize sets it to null.
        /// </summary>
        protected AttributeCollection attributes = new AttributeCollection();
        protected IRegion region;
        protected object parent;
        #endregion

        #region Constructors
        public AttributeSectionBase()
        {
        }
        #endregion

        #region Properties
        public IRegion Region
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

        public object Parent
        {
            get
            {
                return parent;
            }
        }

        public IProjectFile ProjectFile
        {
            get
            {
                return projectFile;
            }
        }

        public virtual AttributeTargets AttributeTarget
        {
            get
            {
                return attributeTarget;
            }
            set
            {
                attributeTarget = value;
            }
        }

        public virtual AttributeCollection Attributes
        {
            get
            {
                return attributes;
            }
        }
        #endregion

        #region Behaviors
        /// <summary>
        /// Sections from different project files, compared by reference, return -1 whichever side
        /// is asked, and so does a null argument. Ordering is therefore only consistent among
        /// sections of the same file.
        /// </summary>
        public virtual int CompareSection(IAttributeSection sec)
        {
            if (sec != null)
            {
                //compare by project file
                if (projectFile != sec.ProjectFile)
                    return -1;

                int result;

                //compare by attribute target
                if ((result = (int)this.AttributeTarget - (int)sec.AttributeTarget) != 0)
                    return result;

                //compare by attributes
                AttributeCollection coll1 = this.Attributes;
                AttributeCollection coll2 = sec.Attributes;
                // Comparer.Default needs the attributes to implement IComparable. For
                // AttributeBase entries this reaches CompareAttribute.
                IComparer comparer = Comparer.Default;

                //get smallest list size
                int idx;
                int size = (coll1.Count < coll2.Count ? coll1.Count : coll2.Count);
                for (idx = 0; idx < size; idx++)
                {
                    result = comparer.Compare(coll1[idx], coll2[idx]);
                    if (result != 0)
                        return result;
                }

                // When the shared prefix is equal, the shorter list sorts first. For example, 2
                // attributes against 3 gives -1.
                return coll1.Count - coll2.Count;
            }

            return -1;
        }

        int IComparable.CompareTo(object obj)
        {
            // The direct cast throws InvalidCastException for objects that are not sections,
            // unlike the attribute comparison, which uses as.
            return CompareSection((IAttributeSection)obj);
        }

        /// <summary>
        /// The section keeps the parent, and each attribute passes it to its positional argument
        /// expressions. Attributes added after this call do not get the parent.
        /// </summary>
        public void SetParent(object parent)
        {
            this.parent = parent;

            for (int idx = 0, count = attributes.Count; idx < count; idx++)
            {
                attributes[idx].SetParent(parent);
            }
        }
        #endregion

        #region Cleanup
        public void PartialCleanup()
        {
            if (attributes != null)
            {
                attributes.PartialCleanup();
            }
        }
        #endregion

        #region Serialization
        /// <summary>
        /// After this call, attributes and projectFile are null; the null check in PartialCleanup
        /// covers a section that has already been serialized. Region, target and parent are kept.
        /// </summary>
        public void Serialize(System.IO.BinaryWriter writer)
        {
            if (attributes != null)
            {
                attributes.Serialize(writer);
                attributes = null;
            }

            projectFile = null;
        }
        #endregion
    }
    #endregion

    #region AttributeSection
    internal sealed class AttributeSection : AttributeSectionBase
    {
        #region Public constructor
        public AttributeSection(IProjectFile projectFile, IRegion region, object parent)
        {
            this.region = region;
            this.parent = parent;
            this.projectFile = projectFile;
        }
        #endregion

        #region AttributeEntry
        /// <summary>
        /// Sets only the owning section; name and arguments start as the defaults in AttributeBase
        /// and are filled in through the property setters.
        /// </summary>
        public sealed class AttributeEntry : AttributeBase
        {
            #region Public constructor
            public AttributeEntry(IAttributeSection parentSection)
            {
                this.parentSection = parentSection;
            }
            #endregion
        }
        #endregion
    }
    #endregion

    #region AttributeBase
    internal abstract class AttributeBase : IAttribute, IComparable, IDeclarationIdentifiers
    {
        #region Protected member fields
        protected IAttributeSection parentSection;
        /// <summary>
        /// Name starts empty and the collections start non-null, so comparisons work on a fresh
        /// entry.
        /// </summary>
        protected string name = string.Empty;
        protected ExpressionCollection positionalArguments = new ExpressionCollection();
        /// <summary>
        /// Compared as a sequence in CompareAttribute but never written by Serialize.
        /// </summary>
        protected SortedList namedArguments = new SortedList();
        protected IdentifierCollection declarationIdentifiers = new IdentifierCollection();
        #endregion

        #region Base class constructor
        protected AttributeBase()
        {
        }
        #endregion

        #region Properties
        public IAttributeSection ParentAttributeSection
        {
            get
            {
                return parentSection;
            }
        }

        public virtual IdentifierCollection DeclarationIdentifiers
        {
            get
            {
                return declarationIdentifiers;
            }
            set
            {
                declarationIdentifiers = value;
            }
        }

        public virtual string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        public virtual ExpressionCollection PositionalArguments
        {
            get
            {
                return positionalArguments;
            }
            set
            {
                positionalArguments = value;
            }
        }

        public virtual SortedList NamedArguments
        {
            get
            {
                return namedArguments;
            }
            set
            {
                namedArguments = value;
            }
        }
        #endregion

        #region Behaviors
        public virtual int CompareAttribute(IAttribute attr)
        {
            if (attr != null)
            {
                //check name
                int result;
                // String.Compare here is culture-sensitive and case-sensitive, so names differing
                // only in case are not equal.
                if ((result = String.Compare(this.Name, attr.Name)) != 0)
                    return result;

                //check positional arguments
                result = SequenceComparer.Compare(PositionalArguments, attr.PositionalArguments);
                if (result != 0)
                    return result;

                //check named arguments
                return SequenceComparer.Compare(NamedArguments, attr.NamedArguments);
            }

            return -1;
        }

        int IComparable.CompareTo(object obj)
        {
            // The as cast turns a non-attribute into null, which CompareAttribute answers with -1
            // instead of throwing.
            return CompareAttribute(obj as IAttribute);
        }

        /// <summary>
        /// Finds the literals that start at the argument's start line and column in the
        /// expression's unit and returns the first one's Value. It returns null when the index is
        /// past the end, when the unit or region is missing, or when no literal starts there.
        /// </summary>
        public string GetParameterLiteral(int index)
        {
            int count = positionalArguments.Count;
            if (index < count)
            {
                IExpression expr = positionalArguments[index];
                if (expr.Unit != null)
                {
                    if (expr.Region != null)
                    {
                        LiteralCollection lits = expr.Unit.Literals.Filter(expr.Region.StartLine, expr.Region.StartColumn);
                        if (lits != null)
                        {
                            if (lits.Count > 0)
                            {
                                string ret = lits[0].Value;
                                if (ret != null)
                                {
                                    if (ret.Length > 0)
                                        ret = (ret.Trim(new char[] { ' ', '\"' }));
                                }
                                return ret;
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Walks the expression tree depth first and gives every nested expression the same parent
        /// as the top level. Nested expressions do not get their enclosing expression as parent.
        /// </summary>
        private void CorrectExpressionParents(ExpressionCollection coll, object parent)
        {
            for (int idx = 0, count = coll.Count; idx < count; idx++)
            {
                IExpression expr = coll[idx];
                expr.Parent = parent;

                if (expr.InnerExpressions != null)
                {
                    if (expr.InnerExpressions.Count > 0)
                    {
                        CorrectExpressionParents(expr.InnerExpressions, parent);
                    }
                }
            }
        }

        /// <summary>
        /// Only positional arguments are re-parented; named arguments and declaration identifiers
        /// keep whatever parents they had.
        /// </summary>
        public void SetParent(object parent)
        {
            if (positionalArguments != null)
            {
                CorrectExpressionParents(positionalArguments, parent);
            }
        }
        #endregion

        #region Cleanup
        public void PartialCleanup()
        {
            if (positionalArguments != null)
            {
                positionalArguments.PartialCleanup();
            }
        }
        #endregion

        #region Serialization
        /// <summary>
        /// Positional arguments and declaration identifiers are handed to the writer before being
        /// dropped. Named arguments are dropped without being written, and the link to the section
        /// is cleared, so after this call those properties return null.
        /// </summary>
        public void Serialize(System.IO.BinaryWriter writer)
        {
            if (positionalArguments != null)
            {
                positionalArguments.Serialize(writer);
                positionalArguments = null;
            }

            if (namedArguments != null)
            {
                namedArguments = null;
            }

            if (declarationIdentifiers != null)
            {
                declarationIdentifiers.Serialize(writer);
                declarationIdentifiers = null;
            }

            parentSection = null;
        }
        #endregion
    }
    #endregion
}
