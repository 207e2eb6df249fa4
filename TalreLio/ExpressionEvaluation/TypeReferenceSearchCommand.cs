/*
 * Finds references to one namespace declaration by scanning every compilation unit gathered for
 * the solution and keeping identifiers whose name matches the source identifier and which a
 * NamespaceIdentifierResolver resolves against the target namespace. The constructor must run
 * first, because it sets the project, the case sensitivity, the resolved namespace and the source
 * name that every matching step reads. Run checks namespace declarations and their usings, then
 * each type, and finally the assembly attribute sections merged across projects. Every hit goes
 * through AddIdentifier, which records its region under the project file and, for preview
 * searches, also in the member region table.
 */
using System;
using System.Collections;
using System.Resources;

using TalreLio.Core;
using TalreLio.Core.Services;
using TalreLio.Util;
using TalreLio.Refactoring.Commands;

using TalreLio.CodeObjectModel.Reflection;

namespace ExpressionEvaluation
{
	/// <summary>
	/// Searches the references to a namespace declaration.
	/// </summary>
	internal sealed class TypeReferenceSearchCommand : AbstractSearchTypeCommand
	{
		INamespaceDeclaration _namespaceDeclaration;
		/// <summary>
		/// Target namespace looked up by the parser service and given to every resolver that is
		/// created.
		/// </summary>
		INamespace _namespace;
		IProject _project;
		/// <summary>
		/// The constructor replaces this default with the project's setting, which then picks
		/// Ordinal or OrdinalIgnoreCase in every name comparison.
		/// </summary>
		bool _caseSensitive = true;

		public TypeReferenceSearchCommand(INamespaceDeclaration namespaceDeclaration, IIdentifier identifier, IProgressMonitor pm) : base()
		{
			_namespaceDeclaration = namespaceDeclaration;
			// The order here matters: the project file gives the project, and the project gives
			// the case sensitivity that the namespace lookup below needs.
			_currentProjectFile = _namespaceDeclaration.ProjectFile;

			_project = _currentProjectFile.Project;
			_caseSensitive = _project.CaseSensitive;

			IParserService parserService  = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
			_namespace = parserService.GetNamespace(namespaceDeclaration.FullyQualifiedName, _project, _caseSensitive);

			_sourceIdentifier = identifier;
			// This inherited name is compared against every candidate identifier, and a null name
			// makes every comparison fail.
			_sourceName = _sourceIdentifier.Name;
			_sourceRegion = _sourceIdentifier.Region;
			_pm = pm;
		}

		protected override void Dispose (bool disposing)
		{
			// Nothing is released on the finalizer path; the base dispose and the class-base
			// cleanup run only on an explicit dispose.
			if (disposing) 
			{
				base.Dispose (disposing);
				DisposeClassBaseClasses();
			}
		}

		public override void Run()
		{
			// Searching on Attribute
			Hashtable attributeSections = new Hashtable();

			
			ISolution solution = _project.Solution;
			
			CompilationUnitCollection compilationUnitCollection = new CompilationUnitCollection();
			// Collects the units for the whole solution, with the current project passed as the
			// starting point.
			CompilationUnitHelper.AddSolutionCompilationUnits (solution, _project, compilationUnitCollection);

			ProjectListDictionary projects = solution.Projects;
			
			if (projects != null)
			{
				int projectCount = projects.Count;
				for (int projectIndex = 0; projectIndex < projectCount; projectIndex++) 
				{
					IProject proj = projects[projectIndex];
					foreach (DictionaryEntry de in proj.AssemblyAttributes)
					{
						// For a duplicate key, only the first project's attribute sections are
						// kept; a later project with the same key is ignored.
						if (!attributeSections.Contains(de.Key))
							attributeSections.Add(de.Key, de.Value);
					}
				}
			}
			
			int compilationUnitCount = compilationUnitCollection.Count;
			
			if (_pm != null)
				_pm.BeginProgress(String.Empty, compilationUnitCount);
			
			for (int compilationUnitIndex = 0; compilationUnitIndex < compilationUnitCount; compilationUnitIndex++) 
			{
				// The progress monitor is given the zero-based index before each unit is
				// processed.
				if (_pm != null)
					_pm.Worked(compilationUnitIndex);
				
				ICompilationUnit compilationUnit = compilationUnitCollection[compilationUnitIndex];

				// Searching Namespace
				NamespaceDeclarationCollection namespaceDeclarations = compilationUnit.NamespaceDeclarations;
				int namespaceDeclarationCount = namespaceDeclarations.Count;
				
				INamespaceDeclaration namespaceDeclaration = null;

				for (int namespaceDeclarationIndex = 0; namespaceDeclarationIndex < namespaceDeclarationCount; namespaceDeclarationIndex++) 
				{
					namespaceDeclaration = namespaceDeclarations[namespaceDeclarationIndex];
					// Each namespace declaration is checked for its own identifiers and then for
					// the identifiers in its using directives.
					PopulateIdentifiersFromNamespaceDeclaration (namespaceDeclaration.ProjectFile, namespaceDeclaration, namespaceDeclaration.DeclarationIdentifiers);
					PopulateIdentifiersFromUsings(namespaceDeclaration.ProjectFile, namespaceDeclaration);
				}
				
				// Searching ITypes (Classes, Interfaces, Enums, structs ...)
				ClassBaseCollection typeTable = compilationUnit.TypesTable;
				int typeCount = typeTable.Count;
				
				for (int typeIndex = 0; typeIndex < typeCount; typeIndex++)
				{
					// The type is stored in the inherited current-type field before the base type
					// walk runs.
					_currentType = typeTable[typeIndex];
					PopulateIdentifiersFromType(_currentType);
				}
			}
			
			// Attribute sections are scanned only after every compilation unit is done, with no
			// project file passed.
			if (attributeSections != null)
			{
				IDictionaryEnumerator en = attributeSections.GetEnumerator();
				while (en.MoveNext())
				{
					DictionaryEntry de = (DictionaryEntry) en.Current;
					AttributeSectionCollection asc = (AttributeSectionCollection) de.Value;
					PopulateIdentifiersFromAttributes (null, asc);
				}
			}
			
			if (_pm != null) 
				_pm.Done();
		}

		/// <summary>
		/// Plain usings and aliases are matched the same way, with the enclosing namespace
		/// declaration as the resolution context and no type.
		/// </summary>
		protected void PopulateIdentifiersFromUsings(IProjectFile projectFile, INamespaceDeclaration namespaceDeclaration)
		{
			if (namespaceDeclaration != null) 
			{			
				IUsing usings = namespaceDeclaration.Using;

				if (usings != null)
				{
					UsingMemberCollection usingMemberCollection = usings.Usings;
					int usingCount = usingMemberCollection.Count;
					
					for (int i = 0; i < usingCount; i++)
					{
						PopulateIdentifiersFromNamespaceDeclaration (projectFile, namespaceDeclaration, usingMemberCollection[i].DeclarationIdentifiers);
					}
				
					UsingMemberListDictionary aliases = usings.Aliases;
				
					int usingAliasCount = aliases.Count;
				
					for (int i = 0; i < usingAliasCount; i++)
					{
						PopulateIdentifiersFromNamespaceDeclaration (projectFile, namespaceDeclaration, aliases[i].DeclarationIdentifiers);
					}
				}
			}
		}

		protected override void PopulateIdentifiersFromExpression (IExpression expression, IAttribute attribute)
		{
			// A null expression is skipped; otherwise the matching identifiers are resolved, and
			// then the nested expressions are walked through the base collection walker.
			if (expression != null) 
			{
				IdentifierCollection identifierCollection = expression.Identifiers;
			
				int identifierCount = identifierCollection.Count;
				IIdentifier identifier = null;
				
				for (int i = 0; i < identifierCount; i++)
				{
					identifier = identifierCollection[i];
					
					// With case sensitivity off, a source name "Foo" matches an identifier named
					// "foo"; a name match alone does not count as a reference until the resolver
					// accepts it.
					if (_sourceName != null && String.Compare (_sourceName, identifier.Name, _caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0) 
					{
						ITypeDeclaration parentTypeDeclaration = expression.ParentTypeDeclaration;
						IClassBase parentClass = expression.ParentType as IClassBase;
						// A new resolver is built for each name match, using the namespace
						// declaration of the expression's parent type declaration (or null) and
						// the parent type when it is a class base.
						NamespaceIdentifierResolver namespaceProcessor = new NamespaceIdentifierResolver(parentTypeDeclaration != null ?parentTypeDeclaration.NamespaceDeclaration : null, parentClass, _namespace, _caseSensitive);
						
						if (namespaceProcessor.ResolveIdentifierFromExpression(identifier, expression)) 
						{
							AddIdentifier(identifier, expression.ProjectFile);
						}
					}
				}
				
				ExpressionCollection innerExpressions = expression.InnerExpressions;
				if (innerExpressions != null)
				{
					if (innerExpressions.Count > 0)
					{
						PopulateIdentifiersFromExpressions(innerExpressions);
					}
				}
			}
		}

		protected override void PopulateIdentifiersFromExpression(IExpression expression)
		{
			PopulateIdentifiersFromExpression (expression, null);
		}

		/// <summary>
		/// Works like the three-argument overload but also passes a type to the resolver; the
		/// parameter order tells the two overloads apart.
		/// </summary>
		private void PopulateIdentifiersFromNamespaceDeclaration(INamespaceDeclaration namespaceDeclaration, IProjectFile projectFile, IClassBase type, IdentifierCollection identifierCollection)
		{
			int identifierCount = identifierCollection.Count;
			IIdentifier identifier = null;
				
			for (int i = 0; i < identifierCount; i++)
			{
				identifier = identifierCollection[i];
					
				if (_sourceName != null && String.Compare (_sourceName, identifier.Name, _caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0) 
				{
					NamespaceIdentifierResolver namespaceProcessor = new NamespaceIdentifierResolver(namespaceDeclaration, type, _namespace, _caseSensitive);

					if (namespaceProcessor.ResolveIdentifier(identifier)) 
					{
						AddIdentifier(identifier, projectFile);
					}
				}
			}
		}

		private void PopulateIdentifiersFromNamespaceDeclaration(IProjectFile projectFile, INamespaceDeclaration namespaceDeclaration, IdentifierCollection identifierCollection)
		{
			int identifierCount = identifierCollection.Count;
			IIdentifier identifier = null;
				
			for (int i = 0; i < identifierCount; i++)
			{
				identifier = identifierCollection[i];
					
				if (_sourceName != null && String.Compare (_sourceName, identifier.Name, _caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0) 
				{
					NamespaceIdentifierResolver namespaceProcessor = new NamespaceIdentifierResolver(namespaceDeclaration, null, _namespace, _caseSensitive);

					if (namespaceProcessor.ResolveIdentifier(identifier)) 
					{
						AddIdentifier(identifier, projectFile);
					}
				}
			}
		}

		/// <summary>
		/// With a type given, the last identifier is never examined here; for identifiers A, B and
		/// C, only A and B are checked. With no type, all identifiers are checked.
		/// </summary>
		protected override void PopulateIdentifiers (IProjectFile projectFile, IClassBase type, IdentifierCollection identifiers) 
		{
			int identifierCount = identifiers.Count;
			IIdentifier identifier = null;
			
			for (int i = 0; i < identifierCount; i++)
			{
				// will be handled in PopulateIdentifiersFromType ()
				if (type != null && i == identifierCount - 1)
				{
					// Returning here ends the loop, which is safe because this is always the final
					// index.
					return;
				}
				
				identifier = identifiers[i];
				
				if (_sourceName != null && String.Compare (_sourceName, identifier.Name, _caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0) 
				{	
					INamespaceDeclaration namespaceDeclaration = null;

					if (type != null) 
					{
						if (type.TypeDeclarations != null) 
						{
							// The namespace context is the type's declaration in this particular
							// file, looked up by the file's full name; if none is found, the
							// resolver gets a null declaration.
							ITypeDeclaration nullTypeDeclaration = type.TypeDeclarations[projectFile.FullName];
							if (nullTypeDeclaration != null) 
							{
								namespaceDeclaration = nullTypeDeclaration.NamespaceDeclaration;
							}
						}
					}
					
					NamespaceIdentifierResolver namespaceProcessor = new NamespaceIdentifierResolver(namespaceDeclaration, type, _namespace, _caseSensitive);

					if (namespaceProcessor.ResolveIdentifier(identifier)) 
					{
						AddIdentifier(identifier, projectFile);
					}
				}
			}
		}
		
		/// <summary>
		/// Used to add identifiers to find in the collection
		/// </summary>
		private void AddIdentifier(IIdentifier identifier, IProjectFile projectFile)
		{
			// Each hit gets its own one-element region collection, so each identifier is recorded
			// as a separate sorted-regions entry.
			RegionCollection regionCollection = new RegionCollection(1);
			IRegion region = identifier.Region;
			
			regionCollection.Add(region);
			
			if (_isSearchForPreview) 
			{
				try 
				{
					// The preview table keeps one entry per region and maps it to the identifier's
					// parent when that parent is a namespace declaration, otherwise to null.
					if (!_memberRegionTable.Contains(region))
					{
						_memberRegionTable.Add(region, identifier.Parent as INamespaceDeclaration);
					}
				} 
				catch (Exception ex) 
				{
					// A failure while filling the preview table is logged rather than rethrown, so
					// the hit is still recorded below.
					IHandledExceptionService updateReporterService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
					updateReporterService.LogExceptionHandler(ex);
				}
			}
		
			ProjectFileSortedRegions sortedRegions = new ProjectFileSortedRegions (projectFile, regionCollection);
			// Entries are keyed by the project file's full name.
			_projectFileRegions.Add (projectFile.FullName, sortedRegions);
		}
	}
}
