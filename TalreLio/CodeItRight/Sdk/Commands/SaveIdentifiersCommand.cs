/*
 * Renames a code element across open IDE documents. ProcessCommand refuses a new name that is
 * already in use, then handles each project file that has identifier regions and an open text
 * document: it replaces every region with the new name and reparses the file. Regions are replaced
 * from last to first so earlier positions remain valid. A new name that the file's compilation
 * unit reports as a keyword is wrapped in square brackets.
 */
using EnvCore = global::EnvDTE;
using CodeCore = global::TalreLio.CodeObjectModel;
using AddInCore = global::TalreLio.Core;

using TalreLio.Core.Services;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeItRight.Sdk.Core;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Utils;

namespace TalreLio.CodeItRight.Sdk.Commands
{
  internal class SaveIdentifiersCommand : SaveAbstractCommand
  {
    /// <summary>
    /// Per-file sorted regions of every occurrence to replace.
    /// </summary>
    private ProjectFileSortedRegionsDictionary _projectFileIdentifierRegions;
    private object _codeElement;
    private string _newName = string.Empty;
    private string _oldName = string.Empty;

    public SaveIdentifiersCommand(object codeElement, string oldName, ProjectFileSortedRegionsDictionary projectFileIdentifierList, string newName)
      : base()
    {
      _projectFileIdentifierRegions = projectFileIdentifierList;
      _newName = newName;
      _oldName = oldName;
      _codeElement = codeElement;

      _startOutputMessage = "\n  ------ Renaming operation started: ------\n\n";
      _succeedOutputMessage = "\n  ---------------------- Done ----------------------\n  Renaming operation was done successfully.\n";
      _failedOutputMessage = "\n  ---------------------- Done ----------------------\n  Renaming operation failed\n\n";
    }

    protected internal override void ProcessCommand(ref bool documentWasChanged)
    {
      // Checked before any text is touched, so a name clash leaves every document unchanged.
      if (!SuggestCorrectedCirSnippetHelperProxy.IsUniqueName(_newName, _codeElement))
      {
        throw new CirCorrectException("Can’t rename - name \"" + _newName + "\" already exists.");
      }

      if (_projectFileIdentifierRegions != null && _projectFileIdentifierRegions.Count > 0)
      {
        int count = _projectFileIdentifierRegions.Count;

        for (int i = 0; i < count; i++)
        {
          ProjectFileSortedRegions projectFileIdentifierList = _projectFileIdentifierRegions[i];

          IProjectFile projectFile = projectFileIdentifierList.ProjectFile;
          RegionCollection identifierRegions = projectFileIdentifierList.SortedRegions;

          if (identifierRegions != null && identifierRegions.Count > 0)
          {
            // Files without an open text document are skipped and keep the old name.
            EnvCore.TextDocument textDocument = SaveDocumentIDEHelperDecoratorProxy.GetOpenedTextDocument(projectFile);
            if (textDocument != null)
            {
              RenameIdentifiersInIDEDocument(projectFile, textDocument,
                                             identifierRegions, ref documentWasChanged);

              // The file is reparsed after each edit, whether or not documentWasChanged was set.
              ParseFile(projectFile);
            }
          }
        }
      }
    }

    private void RenameIdentifiersInIDEDocument(IProjectFile projectFile, EnvCore.TextDocument textDocument,
      RegionCollection identifierRegions, ref bool documentWasChanged)
    {
      #region Change Identifiers

      int count = identifierRegions.Count;

      // Runs from last to first so each replacement leaves earlier regions at their parsed
      // positions.
      for (int i = count - 1; i >= 0; i--)
      {
        IRegion region = identifierRegions[i];
        if (region != null)
        {
          // The message is logged with the region's original position.
          _outputStrings.Add(OutputViewService.PrepareOutputText("  Replaced identifier ...\n", projectFile.FullName, region.StartLine, region.StartColumn));
          
          ICompilationUnit currentCompilationUnit = _parserService.GetCompilationUnitFromProjectFile(projectFile);
          if (currentCompilationUnit != null && currentCompilationUnit.IsKeyword(_newName))
          {
            // The bracketed name is stored back into _newName, so every later region and file also
            // receives it.
            _newName = "[" + _newName + "]";
          }

          SaveDocumentIDEHelperDecoratorProxy.ReplaceTextInRegion(textDocument, _newName, region.StartLine, region.StartColumn, region.EndLine, region.EndColumn, ref documentWasChanged);
        }
      }

      #endregion Change Identifiers
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        base.Dispose(disposing);

        _codeElement = null;
        _projectFileIdentifierRegions = null;
      }
    }
  }
}
