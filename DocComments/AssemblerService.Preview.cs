/*
 * Builds an HTML preview page for the documentation comments of one code element by running a
 * help-build pipeline inside a per-mode output folder. GeneratePreview prepares or reuses that
 * folder and collects comments from the compilation unit. It writes the manifest, reflection and
 * comments files, then passes one combined XmlDocument through twenty transforms built from the
 * configuration's component nodes. When isAmfc is set, the note being edited replaces the
 * collected comment, and code blocks, tag links and editable divs are reshaped between the last
 * transforms. The folder paths, the configuration document and the slot-17 handlers are kept in
 * fields across calls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;
using EnvDTE;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;
using TalreLio.GhostDoc;

namespace DocComments
{
	internal partial class AssemblerService : AbstractService
	{
		#region Public Methods

		/// <summary>
		/// Returns the preview HTML path. It returns an empty string when resource extraction or
		/// any of the three TryCheckFile calls fails. It returns null when no API is found, the
		/// reflection path is too long, XML documentation generation fails, or an exception other
		/// than WarningException is caught. A WarningException is swallowed, so the call still
		/// records the application and project file and returns path, which is empty if the
		/// exception came before the last step.
		/// </summary>
		internal string GeneratePreview(_DTE application, object docProcessor, ICompilationUnit compilationUnit,
			bool reGenerateFiles, bool isVsa, bool isFatTree, bool isAmfc, string noteToEdit)
		{
			string path = string.Empty;
			string pathBase;

			// isFatTree takes precedence over isAmfc, and each of the three modes has its own
			// cached directory field.
			if (isFatTree)
			{
				pathBase = documentDirectory;
			}
			else if (isAmfc)
			{
				pathBase = flatMainOutputDirectory;
			}
			else
			{
				pathBase = defaultOutputDirectory;
			}

			if (pathBase == null)
			{
				// The first call in a mode creates a name and stores it back in that mode's field,
				// so later calls reuse the same folder and skip the seeding below once the folder
				// holds files.
				pathBase = GetUniqueName(isFatTree, isAmfc);

				if (isFatTree)
				{
					documentDirectory = pathBase;
				}
				else if (isAmfc)
				{
					flatMainOutputDirectory = pathBase;
				}
				else
				{
					defaultOutputDirectory = pathBase;
				}
			}

			// Only an empty folder is seeded with template resources: FlatMain for isAmfc,
			// FlatGray otherwise. A failed extraction ends the call with an empty string.
			if (FileUtilityService.IsDirectoryEmpty(pathBase))
			{
				if (isAmfc)
				{
					if (!ExtractWysiwygResource(pathBase, "FlatMain"))
					{
						return string.Empty;
					}
				}
				else if (!ExtractHtmlHelpResource(pathBase, "FlatGray"))
				{
					return string.Empty;
				}

				// Each extracted file is set to Normal attributes, which clears flags such as
				// read-only.
				string[] oldFive = FileUtilityService.EnumerateFiles(pathBase, "*.*");

				if (oldFive != null)
				{
					foreach (string file in oldFive)
					{
						File.SetAttributes(file, FileAttributes.Normal);
					}
				}

				if (compilationUnit.ProjectFile != null)
				{
					PrepareFooter(compilationUnit.ProjectFile.Project, pathBase, isVsa);
				}
			}

			// The working directory saved here is restored in the finally block on every exit from
			// the try, including each early return.
			string currentDirectory = Directory.GetCurrentDirectory();

			try
			{
				try
				{
					if (!TryCheckFile(pathBase))
					{
						return string.Empty;
					}

					// C# is the default, and only a project whose language is Visual Basic
					// switches to Basic.
					CodeLanguage language = CodeLanguage.CSharp;

					if (compilationUnit != null)
					{
						if (compilationUnit.Project != null)
						{
							if (compilationUnit.Project.Language == ProjectLanguage.VisualBasic)
							{
								language = CodeLanguage.Basic;
							}
						}
					}

					// The configuration is loaded and given its build options only once, then kept
					// in commentsDocument for later calls; its component list drives the
					// transforms below.
					if (commentsDocument == null)
					{
						XmlDocument configuration = LoadDocumentFromFile(Path.Combine(pathBase, ProductInfo.GetFileName(ProductInfo.TemplateFileKind.SandcastleConfig)));
						ApplyBuildOptions(pathBase, configuration, null, language, "HtmlHelp1", true, true, true);
						commentsDocument = configuration;
					}

					XmlDocument combineDocument = new XmlDocument();

					IDictionary<object, StringBuilder> dictionaryPre = new Dictionary<object, StringBuilder>();
					IDictionary<IType, ITypeDeclaration> dictionary = new Dictionary<IType, ITypeDeclaration>();

					DocumentationCollector.CollectElementComments(dictionaryPre, dictionary, compilationUnit, language, docProcessor);
					DocumentationCollector.FlushNamespaceDeclarations();

					// An empty collection shows an information message and returns null rather
					// than an empty string.
					if (dictionaryPre.Count == 0)
					{
						var messageService = (NotificationService)ServiceManager.Services.GetService(typeof(NotificationService));
						messageService.ShowInformation("No APIs found to document.", TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName);

						return null;
					}

					// With isAmfc set and a non-empty noteToEdit, the note replaces the collected
					// comment for docProcessor; an empty note keeps the collected one.
					if (isAmfc)
					{
						if (dictionaryPre.ContainsKey(docProcessor))
						{
							if (!String.IsNullOrEmpty(noteToEdit))
							{
								dictionaryPre[docProcessor] = new StringBuilder(noteToEdit);
							}
						}
					}

					string manifestPath = Path.Combine(pathBase, ProductInfo.GetFileName(ProductInfo.TemplateFileKind.Manifest));
					string reflectionPath = Path.Combine(pathBase, ProductInfo.GetFileName(ProductInfo.TemplateFileKind.Reflection));

					var topicExporter = new TopicExporter();
					topicExporter.BeginDocument();
					topicExporter.AddTopics(dictionaryPre, language);
					topicExporter.SaveToFile(manifestPath);

					var reflectionWriter = new ReflectionXmlWriter();
					reflectionWriter.WriteAssemblyDocument(reflectionPath);
					reflectionWriter.CollectProject(compilationUnit.Project, dictionaryPre, language);
					reflectionWriter.WriteReflectionXml(reflectionPath, dictionaryPre);

					// A too-long reflection path ends the call with null. The error dialog is
					// shown only outside fat-tree mode and when IMessageService is available, and
					// it is owned by the add-in's application object when there is one.
					if (IsPathTooLong(reflectionPath))
					{
						var errorService = (IMessageService)ServiceManager.Services.GetService(typeof(IMessageService));

						if (!isFatTree && errorService != null)
						{
							var owner = new WinWrapper();
							var addInService = (AmbienceAddInService)ServiceManager.Services.GetService(typeof(AmbienceAddInService));

							if (addInService != null)
							{
								if (addInService.ApplicationObject != null)
								{
									owner.applicationObject = addInService.ApplicationObject;
								}
							}

							errorService.ShowError(owner, LongFileNameWarning,
								TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName + " - Build Help Documentation");
						}

						return null;
					}

					RemoveUnlistedTopics(manifestPath, reflectionPath);

					if (!XmlDocumentationTools.GenerateXmlDocumentation(ProductInfo.GetFileName(ProductInfo.TemplateFileKind.Comments),
						compilationUnit.Project.DisplayName, dictionaryPre, language))
					{
						return null;
					}

					// The topic name is always derived with the C++ language setting, whatever
					// language was chosen above.
					string topicName = DocComments.TopicWriter.GetReflectionName(docProcessor, CodeLanguage.CPlusPlus);

					var components = new List<XPathNavigator>(10);
					// Component nodes are kept in document order, and the slots below index them
					// from 0 to 19. The configuration therefore needs at least twenty components,
					// or the indexing throws and the generic handler returns null.
					XPathNodeIterator componentNodes = commentsDocument.CreateNavigator().Select("configuration/dduetools/builder/components/component");

					foreach (XPathNavigator component in componentNodes)
					{
						components.Add(component);
					}

					// DoEvents pumps pending window messages between the longer steps. Clearing
					// the shared transform cache starts each preview without entries from an
					// earlier run.
					Application.DoEvents();
					DocumentTransform.GetSharedCache().Clear();

					var context = new DocumentContext();

					if (!TryCheckFile(pathBase))
					{
						return string.Empty;
					}

					var transforms = new DocumentTransform[20];
					transforms[00] = new NamespaceTransform(context, components[0]);
					transforms[01] = new SummaryTransform(context, components[1]);
					transforms[02] = new SummaryTransform(context, components[2]);
					transforms[03] = new MemberTransform(context, components[3]);
					transforms[04] = new MemberTransform(context, components[4]);
					transforms[05] = new MemberTransform(context, components[5]);
					transforms[06] = new MemberTransform(context, components[6]);
					transforms[07] = new MemberTransform(context, components[7]);
					transforms[08] = new MemberTransform(context, components[8]);
					transforms[09] = new MemberTransform(context, components[9]);
					transforms[10] = new ExampleTransform(context, components[10]);
					transforms[11] = new SummaryTransform(context, components[11]);
					transforms[12] = new MemberTransform(context, components[12]);
					transforms[13] = new SummaryTransform(context, components[13]);
					transforms[14] = new RemarksTransform(context, components[14]);
					transforms[15] = new ParameterTransform(context, components[15]);
					transforms[16] = new ReturnsTransform(context, components[16]);

					// Slot 17 is the only transform kept between calls: one BuildStateHandler per
					// mode, created on first use with this call's context and component. Later
					// calls reuse it, so it keeps the earlier context rather than the new one.
					if (isAmfc)
					{
						if (flatMainSectionProcessor == null)
						{
							transforms[17] = flatMainSectionProcessor = new BuildStateHandler(context, components[17]);
						}
						else
						{
							transforms[17] = flatMainSectionProcessor;
						}
					}
					else
					{
						if (buildStateHandler == null)
						{
							transforms[17] = buildStateHandler = new BuildStateHandler(context, components[17]);
						}
						else
						{
							transforms[17] = buildStateHandler;
						}
					}

					transforms[18] = new CodeBlockTransform(context, components[18]);
					transforms[19] = new FooterTransform(context, components[19], true);

					Application.DoEvents();

					if (!TryCheckFile(pathBase))
					{
						return string.Empty;
					}

					// Slots 0 to 17 run in order on the shared document. The code-block slot (18)
					// and the footer slot (19) are applied separately so the isAmfc steps fit
					// between them: wrapping before slot 18, tag links and empty-div handling
					// after it, and the footer last.
					for (int index = 0; index <= 17; index++)
					{
						transforms[index].Apply(combineDocument, topicName);
					}

					if (isAmfc)
					{
						WrapCodeBlocks(combineDocument);
					}

					transforms[18].Apply(combineDocument, topicName);

					if (isAmfc)
					{
						AddCodeTagLinks(combineDocument);
					}

					if (isAmfc)
					{
						StripEditableDivs(combineDocument);
					}

					transforms[19].Apply(combineDocument, topicName);

					Application.DoEvents();

					path = GetHtmlFileName(docProcessor, pathBase);

					// In isAmfc mode, a non-empty path stores the note that was rendered, which is
					// noteToEdit when it replaced the collected comment.
					if (isAmfc)
					{
						if (!String.IsNullOrEmpty(path))
						{
							if (dictionaryPre.ContainsKey(docProcessor))
							{
								lastDocumentNote = dictionaryPre[docProcessor].ToString();
							}
						}
					}
				}
				catch (WarningException)
				{
				}
				catch (Exception ex)
				{
					// Any other exception is logged and gives null, and the finally block still
					// restores the directory.
					UnhandledExceptionManager.LogExceptionHandler("Realtime preivew: ", ex);

					return null;
				}
			}
			finally
			{
				Directory.SetCurrentDirectory(currentDirectory);
			}

			// The application and project file are recorded only on reaching this point, that is
			// after success or a swallowed WarningException; every early return skips them.
			dte = application;
			projectFile = compilationUnit.ProjectFile;

			return path;
		}

		/// <summary>
		/// Removes nothing. For each editable div with no text and no child markup, setting IsEmpty
		/// to false makes the element serialize as a start and end tag pair, such as &lt;div
		/// id="a"&gt;&lt;/div&gt;, rather than as a self-closing tag.
		/// </summary>
		private void StripEditableDivs(XmlDocument document)
		{
			XmlNodeList attributeNodes = document.SelectNodes("//div[@contenteditable='true']");

			if (attributeNodes != null)
			{
				int count = attributeNodes.Count;

				for (int i = count - 1; i >= 0; i--)
				{
					var parentElement = attributeNodes[i] as XmlElement;

					if (parentElement == null)
					{
						continue;
					}

					if (parentElement.HasAttributes)
					{
						if (String.IsNullOrEmpty(parentElement.InnerText))
						{
							if (String.IsNullOrEmpty(parentElement.InnerXml))
							{
								parentElement.IsEmpty = false;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Each code div is placed after its editable parent, which is dropped once it holds no code or
		/// alert div. Its content is wrapped in a div whose id is
		/// "parentId_guid" and whose name is the parent id; for example, parent "p1" gives id "p1_"
		/// plus 32 hex digits. The parent must carry an id attribute.
		/// </summary>
		private void WrapCodeBlocks(XmlDocument document)
		{
			XmlNodeList divCodeNodes = document.SelectNodes("//div[@contenteditable='true']/div[@class='code']");

			if (divCodeNodes != null)
			{
				int divCodeCount = divCodeNodes.Count;

				// Going backward keeps the code divs in their original order. With code divs A and
				// B in parent P, B is moved first to give P, B; then A is placed directly after P
				// to give P, A, B.
				for (int i = divCodeCount - 1; i >= 0; i--)
				{
					XmlNode divCodeNode = divCodeNodes[i];

					XmlNode divCodeNodeParent = divCodeNode.ParentNode;

					if (divCodeNodeParent != null)
					{
						string id = divCodeNodeParent.Attributes["id"].Value;

						XmlNode divCodeNodeGrandParent = divCodeNodeParent.ParentNode;

						if (divCodeNodeGrandParent != null)
						{
							// wrapper is the code div itself, not a copy. Its content is replaced
							// by the inner div carrying the id, and InsertAfter then moves it out
							// of the parent.
							XmlNode wrapper = divCodeNode;

							string html = "<div id=\"{2}_{0}\" name=\"{2}\">{1}</div>";

							wrapper.InnerXml = string.Format(html, Guid.NewGuid().ToString("N"), divCodeNode.InnerXml, id);

							divCodeNodeGrandParent.InsertAfter(wrapper, divCodeNodeParent);
							// The parent is removed only after its last code or alert child has
							// moved out; in the example above, that happens when A is moved.
							if (divCodeNodeParent.SelectSingleNode("div[@class='code' or @class='alert']") == null)
								divCodeNodeGrandParent.RemoveChild(divCodeNodeParent);
						}
					}
				}
			}
		}
		/// <summary>
		/// Moves each alert div out of its editable parent the same way WrapCodeBlocks moves code
		/// divs. It uses the same backward order, the same id format and the same removal of an
		/// emptied parent, then adds edit and remove links to the moved div.
		/// </summary>
		private void WrapAlertBlocks(XmlDocument document)
		{
			XmlNodeList divNoteNodes = document.SelectNodes("//div[@contenteditable='true']/div[@class='alert']");

			if (divNoteNodes != null)
			{
				int divNoteCount = divNoteNodes.Count;

				for (int i = divNoteCount - 1; i >= 0; i--)
				{
					XmlNode divNoteNode = divNoteNodes[i];

					XmlNode divNoteNodeParent = divNoteNode.ParentNode;

					if (divNoteNodeParent != null)
					{
						// The parent must carry an id attribute, or reading Value throws.
						string id = divNoteNodeParent.Attributes["id"].Value;

						XmlNode divNoteNodeGrandParent = divNoteNodeParent.ParentNode;

						if (divNoteNodeGrandParent != null)
						{
							XmlNode wrapper = divNoteNode;

							string tempNoteId;

							string tempId = Guid.NewGuid().ToString("N");

							tempNoteId = string.Format("{0}_{1}", id, tempId);

							wrapper.InnerXml = string.Format("<div id=\"{0}\" name=\"{2}\">{1}</div>", tempNoteId,
								divNoteNode.InnerXml, id);

							divNoteNodeGrandParent.InsertAfter(wrapper, divNoteNodeParent);
							if (divNoteNodeParent.SelectSingleNode("div[@class='code' or @class='alert']") == null)
								divNoteNodeGrandParent.RemoveChild(divNoteNodeParent);

							XmlDocumentFragment editAndDeleteTags = document.CreateDocumentFragment();

							// The two links follow the inner div inside the alert div. They point
							// to edit:note: and remove:note: followed by the inner div's generated
							// id, for example p1_ and then 32 hex digits.
							editAndDeleteTags.InnerXml =
								string.Format(@" <a class=""IconEditEncoded"" title=""Edit &lt;c&gt; note"" href=""edit:note:{0}""></a>" +
								@"<a class=""IconDeleteEncoded"" title=""Delete &lt;c&gt; note"" href=""remove:note:{0}""></a>",
							              tempNoteId);

							divNoteNode.AppendChild(editAndDeleteTags);
						}
					}
				}
			}
		}
		#endregion
	}
}
