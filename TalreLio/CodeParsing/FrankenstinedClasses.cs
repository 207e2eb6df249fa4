/*
 * Builds the parser's type declarations and identifier nodes. Each factory method builds a new
 * declaration from a source region and looks up an existing declaration with the same fully
 * qualified name through the parser service, and for some kinds also in the unit's types table. On
 * a match the new declaration is merged into the existing object, so repeated declarations of one
 * name end up in a single object before its body is parsed. The identifier classes record a name,
 * region, parent and definition. IdentifierFactory picks an in-memory identifier or one whose name
 * and type are stored through SqlService, depending on SqlService.UseDB.
 */
using System;
using System.IO;
using System.Xml.XPath;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

using TalreLio.Core.Services;
using TalreLio.CodeObjectModel.Reflection;
using System.Collections;


namespace CodeParsing
{
    /// <summary>
    /// Only holds static helpers; the private constructor below stops instances from being created.
    /// </summary>
    internal sealed class TypeDeclarationFactory
    {
        private TypeDeclarationFactory() {}

        /// <summary>
        /// Builds a TypeParameter2 whose name is prefixed with parentName and a dot; for example,
        /// parentName "Outer" and name "T" give "Outer.T". The parser service is searched first and
        /// then unit.TypesTable. On a match the new declaration is merged into the found object and
        /// that object is returned; otherwise the new object is returned without being added to any
        /// table.
        /// </summary>
        public static TypeParameter2 ResolveType(ICompilationUnit unit, string parentName, INamespaceDeclaration namespaceDeclaration, IReturnType returnType)
        {
            TypeParameter2 type = new TypeParameter2(unit, namespaceDeclaration, returnType);
            type.FullyQualifiedName = parentName + "." + type.FullyQualifiedName;
            // A unit without a project is treated as case sensitive, and a null project name is
            // passed to the parser service.
            bool caseSensitive = true;
            if (unit.Project != null)
                caseSensitive = unit.Project.CaseSensitive;

            IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
            // The "as" cast gives null when the found object is not a TypeParameter2, so a
            // same-named object of another kind counts as not found and the types table is
            // searched next.
            TypeParameter2 tmp = parserService.GetTypeParameter(unit.Project != null ? unit.Project.Name : null, type.FullyQualifiedName, caseSensitive) as TypeParameter2;
            if (tmp == null)
                tmp = unit.TypesTable.SearchByFullName(type.FullyQualifiedName, caseSensitive) as TypeParameter2;
            if (tmp != null)
            {
                // Merges the new declaration, attributes, parent and unit into the existing object
                // before the reference is switched to it.
                tmp.AddDeclaration(type.CurrentTypeDeclaration, type.Attributes, type.Parent, type.CurrentTypeDeclaration.Unit);
                type = tmp;
            }

            return type;
        }

        /// <summary>
        /// Creates nothing and uses classBase's own fully qualified name. If nothing matches and
        /// classBase is not a TypeParameter2, the final cast returns null.
        /// </summary>
        public static TypeParameter2 ResolveType(ICompilationUnit unit, ITypeParameters typeParameters, INamespaceDeclaration namespaceDeclaration, IClassBase classBase)
        {
            bool caseSensitive = true;
            if (unit.Project != null)
                caseSensitive = unit.Project.CaseSensitive;

            IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
            TypeParameter2 tmp = parserService.GetTypeParameter(unit.Project != null ? unit.Project.Name : null, classBase.FullyQualifiedName, caseSensitive) as TypeParameter2;
            if (tmp == null)
                tmp = unit.TypesTable.SearchByFullName(classBase.FullyQualifiedName, caseSensitive) as TypeParameter2;
            if (tmp != null)
            {
                tmp.AddDeclaration(classBase.CurrentTypeDeclaration, classBase.Attributes, classBase.Parent, classBase.CurrentTypeDeclaration.Unit);
                classBase = tmp;
            }

            return classBase as TypeParameter2;
        }

        /// <summary>
        /// Order matters: the header is parsed first, then the lookup and merge run on
        /// n.FullyQualifiedName, then the object is added to the types table, and the body is
        /// parsed last. The body is therefore parsed into whichever object is returned, new or
        /// merged.
        /// </summary>
        public static ClassDeclaration2 CreateClass(IRegion region, INamespaceDeclaration namespaceDeclaration, IType parent, ICompilationUnit unit, AttributeSectionCollection attributes, MemberModifiers modifiers, IRegion bodyRegion)
        {
            ClassDeclaration2 n = new ClassDeclaration2(region, namespaceDeclaration, parent, unit, attributes, modifiers, bodyRegion);
            n.ParseClassHeader();

            bool caseSensitive = true;
            if (unit.Project != null)
                caseSensitive = unit.Project.CaseSensitive;

            IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
            ClassDeclaration2 tmp = parserService.GetClass(unit.Project != null ? unit.Project.Name : null, n.FullyQualifiedName, caseSensitive) as ClassDeclaration2;
            if (tmp == null)
                tmp = unit.TypesTable.SearchByFullName(n.FullyQualifiedName, caseSensitive) as ClassDeclaration2;
            if (tmp != null)
            {
                tmp.AddDeclaration(n.CurrentTypeDeclaration, n.Attributes, n.Parent, n.CurrentTypeDeclaration.Unit);
                n = tmp;
            }

            // The object is added whether it is newly built or the existing one found by the
            // lookup.
            unit.TypesTable.Add(n);
            n.ParseClassBody();
            return n;
        }

        /// <summary>
        /// Builds a StructDeclaration2 with ParseTypeDeclaration and ParseTypeBody and follows the
        /// same lookup, merge, register and body-parse sequence as CreateClass.
        /// </summary>
        public static StructDeclaration2 CreateInterface(IRegion region, INamespaceDeclaration namespaceDeclaration, IType parent, ICompilationUnit unit, AttributeSectionCollection attributes, MemberModifiers modifiers, IRegion bodyRegion)
        {
            StructDeclaration2 n = new StructDeclaration2(region, namespaceDeclaration, parent, unit, attributes, modifiers, bodyRegion);
            n.ParseTypeDeclaration();

            bool caseSensitive = true;
            if (unit.Project != null)
                caseSensitive = unit.Project.CaseSensitive;

            IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
            StructDeclaration2 tmp = parserService.GetClass(unit.Project != null ? unit.Project.Name : null, n.FullyQualifiedName, caseSensitive) as StructDeclaration2;
            if (tmp == null)
                tmp = unit.TypesTable.SearchByFullName(n.FullyQualifiedName, caseSensitive) as StructDeclaration2;
            if (tmp != null)
            {
                tmp.AddDeclaration(n.CurrentTypeDeclaration, n.Attributes, n.Parent, n.CurrentTypeDeclaration.Unit);
                n = tmp;
            }

            unit.TypesTable.Add(n);
            n.ParseTypeBody();
            return n;
        }

        /// <summary>
        /// Builds an InterfaceDeclaration. Only the parser service is searched, not
        /// unit.TypesTable, before the object is added to the table and its body is parsed.
        /// </summary>
        public static InterfaceDeclaration CreateStruct(IRegion region, INamespaceDeclaration namespaceDeclaration, IType parent, ICompilationUnit unit, AttributeSectionCollection attributes, MemberModifiers modifiers, IRegion bodyRegion)
        {
            InterfaceDeclaration n = new InterfaceDeclaration(region, namespaceDeclaration, parent, unit, attributes, modifiers, bodyRegion);
            n.ParseTypeHeader();

            bool caseSensitive = true;
            if (unit.Project != null)
                caseSensitive = unit.Project.CaseSensitive;

            IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
            InterfaceDeclaration tmp = parserService.GetClass(unit.Project != null ? unit.Project.Name : null, n.FullyQualifiedName, caseSensitive) as InterfaceDeclaration;
            if (tmp != null)
            {
                tmp.AddDeclaration(n.CurrentTypeDeclaration, n.Attributes, n.Parent, n.CurrentTypeDeclaration.Unit);
                n = tmp;
            }

            unit.TypesTable.Add(n);
            n.ParseInterfaceBody();
            return n;
        }

        /// <summary>
        /// Neither searches nor adds to unit.TypesTable. ParseSignature runs after the merge, so
        /// the signature is parsed on the object that is returned.
        /// </summary>
        public static DelegateParser CreateDelegate(IRegion region, INamespaceDeclaration namespaceDeclaration, IType parent, ICompilationUnit unit, AttributeSectionCollection attributes, MemberModifiers modifiers, IRegion bodyRegion)
        {
            DelegateParser n = new DelegateParser(region, namespaceDeclaration, parent, unit, attributes, modifiers, bodyRegion);
            n.ParseDeclaration();

            bool caseSensitive = true;
            if (unit.Project != null)
                caseSensitive = unit.Project.CaseSensitive;

            IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
            DelegateParser tmp = parserService.GetDelegate(unit.Project != null ? unit.Project.Name : null, n.FullyQualifiedName, caseSensitive) as DelegateParser;
            if (tmp != null)
            {
                tmp.AddDeclaration(n.CurrentTypeDeclaration, n.Attributes, n.Parent, n.CurrentTypeDeclaration.Unit);
                n = tmp;
            }

            n.ParseSignature();
            return n;
        }

        /// <summary>
        /// Like CreateDelegate, this only looks in the parser service and does not register the
        /// enum in unit.TypesTable before ParseBody.
        /// </summary>
        public static EnumDeclaration2 CreateEnum(IRegion region, INamespaceDeclaration namespaceDeclaration, IType parent, ICompilationUnit unit, AttributeSectionCollection attributes, MemberModifiers modifiers, IRegion bodyRegion)
        {
            EnumDeclaration2 n = new EnumDeclaration2(region, namespaceDeclaration, parent, unit, attributes, modifiers, bodyRegion);
            n.ParseHeader();

            bool caseSensitive = true;
            if (unit.Project != null)
                caseSensitive = unit.Project.CaseSensitive;

            IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
            EnumDeclaration2 tmp = parserService.GetEnum(unit.Project != null ? unit.Project.Name : null, n.FullyQualifiedName, caseSensitive) as EnumDeclaration2;
            if (tmp != null)
            {
                tmp.AddDeclaration(n.CurrentTypeDeclaration, n.Attributes, n.Parent, n.CurrentTypeDeclaration.Unit);
                n = tmp;
            }

            n.ParseBody();
            return n;
        }
    }

    /// <summary>
    /// Identifiers sort by their regions, and Clone gives a shallow copy. Subclasses choose where
    /// the name and type are stored.
    /// </summary>
    internal abstract class IdentifierBase : IIdentifier, IComparable, IScope, ICloneable
    {
        protected IRegion region;
        protected object definition;
        protected object parent;

        public abstract IdentifierType Type { get; set; }
        public abstract string Name { get; set; }

        public virtual IRegion Region     { get { return region; }     set { region = value; } }
        public virtual object Definition  { get { return definition; } set { definition = value; } }
        public virtual object Parent      { get { return parent; }      set { parent = value; } }

        /// <summary>
        /// Follows Parent links through expressions until one has ExpressionType.Invocation. It
        /// returns null when the chain reaches null or a parent that is not an IExpression.
        /// </summary>
        public IExpression GetInvocationExpression()
        {
            IExpression invExpr = parent as IExpression;
            while (invExpr != null && invExpr.ExpressionType != ExpressionType.Invocation)
                invExpr = invExpr.Parent as IExpression;
            return invExpr;
        }

        /// <summary>
        /// When the definition is an IMemberChild, only simple names qualify, and member or element
        /// access forms are rejected.
        /// </summary>
        public IExpression GetAssignmentExpression()
        {
            IExpression assignExpr = Parent as IExpression;
            if (definition != null && definition is IMemberChild)
                assignExpr = FindAssignmentExpression(assignExpr, false);
            else
                assignExpr = FindAssignmentExpression(assignExpr, true);
            // In Ruby projects an assignment inside a declaration context is not reported, so null
            // is returned.
            if (assignExpr != null && assignExpr.ParentMember != null && assignExpr.ParentMember.ProjectFile.Project.Language == ProjectLanguage.Ruby && IsInDeclaration(assignExpr))
                assignExpr = null;

            return assignExpr;
        }

        /// <summary>
        /// Only the kind check uses the expression argument; the upward walk starts from this
        /// identifier's Parent. Matching shape: Parent is an IndexerCall inside an
        /// ArrayInitialization, which may be wrapped in an ArrayCreation, and that node is the
        /// first inner expression of an Assignment. Every other shape returns null.
        /// </summary>
        private IExpression FindAssignmentExpression(IExpression expression, bool allowMemberAccess)
        {

            if (expression != null && (expression.ExpressionType == ExpressionType.SimpleName || (allowMemberAccess && (expression.ExpressionType == ExpressionType.MemberAccess || expression.ExpressionType == ExpressionType.ElementAccess))))
            {
                IExpression assignExpr = Parent as IExpression;
                if (assignExpr != null && assignExpr.ExpressionType == ExpressionType.IndexerCall)
                {
                    assignExpr = assignExpr.Parent as IExpression;
                    if (assignExpr != null && (assignExpr.ExpressionType == ExpressionType.ArrayInitialization))
                    {
                        // When an ArrayCreation wraps the initialization, the walk steps up to it,
                        // so that node is compared with the assignment's first operand.
                        IExpression creationExpr = assignExpr.Parent as IExpression;
                        if (creationExpr != null && creationExpr.ExpressionType == ExpressionType.ArrayCreation)
                            assignExpr = assignExpr.Parent as IExpression;

                        // This requires the array node to be exactly InnerExpressions[0] of the
                        // assignment; for example, an array on the right-hand side of the
                        // assignment does not match.
                        IExpression outerExpr = assignExpr.Parent as IExpression;
                        if (outerExpr != null)
                            if (outerExpr.ExpressionType == ExpressionType.Assignment)
                                if (outerExpr.InnerExpressions[0] == assignExpr)
                                    return outerExpr;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Climbs through expression parents to the nearest statement. It returns true only if that
        /// statement is a using, parameter, property, variable, global variable or field
        /// declaration. A parent that is neither a statement nor an expression ends the walk with
        /// false.
        /// </summary>
        private static bool IsInDeclaration(IExpression expression)
        {
            object current = expression.Parent;
            while (current != null)
            {
                IStatement statement = current as IStatement;
                if (statement != null)
                {
                    if (statement.StatementType == StatementType.Using || 
                        statement.StatementType == StatementType.Parameter ||
                        statement.StatementType == StatementType.Property || 
                        statement.StatementType == StatementType.VariableDeclaration ||
                        statement.StatementType == StatementType.GlobalVariable ||
                        statement.StatementType == StatementType.Field)
                        return true;
                    else
                        return false;
                }

                IExpression parentExpr = current as IExpression;
                if (parentExpr == null)
                    break;

                current = parentExpr.Parent;
            }
            return false;
        }

        /// <summary>
        /// Compares regions with Comparer.Default, so a null region sorts before a non-null one. A
        /// null other returns -1, which puts this identifier first.
        /// </summary>
        public virtual int CompareByRegion(IIdentifier other)
        {
            if (other != null)
                return Comparer.Default.Compare(region, other.Region);
            return -1;
        }

        /// <summary>
        /// Objects that are not IIdentifier become null and compare as -1.
        /// </summary>
        int IComparable.CompareTo(object obj)
        {
            return CompareByRegion(obj as IIdentifier);
        }

        public virtual object Clone()
        {
            // The copy is shallow: region, definition and parent refer to the same objects as the
            // original.
            return this.MemberwiseClone();
        }

        /// <summary>
        /// Sets the end line to the start line, so the identifier's region covers one line.
        /// </summary>
        protected void CollapseEndLine()
        {
            if (region != null)
                region.EndLine = region.StartLine;
        }

        public abstract void PartialCleanup();
        public abstract void Cleanup();
        public abstract void Serialize(BinaryWriter writer);
    }

    internal abstract class NamedIdentifierBase : IdentifierBase
    {
        protected IdentifierType identifierType;
        protected string name = String.Empty;

        public override IdentifierType Type  { get { return identifierType; }  set { identifierType = value; } }
        public override string Name          { get { return name; }  set { name = value; } }

        /// <summary>
        /// Drops only the resolved definition and keeps the name, region and parent.
        /// </summary>
        public override void PartialCleanup()
        {
            definition = null;
        }

        /// <summary>
        /// After cleanup Name returns null rather than the String.Empty it starts with.
        /// </summary>
        public override void Cleanup()
        {
            region = null;
            definition = null;
            parent = null;
            name = null;
        }

        public override void Serialize(BinaryWriter writer)
        {
            region = null;
            definition = null;
            parent = null;
            name = null;
        }
    }

    /// <summary>
    /// Keeps the name, type, region, parent and definition in fields.
    /// </summary>
    internal sealed class MemoryIdentifier : NamedIdentifierBase
    {
        public MemoryIdentifier(string identifierName, IRegion identifierRegion, object identifierParent, IdentifierType type)
        {
            name = identifierName;
            region = identifierRegion;
            parent = identifierParent;
            identifierType = type;
            // This is a bit-flag test. When the Definition flag is set, this identifier is the
            // defining occurrence, so its parent also serves as its definition.
            if ((type & IdentifierType.Definition) == IdentifierType.Definition)
                definition = identifierParent;

            CollapseEndLine();
        }
    }

    /// <summary>
    /// Type and Name are not held in fields. Each get and set goes to SqlService with recordId and
    /// a named query, while region, definition and parent stay in memory.
    /// </summary>
    internal abstract class DatabaseIdentifierBase : IdentifierBase
    {
        protected int recordId;

        public override IdentifierType Type  
        { 
            get
            {
                return (IdentifierType)SqlService.GetIntValue(recordId, "Identifier.Get.Type"); 
            }
            set
            {
                SqlService.SetIntValue(recordId, "Identifier.Set.Type", (int)value);
            }    
        }
        public override string Name               
        { 
            get
            {
                return SqlService.GetStringValue(recordId, "Identifier.Get.Name"); 
            }
            set
            {
                SqlService.SetStringValue(recordId, "Identifier.Set.Name", value);
            }   
        }

        /// <summary>
        /// MemberwiseClone copies recordId. When the database is in use, a new record is created
        /// from the current Name and Type, so changes to the clone do not write to the original's
        /// record.
        /// </summary>
        public override object Clone()
        {
            IIdentifier id = (IIdentifier)this.MemberwiseClone();
            if (SqlService.UseDB)
                ((DatabaseIdentifierBase)id).CreateDatabaseRecord();
            return id;
        }

        /// <summary>
        /// Reads Name and Type from the current record, creates a new record with those values and
        /// replaces recordId with its key.
        /// </summary>
        internal virtual void CreateDatabaseRecord()
        {
            recordId = SqlService.CreateRecord(Name, Type);
        }

        /// <summary>
        /// These are empty, so the fields kept in memory are not cleared, unlike in
        /// NamedIdentifierBase.
        /// </summary>
        public override void PartialCleanup()
        {
        }

        public override void Cleanup()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
        }
    }

    internal sealed class DatabaseIdentifier : DatabaseIdentifierBase
    {
        /// <summary>
        /// Only the name and type are sent to a new record; region and parent stay in fields.
        /// </summary>
        public DatabaseIdentifier(string identifierName, IRegion identifierRegion, object identifierParent, IdentifierType type)
        {
            region = identifierRegion;
            parent = identifierParent;
            recordId = SqlService.CreateRecord(identifierName, type);
            if ((type & IdentifierType.Definition) == IdentifierType.Definition)
                definition = identifierParent;

            CollapseEndLine();
        }
    }

    internal sealed class IdentifierFactory
    { 
        private IdentifierFactory(){}

        /// <summary>
        /// The storage choice is made on each call from the current value of SqlService.UseDB.
        /// </summary>
        public static IIdentifier CreateIdentifier(string identifierName, IRegion identifierRegion, object identifierParent, IdentifierType type)
        {
            if (!SqlService.UseDB)
                return new MemoryIdentifier(identifierName, identifierRegion, identifierParent, type);

            return new DatabaseIdentifier(identifierName, identifierRegion, identifierParent, type);
        }
    }

    /// <summary>
    /// Adds a fully qualified name held in a field next to the short Name.
    /// </summary>
    internal abstract class TypeIdentifierBase : NamedIdentifierBase, ITypeIdentifier, IIdentifier, IComparable, IScope, ICloneable
    {
        protected string fullyQualifiedName;

        public virtual string FullyQualifiedName  { get { return fullyQualifiedName; }  set { fullyQualifiedName = value; } }
    }

    internal sealed class TypeIdentifier : TypeIdentifierBase
    {
        /// <summary>
        /// Unlike MemoryIdentifier, this constructor does not set the definition from the
        /// Definition flag. It also takes type before parent.
        /// </summary>
        public TypeIdentifier(string qualifiedName, string identifierName, IRegion identifierRegion, IdentifierType type, object identifierParent)
        {
            name = identifierName;
            region = identifierRegion;
            fullyQualifiedName = qualifiedName;
            parent = identifierParent;
            identifierType = type;

            CollapseEndLine();
        }
    }
}
