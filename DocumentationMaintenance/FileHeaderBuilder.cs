using System;
using System.Text;
using System.Windows.Forms;

using EnvDTE;
using EnvDTE80;

using TalreLio.Core.Services;
using TalreLio.Core.Utils;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.GhostDoc;
using TalreLio.GhostDoc.Gui;
using TalreLio.Core.ExceptionHandling;



namespace DocumentationMaintenance {



	/// <summary>
	/// State passes between the template methods only through inherited fields such as
	/// generatedComment, region, owner2 and isInline.
	/// </summary>
	internal class FileHeaderBuilder : CommentGeneratorBase {



		#region Constants

		/// <summary>The file header warning message.</summary>
		private const string WARNINGMESSAGE = "Looks like this file already has a header.\n\nDo you want GhostDoc to replace it?";

		#endregion Constants



		#region Fields

		private string _projectName;
		private string _projectVersion;
		private string _projectCopyright;
		private string _projectCompany;

		#endregion Fields



		#region Constructors

		/// <summary>
		/// With a null compilation unit only the context and replace flag are stored; the second
		/// constructor relies on this and fills in the rest itself.
		/// </summary>
		public FileHeaderBuilder(ProjectFileContext context, ICompilationUnit compilationUnit, bool replaceExisting) {
			element = context;
			isInline = replaceExisting;

			if(compilationUnit == null)
				return;

			language2 = CodeLanguage.Unknown;

			if(compilationUnit.Language == ProjectLanguage.CSharp)
				language2 = CodeLanguage.CSharp;
			else if(compilationUnit.Language == ProjectLanguage.VisualBasic)
				language2 = CodeLanguage.Basic;

			owner2 = compilationUnit;
			projectFile = context.GetProjectFile();
			sourceText = compilationUnit == null ? projectFile.FullName : compilationUnit.ProjectFile.FullName;

			IProject project = (compilationUnit == null) ? projectFile.Project : compilationUnit.ProjectFile.Project;
			if(project != null) {
				_projectName    = (project.AssemblyName != null) ? project.AssemblyName : project.Name;

				object currentEntry = project.GetProperty("AssemblyVersion");
				if(currentEntry == null)
					currentEntry = project.GetProperty("AssemblyVersion");
				// The 'as string' test turns a null, empty or non-string property value into an
				// empty string, so the cast only runs on a real string.
				_projectVersion = string.IsNullOrEmpty(currentEntry as string) ? string.Empty : (string)currentEntry;

				currentEntry = project.GetProperty("Copyright");
				_projectCopyright = string.IsNullOrEmpty(currentEntry as string) ? string.Empty : (string)currentEntry;

				currentEntry = project.GetProperty("Company");
				_projectCompany = string.IsNullOrEmpty(currentEntry as string) ? string.Empty : (string)currentEntry;
			}
		}

		/// <summary>
		/// The chained call stores only the context and flag; the language is then taken as given
		/// and the project file itself becomes the owner.
		/// </summary>
		public FileHeaderBuilder(ProjectFileContext context, CodeLanguage codeLanguage, bool replaceExisting) : this(context, null, replaceExisting) {
			language2   = codeLanguage;

			owner2 = context.GetProjectFile();
			projectFile = context.GetProjectFile();
			sourceText = projectFile.FullName;

			IProject project = projectFile.Project;
			if(project != null) {
				_projectName    = (project.AssemblyName != null) ? project.AssemblyName : project.Name;

				object currentEntry = project.GetProperty("AssemblyVersion");
				if(currentEntry == null)
					currentEntry = project.GetProperty("AssemblyVersion");
				_projectVersion = string.IsNullOrEmpty(currentEntry as string) ? string.Empty : (string)currentEntry;

				currentEntry = project.GetProperty("Copyright");
				_projectCopyright = string.IsNullOrEmpty(currentEntry as string) ? string.Empty : (string)currentEntry;

				currentEntry = project.GetProperty("Company");
				_projectCompany = string.IsNullOrEmpty(currentEntry as string) ? string.Empty : (string)currentEntry;
			}
		}

		#endregion Constructors



		#region Methods

		/// <summary>Gets the content of the generated file header.</summary>
		/// <returns>The content of the generated file header.</returns>
		public override string GetSummaryTemplate() {
			#region Check file header comments configuration

			try {
				// A non-empty separator skips the existing-header check and the rule lookup
				// entirely.
				if(!string.IsNullOrEmpty(ContentSeparator())) {
					return ContentSeparator();
				}

				ICompilationUnit compilationUnit = ((IParserService)ServiceManager.Services.GetService(typeof(IParserService))).GetCompilationUnitFromProjectFile(projectFile);
				generatedComment = GetExistingHeaderComments(compilationUnit, out region);
				// When ShouldSkipComment returns false, the found header and its region are
				// dropped, so no prompt follows and a null region is passed on for insertion.
				if(!ShouldSkipComment(generatedComment, language2)) {
					region = null;
					generatedComment = string.Empty;
				}

				// we do not need to decorate comment string with comment
				// chunks on file header comments replacement event
				if(isInline) {
					generatedComment = string.Empty;
				}

				// The prompt is considered only when not replacing and a non-blank header with a
				// known region was found.
				if(!isInline && generatedComment != null && generatedComment.Trim().Length > 0 && region != null) {
					// load config settings for displaying the message box for
					// existing file headers
					IPropertyService propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
					// Defaults to true when the setting has never been stored.
					bool bShowExisingFileHeaderWarningMessage = propertyService.GetProperty<bool>("ShowExisingFileHeaderWarningMessage", true);
					if(bShowExisingFileHeaderWarningMessage) {
						System.Drawing.Icon msgBoxIcon = TalreLio.GhostDoc.VsPackage.IconResource400;
						CustomMessageBoxWithCheckBox customMessageBox = new CustomMessageBoxWithCheckBox(
							WARNINGMESSAGE, TalreLio.Core.Constants.ApplicationShortName, MessageBoxIcon.Question,
							msgBoxIcon, 60, MessageBoxButtons.YesNoCancel);

						try {
							AmbienceAddInService addInService = (AmbienceAddInService)ServiceManager.Services.GetService(typeof(AmbienceAddInService));
							// Without the add-in service or its application object no dialog
							// appears, and generation continues as if the user had agreed.
							if(addInService != null && addInService.ApplicationObject != null) {
								WinWrapper parentWindow = new WinWrapper();
								parentWindow.applicationObject = addInService.ApplicationObject;

								DialogResult dlgResult = customMessageBox.ShowDialog(parentWindow);

								bShowExisingFileHeaderWarningMessage = customMessageBox.ShowDialogAgain;

								// The setting is only written when the user unticks the box, and
								// it is stored as the bool's string form.
								if(bShowExisingFileHeaderWarningMessage == false)
									propertyService.SetProperty("ShowExisingFileHeaderWarningMessage", bShowExisingFileHeaderWarningMessage.ToString());

								// No and Cancel both return null, which makes GetMemberTemplate
								// skip insertion.
								if(dlgResult != DialogResult.Yes)
									return null;
							}
						} finally {
							if(customMessageBox != null)
								customMessageBox.Dispose();
						}
					}
				}
			} catch(Exception ex) {
				// Any failure in the check is logged and swallowed. Generation then goes on with
				// whatever generatedComment and region held at that point.
				UnhandledExceptionManager.LogExceptionHandler("Document FIle Header->existing comments: ", ex);
			}

			#endregion Check file header comments configuration

			
			// calculate replacement words
			FileRuleArgs fileRuleArgs = new FileRuleArgs(Rules(), sourceText, _projectName, _projectVersion,
				_projectCopyright, _projectCompany, generatedComment, language2);

			// read rules from configuration and find the one for the current file
			FileRule fileRule = Rules().FileRules.FindMatchingRule(fileRuleArgs);

			// A missing match raises an exception instead of returning null, so callers see an
			// error rather than a silent skip.
			if(fileRule == null)
				throw new ApplicationException("No default rule for file found.");

			#region Ask for replacement of existing file header

			// An excluded file is skipped only when its rule is also disabled; an enabled rule
			// still produces a header.
			if(IsExcluded() && !fileRule.Enabled)
				return null;

			#endregion

			return DocCommentBuilder2.BuildDocComment(fileRule, fileRuleArgs, owner2);
		}

		public override string GetMemberTemplate(bool includeFileHeader) {
			// This call must come first because it fills generatedComment and region, which
			// InsertDocComment reads.
			string summary = GetSummaryTemplate();
			if(summary == null) return null;
			// insert generated summary comments
			DocCommentUpdater.InsertDocComment(element, language2, owner2,
				summary, generatedComment, projectFile, region, isInline, includeFileHeader);

			return summary;

		}
		public override string GetTypeTemplate(bool includeFileHeader) {
			// GetSummaryTemplate is not called here, so generatedComment and region keep whatever
			// earlier calls left, and the inserted text is the exclusion markup.
			string summary = CommentGeneratorBase.ExcludeMarkup;
			// insert generated summary comments
			DocCommentUpdater.InsertDocComment(element, language2, owner2,
				summary, generatedComment, projectFile, region, isInline, includeFileHeader);

			return summary;

		}
		public override void InsertComment(TextSelection textSelection) {
			// Owners of any other type get nothing toggled.
			if(owner2 is ICompilationUnit) {
				CommentToggler.ToggleComment(textSelection, true);
			} else if(owner2 is CodeClass2) {
				CommentToggler.ToggleCommentAt(textSelection, false, ((CodeClass2)owner2).GetStartPoint(vsCMPart.vsCMPartHeader));
			}
		}


		/// <summary>
		/// Prefers the parser's comment lists, trying MiscComments first and XmlComments only when
		/// that yields blank text; without a compilation unit it scans the raw file text.
		/// </summary>
		private string GetExistingHeaderComments(ICompilationUnit compilationUnit, out IRegion outSelectedRegion) {
			outSelectedRegion = null;
			StringBuilder headerComments = new StringBuilder();
			if(compilationUnit != null) {
				string comments = GetFileCommentsContent(compilationUnit, compilationUnit.MiscComments, out outSelectedRegion);

				if(comments == null || comments.Trim().Length == 0)
					comments = GetFileCommentsContent(compilationUnit, compilationUnit.XmlComments, out outSelectedRegion);

				headerComments.Append(comments);
			} else if(projectFile != null) {
				string content;
				FileUtilityService.GetProjectItemContent(projectFile, out content);
				if(content != null) {
					string[] lines = content.Split(new string[]{ "\r\n", "\n", "\r" }, StringSplitOptions.None);
					if(lines != null) {
						IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
						// A start line of -1 marks that no comment line has been seen yet.
						outSelectedRegion = parserService.CreateRegion(-1, 1, 1, -1, 1, 1);

						for(int i = 0, count = lines.Length; i < count; i++) {
							string line = lines[i];
							if(line == null) break;
							if(line.Trim().Length <= 0) break;
							// Leading whitespace is ignored, so indented comment lines count.
							// Scanning stops at the first blank or non-comment line. Example:
							// lines '// a', '// bc', '', 'class X' give StartLine 1, EndLine 2 and
							// EndColumn 6.
							if(!line.Trim().StartsWith("///") && !line.Trim().StartsWith("//"))
								break;
							if(outSelectedRegion.StartLine == -1)
								outSelectedRegion.StartLine = i + 1;

							outSelectedRegion.EndLine = i + 1;

							// Uses the untrimmed line length plus one, pointing just past the last
							// character.
							outSelectedRegion.EndColumn = line.Length + 1;

							headerComments.Append(line);
							headerComments.Append("\r\n");
						}

						// With no leading comment line the region is null and an empty string is
						// returned.
						if(outSelectedRegion.StartLine == -1) {
							outSelectedRegion = null;
						}
					}
				}
			}

			return headerComments.ToString();
		}

		/// <summary>
		/// Returns the text of the header formed by the collection's leading comments and sets the
		/// region it covers, or returns an empty string and a null region when there is none.
		/// </summary>
		private string GetFileCommentsContent(ICompilationUnit compilationUnit, CommentCollection comments, out IRegion outSelectedRegion) {
			outSelectedRegion = null;
			if(comments != null) {
				int commentCount = comments.Count;
				if(commentCount > 0) {
					IComment firstComment = comments[0];
					IComment lastComment = firstComment;
					if(firstComment != null && firstComment.Region != null) {
						int startLine = firstComment.Region.StartLine;
						// A header counts only if its first comment starts within the first three
						// lines.
						if(startLine == 1 || startLine == 2 || startLine == 3) {
							// only one comments here, check for other
							if(firstComment.Region.EndLine - firstComment.Region.StartLine <= 1) {
								for(int i = 1; i < commentCount; i++) {
									IComment comment = comments[i];
									if(comment == null) break;
									if(comment.Region == null) break;
									if(startLine + 1 != comment.Region.StartLine)
										break;

									startLine = comment.Region.StartLine;
									lastComment = comment;
								}
							}

							if(firstComment != null && lastComment != null) {
								// This region runs from the file start to where the first comment
								// begins; any non-whitespace there means code precedes the
								// comments, so they are not a header.
								IRegion preRegion = firstComment.Region.Clone();
								preRegion.EndColumn = preRegion.StartColumn;
								preRegion.EndLine = preRegion.StartLine;
								preRegion.EndOffset = preRegion.StartOffset;
								preRegion.StartColumn = 1;
								preRegion.StartLine = 1;
								preRegion.StartOffset = 1;

								string preCheckContent = FileUtilityService.GetProjectFileRegionContent(compilationUnit.ProjectFile, preRegion);
								if(preCheckContent != null) {
									preCheckContent = preCheckContent.Trim();
									if(preCheckContent.Length > 0) {
										return string.Empty;
									}
								}

								IRegion region = firstComment.Region.Clone();
								string lastCommentText = lastComment.Text;
								if(lastCommentText != null) {
									// The end is computed from the last comment's start plus its
									// text length. Example: text '// x' at column 1 gives
									// EndColumn 5 and EndOffset equal to StartOffset plus 3.
									region.EndColumn = lastComment.Region.StartColumn + lastCommentText.Length;
									region.EndLine = lastComment.Region.StartLine;
									region.EndOffset = lastComment.Region.StartOffset + lastCommentText.Length - 1;
								} else {
									region.EndColumn = lastComment.Region.EndColumn;
									region.EndLine = lastComment.Region.EndLine;
									region.EndOffset = lastComment.Region.EndOffset;
								}

								outSelectedRegion = region;

								return FileUtilityService.GetProjectFileRegionContent(compilationUnit.ProjectFile, region);
							}
						}
					}
				}
			}

			return string.Empty;
		}

		#endregion Methods
	}
}
