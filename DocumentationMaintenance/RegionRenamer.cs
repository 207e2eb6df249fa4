/*
 * Renames one occurrence of a name inside a single text span of a project file, and only when that
 * file is open as a text document. The constructor builds a region from the given line and column
 * bounds through the parser service. Execute writes the new text over that region and then
 * reparses the file so the code model matches the edited text. Dispose drops the file and region,
 * so Execute has to run first.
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
	internal class RegionRenamer : IDisposable {
		string newName = String.Empty;
		string oldName = String.Empty;
		IProjectFile projectFile;
		IRegion region;
		public RegionRenamer(IProjectFile file, string oldText, string newText, int startLine, int startColumn, int endLine, int endColumn) {
			projectFile = file;
			newName = newText;
			oldName = oldText;
			IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
			region = parserService.CreateRegion(startLine, startColumn, (-1), endLine, endColumn, (-1));
		}
		public void Execute() {
			bool changed = false;
			RenameInOpenedDocument(ref changed);
		}
		void RenameInOpenedDocument(ref bool changed) {
			TextDocument document = TalreLio.Refactoring.Utils.SaveDocumentIDEHelperDecorator.GetOpenedTextDocument(projectFile);
			if (document != null) {
				ReplaceRegionText(document, ref changed);
				// The reparse runs only after an opened document was edited; a file that is not
				// open is neither changed nor reparsed.
				ReparseFile(projectFile);
			}
		}
		void ReplaceRegionText(TextDocument document, ref bool changed) {
			TalreLio.Refactoring.Utils.SaveDocumentIDEHelperDecorator.ReplaceTextInRegion(document, newName, region.StartLine, region.StartColumn, region.EndLine, region.EndColumn, ref changed);
		}
		void ReparseFile(IProjectFile file) {
			try {
				UnhandledExceptionManager.IsLogToOutputWindow = true;
				IParseInformation parseInformation = ((IParserService)ServiceManager.Services.GetService(typeof(IParserService))).ParseFile(file);
			} catch (ParserException exception) {
				((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).HandledExceptionHandler(exception);
			}
		}
		public void Dispose() {
			projectFile = null;
			region = null;
		}
	}
}
