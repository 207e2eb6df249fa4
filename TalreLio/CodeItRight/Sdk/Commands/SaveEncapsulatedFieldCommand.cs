/*
 * Encapsulates a field as a property by editing open IDE text documents. ProcessCommand first
 * rejects a field that is an ASP.NET inline expression or a property name that is not unique. It
 * then walks each file's sorted identifier regions backwards, replacing each one with the property
 * name. In the field's own file, once the walk passes the field, it inserts the property text
 * after the field's declaration and rewrites a non-private field as a private declaration; if no
 * rename pass reaches that point, ProcessCommand does both afterwards. The constructor works out
 * up front which text span to delete for that rewrite, and edited files are reparsed.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;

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
  internal class SaveEncapsulatedFieldCommand : SaveAbstractCommand
  {
    /// <summary>
    /// Appended after the language's comment token and a space to the rewritten private field
    /// declaration, so the edit is marked in the source.
    /// </summary>
    private const string CommentInformationMessage = " ENCAPSULATE FIELD BY CODEIT.RIGHT";

    /// <summary>
    /// Per-file sorted regions of every reference to rename; the field's own declaration identifier
    /// is skipped during renaming.
    /// </summary>
    private ProjectFileSortedRegionsDictionary _projectFileIdentifierRegions;
    private IField _field;
    private IProperty _property;
    private string _newFieldName = string.Empty;
    private bool _updateLocalReferences;
    private IProjectFile _projectFile;
    /// <summary>
    /// Generated property source, opening with two newlines; it is built in ProcessCommand before
    /// any edit because CalculatePropertyLinesCount measures it.
    /// </summary>
    private string _propertyText = string.Empty;
    /// <summary>
    /// Set in a finally block once AddPropertyInIDEDocument runs, even if it throws, so the
    /// property is inserted at most once, either inside the rename loop or after it.
    /// </summary>
    private bool _isAddingPropertyProcessed;
    /// <summary>
    /// Number of lines the insertion adds (property text plus an extra newline when the field is
    /// re-inserted); used to shift the reported line numbers of regions below the field.
    /// </summary>
    private int _propertyLinesCount;
    /// <summary>
    /// True when the field shares a declaration with neighbouring names, so its private copy goes
    /// on a new line after that declaration instead of replacing whole lines.
    /// </summary>
    private bool _needToReInsertFieldOnNextLine;
    /// <summary>
    /// Span removed before the private declaration is written; it stays null for private fields,
    /// which turns MakeFieldPrivate into a no-op.
    /// </summary>
    private IRegion _fieldRegionToDelete;
    /// <summary>
    /// Position of the field in its parent's Fields; stays -1 for private fields.
    /// </summary>
    private int _fieldIndex = -1;

    public SaveEncapsulatedFieldCommand(string newFieldName, IField field, IProperty property, bool updateLocalReferences, ProjectFileSortedRegionsDictionary projectFileIdentifierList)
      : base()
    {
      _newFieldName = newFieldName;
      _field = field;
      _property = property;
      _updateLocalReferences = updateLocalReferences;
      _projectFileIdentifierRegions = projectFileIdentifierList;
      _projectFile = field.ProjectFile;

      // Computed at construction from the field's parsed positions, before ProcessCommand edits
      // any text.
      SetFieldRegionToDelete();

      _startOutputMessage = "  ------ Encapsulate Field operation started: ------\n\n";
      _succeedOutputMessage = "\n  ---------------------- Done ----------------------\n  Encapsulate Field operation was done successfully.\n";
      _failedOutputMessage = "\n  ---------------------- Done ----------------------\n  Encapsulate Field operation failed\n";
    }

    protected internal override void ProcessCommand(ref bool documentWasChanged)
    {
      // The field's modifiers are a flag set; any field carrying the AspNetInline bit is rejected
      // before anything is edited.
      if ((_field.Modifiers & MemberModifiers.AspNetInline) == MemberModifiers.AspNetInline)
      {
        throw new CirCorrectException("Can't create property \"" + _property.Name +
                                      "\" because the field is an ASP.NET inline expression.");
      }

      if (!SuggestCorrectedCirSnippetHelperProxy.IsUniqueName(_property.Name, _field))
      {
        throw new CirCorrectException("Can't create property \"" + _property.Name +
                                      "\" because a member with this name already exists.");
      }

      EnvCore.TextDocument textDocument = null;
      // The indent is empty; the ambience produces the whole property body here.
      SetPropertyText(string.Empty);

      // Renaming is skipped when the property keeps the field's name, since no reference would
      // change; the property is then added only by the block further down.
      if (_projectFileIdentifierRegions != null && _projectFileIdentifierRegions.Count > 0 && _field.Name != _property.Name)
      {
        int count = _projectFileIdentifierRegions.Count;

        for (int i = 0; i < count; i++)
        {
          ProjectFileSortedRegions projectFileIdentifierList = _projectFileIdentifierRegions[i];

          IProjectFile projectFile = projectFileIdentifierList.ProjectFile;
          RegionCollection identifierRegions = projectFileIdentifierList.SortedRegions;

          if (identifierRegions != null && identifierRegions.Count > 0)
          {
            // Only files open as IDE text documents are edited; files without an open document are
            // skipped.
            textDocument = SaveDocumentIDEHelperDecoratorProxy.GetOpenedTextDocument(projectFile);
            if (textDocument != null)
            {
              try
              {
                RenameIdentifiersInIDEDocument(projectFile, textDocument,
                                               identifierRegions, ref documentWasChanged);
                if (documentWasChanged)
                {
                  ParseFile(projectFile);
                }
              }
              finally
              {
                // The COM reference is released even when renaming throws; the loop reuses the
                // same variable for the next file.
                MemoryUtilProxy.ReleaseComObject(ref textDocument);
              }
            }
          }
        }
      }

      // Runs when the rename loop never inserted the property, for example when renaming was
      // skipped or the field's file had no listed region before the field.
      if (!_isAddingPropertyProcessed)
      {
        textDocument = SaveDocumentIDEHelperDecoratorProxy.GetOpenedTextDocument(_projectFile);
        try
        {
          if (textDocument != null)
          {
            AddPropertyInIDEDocument(_projectFile, textDocument, ref documentWasChanged);
            MakeFieldPrivate(_projectFile, textDocument, ref documentWasChanged);
          }
        }
        finally
        {
          MemoryUtilProxy.ReleaseComObject(ref textDocument);
        }
        if (documentWasChanged)
        {
          ParseFile(_projectFile);
        }
      }
    }

    /// <summary>
    /// Walks from the last region to the first so each replacement leaves earlier regions at their
    /// parsed line and column. In the field's file, the walk inserts the property and rewrites the
    /// field when it first reaches a region before the field; those edits lie below every region
    /// still to be processed, so the remaining positions stay valid.
    /// </summary>
    private void RenameIdentifiersInIDEDocument(IProjectFile projectFile, EnvCore.TextDocument textDocument, RegionCollection identifierRegions, ref bool documentWasChanged)
    {
      bool isCurrentFileWithField = projectFile.Equals(_projectFile);
      if (isCurrentFileWithField)
      {
        CalculatePropertyLinesCount();
      }

      // The field's own name in its declaration must stay the field's name, so that region is
      // skipped.
      IRegion excludeFieldDeclarationRegion = _field.DeclarationIdentifier.Region;

      EnvCore.TextPoint textPoint = null;
      EnvCore.EditPoint endPoint = null;
      EnvCore.EditPoint startPoint = null;

      try
      {
        textPoint = textDocument.StartPoint;
        endPoint = textPoint.CreateEditPoint();

        int count = identifierRegions.Count;
        for (int i = count - 1; i >= 0; i--)
        {
          IRegion region = identifierRegions[i];
          if (region != null && !(region.Equals(excludeFieldDeclarationRegion)))
          {
            if (isCurrentFileWithField && !_isAddingPropertyProcessed && region.CompareTo(_field.Region) < 0)
            {
              AddPropertyInIDEDocument(projectFile, textDocument, ref documentWasChanged);

              MakeFieldPrivate(projectFile, textDocument, ref documentWasChanged);
            }

            // Regions handled before the insertion lie below it, so their reported line is shifted
            // by the property's line count to match the final text; after insertion the offset is
            // 0.
            int offset = 0;
            if (isCurrentFileWithField && !_isAddingPropertyProcessed)
            {
              offset = _propertyLinesCount;
            }

            string message = string.Format(CultureInfo.CurrentCulture, "  Replaced field identifier \'{0}\' with property name \'{1}\' ...\n", _field.Name, _property.Name);

            _outputStrings.Add(OutputViewService.PrepareOutputText(message, projectFile.FullName, region.StartLine + offset, region.StartColumn));

            startPoint = textPoint.CreateEditPoint();
            startPoint.MoveToLineAndOffset(region.StartLine, region.StartColumn);
            endPoint.MoveToLineAndOffset(region.EndLine, region.EndColumn);

            // The name is deleted and then the property name is inserted at the saved start
            // position, rather than replaced in place.
            SaveDocumentIDEHelperDecoratorProxy.DeleteTextInRegion(textDocument, region.StartLine, region.StartColumn, region.EndLine, region.EndColumn, ref documentWasChanged);

            // Forced to true after the delete so the caller reparses the file even if the helper
            // left the flag unset.
            if (!documentWasChanged)
            {
              documentWasChanged = true;
            }

            SaveDocumentIDEHelperDecoratorProxy.InsertTextInRegion(textDocument, _property.Name, startPoint.Line, startPoint.LineCharOffset, ref documentWasChanged);
          }
        }
      }
      finally
      {
        MemoryUtilProxy.ReleaseComObject(ref endPoint);
        MemoryUtilProxy.ReleaseComObject(ref textPoint);
      }
    }

    /// <summary>
    /// Replaces the non-private field's span with a private copy followed by a marker comment. For
    /// a lone field the span starts at column 1 and the copy goes at the start of that line; for a
    /// name inside a multi-name declaration the copy is written on a new line after the end of the
    /// whole declaration.
    /// </summary>
    private void MakeFieldPrivate(IProjectFile projectFile, EnvCore.TextDocument textDocument, ref bool documentWasChanged)
    {
      if (_fieldRegionToDelete != null)
      {
        IClassInterface parentClassInterface = (IClassInterface) _field.Parent;
        FieldCollection fields = parentClassInterface.Fields;
        int fieldsCount = fields.Count;

        IAmbience currentAmbience = AmbienceService.CurrentAmbience(projectFile);

        string newField = GetInsertedFieldDeclaration(currentAmbience);

        EnvCore.TextPoint textPoint = null;
        EnvCore.EditPoint startPoint = null;
        EnvCore.EditPoint endPoint = null;
        EnvCore.EditPoint formatPoint = null;

        try
        {
          textPoint = textDocument.StartPoint;
          startPoint = textPoint.CreateEditPoint();
          endPoint = textPoint.CreateEditPoint();
          formatPoint = textPoint.CreateEditPoint();

          startPoint.MoveToLineAndOffset(_fieldRegionToDelete.StartLine, _fieldRegionToDelete.StartColumn);
          endPoint.MoveToLineAndOffset(_fieldRegionToDelete.EndLine, _fieldRegionToDelete.EndColumn);
          formatPoint.MoveToPoint(endPoint);

          // Moves forward from the field while the next field shares its declaration, leaving i at
          // the last name of that declaration.
          int i = _fieldIndex;
          for (; i < fieldsCount - 1; i++)
          {
            IField nextField = fields[i + 1];
            if (!IsInTheSameFieldDeclaration(_field, nextField))
            {
              break;
            }
          }

          // formatPoint moves to the end of the last name only when later names end on a different
          // line from the field; otherwise it stays at the end of the deleted span.
          if (i != _fieldIndex && fields[i].Region.EndLine != _field.Region.EndLine)
          {
            formatPoint.MoveToLineAndOffset(fields[i].Region.EndLine, fields[i].Region.EndColumn);
          }

          SaveDocumentIDEHelperDecoratorProxy.DeleteTextInRegion(textDocument, startPoint, endPoint);

          endPoint.MoveToPoint(formatPoint);
          // A shared declaration keeps its other names, so a newline is added at its end and the
          // copy goes below it.
          if (_needToReInsertFieldOnNextLine)
          {
            endPoint.EndOfLine();
            SaveDocumentIDEHelperDecoratorProxy.InsertTextInRegion(textDocument, endPoint, Environment.NewLine);
          }
          else
          {
            endPoint.StartOfLine();
          }
          startPoint.MoveToPoint(endPoint);

          SaveDocumentIDEHelperDecoratorProxy.InsertTextInRegion(textDocument, endPoint, newField);

          // Writes a space, the ambience's comment token and the marker text after the new
          // declaration.
          _ambienceAddInService.InsertTextInTextDocument(endPoint, " ");
          _ambienceAddInService.InsertTextInTextDocument(endPoint, currentAmbience.ConvertToComment());
          _ambienceAddInService.InsertTextInTextDocument(endPoint, CommentInformationMessage);

          // Formats the text from the insertion start to just after the marker comment.
          _ambienceAddInService.FormatRegionInTextDocument(startPoint, endPoint);
        }
        finally
        {
          MemoryUtilProxy.ReleaseComObject(ref startPoint);
          MemoryUtilProxy.ReleaseComObject(ref endPoint);
          MemoryUtilProxy.ReleaseComObject(ref textPoint);
        }
      }
    }

    /// <summary>
    /// Builds the private declaration text from a virtual copy of the field that keeps its region,
    /// modifiers, type, name and initializer. The first access flag that matches is cleared with
    /// XOR and Private is ORed in, keeping any other flags; the ambience then renders the result.
    /// Example: a public field loses Public, gains Private and keeps the rest.
    /// </summary>
    private string GetInsertedFieldDeclaration(IAmbience currentAmbience)
    {
      IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));

      IField newField = parserService.CreateVirtualField(_field.Region.Clone(), _projectFile, _field.Parent, _field.Modifiers,
                                                         _field.ReturnType, _field.FullyQualifiedName, _field.InitExpression);

      if (newField.IsPublic)
      {
        newField.Modifiers = newField.Modifiers ^ MemberModifiers.Public;
      }
      else if (newField.IsProtectedInternal)
      {
        newField.Modifiers = newField.Modifiers ^ MemberModifiers.ProtectedInternal;
      }
      else if (newField.IsInternal)
      {
        newField.Modifiers = newField.Modifiers ^ MemberModifiers.Internal;
      }
      else if (newField.IsProtected)
      {
        newField.Modifiers = newField.Modifiers ^ MemberModifiers.Protected;
      }
      newField.Modifiers = newField.Modifiers | MemberModifiers.Private;

      return currentAmbience.Convert(newField);
    }

    /// <summary>
    /// Inserts the property text at the end of the field's whole declaration, as found by
    /// GetStartLineColumn, and formats it. The output message reports beginLine + 2 because the
    /// text opens with two newlines.
    /// </summary>
    private void AddPropertyInIDEDocument(IProjectFile projectFile, EnvCore.TextDocument textDocument, ref bool documentWasChanged)
    {
      EnvCore.TextPoint textPoint = null;
      EnvCore.EditPoint startPoint = null;
      EnvCore.EditPoint endPoint = null;

      try
      {
        textPoint = textDocument.StartPoint;

        startPoint = textPoint.CreateEditPoint();
        endPoint = textPoint.CreateEditPoint();

        int beginLine = 0;
        int beginColumn = 1;

        GetStartLineColumn(ref beginLine, ref beginColumn);

        string message = string.Format(CultureInfo.CurrentCulture, "  Inserted new property \'{0}\' ...\n", _property.Name);
        _outputStrings.Add(OutputViewService.PrepareOutputText(message, projectFile.FullName, beginLine + 2, 1));

        startPoint.MoveToLineAndOffset(beginLine, beginColumn);
        endPoint.MoveToLineAndOffset(beginLine, beginColumn);
        
        if (!documentWasChanged)
        {
          documentWasChanged = true;
        }
        SaveDocumentIDEHelperDecoratorProxy.InsertTextInRegion(textDocument, endPoint, _propertyText);

        // Formatting starts on the line after the insertion point, where the property text begins.
        startPoint.LineDown(1);
        startPoint.StartOfLine();
        _ambienceAddInService.FormatRegionInTextDocument(startPoint, endPoint);

        startPoint.LineDown(1);
        startPoint.StartOfLine();
      }
      finally
      {
        // Set in finally, so a failed insertion is not retried during this run.
        _isAddingPropertyProcessed = true;

        MemoryUtilProxy.ReleaseComObject(ref endPoint);
        MemoryUtilProxy.ReleaseComObject(ref textPoint);
      }
    }

    /// <summary>
    /// Walks backwards over the parent's fields that start on the same line as this field and
    /// returns the region of the earliest one. It returns the field's own declaration region when
    /// no earlier field shares that line.
    /// </summary>
    private IRegion GetFieldStartRegion()
    {
      IRegion region = _field.DeclarationRegion;
      FieldCollection fields = ((IClassInterface)(_field.Parent)).Fields;
      int fieldIndex = fields.IndexOf(_field);
      if (fieldIndex > 0)
      {
        IField field = fields[--fieldIndex];
        while (field.Region.StartLine == _field.Region.StartLine)
        {
          region = field.Region;
          if (fieldIndex > 0)
          {
            field = fields[--fieldIndex];
          }
          else
          {
            break;
          }
        }
      }

      return region;
    }

    /// <summary>
    /// Sets the refs to the end of the field, or to the end of the last following field in the same
    /// declaration. Example: in "public int a, b, c;" encapsulating a gives the end of c. A field
    /// missing from its parent's list keeps its own end.
    /// </summary>
    private void GetStartLineColumn(ref int beginLine, ref int beginColumn)
    {
      FieldCollection fields = ((IClassInterface)(_field.Parent)).Fields;
      int fieldIndex = fields.IndexOf(_field);

      beginLine = _field.Region.EndLine;
      beginColumn = _field.Region.EndColumn;

      if (fieldIndex == -1)
      {
        return;
      }

      if (fieldIndex < fields.Count - 1)
      {
        IField field = fields[++fieldIndex];

        while (IsInTheSameFieldDeclaration(_field, field))
        {
          beginLine = field.Region.EndLine;
          beginColumn = field.Region.EndColumn;

          if (fieldIndex < fields.Count - 1)
          {
            field = fields[++fieldIndex];
          }
          else
          {
            break;
          }
        }
      }
    }

    /// <summary>
    /// Two fields count as one declaration when the first declaration identifier of each return
    /// type has an equal region, that is, the same type token in the source. It returns false when
    /// either return type has no such identifier.
    /// </summary>
    private bool IsInTheSameFieldDeclaration(IField field, IField nextField)
    {
      IRegion firstFieldRegion = null;
      IReturnType previuosReturnType = field.ReturnType;
      IReturnType returnType = nextField.ReturnType;
      if (previuosReturnType.DeclarationIdentifiers != null && previuosReturnType.DeclarationIdentifiers.Count > 0)
      {
        firstFieldRegion = previuosReturnType.DeclarationIdentifiers.FirstItem.Region;
      }

      if (firstFieldRegion != null && returnType.DeclarationIdentifiers != null && returnType.DeclarationIdentifiers.Count > 0 && firstFieldRegion.CompareTo(returnType.DeclarationIdentifiers.FirstItem.Region) == 0)
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Counts Environment.NewLine occurrences in the property text. Example: two leading newlines
    /// plus three in the body give 5, or 6 when the field is re-inserted, since MakeFieldPrivate
    /// adds one more newline.
    /// </summary>
    private void CalculatePropertyLinesCount()
    {
      int linesCount = 0;
      int beginIndex = 0;
      int indexNewLine = _propertyText.IndexOf(Environment.NewLine, beginIndex);
      while (indexNewLine >= 0)
      {
        // Stepping one character past the match is enough, because the next search can't match the
        // same newline again.
        indexNewLine++;
        indexNewLine = _propertyText.IndexOf(Environment.NewLine, indexNewLine);
        linesCount++;
      }

      _propertyLinesCount = linesCount + ((_needToReInsertFieldOnNextLine) ? 1 : 0);
    }

    private void SetPropertyText(string indentText)
    {
      AmbienceReflectionDecorator currentAmbience = AmbienceService.CurrentAmbience(_projectFile);
      // The two leading newlines put the property below the field's declaration line rather than
      // on it.
      _propertyText = Environment.NewLine + Environment.NewLine + currentAmbience.ConvertFieldToProperty(_newFieldName, _field, _property, indentText);
    }

    /// <summary>
    /// Leaves the span null for private fields. Otherwise the default covers the declaration's
    /// whole lines, from column 1 of the identifier's line to the field's end. The cases below
    /// narrow it when the field shares a declaration, so only this name is removed. Example: for
    /// "public int a, b;" with a at index 0, the span runs from a to b's identifier and removes "a,
    /// ".
    /// </summary>
    private void SetFieldRegionToDelete()
    {
      if (_field.IsPrivate)
      {
        return;
      }

      _fieldRegionToDelete = _field.DeclarationIdentifier.Region.Clone();
      _fieldRegionToDelete.StartColumn = 1;
      _fieldRegionToDelete.EndLine = _field.Region.EndLine;
      _fieldRegionToDelete.EndColumn = _field.Region.EndColumn;

      IClassInterface parentClass = (IClassInterface)_field.Parent;
      FieldCollection fields = parentClass.Fields;
      int fieldsCount = fields.Count;

      _fieldIndex = fields.IndexOf(_field);

      #region Field Declaration-> First in declaration
      if (_fieldIndex == 0 && fieldsCount > 1 && IsInTheSameFieldDeclaration(_field, fields[_fieldIndex + 1]))
      {
        _needToReInsertFieldOnNextLine = true;

        _fieldRegionToDelete.StartLine = _field.DeclarationIdentifier.Region.StartLine;
        _fieldRegionToDelete.StartColumn = _field.DeclarationIdentifier.Region.StartColumn;

        _fieldRegionToDelete.EndLine = fields[_fieldIndex + 1].DeclarationIdentifier.Region.StartLine;
        _fieldRegionToDelete.EndColumn = fields[_fieldIndex + 1].DeclarationIdentifier.Region.StartColumn;

        return;
      }
      #endregion

      #region Field Declaration-> In the middle of declaration
      // The last-field case below is the else of this test, so a field is handled by only one of
      // the middle and last branches.
      if (_fieldIndex > 0 && _fieldIndex < fieldsCount - 1)
      {
        if (IsInTheSameFieldDeclaration(_field, fields[_fieldIndex - 1]))
        {
          _needToReInsertFieldOnNextLine = true;

          // Starts at the previous field's end, so a name that follows others loses its leading
          // separator together with its text.
          _fieldRegionToDelete.StartLine = fields[_fieldIndex - 1].Region.EndLine;
          _fieldRegionToDelete.StartColumn = fields[_fieldIndex - 1].Region.EndColumn;

          _fieldRegionToDelete.EndLine = _field.Region.EndLine;
          _fieldRegionToDelete.EndColumn = _field.Region.EndColumn;
        }

        // If the next field also shares the declaration, this span replaces the one above: from
        // this identifier to the next one.
        if (IsInTheSameFieldDeclaration(_field, fields[_fieldIndex + 1]))
        {
          _needToReInsertFieldOnNextLine = true;

          _fieldRegionToDelete.StartLine = _field.DeclarationIdentifier.Region.StartLine;
          _fieldRegionToDelete.StartColumn = _field.DeclarationIdentifier.Region.StartColumn;

          _fieldRegionToDelete.EndLine = fields[_fieldIndex + 1].DeclarationIdentifier.Region.StartLine;
          _fieldRegionToDelete.EndColumn = fields[_fieldIndex + 1].DeclarationIdentifier.Region.StartColumn;

          return;
        }
        else if (_needToReInsertFieldOnNextLine && _projectFile.Project.Language.Equals(ProjectLanguage.CSharp))
        {
          if (_field.InitExpression != null)
          {
            _fieldRegionToDelete.EndColumn = _field.InitExpression.Region.EndColumn;
          }
          else
          {
            _fieldRegionToDelete.EndColumn = _field.DeclarationIdentifier.Region.EndColumn;
          }
          return;
        }
      }
      #endregion

      #region Field Declaration-> Last in declaration
      else if (_fieldIndex == (fieldsCount - 1) && fieldsCount > 1)
      {
        // The last field in a shared declaration is removed from the previous field's end, taking
        // the separator before it.
        if (IsInTheSameFieldDeclaration(_field, fields[_fieldIndex - 1]))
        {
          _needToReInsertFieldOnNextLine = true;

          _fieldRegionToDelete.StartLine = fields[_fieldIndex - 1].Region.EndLine;
          _fieldRegionToDelete.StartColumn = fields[_fieldIndex - 1].Region.EndColumn;
        }

        // When the field shares its declaration, the span ends at the initializer, or at the
        // identifier if there is none, instead of the field region's end.
        if (_needToReInsertFieldOnNextLine)
        {
          if (_field.InitExpression != null)
          {
            _fieldRegionToDelete.EndLine = _field.InitExpression.Region.EndLine;
            _fieldRegionToDelete.EndColumn = _field.InitExpression.Region.EndColumn;
          }
          else
          {
            _fieldRegionToDelete.EndLine = _field.DeclarationIdentifier.Region.EndLine;
            _fieldRegionToDelete.EndColumn = _field.DeclarationIdentifier.Region.EndColumn;
          }

          return;
        }
      }
      #endregion
    }

    /// <summary>
    /// References are dropped only when disposing is true, after the base disposal has run.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        base.Dispose(disposing);

        _field = null;
        _property = null;
        _projectFileIdentifierRegions = null;
        _fieldRegionToDelete = null;
        _projectFile = null;
      }
    }
  }
}
