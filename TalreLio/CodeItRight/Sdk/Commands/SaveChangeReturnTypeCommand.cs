/*
 * Replaces a member's declared return type in a text document with a new type name, then adds an
 * import for a given namespace to the file that holds the member's parent type. The constructor
 * records the source span of the return type, from its first to its last declaration identifier,
 * before any edit happens. ProcessCommand rewrites that span, records an output line pointing at
 * its start, and asks the shared save utilities to insert the namespace import through the file's
 * ambience. If no span could be recorded, the command changes nothing.
 */
using EnvDTE;
using TalreLio.Core.Services;
using System.Collections.Specialized;
using TalreLio.CodeItRight.Sdk.Core.Utils;
using TalreLio.CodeItRight.Sdk.Utils;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.Sdk.Commands
{
  /// <summary>
  /// Command to save a given member's return type change into the given document
  /// </summary>
  internal class SaveChangeReturnTypeCommand : SaveSingleFileAbstractCommand
  {
    #region Local Members

    /// <summary>
    /// Member whose return type is changed; its Parent supplies the type declaration that receives
    /// the namespace import.
    /// </summary>
    private IMember _member;
    /// <summary>
    /// Span covering the whole return type; null when the member's return type, its identifiers or
    /// their regions are missing.
    /// </summary>
    private IRegion _returnTypeRegion;
    private string _namespaceFullName;
    private string _newReturnType;

    #endregion

    #region Constructor

    /// <summary>
    /// Constructor receives a member, the namespace to import, the new return type, 
    /// and the file where this member is contained.
    /// </summary>
    public SaveChangeReturnTypeCommand(IMember member, IProjectFile projectFile, string namespaceFullName, string newReturnType)
    {
      _projectFile = projectFile;
      _member = member;

      _newReturnType = newReturnType;
      _namespaceFullName = namespaceFullName;
      // Every link of the chain is checked, so a member without a parsed return type leaves the
      // region null instead of throwing here.
      if(member != null && member.ReturnType != null && member.ReturnType.DeclarationIdentifiers != null && 
        member.ReturnType.DeclarationIdentifiers.Count > 0 && member.ReturnType.DeclarationIdentifiers.FirstItem != null &&
        member.ReturnType.DeclarationIdentifiers.FirstItem.Region != null &&
        member.ReturnType.DeclarationIdentifiers.LastItem != null && member.ReturnType.DeclarationIdentifiers.LastItem.Region !=null)
      {
        // The span starts as a clone of the first identifier's region and its end is moved to the
        // last identifier's end, so a dotted type such as System.Int32, held as three identifiers,
        // is covered as one span.
        _returnTypeRegion = member.ReturnType.DeclarationIdentifiers.FirstItem.Region.Clone();
        _returnTypeRegion.EndLine = member.ReturnType.DeclarationIdentifiers.LastItem.Region.EndLine;
        _returnTypeRegion.EndColumn = member.ReturnType.DeclarationIdentifiers.LastItem.Region.EndColumn;
        _returnTypeRegion.EndOffset = member.ReturnType.DeclarationIdentifiers.LastItem.Region.EndOffset;
      }

      // Banner texts kept in inherited fields for the start, success and failure output of this
      // operation.
      _startOutputMessage = "\n  ------ Change return type operation started: ------\n\n";
      _succeedOutputMessage = "\n  ---------------------- Done ----------------------\n  Change return type operation was done successfully.\n";
      _failedOutputMessage = "\n  ---------------------- Done ----------------------\n  Change return type operation failed\n\n";
    }
    #endregion

    #region Public Methods

    protected internal override void ProcessCommand(TextDocument textDocument, ref bool documentWasChanged)
    {
      // Without a recorded span there is nothing to replace, so neither the return type nor the
      // imports are touched.
      if (_returnTypeRegion == null)
        return;
      int startLine = _returnTypeRegion.StartLine;
      int startColumn = _returnTypeRegion.StartColumn;
      int endLine = _returnTypeRegion.EndLine;
      int endColumn = _returnTypeRegion.EndColumn;
      SaveDocumentIDEHelperDecoratorProxy.ReplaceTextInRegion(textDocument, _newReturnType, startLine, startColumn, endLine, endColumn, ref documentWasChanged);

      // determine offset for output
      _outputStrings.Add(OutputViewService.PrepareOutputText("  Changing return type ...\n", _projectFile.FullName, startLine, startColumn));

      if (_member.Parent != null && _member.Parent.TypeDeclarations != null && _member.Parent.TypeDeclarations.Count > 0)
      {
        // Type declarations are looked up by file path, so only the part of the parent type
        // declared in this command's file gets the import.
        ITypeDeclaration parentTypeDeclaration = _member.Parent.TypeDeclarations[_projectFile.FullName];
        if (parentTypeDeclaration != null)
        {
          IAmbience ambience = AmbienceService.CurrentAmbience(_projectFile);

          // The namespace goes through a dictionary because InsertUsings takes a dictionary of
          // namespaces; it is filled from the single name passed to the constructor.
          StringDictionary namespaceDictionary = new StringDictionary();
          SaveCommandUtilities.PopulateNamespaceDictionary(namespaceDictionary, _namespaceFullName);

          SaveCommandUtilities.InsertUsings(namespaceDictionary, parentTypeDeclaration, ambience, textDocument, ref documentWasChanged);
        }
      }
    }
    #endregion

    #region Dispose

    /// <summary>
    /// Free all allocated resources
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        base.Dispose(disposing);

        // Clearing the member and region after the base cleanup drops this command's references to
        // the code model objects.
        this._member = null;
        this._returnTypeRegion = null;
      }
    }
    #endregion
  }
}
