/*
 * Renames a preprocessor region by replacing the text of its name span in the editor document,
 * then re-parses the file. ProcessCommand looks up the opened document for the project file and
 * hands it to RenameCodeRegionNameInIDEDocument. That method logs an output line and replaces the
 * name span with the new name. Nothing is edited when the file has no opened document or the
 * region has no name span.
 */
using EnvDTE;
using EnvDTE80;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;

namespace TalreLio.CodeItRight.Sdk.Commands
{
	using TalreLio.CodeItRight.Sdk.Core.Utils;

	using TalreLio.CodeObjectModel.Reflection;
	using TalreLio.Core.Services;

	internal class SaveCodeRegionName : SaveAbstractCommand
	{
		#region Fields

		private IPPRegion _ppRegion;
		private IProjectFile _projectFile;
		private string _newName = string.Empty;
		
		#endregion

		public SaveCodeRegionName(IPPRegion ppRegion, IProjectFile projectFile, string newName)
		{
			_ppRegion = ppRegion;
			_projectFile = projectFile;
			_newName = newName;
			
			_startOutputMessage = "\n  ------ Rename code region operation started: ------\n\n";
			_succeedOutputMessage = "\n  ---------------------- Done ----------------------\n  Rename code region operation was done successfully.\n";
			_failedOutputMessage = "\n  ---------------------- Done ----------------------\n  Rename code region operation failed\n\n";		
		}

		protected internal override void ProcessCommand(ref bool documentWasChanged)
      		{
			TextDocument textDocument = SaveDocumentIDEHelperDecoratorProxy.GetOpenedTextDocument(_projectFile);
			
			// Re-parsing follows the rename attempt so the code model matches the changed text.
			if(textDocument != null)
			{
				RenameCodeRegionNameInIDEDocument(_projectFile, textDocument, ref documentWasChanged);
				ParseFile(_projectFile);
			}
		}

		private void RenameCodeRegionNameInIDEDocument(IProjectFile projectFile, TextDocument textDocument, ref bool documentWasChanged)
		{
			IRegion nameRegion = _ppRegion.NameRegion;
			
			if(nameRegion != null)
			{
				// The output line is tied to the file and to the start line and column of the name
				// being replaced.
				_outputStrings.Add(OutputViewService.PrepareOutputText("  Renaming code region ...\n", projectFile.FullName, nameRegion.StartLine, nameRegion.StartColumn));
				
				SaveDocumentIDEHelperDecoratorProxy.ReplaceTextInRegion(textDocument, _newName, nameRegion.StartLine, nameRegion.StartColumn, nameRegion.EndLine, nameRegion.EndColumn, ref documentWasChanged);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				base.Dispose (disposing);

				// References are dropped only on the disposing path, after the base class has
				// disposed.
				_ppRegion = null;
				_projectFile = null;
			}
		}
	}
}
