/*
 * Runs an identifier search by handing it to a specialised command, picked by the runtime kind of
 * the given code object: parameter, local variable or constant, member, type, or namespace. Each
 * branch copies this command's find-usage-only, preview and dispose-base-classes settings onto the
 * sub-command and runs it. It then copies the sub-command's result tables into the inherited
 * fields and disposes it in a finally block. The constructors chain, and each overload adds one
 * option to the one before it.
 */
using ExpressionEvaluation;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.Refactoring.Commands
{
	public sealed class SearchForIdentifiersCommand : AbstractSearchCommand
	{
		/// <summary>
		/// The code object to search for. Its runtime type alone decides which branch of Run
		/// executes.
		/// </summary>
		private object _memberDeclaration;
		/// <summary>
		/// Read only by the namespace branch, which passes it to TypeReferenceSearchCommand. It
		/// must therefore be set before Run for that case.
		/// </summary>
		private IIdentifier _identifier;
		/// <summary>
		/// Forwarded only to SearchForMemberCommand. The other branches ignore it.
		/// </summary>
		private bool _isRenameOverloads;

		public SearchForIdentifiersCommand(IProjectFile projectFile, object codeObject, IProgressMonitor pm)
		{
			_currentProjectFile = projectFile;
			_memberDeclaration = codeObject as object;
			_pm = pm;
		}

		public SearchForIdentifiersCommand(IProjectFile projectFile, object codeObject, IProgressMonitor pm, bool isRenameOverloads)
			: this(projectFile, codeObject, pm)
		{
			_isRenameOverloads = isRenameOverloads;
		}

		public SearchForIdentifiersCommand(IProjectFile projectFile, object codeObject, IProgressMonitor pm, bool isRenameOverloads, bool findUsageOnly)
			: this(projectFile, codeObject, pm, isRenameOverloads)
		{
			_findUsageOnly = findUsageOnly;
		}

		public SearchForIdentifiersCommand(IProjectFile projectFile, object codeObject, ClassBaseCollection typesToSkip, IProgressMonitor pm, bool isRenameOverloads, bool findUsageOnly)
			: this(projectFile, codeObject, pm, isRenameOverloads, findUsageOnly)
		{
			_typesToSkip = typesToSkip;
		}

		/// <summary>
		/// Holds whatever the last Run branch copied. If no branch matched, the inherited value is
		/// left unchanged.
		/// </summary>
		public ProjectFileSortedRegionsDictionary ProjectFileSortedRegions
		{
			get { return _projectFileRegions; }
		}

		public IIdentifier Identifier
		{
			set { _identifier = value; }
		}

		public override void Run()
		{
			// Branches are tested in order, so an object that implements interfaces from several
			// groups goes to the first matching branch.
			if (_memberDeclaration is IParameter)
			{
				ParameterUsageSearchCommand parameterDeclaration = new ParameterUsageSearchCommand(_memberDeclaration as IParameter, _pm);
				// The try/finally disposes the sub-command even if Run throws. Results are read
				// before disposal because the finally block runs afterwards.
				try
				{
					parameterDeclaration.FindUsageOnly = _findUsageOnly;
					parameterDeclaration.SearchForPreview = _isSearchForPreview;
					parameterDeclaration.DisposeBaseClasses = _disposeBaseClasses;

					parameterDeclaration.Run();

					_projectFileRegions = parameterDeclaration.ProjectFileRegions;
					_memberRegionTable = parameterDeclaration.MemberRegionTable;
				}
				finally
				{
					CommandDisposer.Dispose(parameterDeclaration);
				}
			}
			else if (_memberDeclaration is IVariable || _memberDeclaration is ILocalConstant)
			{
				SearchForLocalVariableCommand sfLocalVariableCmd = new SearchForLocalVariableCommand(_memberDeclaration as ILocalVariable, _pm);
				try
				{
					sfLocalVariableCmd.FindUsageOnly = _findUsageOnly;
					sfLocalVariableCmd.SearchForPreview = _isSearchForPreview;
					sfLocalVariableCmd.DisposeBaseClasses = _disposeBaseClasses;

					sfLocalVariableCmd.Run();

					_projectFileRegions = sfLocalVariableCmd.ProjectFileRegions;
					_memberRegionTable = sfLocalVariableCmd.MemberRegionTable;
					// Only the local-variable and member branches supply ReferencedExpressions.
					// The other branches leave _referencedExpressions as it was.
					_referencedExpressions = sfLocalVariableCmd.ReferencedExpressions;
				}
				finally
				{
					CommandDisposer.Dispose(sfLocalVariableCmd);
				}
			}
			else if (_memberDeclaration is IField || _memberDeclaration is IConstant
				|| _memberDeclaration is IPropertyBase || _memberDeclaration is IEvent
				|| _memberDeclaration is IMethod || _memberDeclaration is IEnumMember
				|| _memberDeclaration is IIndexer)
			{
				SearchForMemberCommand sfMemberCmd = new SearchForMemberCommand(_memberDeclaration as IMember, _pm, _isRenameOverloads);
				try
				{
					sfMemberCmd.FindUsageOnly = _findUsageOnly;
					sfMemberCmd.SearchForPreview = _isSearchForPreview;
					sfMemberCmd.DisposeBaseClasses = _disposeBaseClasses;

					sfMemberCmd.Run();

					_projectFileRegions = sfMemberCmd.ProjectFileRegions;
					_memberRegionTable = sfMemberCmd.MemberRegionTable;
					_referencedExpressions = sfMemberCmd.ReferencedExpressions;
				}
				finally
				{
					CommandDisposer.Dispose(sfMemberCmd);
				}
			}
			else if (_memberDeclaration is IClass || _memberDeclaration is IStruct
				|| _memberDeclaration is IInterface || _memberDeclaration is IEnum
				|| _memberDeclaration is IDelegate
				|| _memberDeclaration is IModule)
			{
				// This is the only branch that uses the project file and the types-to-skip
				// collection from the constructor.
				SearchForTypeCommand sfTypeCmd = new SearchForTypeCommand(_currentProjectFile, _memberDeclaration as IClassBase, _typesToSkip, _pm);
				try
				{
					sfTypeCmd.FindUsageOnly = _findUsageOnly;
					sfTypeCmd.SearchForPreview = _isSearchForPreview;
					sfTypeCmd.DisposeBaseClasses = _disposeBaseClasses;

					sfTypeCmd.Run();

					_projectFileRegions = sfTypeCmd.ProjectFileRegions;
					_memberRegionTable = sfTypeCmd.MemberRegionTable;
				}
				finally
				{
					CommandDisposer.Dispose(sfTypeCmd);
				}
			}
			else if (_memberDeclaration is INamespaceDeclaration || _memberDeclaration is INamespace)
			{
				TypeReferenceSearchCommand namespaceDeclaration = new TypeReferenceSearchCommand(
					_memberDeclaration as INamespaceDeclaration, _identifier, _pm);
				try
				{
					// FindUsageOnly is not forwarded here, so the namespace search runs with the
					// sub-command's own setting.
					namespaceDeclaration.SearchForPreview = _isSearchForPreview;
					namespaceDeclaration.DisposeBaseClasses = _disposeBaseClasses;

					namespaceDeclaration.Run();

					_projectFileRegions = namespaceDeclaration.ProjectFileRegions;
					_memberRegionTable = namespaceDeclaration.MemberRegionTable;
				}
				finally
				{
					CommandDisposer.Dispose(namespaceDeclaration);
				}
			}
		}
	}
}
