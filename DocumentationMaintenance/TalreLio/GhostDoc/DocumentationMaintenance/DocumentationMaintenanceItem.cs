using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using DocumentationMaintenance;
using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Editor;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;
using TalreLio.GhostDoc.Gui;
using Languages = TalreLio.CodeObjectModel.Reflection.Languages;

namespace TalreLio.GhostDoc.DocumentationMaintenance
{
	public class DocumentationMaintenanceItem
	{
		#region Private constants
		private const string DefaultRemoveDefaultCommentsTags = "summary,value,remarks,exception,returns,param,typeparam";
		private const string RemoveNonDocsExclude1 = "<exclude />";
		private const string RemoveNonDocsExclude2 = "<exclude/>";
		#endregion

		#region Private fields
		private CommentGeneratorBase createDocumentationMaintenance;
		private string type;
		private string name;
		private string criteria;
		private string comment;
		private SnapshotSpan span;
		private SnapshotPoint snapshotPoint;
		private IProjectFile file;
		private string code;
		private string inheritedXmlDoc;
		private string rawXmlDoc;
		private XmlDocument xmlDoc;
		private XmlDocument xmlDocComments;
		private XmlDocument xmlDocRaw;
		private CodeLanguage codeLanguage;
		private int line;
		private int column;
		private HolderFlags matchFlags;
		private bool checkedValue;
		private string projectName;
		private string fileName;
		#endregion

		#region Initialization

		internal DocumentationMaintenanceItem(IProjectFile projectFile, CommentGeneratorBase createDocumentationMaintenance)
		{
			this.createDocumentationMaintenance = createDocumentationMaintenance;
			this.file = projectFile;
			this.File = projectFile.Name;
			this.Project = projectFile.Project != null ? projectFile.Project.Name : string.Empty;
		}
		#endregion

		#region Properties
		public bool Checked
		{
			get { return this.checkedValue; }
			set { this.checkedValue = value; }
		}

		public string Project
		{
			get { return projectName; }
			set { this.projectName = value; }
		}

		public string File
		{
			get { return fileName; }
			set { this.fileName = value; }
		}

		public int Line
		{
			get
			{
				// get line number
				try
				{
					int lineResult = TextViewUtilities.GetLineColumnOffset(this.file, this.snapshotPoint) + 1;

					if (lineResult > 0)
					{
						this.line = lineResult;
					}

					int columnResult = TextViewUtilities.GetColumnOffsetFromLineStart(this.file, this.snapshotPoint) + 1;

					if (columnResult > 0)
					{
						this.column = columnResult;
					}
				}
				catch (Exception)
				{
					if (this.createDocumentationMaintenance != null)
					{
						try
						{
							this.snapshotPoint = TextViewUtilities.GetSnapshotPoint(this.createDocumentationMaintenance.ProjectFile, this.line, this.column);
							this.line = TextViewUtilities.GetLineColumnOffset(this.file, this.snapshotPoint) + 1;
						}
						catch (Exception)
						{
						}
					}
				}

				return line;
			}
		}

		public int Column
		{
			get
			{
				// get column number
				try
				{
					int columnResult = TextViewUtilities.GetColumnOffsetFromLineStart(this.file, this.snapshotPoint) + 1;

					if (columnResult > 0)
					{
						this.column = columnResult;
					}
				}
				catch (Exception)
				{
					try
					{
						this.snapshotPoint = TextViewUtilities.GetSnapshotPoint(this.createDocumentationMaintenance.ProjectFile, this.line + 1, this.column + 1);
						this.column = TextViewUtilities.GetColumnOffsetFromLineStart(this.file, this.snapshotPoint) + 1;
					}
					catch (Exception)
					{
					}
				}

				return column;
			}
		}

		public string Type
		{
			get { return type; }
		}

		public string Name
		{
			get { return name; }
		}

		public string Criteria
		{
			get { return criteria; }
		}

		public string Comment
		{
			get { return comment; }
		}

		public SnapshotSpan Span
		{
			get { return span; }
		}
		#endregion

		#region Public methods

		public SnapshotPoint GetSnapshotPoint()
		{
			return this.snapshotPoint;
		}

		public IProjectFile GetProjectFile()
		{
			return this.file;
		}

		internal HolderFlags GetMatchFlags()
		{
			return this.matchFlags;
		}

		internal void AddMatchFlags(HolderFlags flags)
		{
			this.matchFlags |= flags;
		}

		public object GetCodeElement()
		{
			object codeElement = null;

			int lineNumber = this.Line;
			int columnNumber = this.Column;

			IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));

			if (parserService.GetCompilationUnitFromProjectFile(this.file, Languages.All) != null)
			{
				codeElement = parserService.GetObjectFromCursorPosition(this.file, lineNumber, columnNumber, true);
			}

			if (codeElement == null)
			{
				if (this.file.Script != null)
				{
					codeElement = parserService.GetObjectFromCursorPosition(this.file, lineNumber, columnNumber, true);
				}
			}

			if (codeElement == null)
			{
				try
				{
					codeElement = CodeDomHelper.GetCodeElementAtSelection(this.file, lineNumber, this.Column + 1);
				}
				catch (Exception)
				{
				}
			}

			return codeElement;
		}

		public IRegion GetCodeElementDeclarationRegion()
		{
			object codeElement = this.GetCodeElement();

			if (codeElement != null)
			{
				if (codeElement is IDeclarationIdentifier)
				{
					if (((IDeclarationIdentifier)codeElement).DeclarationIdentifier != null)
					{
						return (((IDeclarationIdentifier)codeElement).DeclarationIdentifier).Region.Clone();
					}
				}
			}

			return null;
		}

		public bool MatchScope(ITextView view, object codeObject, CodeLanguage codeLanguage)
		{
			IPropertyService propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));

			bool rulePublic = propertyService.GetProperty("FindMissingDocumentationPublic", true);
			bool ruleInternal = propertyService.GetProperty("FindMissingDocumentationInternal", false);
			bool ruleProtected = propertyService.GetProperty("FindMissingDocumentationProtected", false);
			bool rulePrivate = propertyService.GetProperty("FindMissingDocumentationPrivate", false);
			bool ruleInherited = propertyService.GetProperty("FindMissingDocumentationInherited", false);

            if (codeObject is INamespaceDeclaration)
            {
                return false;
            }

			bool match = false;

			var decorationCodeObject = codeObject as IDecoration;

			if (decorationCodeObject == null && codeObject is ITypeDeclaration)
			{
				var classBase = ((ITypeDeclaration)codeObject).Parent as IClassBase;

				if (classBase != null)
				{
					decorationCodeObject = classBase;
				}
			}

			if (decorationCodeObject != null)
			{
				if (rulePublic)
				{
					if (decorationCodeObject.IsPublic)
					{
						this.criteria = "Public";
						match = true;
					}
				}

				if (!match && ruleInternal)
				{
					if (decorationCodeObject.IsInternal || decorationCodeObject.IsProtectedInternal)
					{
						this.criteria = "Internal";
						match = true;
					}
				}

				if (!match && ruleProtected)
				{
					if (decorationCodeObject.IsProtected || decorationCodeObject.IsProtectedInternal)
					{
						this.criteria = "Protected";
						match = true;
					}
				}

				if (!match && rulePrivate)
				{
					if (decorationCodeObject.IsPrivate)
					{
						this.criteria = "Private";
						match = true;
					}
				}

				if (!match && ruleInherited)
				{
					string codeState = this.createDocumentationMaintenance.GeneratedComment;

					try
					{
						this.createDocumentationMaintenance.GeneratedComment = null;

						this.inheritedXmlDoc = this.createDocumentationMaintenance.DefaultText();

						if (string.IsNullOrWhiteSpace(this.inheritedXmlDoc))
						{
							return false;
						}

						match = true;
						this.criteria = "Inherited";
					}
					finally
					{
						this.createDocumentationMaintenance.GeneratedComment = codeState;
					}
				}
			}
			else if (codeObject is IScriptFunction || codeObject is IScriptVariable)
			{
				if (rulePublic)
				{
					this.criteria = "Public";
					match = true;
				}
			}
			else if (codeObject != null)
			{
				try
				{
					object access = ReflectionUtility.GetProperty("Access", codeObject);

					if (access != null)
					{
						MemberModifiers memberModifiers = CodeDomHelper.ToMemberModifiers((vsCMAccess)access);

						if (rulePublic && (memberModifiers & MemberModifiers.Public) == MemberModifiers.Public)
						{
							this.criteria = "Public";
							match = true;
						}

						if (!match && ruleInternal && (memberModifiers & MemberModifiers.Internal) == MemberModifiers.Internal)
						{
							this.criteria = "Internal";
							match = true;
						}

						if (!match && ruleProtected && (memberModifiers & MemberModifiers.Protected) == MemberModifiers.Protected)
						{
							this.criteria = "Protected";
							match = true;
						}

						if (!match && rulePrivate && (memberModifiers & MemberModifiers.Private) == MemberModifiers.Private)
						{
							this.criteria = "Private";
							match = true;
						}

						if (!match && ruleInherited)
						{
							string codeState = this.createDocumentationMaintenance.GeneratedComment;

							try
							{
								this.createDocumentationMaintenance.GeneratedComment = null;

								this.inheritedXmlDoc = this.createDocumentationMaintenance.DefaultText();

								if (string.IsNullOrWhiteSpace(this.inheritedXmlDoc))
								{
									return false;
								}

								match = true;
								this.criteria = "Inherited";
							}
							finally
							{
								this.createDocumentationMaintenance.GeneratedComment = codeState;
							}
						}
					}
				}
				catch (Exception)
				{
				}
			}

			if (match)
			{
				this.CreateSpan(view, codeObject);

				this.codeLanguage = codeLanguage;
				return true;
			}

			return false;
		}

		public CodeLanguage GetCodeLanguage()
		{
			return this.codeLanguage;
		}

		public bool MatchMarkEdited()
		{
			if (string.IsNullOrWhiteSpace(this.code))
			{
				this.code = this.createDocumentationMaintenance != null ? this.createDocumentationMaintenance.GeneratedComment : null;
			}

			if (!string.IsNullOrWhiteSpace(this.code))
			{
				string taskText = ((IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService))).
																																		GetProperty("TODOTaskText", "TODO Edit XML Comment Template for $(CodeElementName)").Replace("$(CodeElementName)", string.Empty);

				return this.code.IndexOf(taskText) >= 0;
			}

			return false;
		}

		public bool MatchDefault(object codeObject)
		{
			IPropertyService propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));

			bool ruleDefaultMatchTemplate = propertyService.GetProperty("RemoveDefaultCommentsMatchTemplate", true);
			bool ruleDefaultMarkedWithTODO = propertyService.GetProperty("RemoveDefaultCommentsMarkedWithTODO", true);
			bool ruleDefaultMarkedWithAutogeneratedoc = propertyService.GetProperty("RemoveDefaultCommentsMarkedWithAutogeneratedoc", true);
			bool ruleDefaultInherited = propertyService.GetProperty("RemoveDefaultCommentsInherited", true);

			if (!ruleDefaultMatchTemplate)
			{
				if (!ruleDefaultMarkedWithTODO && !ruleDefaultMarkedWithAutogeneratedoc && !ruleDefaultInherited)
				{
					return false;
				}
			}

			this.code = this.createDocumentationMaintenance != null ? this.createDocumentationMaintenance.GeneratedComment : null;

			if (string.IsNullOrWhiteSpace(this.code))
			{
				return false;
			}

			bool match = false;

			if (ruleDefaultMarkedWithTODO)
			{
				if (this.ContainsTODOTag())
				{
					match = true;
				}
			}

			if (!match && ruleDefaultMarkedWithAutogeneratedoc)
			{
				if (this.ContainsAutogeneratedDocTag())
				{
					match = true;
				}
			}

			bool isConstructor = codeObject is IMethod && ((IMethod)codeObject).IsConstructor;

			if (!match && !isConstructor && ruleDefaultInherited)
			{
				if (this.IsInheritedDocumentation())
				{
					match = true;
				}
			}

			if (!match && ruleDefaultMatchTemplate)
			{
				if (this.MatchDefaultTemplate(ruleDefaultInherited, isConstructor))
				{
					match = true;
				}
			}

			if (match)
			{
				this.CreateSpan(null, codeObject);
				return true;
			}

			return false;
		}

		public bool MatchSync(object codeObject)
		{
			this.code = this.createDocumentationMaintenance.GeneratedComment;

			if (string.IsNullOrWhiteSpace(this.code) || this.code.IndexOf(RemoveNonDocsExclude1) >= 0 || this.code.IndexOf(RemoveNonDocsExclude2) >= 0)
			{
				return false;
			}

			if (this.rawXmlDoc == null)
			{
				try
				{
					this.createDocumentationMaintenance.GeneratedComment = null;

					string memberSignatureTemplateLibraryFilePath = ((IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService))).GetProperty("SyncWithMemberSignatureTemplateLibraryFilePath", string.Empty);

					if (!string.IsNullOrWhiteSpace(memberSignatureTemplateLibraryFilePath))
					{
						if (System.IO.File.Exists(memberSignatureTemplateLibraryFilePath))
						{
							this.createDocumentationMaintenance.AddTemporaryLibraryPath(GetLibraryFromFile(memberSignatureTemplateLibraryFilePath));
						}
					}

					this.rawXmlDoc = this.createDocumentationMaintenance.GetSummaryTemplate();

					if (string.IsNullOrWhiteSpace(this.rawXmlDoc))
					{
						return false;
					}

					this.rawXmlDoc = this.rawXmlDoc.Replace("{CC2D43FA-BBC4-448A-9D0B-7B57ADF2655C}", string.Empty);
					this.rawXmlDoc = this.rawXmlDoc.Replace("{35A90EBF-F421-44A3-BE3A-47C72AFE47FE}", string.Empty);
					this.rawXmlDoc = this.rawXmlDoc.Replace("{D255958A-8513-4226-94B9-080D98F904A1}", string.Empty);

					// without member signature the xml document does not have a root so create one
					if (this.rawXmlDoc.Length > 4)
					{
						if (this.rawXmlDoc.IndexOf("<doc>") < 0)
						{
							this.rawXmlDoc = "<doc>" + this.rawXmlDoc + "</doc>";
						}
					}
				}
				finally
				{
					this.createDocumentationMaintenance.GeneratedComment = this.code;
				}
			}

			if (this.xmlDoc == null)
			{
				this.xmlDoc = CreateStringFormatXmlDocument(RemoveInclude(this.code));
			}

			if (this.xmlDocRaw == null)
			{
				this.xmlDocRaw = CreateStringFormatXmlDocument(this.rawXmlDoc);
			}

			if (XmlNeedsSyncComments(this.xmlDoc, this.xmlDocRaw))
			{
				this.CreateSpan(null, codeObject);

				return true;
			}

			return false;
		}

		public bool MatchGenerated()
		{
			this.code = this.createDocumentationMaintenance.GeneratedComment;

			if (string.IsNullOrWhiteSpace(this.code))
			{
				return false;
			}

			bool match = false;

			if (this.IsInheritedDocumentation())
			{
				match = true;
			}

			if (!match && this.MatchDefaultTemplate(true/*ruleDefaultInherited*/, false/*isConstructor*/))
			{
				match = true;
			}

			if (match)
			{
				return true;
			}

			return false;
		}

		#endregion

		private bool ContainsTODOTag()
		{
			string taskText = ((IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService))).
																																	GetProperty("TODOTaskText", "TODO Edit XML Comment Template for $(CodeElementName)").Replace("$(CodeElementName)", string.Empty);

			if (!string.IsNullOrWhiteSpace(taskText))
			{
				if (!string.IsNullOrWhiteSpace(this.code))
				{
					if (this.code.IndexOf(taskText) >= 0)
					{
						this.criteria = "TODO";
						return true;
					}
				}
			}

			return false;
		}

		private bool ContainsAutogeneratedDocTag()
		{
			if (this.xmlDoc == null)
			{
				this.xmlDoc = CreateStringFormatXmlDocument(this.code);
			}

			if (this.xmlDoc != null)
			{
				if (this.xmlDoc.SelectSingleNode("//autogeneratedoc") != null)
				{
					this.criteria = "<autogeneratedoc>";
					return true;
				}
			}

			return false;
		}

		private bool IsInheritedDocumentation()
		{
			string codeState = this.createDocumentationMaintenance.GeneratedComment;

			try
			{
				this.createDocumentationMaintenance.GeneratedComment = null;

				this.inheritedXmlDoc = this.createDocumentationMaintenance.DefaultText();

				if (string.IsNullOrWhiteSpace(this.inheritedXmlDoc))
				{
					return false;
				}

				// without member signature the xml document does not have a root so create one
				if (this.inheritedXmlDoc.Length > 4)
				{
					if (this.inheritedXmlDoc.IndexOf("<doc>") < 0)
					{
						this.inheritedXmlDoc = "<doc>" + this.inheritedXmlDoc + "</doc>";
					}
				}

				if (this.xmlDoc == null)
				{
					this.xmlDoc = CreateStringFormatXmlDocument(RemoveInclude(this.code));
				}

				if (this.xmlDocComments == null)
				{
					this.xmlDocComments = CreateStringFormatXmlDocument(this.inheritedXmlDoc);
				}

				if (XmlDocumentEqualsWithoutIncludes(this.xmlDoc, this.xmlDocComments))
				{
					this.criteria = "Inherited";
					return true;
				}
			}
			finally
			{
				this.createDocumentationMaintenance.GeneratedComment = codeState;
			}

			return false;
		}

		private bool MatchDefaultTemplate(bool ruleDefaultInherited, bool isConstructor)
		{
			if (!ruleDefaultInherited)
			{
				if (!isConstructor)
				{
					if (this.IsInheritedDocumentation())
					{
						return false;
					}
				}
			}

			string codeState = this.createDocumentationMaintenance.GeneratedComment;

			try
			{
				this.createDocumentationMaintenance.GeneratedComment = null;

				string templateLibraryFilePath = ((IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService))).GetProperty("RemoveDefaultCommentsTemplateLibraryFilePath", string.Empty);

				if (!string.IsNullOrWhiteSpace(templateLibraryFilePath))
				{
					if (System.IO.File.Exists(templateLibraryFilePath))
					{
						this.createDocumentationMaintenance.AddTemporaryLibraryPath(GetLibraryFromFile(templateLibraryFilePath));
					}
				}

				if (this.rawXmlDoc == null)
				{
					this.rawXmlDoc = this.createDocumentationMaintenance.GetSummaryTemplate();

					if (string.IsNullOrWhiteSpace(this.rawXmlDoc))
					{
						return false;
					}

					this.rawXmlDoc = this.rawXmlDoc.Replace("{CC2D43FA-BBC4-448A-9D0B-7B57ADF2655C}", string.Empty);
					this.rawXmlDoc = this.rawXmlDoc.Replace("{35A90EBF-F421-44A3-BE3A-47C72AFE47FE}", string.Empty);
					this.rawXmlDoc = this.rawXmlDoc.Replace("{D255958A-8513-4226-94B9-080D98F904A1}", string.Empty);

					// without member signature the xml document does not have a root so create one
					if (this.rawXmlDoc.Length > 4)
					{
						if (this.rawXmlDoc.IndexOf("<doc>") < 0)
						{
							this.rawXmlDoc = "<doc>" + this.rawXmlDoc + "</doc>";
						}
					}
				}

				if (this.xmlDoc == null)
				{
					string commentWithoutAutogeneratedoc = this.code.Replace("<autogeneratedoc />", string.Empty);
					this.xmlDoc = CreateStringFormatXmlDocument(RemoveInclude(commentWithoutAutogeneratedoc));
				}

				if (this.xmlDocRaw == null)
				{
					this.xmlDocRaw = CreateStringFormatXmlDocument(this.rawXmlDoc);
				}

				if (XmlDocumentEqualsWithoutIncludes(this.xmlDoc, this.xmlDocRaw))
				{
					this.criteria = "Template";
					return true;
				}
			}
			finally
			{
				this.createDocumentationMaintenance.GeneratedComment = codeState;
			}

			return false;
		}

		private static string RemoveInclude(string xml)
		{
			try
			{
				XmlDocument document = RuleArgs.LoadDocComment(xml, DocCommentSource.OtherSource);

				if (document != null)
				{
					return document.OuterXml;
				}
			}
			catch (Exception)
			{
			}

			return xml;
		}

		private static bool XmlNeedsSyncComments(XmlDocument commentDocument, XmlDocument templateDocument)
		{
			if (commentDocument != null)
			{
				if (templateDocument != null)
				{
					if (commentDocument.SelectSingleNode("doc") == null)
					{
						return false;
					}

					if (templateDocument.SelectSingleNode("doc") == null)
					{
						return false;
					}

					if (!string.IsNullOrWhiteSpace(commentDocument.InnerXml))
					{
						if (CommentGeneratorBase.IsExcludeTag(commentDocument.InnerXml) || CommentGeneratorBase.IsInheritDocTag(commentDocument.InnerXml))
						{
							return false;
						}
					}

					XmlNodeList commentParams = commentDocument.SelectNodes("//param");
					XmlNodeList templateParams = templateDocument.SelectNodes("//param");

					if (commentParams != null && templateParams == null)
					{
						return true;
					}

					if (commentParams == null && templateParams != null)
					{
						return true;
					}

					if (commentParams.Count != templateParams.Count)
					{
						return true;
					}

					for (int index = 0; index < commentParams.Count; index++)
					{
						XmlNode commentParam = commentParams[index];
						XmlNode templateParam = templateParams[index];

						if (commentParam.Attributes["name"] != null)
						{
							if (templateParam.Attributes["name"] != null)
							{
								if (commentParam.Attributes["name"].Value != templateParam.Attributes["name"].Value)
								{
									return true;
								}
							}
						}
					}

					XmlNodeList commentTypeParams = commentDocument.SelectNodes("//typeparam");
					XmlNodeList templateTypeParams = templateDocument.SelectNodes("//typeparam");

					if (commentTypeParams != null && templateTypeParams == null)
					{
						return true;
					}

					if (commentTypeParams == null && templateTypeParams != null)
					{
						return true;
					}

					if (commentTypeParams.Count != templateTypeParams.Count)
					{
						return true;
					}

					for (int index = 0; index < commentTypeParams.Count; index++)
					{
						XmlNode commentTypeParam = commentTypeParams[index];
						XmlNode templateTypeParam = templateTypeParams[index];

						if (commentTypeParam.Attributes["name"] != null)
						{
							if (templateTypeParam.Attributes["name"] != null)
							{
								if (commentTypeParam.Attributes["name"].Value != templateTypeParam.Attributes["name"].Value)
								{
									return true;
								}
							}
						}
					}

					XmlNodeList commentExceptions = commentDocument.SelectNodes("//exception");
					XmlNodeList templateExceptions = templateDocument.SelectNodes("//exception");

					if (commentExceptions != null && templateExceptions == null)
					{
						return true;
					}

					if (commentExceptions == null && templateExceptions != null)
					{
						return true;
					}

					if (commentExceptions.Count < templateExceptions.Count)
					{
						return true;
					}
				}
			}

			return false;
		}

		private static bool XmlDocumentEqualsWithoutIncludes(XmlDocument firstDocument, XmlDocument secondDocument)
		{
			if (firstDocument != null)
			{
				if (secondDocument != null)
				{
					XmlNode firstRoot = firstDocument.SelectSingleNode("doc");

					if (firstRoot == null)
					{
						return false;
					}

					List<XNode> firstNodes = new List<XNode>(firstRoot.ChildNodes.Count);

					foreach (XmlNode childNode in firstRoot)
					{
						XNode node = ToXNode(childNode);

						if (node != null)
						{
							firstNodes.Add(node);
						}
					}

					XmlNode secondRoot = secondDocument.SelectSingleNode("doc");

					if (secondRoot == null)
					{
						return false;
					}

					List<XNode> secondNodes = new List<XNode>(secondRoot.ChildNodes.Count);

					foreach (XmlNode childNode in secondRoot)
					{
						XNode node = ToXNode(childNode);

						if (node != null)
						{
							secondNodes.Add(node);
						}
					}

					if (firstNodes.Count == secondNodes.Count)
					{
						firstNodes.Sort(new ElementNameComparer<XNode>());
						secondNodes.Sort(new ElementNameComparer<XNode>());

						for (int index = 0; index < firstNodes.Count; index++)
						{
							if (!XNode.DeepEquals(firstNodes[index], secondNodes[index]))
							{
								return false;
							}
						}

						return true;
					}
				}
			}

			return false;
		}

		private static XmlDocument CreateStringFormatXmlDocument(string xml)
		{
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;

			try
			{
				doc.LoadXml(xml);
			}
			catch (Exception exception)
			{
				UnhandledExceptionManager.LogExceptionHandler("DocumentationMaintenanceItem->GetXmlDoc: ", exception);
			}

			return doc;
		}

		private void CreateSpan(ITextView view, object codeObject)
		{
			if (codeObject is IScope)
			{
				IRegion region = this.createDocumentationMaintenance != null && this.createDocumentationMaintenance.Region != null ? this.createDocumentationMaintenance.Region.Clone() : null;

				if (region != null)
				{
					try
					{
						this.span = TextViewUtilities.GetSpanFromRegion(this.createDocumentationMaintenance.ProjectFile, region);
					}
					catch (Exception)
					{
					}
				}

				region = ((IScope)codeObject).Region;

				if (codeObject is IDeclarationIdentifier && ((IDeclarationIdentifier)codeObject).DeclarationIdentifier != null && (((IDeclarationIdentifier)codeObject).DeclarationIdentifier).Region != null)
				{
					region = (((IDeclarationIdentifier)codeObject).DeclarationIdentifier).Region;
				}
				else if (codeObject is IMember)
				{
					region = ((IMember)codeObject).DeclarationRegion.Clone();
				}
				else if (codeObject is ITypeDeclaration)
				{
					if (((ITypeDeclaration)codeObject).DeclarationIdentifier != null)
					{
						region = ((IScope)((IDeclarationIdentifier)(ITypeDeclaration)codeObject).DeclarationIdentifier).Region;
					}
				}
				else if (codeObject is IClassBase)
				{
					if (((IClassBase)codeObject).TypeDeclarations != null && ((IClassBase)codeObject).TypeDeclarations.Count > 0)
					{
						if (((IClassBase)codeObject).TypeDeclarations.Contains(this.file.FullName))
						{
							ITypeDeclaration typeDeclaration = ((IClassBase)codeObject).TypeDeclarations[this.file.FullName];

							if (typeDeclaration != null)
							{
								if (typeDeclaration.DeclarationIdentifier != null)
								{
									region = ((IScope)((IDeclarationIdentifier)typeDeclaration).DeclarationIdentifier).Region;
								}
							}
						}
					}
				}
				else if (codeObject is INamespaceDeclaration)
				{
					IdentifierCollection identifiers = ((INamespaceDeclaration)codeObject).DeclarationIdentifiers;

					if (identifiers != null)
					{
						if (identifiers.Count > 0)
						{
							region = identifiers[0].Region;
						}
					}
				}

				if (region != null)
				{
					try
					{
						if (view != null)
						{
							this.snapshotPoint = TextViewUtilities.GetSnapshotPoint((IWpfTextView)view, region.StartLine, region.StartColumn);
						}
						else
						{
							this.snapshotPoint = TextViewUtilities.GetSnapshotPoint(this.createDocumentationMaintenance.ProjectFile, region.StartLine, region.StartColumn);
						}
					}
					catch (Exception)
					{
					}
				}
			}
			else
			{
				TextPoint startPoint = CodeDomHelper.GetStartPoint(codeObject.GetType(), codeObject);

				if (startPoint != null)
				{
					IRegion region = ((IParserService)ServiceManager.Services.GetService(typeof(IParserService))).CreateRegion(startPoint.Line, startPoint.LineCharOffset, startPoint.AbsoluteCharOffset, startPoint.Line, startPoint.LineCharOffset, startPoint.AbsoluteCharOffset);

					try
					{
						if (view != null)
						{
							this.span = TextViewUtilities.GetSpanFromRegion((IWpfTextView)view, region);
							this.snapshotPoint = TextViewUtilities.GetSnapshotPoint((IWpfTextView)view, startPoint.Line, startPoint.LineCharOffset);
						}
						else
						{
							this.span = TextViewUtilities.GetSpanFromRegion(this.file, region);
							this.snapshotPoint = TextViewUtilities.GetSnapshotPoint(this.file, startPoint.Line, startPoint.LineCharOffset);
						}
					}
					catch (Exception)
					{
					}
				}
			}

			if (this.xmlDoc == null)
			{
				this.xmlDoc = !string.IsNullOrWhiteSpace(this.code) ? CreateStringFormatXmlDocument(this.code) : null;
			}

			if (this.xmlDoc != null)
			{
				XmlNode summaryNode = this.xmlDoc.SelectSingleNode("//summary");

				if (summaryNode != null)
				{
					this.comment = summaryNode.InnerText;

					if (!string.IsNullOrWhiteSpace(this.comment))
					{
						this.comment = this.comment.Trim();
						this.Checked = true;
					}
				}
			}

			if (codeObject is INamespace || codeObject is INamespaceDeclaration)
			{
				this.type = "Namespace";

				if (codeObject is INamespace)
				{
					this.name = ((INamespace)codeObject).Name;
				}
				else
				{
					this.name = ((INamespaceDeclaration)codeObject).Name;
				}
			}

			if (codeObject is IClass || (codeObject is ITypeDeclaration && ((ITypeDeclaration)codeObject).Parent is IClass))
			{
				this.type = "Class";

				if (codeObject is IClass)
				{
					this.name = ((IClass)codeObject).Name;
				}
				else
				{
					this.name = ((ITypeDeclaration)codeObject).Parent.Name;
				}
			}

			if (codeObject is IInterface || (codeObject is ITypeDeclaration && ((ITypeDeclaration)codeObject).Parent is IInterface))
			{
				this.type = "Interface";

				if (codeObject is IInterface)
				{
					this.name = ((IInterface)codeObject).Name;
				}
				else
				{
					this.name = ((ITypeDeclaration)codeObject).Parent.Name;
				}
			}

			if (codeObject is IStruct || (codeObject is ITypeDeclaration && ((ITypeDeclaration)codeObject).Parent is IStruct))
			{
				this.type = "Struct";

				if (codeObject is IStruct)
				{
					this.name = ((IStruct)codeObject).Name;
				}
				else
				{
					this.name = ((ITypeDeclaration)codeObject).Parent.Name;
				}
			}

			if (codeObject is IDelegate || (codeObject is ITypeDeclaration && ((ITypeDeclaration)codeObject).Parent is IDelegate))
			{
				this.type = "Delegate";

				if (codeObject is IDelegate)
				{
					this.name = ((IDelegate)codeObject).Name;
				}
				else
				{
					this.name = ((ITypeDeclaration)codeObject).Parent.Name;
				}
			}

			if (codeObject is IEnum || (codeObject is ITypeDeclaration && ((ITypeDeclaration)codeObject).Parent is IEnum))
			{
				this.type = "Enum";

				if (codeObject is IEnum)
				{
					this.name = ((IEnum)codeObject).Name;
				}
				else
				{
					this.name = ((ITypeDeclaration)codeObject).Parent.Name;
				}
			}
			else if (codeObject is IIndexer)
			{
				this.type = "Indexer";
				this.name = "Item";
			}
			else if (codeObject is IProperty)
			{
				this.type = "Property";
				this.name = ((IProperty)codeObject).Name;
			}
			else if (codeObject is IEvent)
			{
				this.type = "Event";
				this.name = ((IEvent)codeObject).Name;
			}
			else if (codeObject is IMethod)
			{
				this.type = "Method";
				this.name = ((IMethod)codeObject).Name;
			}

			if (codeObject is IEnumMember)
			{
				this.type = "Enum member";
				this.name = ((IEnumMember)codeObject).Name;
			}
			else if (codeObject is IField)
			{
				this.type = "Field";
				this.name = ((IField)codeObject).Name;
			}
			else if (codeObject is CodeClass2)
			{
				this.type = "Class";
				this.name = ((CodeClass2)codeObject).Name;
			}
			else if (codeObject is CodeInterface2)
			{
				this.type = "Interface";
				this.name = ((CodeInterface2)codeObject).Name;
			}
			else if (codeObject is CodeStruct2)
			{
				this.type = "Struct";
				this.name = ((CodeStruct2)codeObject).Name;
			}
			else if (codeObject is CodeEnum)
			{
				this.type = "Enum";
				this.name = ((CodeEnum)codeObject).Name;
			}
			else if (codeObject is CodeDelegate)
			{
				this.type = "Delegate";
				this.name = ((CodeDelegate)codeObject).Name;
			}
			else if (codeObject is CodeEvent)
			{
				this.type = "Event";
				this.name = ((CodeEvent)codeObject).Name;
			}
			else if (codeObject is CodeVariable2)
			{
				CodeVariable2 codeVariable = (CodeVariable2)codeObject;

				if (codeVariable.Parent != null && codeVariable.Parent is CodeEnum)
				{
					this.type = "Enum Member";
					this.name = ((CodeVariable2)codeObject).Name;
				}
				else
				{
					this.type = "Field";
					this.name = ((CodeVariable2)codeObject).Name;
				}
			}
			else if (codeObject is CodeFunction2)
			{
				this.type = "Method";
				this.name = ((CodeFunction2)codeObject).Name;
			}
			else if (codeObject is CodeProperty)
			{
				this.type = "Property";
				this.name = ((CodeProperty)codeObject).Name;
			}
			else if (codeObject is IScriptFunction)
			{
				this.type = "Function";
				this.name = ((IScriptFunction)codeObject).Name;
			}
			else if (codeObject is IScriptVariable)
			{
				this.type = "Variable";
				this.name = ((IScriptVariable)codeObject).Name;
			}
		}

		private RuleConfiguration GetLibraryFromFile(string templateFilePath)
		{
			RuleConfiguration temporaryLibrary = null;

			IPackageService service = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));

			if (service != null)
			{
				if (service.ServiceProvider != null)
				{
					RuleConfigurationFile ruleConfigurationFile = ((VsPackage)service.ServiceProvider).RuleConfigurationFile;

					if (ruleConfigurationFile != null)
					{
						temporaryLibrary = new RuleConfiguration();
						temporaryLibrary.CopyFrom(ruleConfigurationFile.Configuration);

						using (SelectTemplateForm selectTemplateForm = new SelectTemplateForm(temporaryLibrary, templateFilePath))
						{
						}
					}
				}
			}

			return temporaryLibrary;
		}

		private static XNode ToXNode(XmlNode xmlNode)
		{
			if (xmlNode == null || xmlNode is XmlText || string.IsNullOrWhiteSpace(xmlNode.OuterXml))
			{
				return null;
			}

			XDocument document = XDocument.Parse(xmlNode.OuterXml);

			if (document == null)
			{
				return null;
			}

			return document.Nodes().Select(node =>
			{
				if (node is XComment || node is XProcessingInstruction || node is XText)
				{
					return null;
				}

				XElement element = node as XElement;

				if (element != null)
				{
					if (element.Name == null || element.Name.LocalName == null || !XmlDocumentContainsValidTags(element.Name.LocalName.Trim()))
					{
						return null;
					}

					return NormalizeXmlElement(element, false);
				}

				return node;
			}).FirstOrDefault();
		}

		private static bool XmlDocumentContainsValidTags(string xml)
		{
			string xmlDefault = ((IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService))).GetProperty("RemoveDefaultCommentsTagsToCompare", DefaultRemoveDefaultCommentsTags);

			if (!string.IsNullOrWhiteSpace(xmlDefault))
			{
				string[] tags = xmlDefault.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

				for (int index = 0; index < tags.Length; index++)
				{
					if (string.Compare(xml, tags[index].Trim(), StringComparison.InvariantCultureIgnoreCase) == 0)
					{
						return true;
					}
				}
			}

			return false;
		}

		private static XDocument NormalizeXmlDocument(XDocument xmlDocument, XmlSchemaSet xmlSchemaSet)
		{
			bool validateDocument = false;

			if (xmlSchemaSet != null)
			{
				xmlDocument.Validate(xmlSchemaSet, null, true);
				validateDocument = true;
			}

			IOrderedEnumerable<XNode> xmlNode = xmlDocument.Nodes().Select(node =>
			{
				if (node is XComment || node is XProcessingInstruction || node is XText)
				{
					return null;
				}

				XElement element = node as XElement;

				if (element != null)
				{
					return NormalizeXmlElement(element, validateDocument);
				}

				return node;
			}).OrderBy(node => (node as XElement).Name);

			return new XDocument(xmlDocument.Declaration, new object[] { xmlNode });
		}

		public static bool DeepEqualsWithNormalization(XDocument doc1, XDocument doc2, XmlSchemaSet schemaSet)
		{
			XDocument normDoc1 = NormalizeXmlDocument(doc1, schemaSet);
			XDocument normDoc2 = NormalizeXmlDocument(doc2, schemaSet);

			return XNode.DeepEquals(normDoc1, normDoc2);
		}

		private static IEnumerable<XAttribute> NormalizeAttributes(XElement element, bool validateDocument)
		{
			IEnumerable<XAttribute> xmlAtributtes = element.Attributes().Where(att => !att.IsNamespaceDeclaration && att.Name != XmlSchemaInstanceNames.SchemaLocationName && att.Name != XmlSchemaInstanceNames.NoNamespaceSchemaLocationName).OrderBy(attribute => attribute.Name.NamespaceName).ThenBy(attribute => attribute.Name.LocalName);

			// normalize attribute values
			return xmlAtributtes.Select(att =>
			{
				if (validateDocument)
				{
					switch (att.GetSchemaInfo().SchemaType.TypeCode)
					{
						case XmlTypeCode.Duration:
							break;

						case XmlTypeCode.Boolean:
							return new XAttribute(att.Name, (bool)att);

						case XmlTypeCode.DateTime:
							return new XAttribute(att.Name, (DateTime)att);

						case XmlTypeCode.Decimal:
							return new XAttribute(att.Name, (decimal)att);

						case XmlTypeCode.Double:
							return new XAttribute(att.Name, (double)att);

						case XmlTypeCode.Float:
							return new XAttribute(att.Name, (float)att);

						case XmlTypeCode.HexBinary:
						case XmlTypeCode.Language:
							return new XAttribute(att.Name, ((string)att).ToLowerInvariant());
					}
				}
				return att;
			});
		}

		private static XNode NormalizeXmlNode(XNode node, bool validateDocument)
		{
			if (node is XComment || node is XProcessingInstruction)
			{
				return null;
			}

			XElement element = node as XElement;

			if (element != null)
			{
				return NormalizeXmlElement(element, validateDocument);
			}

			return node;
		}

		private static XElement NormalizeXmlElement(XElement element, bool validateDocument)
		{
			if (validateDocument)
			{
				switch (element.GetSchemaInfo().SchemaType.TypeCode)
				{
					case XmlTypeCode.Boolean:
						return new XElement(element.Name,
							NormalizeAttributes(element, validateDocument),
							(bool)element
							);
					case XmlTypeCode.DateTime:
						return new XElement(element.Name,
							NormalizeAttributes(element, validateDocument),
							(DateTime)element
							);
					case XmlTypeCode.Decimal:
						return new XElement(element.Name,
							NormalizeAttributes(element, validateDocument),
							(decimal)element
							);
					case XmlTypeCode.Double:
						return new XElement(element.Name,
							NormalizeAttributes(element, validateDocument),
							(double)element
							);
					case XmlTypeCode.Float:
						return new XElement(element.Name,
							NormalizeAttributes(element, validateDocument),
							(float)element
							);
					case XmlTypeCode.HexBinary:
					case XmlTypeCode.Language:
						return new XElement(element.Name,
							NormalizeAttributes(element, validateDocument),
							((string)element).ToLowerInvariant()
							);
					default:
						return new XElement(element.Name,
							NormalizeAttributes(element, validateDocument),
							element.Nodes().Select(childNode => NormalizeXmlNode(childNode, validateDocument))
							);
				}
			}

			if (element.Value != null)
			{
				string text = element.Value.Replace(" ", string.Empty);

				text = text.Replace("\t", string.Empty);
				text = text.Replace("\n", string.Empty);
				text = text.Replace("\r", string.Empty);

				element.SetValue(text);
			}

			return new XElement(element.Name,
				NormalizeAttributes(element, validateDocument),
				element.Nodes().Select(childNode => NormalizeXmlNode(childNode, validateDocument))
			);
		}

		private sealed class ElementNameComparer<T> : IComparer<T>
		{
			public int Compare(T x, T y)
			{
				return ((object)x as XElement).Name.LocalName.CompareTo(((object)y as XElement).Name.LocalName);
			}
		}

		private static class XmlSchemaInstanceNames
		{
			public static XNamespace XsiNamespace = XNamespace.Get("http://www.w3.org/2001/XMLSchema-instance");
			public static XName SchemaLocationName = XsiNamespace.GetName("schemaLocation");
			public static XName NoNamespaceSchemaLocationName = XsiNamespace.GetName("noNamespaceSchemaLocation");
		}
	}
}
