/*
 * Decides whether a namespace name is already in scope for a type in a project file and, when it
 * is not, reports where a new import could go and what it would contain. The public method tries,
 * in turn, the root namespace name, the type's own namespace, the project-wide imports, and then
 * the using blocks of the root and the type's namespace. FindUsingInNamespace computes an
 * insertion region for each block it scans and, on a miss, builds the candidate import through
 * GetOutputImport. Both the region and the import are handed back through ref parameters.
 */
using System;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace TalreLio.Refactoring.Utils
{
	public sealed class UsingHelper
	{
		#region Constructors

		public UsingHelper()
		{
		}

		#endregion

		#region Public methods

		public static bool IsNamespaceExistInProjectFile(INamespaceDeclaration rootNamespaceDeclaration, string searchedNamespaceName, ITypeDeclaration typeDeclaration, IProjectFile projectFile, ref IRegion region, ref IUsing import)
		{
			// Every name comparison below uses ordinal matching, case-insensitive unless the
			// project is case-sensitive.
			bool caseSensitive = projectFile.Project.CaseSensitive;
			if (!rootNamespaceDeclaration.FullyQualifiedName.Equals(searchedNamespaceName, caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase))
			{
				if (typeDeclaration != null)
				{
					if (typeDeclaration.NamespaceDeclaration.FullyQualifiedName.Equals(searchedNamespaceName, caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase))
					{
						return true;
					}
				}

				if (typeDeclaration != null)
				{
					CustomStringCollection importsCollection = typeDeclaration.Unit.Project.Imports;
					int importsCollectionCount = importsCollection.Count;
					for (int i = 0; i < importsCollectionCount; i++)
					{
						if (importsCollection[i].Equals(searchedNamespaceName, projectFile.Project.CaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase))
						{
							return true;
						}
					}
				}

				// The root namespace's insertion region is kept so that it wins over the region
				// computed by the second search, which overwrites region.
				IRegion alternateRegion = null;
				if (FindUsingInNamespace(rootNamespaceDeclaration, searchedNamespaceName, typeDeclaration, caseSensitive, ref region, ref import))
				{
					return true;
				}
				alternateRegion = region;
				if (typeDeclaration != null)
				{
					if (FindUsingInNamespace(typeDeclaration.NamespaceDeclaration, searchedNamespaceName, typeDeclaration, caseSensitive, ref region, ref import))
					{
						return true;
					}
				}

				if (alternateRegion != null)
				{
					region = alternateRegion;
				}

				return false;
			}
			return true;
		}

		/// <summary>
		/// Returns true if the namespace's using block names searchedName; otherwise sets region to
		/// a place for a new import and import to the proposed using.
		/// </summary>
		private static bool FindUsingInNamespace(INamespaceDeclaration rootNamespaceDeclaration, string searchedName, ITypeDeclaration typeDeclaration, bool caseSensitive, ref IRegion region, ref IUsing import)
		{
			IUsing namespaceUsing = rootNamespaceDeclaration.Using;
			region = namespaceUsing.Region;

			// Remembered before region is replaced, because GetOutputImport formats the name
			// differently when the namespace had no using block.
			bool nullRegion = region == null;
			if (region == null)
			{
				// With no using block, the first nested namespace's region is tried, then the
				// type's region moved to the top of the file.
				if (rootNamespaceDeclaration.NamespaceDeclarations.Count > 0)
				{
					region = rootNamespaceDeclaration.NamespaceDeclarations[0].Region;
				}

				if (region == null && typeDeclaration != null && typeDeclaration.Region != null)
				{
					region = typeDeclaration.Region.Clone();
					IRegion compilationOptionRegion = rootNamespaceDeclaration.Unit.CompilationOptionsRegion;
					if (compilationOptionRegion != null)
					{
						region.StartLine = compilationOptionRegion.EndLine + 1;
					}
					else
					{
						region.StartLine = 1;
					}
					region.StartColumn = 1;
				}
			}
			else
			{
				region = namespaceUsing.Region.Clone();
				region.StartLine = region.EndLine + 1;
				region.StartColumn = region.EndColumn = 1;
				region.EndLine = region.StartLine;
			}

			if (region == null)
			{
				IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
				region = parserService.CreateRegion(1, 1, 0, 1, 1, 0);
				import = GetOutputImport(rootNamespaceDeclaration, searchedName, namespaceUsing, nullRegion);
				return false;
			}

			int usings = namespaceUsing.Usings.Count;
			for (int i = 0; i < usings; ++i)
			{
				if (namespaceUsing.Usings[i].FullyQualifiedName.Equals(searchedName, caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase))
				{
					return true;
				}
			}

			int aliases = namespaceUsing.Aliases.Count;
			// Alias matching starts at index 1.
			for (int i = 1; i < aliases; ++i)
			{
				if (namespaceUsing.Aliases[i].FullyQualifiedName.Equals(searchedName, caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase))
				{
					return true;
				}
			}

			import = GetOutputImport(rootNamespaceDeclaration, searchedName, namespaceUsing, nullRegion);
			return false;
		}

		private static IUsing GetOutputImport(INamespaceDeclaration rootNamespaceDeclaration, string searchedName, IUsing namespaceUsing, bool nullRegion)
		{
			// With no existing using block the name carries its own line ending, and a semicolon
			// for C#, so "System.Text" becomes "System.Text;" plus a newline.
			if (nullRegion)
			{
				if (rootNamespaceDeclaration.ProjectFile.Project.Language.Equals(ProjectLanguage.CSharp))
				{
					searchedName = searchedName + ";" + Environment.NewLine;
				}
				else
				{
					searchedName = searchedName + Environment.NewLine;
				}
			}

			// The result is an empty copy of the scanned using block, holding only the one new
			// member.
			IUsing newUsing = namespaceUsing.EmptyClone();
			newUsing.Usings.Add(newUsing.GetUsingMember(newUsing, searchedName));
			return newUsing;
		}

		#endregion
	}
}
