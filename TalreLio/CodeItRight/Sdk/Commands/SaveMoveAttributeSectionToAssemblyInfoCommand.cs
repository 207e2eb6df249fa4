/*
 * Moves an attribute section out of the current source file into the project's AssemblyInfo.cs or
 * AssemblyInfo.vb. ProcessCommand first works out, from the source file's first namespace
 * declaration, which namespaces the section's attribute types need. It then copies the section
 * text into the AssemblyInfo document at the point from GetAttributeSectionStartPoint, formats
 * that line, deletes the section from the source document and inserts using text for namespaces
 * not yet imported. Missing section text or a missing AssemblyInfo file throws
 * CirCorrectException. An AssemblyInfo without a parsed namespace declaration, or with no document
 * returned for it, leaves both files unchanged. Only the AssemblyInfo file is reparsed here.
 */
using System;
using System.Collections;
using System.Globalization;
using EnvDTE;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Utils;
using TalreLio.CodeItRight.Sdk.Utils;
using TalreLio.CodeItRight.Sdk.Commands;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace TalreLio.CodeItRight.Sdk.Commands
{
  internal class SaveMoveAttributeSectionToAssemblyInfoCommand : SaveSingleFileAbstractCommand
  {
    /// <summary>
    /// The section must not be null, since its project file is read at once.
    /// </summary>
    public SaveMoveAttributeSectionToAssemblyInfoCommand(IAttributeSection attributeSection)
    {
      _attributeSection = attributeSection;
      _projectFile = attributeSection.ProjectFile;

      _startOutputMessage = @"
  ------ Move attribute operation started: ------

";
      _succeedOutputMessage = @"
  ---------------------- Done ----------------------
  Move attribute operation was done successfully.
";
      _failedOutputMessage = @"
  ---------------------- Done ----------------------
  Move attribute operation failed

";
    }

    protected internal override void ProcessCommand(TextDocument textDocument, ref bool documentWasChanged)
    {
      IAmbience ambience = AmbienceService.CurrentAmbience(_projectFile);
      // Defaults to case-sensitive matching when the project is unknown; the flag is used when
      // comparing attribute names with their namespaces.
      bool isCaseSensitive = true;
      if (_projectFile != null && _projectFile.Project != null)
      {
        isCaseSensitive = _projectFile.Project.CaseSensitive;
      }
      
      // Get namespace declaration in current file, it's static
      INamespaceDeclaration currentNamespaceDeclaration = null;
      // Only the first namespace declaration of the source file serves as context for resolving
      // attribute types.
      ICompilationUnit compilationUnit = _parserService.GetCompilationUnitFromProjectFile(_projectFile);
      if (compilationUnit != null && compilationUnit.NamespaceDeclarations != null && compilationUnit.NamespaceDeclarations.Count > 0)
      {
        currentNamespaceDeclaration = compilationUnit.NamespaceDeclarations[0];
      }

      // Get needed usings for new attribute section file, it's static
      string[] requiredUsings = GetRequiredUsings(_attributeSection, currentNamespaceDeclaration, isCaseSensitive);

      // Move attribute section to AssemblyInfo.* file
      if (_projectFile != null && _projectFile.Project != null)
      {
        // Read before either document is edited, while the section's parsed coordinates still
        // match its text.
        string attributeSectionText = FileUtilityService.GetProjectFileRegionContent(_projectFile, _attributeSection.Region);
        if (attributeSectionText == null)
        {
          throw new CirCorrectException("Internal error - Can't retrieve attribute section text.");
        }
        // Two leading breaks place the moved section on its own line after a blank line at the
        // insertion point.
        attributeSectionText = Environment.NewLine + Environment.NewLine + attributeSectionText;

        // Find AssemblyInfo.* file in the project
        string assemblyInfoFileName = GetAssemblyInfoFile(_projectFile.Project);
        if (assemblyInfoFileName == null)
        {
          throw new CirCorrectException("AssemblyInfo does not exist in the project \"" + _projectFile.Project.Name + "\".");
        }

        ICompilationUnit unit = _parserService.GetCompilationUnitFromProjectFileName(_projectFile.Project != null ? _projectFile.Project.Name : null, assemblyInfoFileName);
        // The AssemblyInfo file must parse with at least one namespace declaration, which supplies
        // both the insertion point and the import checks; otherwise nothing is moved and no error
        // is raised.
        if (unit != null && unit.NamespaceDeclarations != null && unit.NamespaceDeclarations.Count > 0)
        {
          INamespaceDeclaration namespaceDeclaration = unit.NamespaceDeclarations[0];
          IRegion namespaceDeclarationRegion = namespaceDeclaration.Region;

          // Get IDE document
          TextDocument assemblyInfoTextDocument = SaveDocumentIDEHelperDecoratorProxy.GetOpenedTextDocument(unit.ProjectFile);
          if (assemblyInfoTextDocument != null)
          {
            int assemblyInfoFileInsertionLine = 1;
            int assemblyInfoFileInsertionColumn = 1;

            // Get start point in AssemblyInfo.cs file
            IRegion attributeStartPoint = GetAttributeSectionStartPoint(namespaceDeclarationRegion, namespaceDeclaration);
            if (attributeStartPoint != null)
            {
              assemblyInfoFileInsertionLine = attributeStartPoint.StartLine;
              assemblyInfoFileInsertionColumn = attributeStartPoint.StartColumn;
            }

            // Insert attribute declaration text in AssemblyInfo.cs file
            SaveDocumentIDEHelperDecoratorProxy.InsertTextInRegion(assemblyInfoTextDocument, attributeSectionText,
                   assemblyInfoFileInsertionLine, assemblyInfoFileInsertionColumn, ref documentWasChanged);

            // Format newly added attribute section, to fit into started edit action
            FormatNewAttributeSection(assemblyInfoTextDocument, assemblyInfoFileInsertionLine, 1);

            // Add command to output log
            _outputStrings.Add(OutputViewService.PrepareOutputText("  Moving new attribute ...\n",
              _projectFile.FullName, assemblyInfoFileInsertionLine, assemblyInfoFileInsertionColumn));

            // Remove current code (attribute) under selection
            IRegion regionToReplace = _attributeSection.Region;
            // The delete first runs through column 1 of the line after the section, which removes
            // its line break too; if that call throws, only the section's own coordinates are
            // deleted and the break stays.
            try
            {
              SaveDocumentIDEHelperDecoratorProxy.DeleteTextInRegion(textDocument, regionToReplace.StartLine, regionToReplace.StartColumn,
                regionToReplace.EndLine + 1, 1, ref documentWasChanged);
            }
            catch (Exception) 
            {
              SaveDocumentIDEHelperDecoratorProxy.DeleteTextInRegion(textDocument, regionToReplace.StartLine, regionToReplace.StartColumn,
                regionToReplace.EndLine, regionToReplace.EndColumn, ref documentWasChanged);
            }

            // Add needed usings, if it's required
            if (requiredUsings != null)
            {
              // Each namespace is checked against the AssemblyInfo file's namespace declaration,
              // not the source file's.
              for (int i = 0, count = requiredUsings.Length; i < count; i++)
              {
                bool showImportionNamespaceOption = false;
                IRegion usingsRegion = null;
                IUsing lastUsingDeclarationInUsings = null;

                showImportionNamespaceOption = RuleUtilities.IsNamespaceImported(namespaceDeclaration, requiredUsings[i],
                  out usingsRegion, out lastUsingDeclarationInUsings) == false;

                if (showImportionNamespaceOption)
                {
                  // Text is only inserted when the check also returns a usings region and a last
                  // using declaration; what goes in is the ambience's rendering of that returned
                  // declaration, placed at the start of the usings region.
                  if (usingsRegion != null && lastUsingDeclarationInUsings != null)
                  {
                    SaveDocumentIDEHelperDecoratorProxy.InsertTextInRegion(assemblyInfoTextDocument, ambience.Convert(lastUsingDeclarationInUsings),
                      usingsRegion.StartLine, usingsRegion.StartColumn, ref documentWasChanged);
                  }
                }
              }
            }

            // Reparse the completed file
            ParseFile(unit.ProjectFile);
          }
        }
      }
    }

    /// <summary>
    /// Get needed usings for AssemblyInfo.cs file, it's static
    /// </summary>
    private static string[] GetRequiredUsings(IAttributeSection attributeSection, INamespaceDeclaration namespaceDeclaration, bool isCaseSensitive)
    {
      // Collects one entry for each attribute whose resolved type has a namespace, unless the
      // attribute name already carries that namespace as a prefix; duplicates are kept, and a null
      // result means none are needed.
      ArrayList requiredUsings = new ArrayList();

      if (attributeSection != null)
      {
        AttributeCollection attributes = attributeSection.Attributes;
        if (attributes != null)
        {
          for (int i = 0, count = attributes.Count; i < count; i++)
          {
            IAttribute attribute = attributes[i];

            string uncheckedAttributeTypeName = attribute.Name;
            if (uncheckedAttributeTypeName != null)
            {
              IType attributeType = RuleUtilities.ResolveAttributeType(
                namespaceDeclaration, uncheckedAttributeTypeName, isCaseSensitive);

              if (attributeType != null && attributeType.Namespace != null)
              {
                string attributeNamespace = attributeType.Namespace.FullyQualifiedName;
                // To count as qualified, the name must be longer than the namespace and start with
                // it, ignoring case when the project is case-insensitive:
                // "System.Reflection.AssemblyTitle" against "System.Reflection" is skipped, while
                // "AssemblyTitle" (13 characters, not longer than 17) adds "System.Reflection". A
                // null namespace name is added as is.
                if (attributeNamespace == null || uncheckedAttributeTypeName.Length <= attributeNamespace.Length ||
                  0 != string.Compare(uncheckedAttributeTypeName.Substring(0, attributeNamespace.Length),
                    attributeNamespace, isCaseSensitive == false, CultureInfo.InvariantCulture))
                {
                  requiredUsings.Add(attributeNamespace);
                }
              }
            }
          }
        }
      }

      if (requiredUsings != null && requiredUsings.Count > 0)
      {
        string[] uniqueUsings = new string[requiredUsings.Count];
        requiredUsings.CopyTo(uniqueUsings);
        return uniqueUsings;
      }

      return null;
    }

    /// <summary>
    /// Looks for AssemblyInfo.cs, or AssemblyInfo.vb in a Visual Basic project, by bare file name
    /// anywhere in the project and returns the first match's full path, or null.
    /// </summary>
    private string GetAssemblyInfoFile(IProject project)
    {
      string assemblyInfoFileName = "AssemblyInfo.cs";
      if (project.Language == ProjectLanguage.VisualBasic)
      {
        assemblyInfoFileName = "AssemblyInfo.vb";
      }

      ProjectFileListDictionary projectFilesDictionary = project.ProjectFiles;
      if (projectFilesDictionary != null)
      {
        int assemblyInfoFileNameLength = assemblyInfoFileName.Length;
        for (int i = 0, count = projectFilesDictionary.Count; i < count; i++)
        {
          IProjectFile file = projectFilesDictionary[i];
          string projectFileName = file.Name;
          // The length test rejects most names before the string comparison, which ignores case
          // unless the project is case-sensitive.
          if (projectFileName != null && projectFileName.Length == assemblyInfoFileNameLength &&
            string.Compare(file.Name, assemblyInfoFileName, project.CaseSensitive == false) == 0)
          {
            return file.FullName;
          }
        }
      }

      return null;
    }

    /// <summary>
    /// Return the start location of the attribute section in current file
    /// </summary>
    private IRegion GetAttributeSectionStartPoint(IRegion declarationRegion, INamespaceDeclaration namespaceDeclaration)
    {
      IRegion attributeStartPoint = null;
      if (declarationRegion != null)
      {
        // Namespace startpoint
        attributeStartPoint = declarationRegion.Clone();
        // With a namespace region given, insertion is at the namespace's start; in Visual Basic it
        // moves one column to the right.
        if (attributeStartPoint != null && _projectFile.Project.Language.Equals(ProjectLanguage.VisualBasic))
        {
          attributeStartPoint.StartColumn = attributeStartPoint.StartColumn + 1;
        }
      }
      else if (namespaceDeclaration != null)
      {
        // If namespace is empty (no types in it), then use namespace endpoint
        if (namespaceDeclaration.Region != null)
        {
          // Each fallback takes the end of the chosen element as the start, so the section goes
          // after it. They are tried in order: the namespace's end, then the end of its using
          // declaration, then the end of the first nested namespace, then the end of the first
          // type declaration.
          attributeStartPoint = namespaceDeclaration.Region.Clone();
          attributeStartPoint.StartLine = attributeStartPoint.EndLine;
          attributeStartPoint.StartColumn = attributeStartPoint.EndColumn;
        }

        // If namespace is non-present in the source code (in case of VB we can use anonymous namespaces), 
        // then use Usings declaration statement endpoint
        else if (namespaceDeclaration.Using != null && namespaceDeclaration.Using.Region != null)
        {
          attributeStartPoint = namespaceDeclaration.Using.Region.Clone();
          attributeStartPoint.StartLine = attributeStartPoint.EndLine;
          attributeStartPoint.StartColumn = attributeStartPoint.EndColumn;
        }

        // If namespace Using declaration is non-present (in case of VB we can use global imports), 
        // then use namespace endpoint in which we define nested namespace - it's an ultimate case
        else if (namespaceDeclaration.NamespaceDeclarations != null && namespaceDeclaration.NamespaceDeclarations.Count > 0
          && namespaceDeclaration.NamespaceDeclarations[0].Region != null)
        {
          attributeStartPoint = namespaceDeclaration.NamespaceDeclarations[0].Region.Clone();
          attributeStartPoint.StartLine = attributeStartPoint.EndLine;
          attributeStartPoint.StartColumn = attributeStartPoint.EndColumn;
        }

        // Else take first type endpoint
        else if (namespaceDeclaration.Unit.TypesTable != null && namespaceDeclaration.Unit.TypesTable.Count > 0
          && namespaceDeclaration.Unit.TypesTable[0].TypeDeclarations != null
          && namespaceDeclaration.Unit.TypesTable[0].TypeDeclarations.Count > 0
          && namespaceDeclaration.Unit.TypesTable[0].TypeDeclarations[0].Region != null )
        {
          attributeStartPoint = namespaceDeclaration.Unit.TypesTable[0].TypeDeclarations[0].Region.Clone();
          attributeStartPoint.StartLine = attributeStartPoint.EndLine;
          attributeStartPoint.StartColumn = attributeStartPoint.EndColumn;
        }
      }

      return attributeStartPoint;
    }

    /// <summary>
    /// Formatted attribute section
    /// </summary>
    private void FormatNewAttributeSection(TextDocument textDocument, int line, int column)
    {
      TextPoint formatPoint = null;
      EditPoint startPoint = null;
      EditPoint endPoint = null;

      try
      {
        formatPoint = textDocument.StartPoint;
        startPoint = formatPoint.CreateEditPoint();
        endPoint = formatPoint.CreateEditPoint();

        startPoint.MoveToLineAndOffset(line, column);
        endPoint.MoveToPoint(startPoint);
        // The end point is the start point moved to the end of its line, so only text from the
        // given column to the line end is formatted; all three COM objects are released in finally
        // even if formatting throws.
        endPoint.EndOfLine();

        _ambienceAddInService.FormatRegionInTextDocument(startPoint, endPoint);
      }
      finally
      {
        MemoryUtilProxy.ReleaseComObject(ref startPoint);
        MemoryUtilProxy.ReleaseComObject(ref endPoint);
        MemoryUtilProxy.ReleaseComObject(ref formatPoint);
      }
    }

    /// <summary>
    /// Drops the section reference after base disposal.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        base.Dispose(disposing);

        _attributeSection = null;
      }
    }

    #region Fields

    private IAttributeSection _attributeSection;

    #endregion
  }
}
