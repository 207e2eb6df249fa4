/*
 * Applies one rename across several files. For each project file in the dictionary, it overwrites
 * every recorded region with the new name in that file's opened text document and then reparses
 * the file. The new name is first checked for uniqueness within the given scope, and nothing is
 * edited if it clashes. Files with no regions, or with no opened document, are skipped.
 */
using System;
using System.Diagnostics.CodeAnalysis;

using System.Runtime;


using TalreLio.CodeObjectModel.Reflection;
	using TalreLio.Core.ExceptionHandling;
	using TalreLio.Core.Services;
using EnvDTE;
using TalreLio.Core.Utils;


namespace DocumentationMaintenance {
	internal class RenameOperation : IDisposable {
		ProjectFileSortedRegionsDictionary sortedRegions;
		string newName = String.Empty;
		object scope;
		string oldName = String.Empty;
		public RenameOperation(object nameScope, string oldText, ProjectFileSortedRegionsDictionary regions, string newText) {
			sortedRegions = regions;
			newName = newText;
			oldName = oldText;
			scope = nameScope;
		}
		internal void Execute() {
			// On a clash, an error message is shown and the method returns before any file is
			// touched.
			if (!SuggestCorrectedCirSnippetHelper.IsUniqueName(newName, scope)) {
				((GrowlMessageService)ServiceManager.Services.GetService(typeof(GrowlMessageService))).ShowErrorMessage("Attempt to rename to a non unique name \"" + newName + "\".");
				return;
			}
			if (sortedRegions != null) {
				if (sortedRegions.Count > 0) {
					for (int count = sortedRegions.Count, index = 0; index < count; index++) {
						ProjectFileSortedRegions fileRegions = sortedRegions[index];
						IProjectFile projectFile = fileRegions.ProjectFile;
						RegionCollection regions = fileRegions.SortedRegions;
						if (regions != null) {
							if (regions.Count > 0) {
								TextDocument document = TalreLio.Refactoring.Utils.SaveDocumentIDEHelperDecorator.GetOpenedTextDocument(projectFile);
								if (document != null) {
									bool changed = false;
									ReplaceRegions(projectFile, document, regions, ref changed);
									ReparseFile(projectFile);
								}
							}
						}
					}
				}
			}
		}
		void ReparseFile(IProjectFile projectFile) {
			try {
				UnhandledExceptionManager.IsLogToOutputWindow = true;
				IParseInformation parseInformation = ((IParserService)ServiceManager.Services.GetService(typeof(IParserService))).ParseFile(projectFile);
			} catch (ParserException exception) {
				((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).HandledExceptionHandler(exception);
			}
		}
		void ReplaceRegions(IProjectFile projectFile, TextDocument document, RegionCollection regions, ref bool changed) {
			// Regions are replaced from last to first. With the collection in ascending order, a
			// replacement of a different length then cannot shift the line and column positions of
			// the regions still waiting to be replaced.
			for (int index = regions.Count - 1; index >= 0; index--) {
				IRegion region = regions[index];
				if (region != null) {
					ICompilationUnit compilationUnit = ((IParserService)ServiceManager.Services.GetService(typeof(IParserService))).GetCompilationUnitFromProjectFile(projectFile);
					if (compilationUnit != null) {
						// If the compilation unit reports the name as a keyword, it is wrapped in
						// brackets, so Loop becomes [Loop]. The field itself is overwritten, so
						// later regions and files receive the bracketed form.
						if (compilationUnit.IsKeyword(newName)) {
							newName = "[" + newName + "]";
						}
					}
					TalreLio.Refactoring.Utils.SaveDocumentIDEHelperDecorator.ReplaceTextInRegion(document, newName, region.StartLine, region.StartColumn, region.EndLine, region.EndColumn, ref changed);
				}
			}
		}
		public void Dispose() {
			scope = null;
			sortedRegions = null;
		}
	}
}
