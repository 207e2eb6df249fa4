#region Imports

using System;
using System.Collections;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Refactoring.Resolvers;
using TalreLio.Refactoring.Utils;

#endregion // Imports

namespace TalreLio.Refactoring.Commands
{
    /// <summary>
    ///		This refactoring command searches for the identifiers that represent the specified member
    ///		in every type of the solution that can see it.
    /// </summary>
    public class SearchForMemberCommand : AbstractSearchTypeCommand
    {
        #region Protected fields

        protected IMember _member;
        protected IProgressMonitor _pm;
        protected bool _isSearchOverloads;
        protected bool _isSearchMembersOverloads;
        protected MemberCollection _overloadMembers = new MemberCollection();
        protected bool _isCaseSensitive = true;
        protected bool _searchInEnclosingType = true;
        protected bool _usedInRefOutArguments;

        #endregion // Protected fields

        #region Constructors

        protected SearchForMemberCommand()
        {
        }

        public SearchForMemberCommand(IMember member, IProgressMonitor pm)
            : this(member, pm, false)
        {
        }

        public SearchForMemberCommand(IMember member, IProgressMonitor pm, bool isSearchOverloads)
        {
            _member = member;
            _pm = pm;
            _isSearchOverloads = isSearchOverloads;
            _currentType = (IClassBase)member.Parent;
            _currentProjectFile = member.ProjectFile;
            _sourceName = member.DeclarationIdentifier != null ? member.DeclarationIdentifier.Name : member.Name;
            _isCaseSensitive = _currentProjectFile.Project.CaseSensitive;
            _referencedExpressions = new ExpressionCollection(10);
        }

        #endregion // Constructors

        /// <summary>
        /// Whether the declaring type itself is searched too (its local references).
        /// </summary>
        public bool SearchInEnclosingType
        {
            get { return _searchInEnclosingType; }
            set { _searchInEnclosingType = value; }
        }

        public bool SearchForEncapsulateField
        {
            get { return _searchForEncapsulateField; }
            set { _searchForEncapsulateField = value; }
        }

        /// <summary>
        /// Set by Run when a found reference is passed as a ref or out argument.
        /// </summary>
        public bool UsedInRefOutArguments
        {
            get { return _usedInRefOutArguments; }
        }

        protected virtual IMember CurrentMember
        {
            get { return _member; }
        }

        /// <summary>
        /// The declaration comes first, then every type of the solution that can see the member,
        /// the declaring type last.
        /// </summary>
        public override void Run()
        {
            if (_isSearchOverloads)
            {
                PopulateOverloadMembers();
            }

            PopulateIdentifierRegionsFromDeclaration();

            ClassBaseCollection allClasses = new ClassBaseCollection();
            IProject project = _currentProjectFile.Project;
            using (ClassHelper ch = new ClassHelper())
            {
                ch.GetClassesFromSolution(project.Solution, project, _currentType, allClasses, false);
            }
            if (_searchInEnclosingType)
            {
                allClasses.Add(_currentType);
            }

            for (int i = 0; i < allClasses.Count && !_stop; i++)
            {
                PopulateIdentifiersFromType(allClasses[i]);
            }
        }

        /// <summary>
        /// Records the region of the member's own name, in a usage search too: a member whose
        /// search finds that one region only is unused.
        /// </summary>
        protected virtual void PopulateIdentifierRegionsFromDeclaration()
        {
            if (CurrentMember.DeclarationIdentifier == null)
            {
                return;
            }

            AddRegion(CurrentMember, CurrentMember.DeclarationIdentifier, _currentProjectFile);
        }

        protected override void PopulateIdentifiers(IProjectFile projectFile, IClassBase type, IdentifierCollection identifiers)
        {
            if (identifiers == null)
            {
                return;
            }

            for (int i = 0; i < identifiers.Count; i++)
            {
                IIdentifier id = identifiers[i];
                if (IsSearchedIdentifier(projectFile, type, id, null))
                {
                    AddRegion(id.Parent, id, projectFile);
                }
            }
        }

        protected override void PopulateIdentifiersFromExpression(IExpression expression)
        {
            if (expression == null)
            {
                return;
            }

            IdentifierCollection ids = expression.Identifiers;
            for (int i = 0; ids != null && i < ids.Count; i++)
            {
                IIdentifier id = ids[i];
                if (IsSearchedIdentifier(expression.ProjectFile, expression.ParentType as IClassBase, id, expression))
                {
                    AddRegion(expression, id, expression.ProjectFile);
                }
            }

            ExpressionCollection inner = expression.InnerExpressions;
            if (inner != null && inner.Count > 0)
            {
                PopulateIdentifiersFromExpressions(inner);
            }
        }

        /// <summary>
        /// Tells whether the identifier's definition is one of the overloads searched for.
        /// </summary>
        protected bool IsSearchedMember(IdentifierResolver resolver, IIdentifier identifier)
        {
            for (int i = 0; i < _overloadMembers.Count; i++)
            {
                if (resolver.IsSearchedIdentifier(identifier, _overloadMembers[i]))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Adds the identifier's region under its file; the owning expression is kept as a
        /// reference and, when identifiers are searched, the identifier under its region.
        /// </summary>
        protected void AddRegion(object parent, IIdentifier identifier, IProjectFile projectFile)
        {
            RegionCollection regions = new RegionCollection(1);
            regions.Add(identifier.Region);
            _projectFileRegions.Add(projectFile.FullName, new ProjectFileSortedRegions(projectFile, regions));

            IExpression expression = parent as IExpression;
            // A variable's initializer is reached through its statement too; it is listed once.
            if (expression != null && _referencedExpressions != null && _referencedExpressions.IndexOf(expression) < 0)
            {
                _referencedExpressions.Add(expression);
            }

            if (expression != null && (expression.ArgumentModifier == ParameterModifier.Ref || expression.ArgumentModifier == ParameterModifier.Out))
            {
                _usedInRefOutArguments = true;
            }

            if (_isSearchForPreview && !_memberRegionTable.ContainsKey(identifier.Region))
            {
                _memberRegionTable.Add(identifier.Region, expression != null ? expression.ParentMember : parent);
            }

            if (_isSearchForIdentifiers && !_memberIdentifierTable.ContainsKey(identifier.Region))
            {
                _memberIdentifierTable.Add(identifier.Region, identifier);
            }
        }

        private bool IsSearchedIdentifier(IProjectFile projectFile, IClassBase type, IIdentifier id, IExpression expression)
        {
            if (type == null || !string.Equals(_sourceName, id.Name,
                _isCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            MemberIdentifierResolver resolver = new MemberIdentifierResolver(
                type.TypeDeclarations[projectFile.FullName].NamespaceDeclaration, type, CurrentMember);
            // An identifier of an expression is resolved there first, as the other searches do.
            if (expression != null)
            {
                resolver.ResolveIdentifierFromExpression(id, expression, true);
            }
            if (id.Definition != null && resolver.IsSearchedIdentifier(id, CurrentMember))
            {
                return true;
            }

            return resolver.ResolveIdentifier(id) || (_isSearchOverloads && IsSearchedMember(resolver, id));
        }

        private void PopulateOverloadMembers()
        {
            _overloadMembers = new MemberCollection();
            IClassInterface type = _currentType as IClassInterface;
            if (type == null)
            {
                _overloadMembers.Add(CurrentMember);
                return;
            }

            MethodCollection methods = type.Methods;
            for (int i = 0; i < methods.Count; i++)
            {
                if (string.Equals(methods[i].Name, CurrentMember.Name,
                    _isCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase))
                {
                    _overloadMembers.Add(methods[i]);
                }
            }
        }
    }
}
