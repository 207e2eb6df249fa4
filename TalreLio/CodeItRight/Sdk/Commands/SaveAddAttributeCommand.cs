/*
 * Inserts an attribute section into a source file above a type declaration or a member, or, for a
 * project element, at the file's first namespace declaration, and adds a using or import when the
 * attribute's namespace is not yet imported. The constructor turns the code element into a
 * declaration region plus either a type declaration or a namespace declaration. ProcessCommand
 * then reads that state in a fixed order: it checks the import, gets the insertion point from
 * GetAttributeSectionStartPoint, shortens the attribute name, builds the text through the current
 * ambience, inserts it, reformats the first inserted line and only then inserts the import.
 * Dispose drops the held references.
 */
using System;
using EnvDTE;
using TalreLio.CodeItRight.Sdk.Core.Utils;
using TalreLio.CodeItRight.Sdk.Utils;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace TalreLio.CodeItRight.Sdk.Commands
{
	/// <summary>
	/// Represents an add attribute operation in source code file.
	/// </summary>
	internal class SaveAddAttributeCommand : SaveSingleFileAbstractCommand
	{
		/// <summary>
		/// Compared against the lowercased name, so "ObsoleteAttribute" becomes "Obsolete"; a name
		/// that is exactly "Attribute" is kept because its length must exceed the suffix's.
		/// </summary>
		private const string AttributeSuffix = "attribute";
		/// <summary>
		/// Point the attribute text is anchored to: a type declaration, a member, or a namespace
		/// declaration, depending on the code element.
		/// </summary>
		private IRegion _declarationRegion;
		private AttributeTargets _targets = AttributeTargets.All;
		private string _attributeFullName = string.Empty;
		private string[] _arguments;
		private AttributeSectionCollection _attributeSections;
		private ITypeDeclaration _typeDeclaration;
		/// <summary>
		/// Set only for project elements; ProcessCommand treats "namespace set, type null" as the
		/// assembly-level case.
		/// </summary>
		private INamespaceDeclaration _namespaceDeclaration;

		#region Constructors
		/// <summary>
		/// Constructor for SaveAddAttributeCommand class.
		/// </summary>
		public SaveAddAttributeCommand(object codeElement, AttributeTargets targets,
			AttributeSectionCollection attributeSections, string attributeFullName, IProjectFile projectFile,
			string[] arguments)
		{
			_projectFile = projectFile;
			_targets = targets;
			_attributeFullName = attributeFullName;
			_attributeSections = attributeSections;
			_arguments = arguments;
			IType iType = codeElement as IType;
			// Type declarations are looked up by the file's full name, so only the declaration in
			// this file is used; if there is none, the region stays unset.
			if(iType != null && iType.TypeDeclarations != null && iType.TypeDeclarations.Count > 0)
			{
				_typeDeclaration = iType.TypeDeclarations[projectFile.FullName];
				if(_typeDeclaration != null)
					_declarationRegion = _typeDeclaration.Region;
			}
			// A member supplies its own region for placement, while its parent type's declaration
			// in this file is still kept for namespace and short-name resolution.
			IMember iMember = codeElement as IMember;
			if(iMember != null)
			{
				_declarationRegion = iMember.Region;
				_typeDeclaration = iMember.Parent.TypeDeclarations[projectFile.FullName];
			}
			// For a project, the first namespace declaration of this file's compilation unit
			// becomes the anchor, and the type declaration is cleared so the later steps take the
			// namespace path.
			IProject iProject = codeElement as IProject;
			if(iProject != null)
			{
				ICompilationUnit iCompilationUnit = _parserService.GetCompilationUnitFromProjectFileName(
					iProject.Name, projectFile.FullName);
				if(iCompilationUnit != null && iCompilationUnit.NamespaceDeclarations != null &&
					iCompilationUnit.NamespaceDeclarations.Count > 0)
				{
					_namespaceDeclaration = iCompilationUnit.NamespaceDeclarations[0];
					_declarationRegion = _namespaceDeclaration.Region;
					_typeDeclaration = null;
				}
			}
			_startOutputMessage = "\n  ------ Add attribute operation started: ------\n\n";
			_succeedOutputMessage = "\n  ---------------------- Done ----------------------\n  Add attribute operation was done successfully.\n";
			_failedOutputMessage = "\n  ---------------------- Done ----------------------\n  Add attribute operation failed\n\n";
		}
		#endregion //Constructors

		#region Methods
		/// <summary>
		/// Save the code command.
		/// </summary>
		protected internal override void ProcessCommand(TextDocument textDocument, ref bool documentWasChanged)
		{
			IAmbience ambience = AmbienceService.CurrentAmbience(_projectFile);
			bool hasUsing = false;
			IRegion regionToCheck = null;
			IUsing iUsing = null;
			// Only dotted names, with the first dot past index 0, are checked; hasUsing is true
			// when IsNamespaceImported reports false, and its out values supply the using to add
			// and where to put it.
			if(_attributeFullName.IndexOf('.') > 0)
			{
				string namespaceName = string.Empty;
				if(_typeDeclaration != null)
				{
					namespaceName = SaveCommandUtilities.GetFullNamespaceNameFromTypeString(_typeDeclaration.Parent,
						_projectFile, _attributeFullName);
					hasUsing = !RuleUtilities.IsNamespaceImported(_typeDeclaration, namespaceName, out regionToCheck, out iUsing);
				}
				else if(_namespaceDeclaration != null)
				{
					namespaceName = SaveCommandUtilities.GetFullNamespaceNameFromTypeString(
						_namespaceDeclaration, _attributeFullName);
					hasUsing = !RuleUtilities.IsNamespaceImported(_namespaceDeclaration, namespaceName, out regionToCheck, out iUsing);
				}
			}
			IRegion attributeSectionStartRegion = GetAttributeSectionStartPoint();
			// In the namespace case the name is shortened only when a using will be added, so
			// without one the fully qualified name stays in the attribute.
			if(_typeDeclaration != null)
				_attributeFullName = RuleUtilities.GetTypeShortName(_typeDeclaration.Parent,
					_projectFile, _attributeFullName);
			else if(_namespaceDeclaration != null && iUsing != null)
				_attributeFullName = RuleUtilities.GetTypeShortName(_namespaceDeclaration, _attributeFullName);
			// Example: "System.ObsoleteAttribute" is first shortened to "ObsoleteAttribute", then
			// trimmed to "Obsolete"; the check is case-insensitive, so "MyATTRIBUTE" is trimmed
			// too.
			if(_attributeFullName.Length > AttributeSuffix.Length &&
				_attributeFullName.ToLower().EndsWith(AttributeSuffix))
				_attributeFullName = _attributeFullName.Substring(0, _attributeFullName.Length - AttributeSuffix.Length);
			string fileContent = string.Empty;
			// When the type anchor starts past column 1, the text before it on that line is read
			// and appended after the attribute, so the declaration pushed down by the insertion
			// keeps its leading text.
			if(_typeDeclaration != null && attributeSectionStartRegion != null &&
				attributeSectionStartRegion.StartColumn > 1)
			{
				IRegion region = attributeSectionStartRegion.Clone();
				region.EndLine = region.StartLine;
				region.EndColumn = region.StartColumn;
				region.StartColumn = 1;
				// GetAttributeSectionStartPoint moved the VB start one column right when sections
				// exist; subtracting 1 here makes the copied prefix end at the original column.
				if(_projectFile.Project.Language == ProjectLanguage.VisualBasic && _attributeSections != null &&
					_attributeSections.Count > 0)
					region.EndColumn -= 1;
				FileUtilityService fileService = (FileUtilityService)ServiceManager.Services.GetService(
					typeof(FileUtilityService));
				fileContent = FileUtilityService.GetProjectFileRegionContent(_projectFile, region);
			}
			// Assembly-level attributes are built without the existing sections.
			if(_namespaceDeclaration != null && _typeDeclaration == null)
				_attributeSections = null;
			string attributeString = ambience.ConvertToAttribute(_targets, _attributeFullName, _arguments,
				_attributeSections) + fileContent;
			if(_namespaceDeclaration != null && _typeDeclaration == null)
			{
				// A trailing VB line continuation would join the attribute to whatever follows, so
				// it is removed here; two line breaks are then prepended so the attribute starts
				// on a fresh line after the anchor.
				if(attributeString.EndsWith("_" + Environment.NewLine))
					attributeString = attributeString.Substring(0,
						attributeString.Length - ("_" + Environment.NewLine).Length);
				attributeString = Environment.NewLine + Environment.NewLine + attributeString;
			}
			int startLine = 1;
			int column = 1;
			if(attributeSectionStartRegion != null)
			{
				startLine = attributeSectionStartRegion.StartLine;
				column = attributeSectionStartRegion.StartColumn;
			}
			SaveDocumentIDEHelperDecoratorProxy.InsertTextInRegion(textDocument, attributeString, startLine,
				column, ref documentWasChanged);
			// Formats from column 1 of the start line to that line's end, which covers the first
			// line of the inserted text.
			FormatNewAttributeSection(textDocument, startLine, 1);
			_outputStrings.Add(OutputViewService.PrepareOutputText("  Adding new attribute ...\n",
				_projectFile.FullName, startLine, column));
			// The import is inserted after the attribute: if it lands above the attribute,
			// inserting it first would shift the lines that startLine relied on.
			if(hasUsing && iUsing != null)
			{
				int usingLine = 1;
				int usingColumn = 1;
				if(regionToCheck != null)
				{
					usingLine = regionToCheck.StartLine;
					usingColumn = regionToCheck.StartColumn;
				}
				SaveDocumentIDEHelperDecoratorProxy.InsertTextInRegion(textDocument, ambience.Convert(iUsing),
					usingLine, usingColumn, ref documentWasChanged);
			}
		}

		/// <summary>
		/// Returns a copy of the anchor, never the original region. A declaration region is used as
		/// is, moved one column right for VB when sections exist. Otherwise the region collapses to
		/// the end of the first available element: the namespace region, its using, the first
		/// nested namespace, or the first type's first declaration. It returns null when none
		/// exists.
		/// </summary>
		private IRegion GetAttributeSectionStartPoint()
		{
			IRegion attributeSectionRegionStart = null;
			if(_declarationRegion != null)
			{
				attributeSectionRegionStart = _declarationRegion.Clone();
				if(attributeSectionRegionStart != null &&
					_projectFile.Project.Language == ProjectLanguage.VisualBasic && _attributeSections != null &&
					_attributeSections.Count > 0)
					attributeSectionRegionStart.StartColumn += 1;
			}
			else if(_namespaceDeclaration != null)
			{
				if(_namespaceDeclaration.Region != null)
				{
					attributeSectionRegionStart = _namespaceDeclaration.Region.Clone();
					// Collapsing the start onto the end makes insertion happen after the element;
					// for example, 3:1–5:2 becomes 5:2–5:2.
					attributeSectionRegionStart.StartLine = attributeSectionRegionStart.EndLine;
					attributeSectionRegionStart.StartColumn = attributeSectionRegionStart.EndColumn;
				}
				else if(_namespaceDeclaration.Using != null && _namespaceDeclaration.Using.Region != null)
				{
					attributeSectionRegionStart = _namespaceDeclaration.Using.Region.Clone();
					attributeSectionRegionStart.StartLine = attributeSectionRegionStart.EndLine;
					attributeSectionRegionStart.StartColumn = attributeSectionRegionStart.EndColumn;
				}
				else if(_namespaceDeclaration.NamespaceDeclarations != null &&
					_namespaceDeclaration.NamespaceDeclarations.Count > 0 &&
					_namespaceDeclaration.NamespaceDeclarations[0].Region != null)
				{
					attributeSectionRegionStart = _namespaceDeclaration.NamespaceDeclarations[0].Region.Clone();
					attributeSectionRegionStart.StartLine = attributeSectionRegionStart.EndLine;
					attributeSectionRegionStart.StartColumn = attributeSectionRegionStart.EndColumn;
				}
				else if(_namespaceDeclaration.Unit.TypesTable != null && _namespaceDeclaration.Unit.TypesTable.Count > 0 &&
					_namespaceDeclaration.Unit.TypesTable[0].TypeDeclarations != null &&
					_namespaceDeclaration.Unit.TypesTable[0].TypeDeclarations.Count > 0 &&
					_namespaceDeclaration.Unit.TypesTable[0].TypeDeclarations[0].Region != null)
				{
					attributeSectionRegionStart = _namespaceDeclaration.Unit.TypesTable[0].TypeDeclarations[0].Region.Clone();
					attributeSectionRegionStart.StartLine = attributeSectionRegionStart.EndLine;
					attributeSectionRegionStart.StartColumn = attributeSectionRegionStart.EndColumn;
				}
			}
			return attributeSectionRegionStart;
		}

		/// <summary>
		/// Both edit points start from the document start. One moves to (line, column), the other
		/// to the end of that same line, and that span is formatted; the finally block releases the
		/// COM objects even if formatting throws.
		/// </summary>
		private void FormatNewAttributeSection(TextDocument textDocument, int line, int column)
		{
			TextPoint startTextPoint = null;
			EditPoint startPoint = null;
			EditPoint endPoint = null;
			try
			{
				startTextPoint = textDocument.StartPoint;
				startPoint = startTextPoint.CreateEditPoint();
				endPoint = startTextPoint.CreateEditPoint();
				startPoint.MoveToLineAndOffset(line, column);
				endPoint.MoveToPoint(startPoint);
				endPoint.EndOfLine();
				_ambienceAddInService.FormatRegionInTextDocument(startPoint, endPoint);
			}
			finally
			{
				MemoryUtilProxy.ReleaseComObject<EditPoint>(ref startPoint);
				MemoryUtilProxy.ReleaseComObject<EditPoint>(ref endPoint);
				MemoryUtilProxy.ReleaseComObject<TextPoint>(ref startTextPoint);
			}
		}

		/// <summary>
		/// Releases unmanaged and - optionally - managed resources.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// base.Dispose runs, and the fields are cleared, only when disposing is true.
			if(disposing)
			{
				base.Dispose(disposing);
				_declarationRegion = null;
				_attributeSections = null;
				_arguments = null;
				_typeDeclaration = null;
				_namespaceDeclaration = null;
			}
		}
		#endregion //Methods
	}
}
