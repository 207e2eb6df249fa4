/*
 * Holds the shared state of a local variable or constant declaration: owner, type, unit,
 * statement, identifier, initializer and region. The fully qualified name lives either in a
 * database record or in a plain field depending on SqlService.UseDB, and Name and GetQualifier
 * split that string at its last dot. Comparison orders by name using the project's case
 * sensitivity and then by return type, and Cleanup releases child objects and drops references.
 */
#pragma warning disable 1591
using System;
using System.IO;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace CodeParsing
{
    internal abstract class VariableDeclarationBase : ILocalVariable, IMemberChild, IClassContent, IReturnTypeContent, IScope, IComparable, IInitExpression, IDeclarationIdentifier
    {
        /// <summary>
        /// Record key used only when SqlService.UseDB is true; StoredName holds the name otherwise.
        /// </summary>
        protected int MemberRecordId;

        protected string StoredName;

        protected IMember Owner;

        protected IReturnType TypeReference;

        protected ICompilationUnit Unit;

        protected IStatement StatementBody;

        protected IIdentifier Identifier;

        protected IExpression Initializer;

        protected IRegion SourceRegion;

        protected bool UnitTestFlag = false;

        protected bool AssignedFlag = true;

        protected VariableDeclarationBase ()
        {
        }

        public virtual IRegion Region
        {
            get =>
                SourceRegion;
            set =>
                SourceRegion = value;
        }

        public virtual IStatement Statement =>
            StatementBody;

        public virtual IExpression InitExpression
        {
            get =>
                Initializer;
            set =>
                Initializer = value;
        }

        public IMember Parent =>
            Owner;

        public virtual string FullyQualifiedName
        {
            get =>
                (SqlService.UseDB
                    ? SqlService.GetStringValue(MemberRecordId, "Member.Get.FullyQualifiedName")
                    : StoredName);
            set
            {
                if (SqlService.UseDB) {
                    SqlService.SetStringValue(MemberRecordId, "Member.Set.FullyQualifiedName", value);
                } else {
                    StoredName = value;
                }
            }
        }

        public virtual string Name
        {
            get
            {
                // The short name is the text after the last dot, so "A.B.c" gives "c"; a name
                // without a dot is returned whole and a null name stays null.
                string strFullyQualifiedName = FullyQualifiedName;
                if (strFullyQualifiedName == null) {
                    return (null);
                }
                int idLastIndex = strFullyQualifiedName.LastIndexOf('.');
                if (idLastIndex >= 0) {
                    return (strFullyQualifiedName.Substring(idLastIndex + 1));
                }
                return (strFullyQualifiedName);
            }
        }

        public virtual string GetQualifier ()
        {
            // The qualifier is the text before the last dot, so "A.B.c" gives "A.B"; a name
            // without a dot gives an empty string and a null name gives null.
            string strFullyQualifiedName = FullyQualifiedName;
            if (strFullyQualifiedName == null) {
                return (null);
            }
            int idLastIndex = strFullyQualifiedName.LastIndexOf('.');
            if (idLastIndex >= 0) {
                return (strFullyQualifiedName.Substring(0, idLastIndex));
            }
            return (string.Empty);
        }

        public virtual IReturnType ReturnType
        {
            get =>
                TypeReference;
            set =>
                TypeReference = value;
        }

        public virtual ICompilationUnit GetUnit ()
        {
            return (Unit);
        }

        public virtual IIdentifier DeclarationIdentifier
        {
            get =>
                Identifier;
            set =>
                Identifier = value;
        }

        public bool IsUnitTested
        {
            get =>
                UnitTestFlag;
            set =>
                UnitTestFlag = value;
        }

        public bool IsAssigned
        {
            get =>
                AssignedFlag;
            set =>
                AssignedFlag = value;
        }

        public virtual int CompareToVariable (ILocalVariable other)
        {
            if (other != null) {
                // Owner and its project file must be set whenever other is non-null, since the
                // project decides between ordinal and ordinal-ignore-case comparison.
                int idCount = string.Compare(Name, other.Name, (Owner.ProjectFile.Project.CaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase));
                if (idCount != 0) {
                    return (idCount);
                }
                // When names match, the return types decide the order; with no return type, or a
                // null other, the result is -1.
                if (ReturnType != null) {
                    return (ReturnType.CompareTo(other, other.ReturnType, Owner.ProjectFile.Project.CaseSensitive));
                }
            }
            return (-1);
        }

        public virtual void Cleanup ()
        {
            // Each child is cleaned before its reference is cleared; the identifier is cleaned but
            // its reference is kept.
            if (Initializer != null) {
                Initializer.Cleanup();
                Initializer = null;
            }
            if (TypeReference != null) {
                TypeReference.Cleanup();
                TypeReference = null;
            }
            if (Identifier != null) {
                Identifier.Cleanup();
            }
            StatementBody = null;
            Owner = null;
            Unit = null;
            SourceRegion = null;
        }

        public virtual void Serialize (BinaryWriter writer)
        {
            // Only the type reference is written; the initializer and statement references are
            // cleared as a side effect, and nothing is written when there is no type.
            if (Initializer != null) {
                Initializer = null;
            }
            if (StatementBody != null) {
                StatementBody = null;
            }
            if (TypeReference != null) {
                TypeReference.Serialize(writer);
            }
        }

        int IComparable.CompareTo (object other)
        {
            // Any object that is not an ILocalVariable becomes null here, so CompareToVariable
            // returns -1 for it.
            return (CompareToVariable(other as ILocalVariable));
        }
    }
}
