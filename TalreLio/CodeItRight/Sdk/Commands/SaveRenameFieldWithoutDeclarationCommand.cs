/*
 * Turns uses of a field into calls to a method of the given name, across every file listed in the
 * region dictionary. The field's declaration is left in place. ProcessCommand first rejects the
 * name if a member with it already exists. Then, for each file that has sorted reference regions
 * and an opened document, it runs RenameIdentifiersInIDEDocument and re-parses the file once the
 * change flag is set. Each use is deleted and the method name followed by "()" is inserted where
 * it began.
 */
using System;
using EnvDTE;
using EnvDTE80;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;

namespace TalreLio.CodeItRight.Sdk.Commands
{
	using System.Globalization;

	using TalreLio.CodeItRight.Sdk.Core.Utils;

	using TalreLio.CodeObjectModel.Reflection;
	using TalreLio.Core.Services;

	internal class SaveRenameFieldWithoutDeclarationCommand : SaveAbstractCommand
	{
		private ProjectFileSortedRegionsDictionary _projectFileIdentifierRegions;
		private IField _field;
		private string _methodName;
		private IProjectFile _projectFile;
      
		public SaveRenameFieldWithoutDeclarationCommand(IField field, string methodName, ProjectFileSortedRegionsDictionary projectFileIdentifierList)
		{
			_field = field;
			_methodName = methodName;
			_projectFileIdentifierRegions = projectFileIdentifierList;
			_projectFile = field.ProjectFile;
			
			_startOutputMessage = "\n  ------ Renaming operation started: ------\n\n";
			_succeedOutputMessage = "\n  ---------------------- Done ----------------------\n  Renaming operation was done successfully.\n";
			_failedOutputMessage = "\n  ---------------------- Done ----------------------\n  Renaming operation failed\n\n";		
		}

		protected internal override void ProcessCommand(ref bool documentWasChanged)
		{
			// The check runs before any document is touched, so a name clash leaves every file
			// unchanged.
			if(!SuggestCorrectedCirSnippetHelperProxy.IsUniqueName(_methodName, _field))
				throw new CirCorrectException("Can't rename field to \"" + _methodName + "\" because a member with this name already exists.");
		
			TextDocument textDocument = null;
			
			if(_projectFileIdentifierRegions != null && _projectFileIdentifierRegions.Count > 0)
			{
				int count = _projectFileIdentifierRegions.Count;
			
				for(int i = 0; i < count; i++)
				{
					ProjectFileSortedRegions projectFileSortedRegions = _projectFileIdentifierRegions[i];
					
					IProjectFile projectFile = projectFileSortedRegions.ProjectFile;
					RegionCollection identifierRegions = projectFileSortedRegions.SortedRegions;
	
					if(identifierRegions != null && identifierRegions.Count > 0)
				{
						// Files without an opened text document are skipped.
						textDocument = SaveDocumentIDEHelperDecoratorProxy.GetOpenedTextDocument(projectFile);
							
						if(textDocument != null)
					{
							try
							{
								RenameIdentifiersInIDEDocument(projectFile, textDocument, identifierRegions, ref documentWasChanged);
								if(documentWasChanged)
									ParseFile(projectFile);
							}
							finally
						{		
								// Each file's document COM object is released, whether or not the
								// renaming threw.
								MemoryUtilProxy.ReleaseComObject(ref textDocument);
					}
				}
			}
			}
			}
		}

		private void RenameIdentifiersInIDEDocument(IProjectFile projectFile, TextDocument textDocument, RegionCollection identifierRegions, ref bool documentWasChanged)
		{
			IRegion fieldDeclarationRegion = _field.DeclarationIdentifier.Region;
			
			TextPoint documentStartPoint = null;
			EditPoint startPoint = null, endPoint = null;
			
			try
			{
				documentStartPoint = textDocument.StartPoint;
						
				endPoint = documentStartPoint.CreateEditPoint();

				int regionIdentifiersCount = identifierRegions.Count;
				
				// Works from the last region back to the first, so each edit changes only text
				// after the regions still to handle. With regions in ascending order and two uses
				// on one line at columns 5 and 20, the one at column 20 is replaced first and
				// column 5 stays valid.
				for(int iidentifierCount = regionIdentifiersCount - 1; iidentifierCount >= 0; iidentifierCount--)
				{
					IRegion region = identifierRegions[iidentifierCount];

					// The declaration's own region is skipped; only the uses are rewritten.
					if(region != null && !region.Equals(fieldDeclarationRegion))
					{
						string message = string.Format(CultureInfo.CurrentCulture, "  Replaced identifier ...\n", _field.Name, _methodName);
					
						this._outputStrings.Add(OutputViewService.PrepareOutputText(message, projectFile.FullName, region.StartLine, region.StartColumn));
						
						// The start position is captured before deletion, so the insertion goes
						// back to where the old identifier began.
						startPoint = documentStartPoint.CreateEditPoint();
						startPoint.MoveToLineAndOffset(region.StartLine, region.StartColumn);

						endPoint.MoveToLineAndOffset(region.EndLine, region.EndColumn);

						SaveDocumentIDEHelperDecoratorProxy.DeleteTextInRegion(textDocument, region.StartLine, region.StartColumn, region.EndLine, region.EndColumn, ref documentWasChanged);

						// The flag is forced to true after the delete, so the caller re-parses the
						// file.
						if(!documentWasChanged)
							documentWasChanged = true;
						
						SaveDocumentIDEHelperDecoratorProxy.InsertTextInRegion(textDocument, _methodName + "()", startPoint.Line, startPoint.LineCharOffset, ref documentWasChanged);
					}
				}
			}
			finally
			{
				MemoryUtilProxy.ReleaseComObject(ref endPoint);
				MemoryUtilProxy.ReleaseComObject(ref startPoint);
				MemoryUtilProxy.ReleaseComObject(ref documentStartPoint);
			}
		}

		/// <summary>
		/// Release the unmanaged resources used by the command and optionally release the managed resources.
		/// </summary>
		/// <param name="disposing">
		/// <b>true</b> to release both managed and unmanaged resources; <b>false</b> to release only unmanaged resources.
		/// </param>
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				base.Dispose (disposing);
		
				_field = null;
				// The region dictionary and file references are cleared only on the disposing
				// path.
				_projectFileIdentifierRegions = null;
				_projectFile = null;
			}
		}
	}
}
