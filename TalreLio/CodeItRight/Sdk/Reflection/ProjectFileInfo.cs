/*
 * Wraps one project file as a serializable element info that remembers the project name and the
 * file path relative to that project, and rebuilds the absolute path on demand. Most members
 * resolve this snapshot back to live objects at call time, through services from ServiceManager or
 * through CodeElementFactory. They then either read the parsed compilation unit or run a save
 * command against the live project file. Region text comes from the cached file content when there
 * is any, otherwise from file content loaded into one shared buffer and scanned line by line.
 */
namespace TalreLio.CodeItRight.Sdk.Reflection
{
	using System;
	using System.IO;
	using System.Text;
	using System.Collections;
	using System.Threading;
	using System.Windows.Forms;

	using EnvDTE;

	using TalreLio.CodeItRight.Sdk.Core.Reflection;
	using TalreLio.CodeItRight.Sdk.Core.Exceptions;
	using TalreLio.CodeItRight.Sdk.Commands;
	using TalreLio.CodeItRight.Sdk.Utils;
	using TalreLio.Core.Services;

	using TalreLio.CodeObjectModel.Reflection;
	
	[Serializable]
	public class ProjectFileInfo : ElementInfo, IProjectFileInfo
	{
		/// <summary>
		/// Shared by all instances and emptied before each fill, so its content holds only until
		/// the next call that refills it; GetTextByRegion and GetLineText assume they do not run at
		/// the same time.
		/// </summary>
		[NonSerialized]
		static readonly StringBuilder _builder = new StringBuilder(1048576);

		string _projectName;
		/// <summary>
		/// Not serialized; after deserialization FileName rebuilds it from the relative path and
		/// the project name.
		/// </summary>
		[NonSerialized]
		string _fileName;
		string _relativeFileName;

		string FileName
		{
			get
			{
				// Computed once from the relative path when first needed; an empty or missing
				// relative path leaves it null.
				if (_fileName == null && _relativeFileName != null && _relativeFileName.Length > 0) {
					_fileName = FileUtilityService.GetAbsoluteFilePathByProject(_relativeFileName, _projectName);
				}
				return _fileName;
			}
			set
			{
				_fileName = value;
				// The setter stores both forms, so the relative path, which is serialized, stays
				// in step with the absolute one.
				_relativeFileName = FileUtilityService.GetRelativeFilePathByProject(_fileName, _projectName);
			}
		}

		public ProjectFileInfo(string filePath, string projectName)
		{
			_projectName = projectName;
			FileName = filePath;
		}

		public ProjectFileInfo(IProjectFile projectFile)
		{
			_projectName = projectFile.Project != null ? projectFile.Project.Name : null;
			FileName = projectFile.FullName;
		}

		#region IProjectFileInfo Members

		string IProjectFileInfo.Name
		{
			get { return Path.GetFileName(FileName); }
		}

		string IProjectFileInfo.FullName
		{
			get { return FileName; }
		}

		IProjectInfo IProjectFileInfo.Project
		{
			get {
				// A file with no path has no project; otherwise the project is looked up by the
				// stored name, and null is returned when no project service is registered.
				if (FileName == null || FileName.Length == 0)
					return null;
				ChangedCodeElementInfoFactory.GetChangedCodeElementInfo(this);
				IProjectService projService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
				if (projService != null) {
					IProject project = projService.GetProjectByName(_projectName);
					IProjectInfo info = CodeElementInfoFactory.GetProjectInfo(project);
					return info;
				}
				return null;
			}
		}

		string IProjectFileInfo.HeaderText
		{
			get {
				string text = string.Empty;
				IProjectInfo project = ((IProjectFileInfo)this).Project;
				IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
				ICompilationUnit unit = parserService.GetCompilationUnitFromProjectFileName(project != null ? project.Name : null, this.FileName);
				if (unit != null) {
					// Plain comments are tried first, and XML comments only when that gives
					// nothing but whitespace; without a compilation unit the result is an empty
					// string.
					text = GetHeaderTextFromComments(unit, unit.MiscComments);
					if (text == null || text.Trim().Length == 0)
						text = GetHeaderTextFromComments(unit, unit.XmlComments);
				}
				return text;
			}
		}

		ICodeRegionInfo[] IProjectFileInfo.GetCodeRegions()
		{
			return CodeElementInfoFactory.GetCodeRegionInfoArray(this);
		}

		bool IProjectFileInfo.Rename(string newName)
		{
			IAmbienceAddInService ambience = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
			_DTE applicationObject = ambience.ApplicationObject;
			if (applicationObject != null && applicationObject.Solution != null) {
				IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
				IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
				IProjectFile parsedProjFile = null;
				try {
					string dirPath = Path.GetDirectoryName(this.FileName);
					// The new path is in the same folder as the old one, so newName is taken as a
					// file name and not a path.
					string newPath = Path.Combine(dirPath, newName);
					ProjectItem projItem = applicationObject.Solution.FindProjectItem(this.FileName);
					if (projItem != null) {
						// The old file is dropped from the parse information before the IDE item
						// is renamed, so no parse data stays under the old name.
						parsedProjFile = projectService.GetProjectFileByFileName(_projectName, this.FileName);
						if (parsedProjFile != null) {
							parserService.RemoveProjectFileFromParseInformation(parsedProjFile);
						}
						projItem.Name = newName;
						Application.DoEvents();
						// The renamed file may not be known to the project service at once, so
						// after pumping messages it is looked up again up to five more times, 500
						// ms apart, about 2.5 seconds at most, and parsed when found.
						int num = 0;
						parsedProjFile = projectService.GetProjectFileByFileName(_projectName, newPath);
						while (parsedProjFile == null && num < 5) {
							num++;
							Application.DoEvents();
							System.Threading.Thread.Sleep(500);
							parsedProjFile = projectService.GetProjectFileByFileName(_projectName, newPath);
						}
						if (parsedProjFile != null) {
							parserService.ParseFile(parsedProjFile);
						}
					}
				}
				catch (Exception ex) {
					IHandledExceptionService exceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
					exceptionService.LogExceptionHandler(ex);
					if (parsedProjFile != null) {
						parserService.ParseFile(parsedProjFile);
					}
					// After logging and reparsing any file already found, the failure is rethrown
					// as CirCorrectException carrying the original message.
					throw new CirCorrectException(ex.Message);
				}
			}
			// True is returned whenever no exception occurs, also when there is no IDE solution or
			// the file is not a solution item and nothing was renamed.
			return true;
		}

		ITypeInfo[] IProjectFileInfo.GetTypes()
		{
			IProjectInfo project = ((IProjectFileInfo)this).Project;
			IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
			ICompilationUnit unit = parserService.GetCompilationUnitFromProjectFileName(project != null ? project.Name : null, FileName);
			if (unit != null && unit.TypesTable != null)
				return CodeElementInfoFactory.GetTypeInfoArray(unit.TypesTable.GetArray());
			return null;
		}

		void IProjectFileInfo.ReplaceCodeBlock(IRegionInfo regionInfo, string newCode)
		{
			((IProjectFileInfo)this).ReplaceCodeBlock(regionInfo, newCode, false);
		}

		void IProjectFileInfo.ReplaceCodeBlock(IRegionInfo regionInfo, string newCode, bool format)
		{
			IProjectFile clrProjFile = CodeElementFactory.GetProjectFile(this);
			if (clrProjFile != null) {
				IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
				if (parserService != null) {
					// The region is rebuilt from all six line, column and offset values of
					// regionInfo; nothing happens when the live project file or the parser service
					// cannot be found.
					IRegion region = parserService.CreateRegion(regionInfo.StartLine, regionInfo.StartColumn, regionInfo.StartOffset, regionInfo.EndLine, regionInfo.EndColumn, regionInfo.EndOffset);
					using (SaveReplaceMemberCodeCommand command = new SaveReplaceMemberCodeCommand(clrProjFile, region, newCode)) {
						command.ShouldFormat = format;
						command.Run();
					}
				}
			}
		}

		void IProjectFileInfo.AddEndOfLineComment(string commentText, int line)
		{
			IProjectFile clrProjFile = CodeElementFactory.GetProjectFile(this);
			if (clrProjFile != null) {
				using (SaveEndOfLineCommentCommand command = new SaveEndOfLineCommentCommand(commentText, line, clrProjFile)) {
					command.Run();
				}
			}
		}

		void IProjectFileInfo.AddHeaderText(string templateText)
		{
			Hashtable parameters = new Hashtable();
			((IProjectFileInfo)this).AddHeaderText(parameters, templateText);
		}

		void IProjectFileInfo.AddHeaderText(Hashtable parameters, string templateText)
		{
			string text = null;
			string assemblyName = String.Empty;
			string projectName = String.Empty;
			string solutionName = String.Empty;
			IProjectInfo clrProject = ((IProjectFileInfo)this).Project;
			if (clrProject != null) {
				projectName = clrProject.Name;
				if (clrProject.AssemblyInfo != null) {
					assemblyName = clrProject.AssemblyInfo.Name;
				}
				ISolutionInfo clrSln = clrProject.Solution;
				if (clrSln != null) {
					solutionName = clrSln.Name;
				}
				// Hashtable.Add throws on a duplicate key, so a caller's table must not already
				// hold these four names; without a project the template is not applied and no
				// header is written.
				parameters.Add("AssemblyName", assemblyName);
				parameters.Add("SolutionName", solutionName);
				parameters.Add("ProjectName", projectName);
				parameters.Add("DestinationFilePath", FileName);

				text = RuleUtilities.TransformTextTemplate(templateText, parameters);
			}

			if (text != null && text.Trim().Length > 0) {
				IProjectFile clrProjFile = CodeElementFactory.GetProjectFile(this);
				if (clrProjFile != null) {
					// The last argument is true only when the caller put an IProjectFileInfo under
					// the CodeElement key.
					using (SaveAddFileHeaderCommand command = new SaveAddFileHeaderCommand(clrProjFile, text, parameters["CodeElement"] is IProjectFileInfo)) {
						command.Run();
					}
				}
			}
		}

		string IProjectFileInfo.GetTextByRegion(IRegionInfo regionInfo)
		{
			if (regionInfo != null) {
				IRegion clrRegion = CodeElementFactory.GetRegion(regionInfo);
				IProjectFile clrProjFile = CodeElementFactory.GetProjectFile(this);
				if (clrProjFile != null && clrRegion != null) {
					// Cached content of the open file wins; the file on disk is read only when the
					// cache gives null.
					string textFromCache = FileUtilityService.GetProjectFileRegionContent(clrProjFile, clrRegion);
					if (textFromCache != null)
						return textFromCache;

					// get from last saved content on disk
					_builder.Length = 0;
					FileUtilityService.GetContentFromFile(clrProjFile.FullName, _builder);
					int startLinePos = regionInfo.StartLine;
					int endLinePos = regionInfo.EndLine;
					int start = startLinePos == 1 ? 0 : -1;
					int end = -1;
					int lineCounter = 1;
					if (_builder.Length > 0) {
						int len = _builder.Length;
						for (int i = 0; i < len; i++) {
							char c = _builder[i];
							if (c == '\r') {
								lineCounter += 1;
								if (i + 1 < len && _builder[i + 1] == '\n') {
									i++;
								}
							}
							else if (c == '\n') {
								lineCounter += 1;
							}
							// For StartLine 3 and EndLine 5 on the text a LF b LF c LF d LF e,
							// start becomes 4 after the second LF and end becomes 8 after the
							// fourth, giving c LF d LF.
							if (lineCounter == startLinePos && start == -1) {
								if (i == 0) {
									start = i;
								}
								else {
									start = i + 1;
								}
							}
							else if (lineCounter == (endLinePos > startLinePos ? endLinePos : startLinePos + 1)) {
								// End includes the break character that reaches the end line, so
								// the last line of the region is left out; a one-line region ends
								// at the break after its line.
								end = i + 1;
								break;
							}
						}
						// A region running past the last break ends at the end of the text; if the
						// start line is never reached null is returned, and an empty file gives
						// null too.
						if (end == -1) {
							end = len;
						}
						if (start < 0 || end - start < 0)
							return null;
						return _builder.ToString(start, end - start);
					}
				}
			}
			return null;
		}

		string IProjectFileInfo.GetLineText(IRegionInfo regionInfo)
		{
			IProjectFile clrProjFile = CodeElementFactory.GetProjectFile(this);
			if (clrProjFile != null) {
				IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
				// Asks for the whole start line, from column 1 of StartLine to column 1 of the
				// next line, with both offsets left at -1.
				IRegion clrRegion = parserService.CreateRegion(regionInfo.StartLine, 1, -1, regionInfo.StartLine + 1, 1, -1);
				string textFromCache = FileUtilityService.GetProjectFileRegionContent(clrProjFile, clrRegion);
				if (textFromCache != null)
					return textFromCache;

				// get from last saved content on disk
				_builder.Length = 0;
				FileUtilityService.GetProjectItemContent(clrProjFile, _builder);
				return GetContentByRegion(regionInfo);
			}
			return null;
		}

		#endregion

		protected override int CompareTo(IElementInfo elementInfo)
		{
			IProjectFileInfo projFileInfo = elementInfo as IProjectFileInfo;
			if (projFileInfo != null) {
				// Equal only when the other file has a project and both the path and the project
				// name match ignoring case; anything else gives -1.
				if (projFileInfo.Project != null
					&& string.Compare(FileName, projFileInfo.FullName, true) == 0
					&& string.Compare(_projectName, projFileInfo.Project.Name, true) == 0) {
					return 0;
				}
			}
			return -1;
		}

		string GetContentByRegion(IRegionInfo regionInfo)
		{
			int startLinePos = regionInfo.StartLine;
			int start = -1;
			int end = -1;
			int lineCounter = 1;
			if (_builder.Length > 0) {
				int len = _builder.Length;
				for (int i = 0; i < len; i++) {
					char c = _builder[i];
					if (c == '\r') {
						if (i == 0 && lineCounter == startLinePos && start == -1) {
							if (i == 0) {
								start = i;
							}
							else {
								start = i + 1;
							}
						}
						lineCounter += 1;
						if (i + 1 < len && _builder[i + 1] == '\n') {
							i++;
						}
					}
					else if (c == '\n') {
						lineCounter += 1;
					}
					if (lineCounter == startLinePos && start == -1) {
						if (i == 0) {
							start = i;
						}
						else {
							start = i + 1;
						}
					}
					else if (lineCounter == startLinePos + 1) {
						end = i + 1;
						break;
					}
				}
				if (end == -1) {
					end = len;
				}
				if (start < 0 || end - start < 0)
					return null;

				return _builder.ToString(start, end - start);
			}
			return String.Empty;
		}

		private int GetLineStartOffset(string text, int index)
		{
			index--;
			for (; index >= 0; index--) {
				char c = text[index];
				if (c == '\r' || c == '\n') {
					return index + 1;
				}
			}
			return 1;
		}

		private int GetLineEndOffset(string text, int index)
		{
			index++;
			for (; index >= 0; index++) {
				char c = text[index];
				if (c == '\r' || c == '\n') {
					return index;
				}
			}
			return -1;
		}

		private string GetHeaderTextFromComments(ICompilationUnit unit, CommentCollection comments)
		{
			if (comments != null) {
				int count = comments.Count;
				if (count > 0) {
					IComment prevComment = comments[0];
					IComment lastComment = prevComment;
					if (prevComment != null && prevComment.Region != null) {
						int line = prevComment.Region.StartLine;
						if (line == 1 || line == 2 || line == 3) {
							// try to find all comments from header
							if (prevComment.Region.EndLine - prevComment.Region.StartLine <= 1) {
								for (int i = 1; i < count; i++) {
									IComment comment = comments[i];
									if (comment == null || comment.Region == null || line + 1 != comment.Region.StartLine) {
										break;
									}
									line = comment.Region.StartLine;
									lastComment = comment;
								}
							}
							if (prevComment != null && lastComment != null) {
								// the first non empty char in file is at start line
								IRegion region = prevComment.Region.Clone();
								region.EndColumn = region.StartColumn;
								region.EndLine = region.StartLine;
								region.EndOffset = region.StartOffset;
								region.StartColumn = 1;
								region.StartLine = 1;
								region.StartOffset = 1;
								string text = FileUtilityService.GetProjectFileRegionContent(unit.ProjectFile, region);
								if (text != null) {
									text = text.Trim();
									if (text.Length > 0)
										return String.Empty;
								}

								// The header spans from the start of the first comment to the end
								// of the last chained one.
								region = prevComment.Region.Clone();
								region.EndColumn = lastComment.Region.EndColumn;
								region.EndLine = lastComment.Region.EndLine;
								region.EndOffset = lastComment.Region.EndOffset;

								return FileUtilityService.GetProjectFileRegionContent(unit.ProjectFile, region);
							}
						}
					}
				}
			}
			return String.Empty;
		}
	}
}
