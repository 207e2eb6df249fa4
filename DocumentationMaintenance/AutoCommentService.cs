/*
 * Two services share one service manager: one tracks whether a member's comment preview is still
 * current, the other finds misspelled words in project files. XmlCommentService builds a key from
 * the content text, the member's reflection name and the member's existing XML comment text, then
 * compares later keys against the one stored by StoreComment. SpellCheckerService creates its
 * spell-check kernel on first use from the configured dictionary and builds a chain of word
 * filters from property settings. It reads a file into a shared static buffer, hands both to a
 * parser, and then fills in empty line text for each reported word. Each service has a busy flag
 * that makes its static availability check report false while set.
 */
namespace DocumentationMaintenance
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Globalization;
	using System.IO;
	using System.Linq;
	using System.Reflection;
	using System.Text;
	using TalreLio.CodeObjectModel.Reflection;
	using TalreLio.Core;
	using TalreLio.Core.ExceptionHandling;
	using TalreLio.Core.Services;
	using TalreLio.GhostDoc;

	internal class XmlCommentService : AbstractService
	{
		/// <summary>
		/// Busy flag read through IsBusy; AreServicesAvailable reports false while it is set, and
		/// nothing in this class sets it itself.
		/// </summary>
		private bool lockService;
		/// <summary>
		/// Key saved by StoreComment; it stays null until the first store, so IsCommentCurrent
		/// returns false before then because a computed key is never null.
		/// </summary>
		private string source;
		/// <summary>
		/// Last text accepted by AreSame.
		/// </summary>
		private string shownComment;

		#region IGhostDocService Members

		private static StringBuilder sourceBuilder = new StringBuilder(1048576);

		public bool IsBusy
		{
			get { return lockService; }
			set { lockService = value; }
		}

		internal static bool IsRealtimePreviewEnabled()
		{
			// With no property service registered, the preview counts as disabled; an unset
			// property also defaults to false.
			IPropertyService propertyService = (IPropertyService) ServiceManager.Services.GetService(typeof (IPropertyService));
			if (propertyService != null)
			{
				return propertyService.GetProperty("RealtimePreview", false);
			}

			return false;
		}

		internal static bool AreServicesAvailable()
		{
			// Returns false as soon as any prerequisite is missing: the project service, the rule
			// service, or a registered, non-busy comment service.
			if (ServiceManager.Services.GetService(typeof (IProjectService)) == null)
				return false;

			if (ServiceManager.Services.GetService(typeof (RuleService)) == null)
				return false;

			XmlCommentService svc = (XmlCommentService) ServiceManager.Services.GetService(typeof (XmlCommentService));
			if (svc == null || svc.IsBusy)
				return false;

			return true;
		}

		#endregion

		// Accepts a built comment that differs from the one accepted last, so an unchanged preview is not shown again.
		internal bool AreSame(string text)
		{
			// CompareOrdinal treats two nulls as equal. Example: AreSame("a") returns true, a
			// second AreSame("a") returns false, and AreSame("b") then returns true.
			if (String.CompareOrdinal(text, shownComment) == 0)
				return false;
			shownComment = text;
			return true;
		}

		internal void StoreComment(string content, object member, CodeLanguage language)
		{
			// A later IsCommentCurrent with the same three arguments matches only if the member's
			// existing XML comment text has not changed in between.
			source = GenerateContentHash(content, member, language);
		}

		internal bool IsCommentCurrent(string content, object member, CodeLanguage language)
		{
			string current = GenerateContentHash(content, member, language);

			return String.CompareOrdinal(current, source) == 0;
		}

		private string GenerateContentHash(string content, object member, CodeLanguage language)
		{
			// Key layout is lowercased content, reflection name and digest, joined by colons;
			// content "Gets X", name N and digest D give "gets x:N:D". A null digest formats as
			// empty, giving "gets x:N:", and content differing only in letter case yields the same
			// key.
			string memberName = HelpTopicWriter.GetReflectionName(member, language, null);
			// The content argument is passed as sourceFile, where it serves as the lookup key into
			// an IType's TypeDeclarations.
			string fileDigest = GetFileDigest(content, member, language);

			return String.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}", content.ToLower(CultureInfo.InvariantCulture), memberName, fileDigest);
		}

		private string GetFileDigest(string sourceFile, object member, CodeLanguage language)
		{
			// Member kinds are tested in order (member, type declaration, namespace declaration,
			// type); the first kind that matches supplies the compilation unit.
			ICompilationUnit unit = null;
			if (member is IMember)
			{
				unit = ((IMember) member).Unit;
			}
			else if (member is ITypeDeclaration)
			{
				unit = ((ITypeDeclaration) member).Unit;
			}
			else if (member is INamespaceDeclaration)
			{
				unit = ((INamespaceDeclaration) member).Unit;
			}
			else if (member is IType)
			{
				if (((IType) member).TypeDeclarations != null && ((IType) member).TypeDeclarations.Count > 0)
				{
					ITypeDeclaration declaration = ((IType) member).TypeDeclarations[sourceFile];
					if (declaration != null)
					{
						unit = declaration.Unit;
					}
				}
			}

			// An unrecognized member kind, a missing unit or a missing comment collection gives a
			// null digest.
			if (unit != null)
			{
				CommentCollection comments = unit.GetXmlComment(member);

				if (comments != null)
				{
					string text = comments.GetText() ?? String.Empty;
					// C# text loses "///" markers and every other language loses "'''" before
					// trimming, so comments that differ only in markers or outer whitespace
					// produce the same digest.
					if (language == CodeLanguage.CSharp)
					{
						text = text.Replace("///", String.Empty);
					}
					else
					{
						text = text.Replace("'''", String.Empty);
					}

					return text.Trim();
				}
			}

			return null;
		}

		/// <summary>
		/// Initializes the <see cref="IService"/> object.
		/// </summary>
		public override void InitializeService()
		{
		}

		public override void UnloadService()
		{
		}

		public void ReleaseKernel()
		{
		}

		public void RequestRefresh()
		{
			RunningDocumentTablesEventHandler.Instance.RefreshOpenDocuments(true, false);
		}
	}

	internal class SpellCheckerService : AbstractService
	{
		#region Constants

		internal const bool DebugMode = false;

		/// <summary>
		/// GetWordParserFilters picks entries by position, so reordering this array means updating
		/// those indices. The instances are static and shared by every call.
		/// </summary>
		private static readonly TalreLio.Spelling.Parsers.FilteringWordStream[] WordFilters = new TalreLio.Spelling.Parsers.FilteringWordStream[]{
				                       new TalreLio.Spelling.Parsers.Generators.EmailAddress(),
															 new TalreLio.Spelling.Parsers.Generators.Url(),
															 new TalreLio.Spelling.Parsers.Generators.BreakOnPunctuation(),
															 new TalreLio.Spelling.Parsers.Generators.BreakOnCamelCase(),
				                       new TalreLio.Spelling.Parsers.Filters.IgnoreWordsWithNumbers(),
				                       new TalreLio.Spelling.Parsers.Filters.IgnoreNonLettersAtWordBoundaries(),
				                       new TalreLio.Spelling.Parsers.Filters.IgnoreEmailAddresses(),
				                       new TalreLio.Spelling.Parsers.Filters.IgnoreUrls(),
				                       new TalreLio.Spelling.Parsers.Filters.IgnoreSourceSymbols(),
				                       new TalreLio.Spelling.Parsers.Filters.IgnoreComments(),
				                       new TalreLio.Spelling.Parsers.Filters.IgnoreStringLiterals(),
				                       new TalreLio.Spelling.Parsers.Filters.IgnoreXmlTags(),
				                       new TalreLio.Spelling.Parsers.Filters.IgnoreXmlContent(),
				                       new TalreLio.Spelling.Parsers.Filters.IgnoreXmlComments()
				                       };

		#endregion

		#region Fields and properties

		private bool lockService;
		/// <summary>
		/// Created lazily by SpellKernel; ReleaseKernel clears it so the next access builds a new
		/// kernel from the current dictionary setting.
		/// </summary>
		private TalreLio.Spelling.SourceSpellCheckKernel spellCheckKernel;
		private WordGroup storage;

		#endregion

		#region IGhostDocService Members

		/// <summary>
		/// Reused by every FindMisspelledWords call; UpdateReportLines reads the same buffer after
		/// parsing to recover line text.
		/// </summary>
		private static StringBuilder sourceBuilder = new StringBuilder(1048576);

		public WordGroup Storage
		{
			get { return storage; }
			set { storage = value; }
		}

		public bool IsBusy
		{
			get { return lockService; }
			set { lockService = value; }
		}

		internal TalreLio.Spelling.SourceSpellCheckKernel SpellKernel
		{
			get
			{
				// The kernel is created only once a project service is registered; before that the
				// getter returns null.
				if (spellCheckKernel == null)
				{
					if (ServiceManager.Services.GetService(typeof (IProjectService)) != null)
					{
						// Falls back to "en_US" when no dictionary is configured.
						string dictionaryName = ((IPropertyService) ServiceManager.Services.GetService(typeof (IPropertyService))).GetProperty("CurrentSpellDictionary", "en_US");
						spellCheckKernel = new TalreLio.Spelling.SourceSpellCheckKernel(dictionaryName);
						// Changes inside the kernel trigger a refresh of the open documents.
						spellCheckKernel.ItemsChanged += new TalreLio.Spelling.State.EmptyHandler(RequestRefresh);
					}
				}

				return spellCheckKernel;
			}
		}

		internal bool ShouldSkipFile(string fileFullName)
		{
			// Returns true when the kernel ignores either the full path or its extension, and
			// false when no kernel exists.
			if (SpellKernel != null)
			{
				if (SpellKernel.ShouldIgnoreFile(fileFullName))
				{
					return true;
				}

				if (SpellKernel.ShouldIgnoreExtension(Path.GetExtension(fileFullName)))
				{
					return true;
				}
			}

			return false;
		}

		internal static bool IsSpellCheckingEnabled()
		{
			IPropertyService propertyService = (IPropertyService) ServiceManager.Services.GetService(typeof (IPropertyService));
			if (propertyService != null)
			{
				// As-you-type checking counts only when spell checking is enabled; with neither
				// property set, the defaults (false, then true) make the result false.
				if (propertyService.GetProperty("EnableSpellChecking", false))
					return propertyService.GetProperty("SpellCheckAsYouType", true);
				else
					return false;
			}
			else
				return false;
		}

		internal static bool CanSpellCheck()
		{
			// Same prerequisites as AreServicesAvailable, but requires a non-busy spell checker
			// service.
			if (ServiceManager.Services.GetService(typeof (IProjectService)) == null)
				return false;

			if (ServiceManager.Services.GetService(typeof (RuleService)) == null)
				return false;

			SpellCheckerService svc = (SpellCheckerService) ServiceManager.Services.GetService(typeof (SpellCheckerService));
			if (svc == null || svc.IsBusy)
				return false;

			return true;
		}

		#endregion

		#region Methods

		private static TalreLio.Spelling.Parsers.FilteringWordStream[] GetWordParserFilters()
		{
			IPropertyService propService = (IPropertyService) ServiceManager.Services.GetService(typeof (IPropertyService));

			// clear link
			for (int i = 0, n = WordFilters.Length; i < n; i++)
			{
				WordFilters[i].Source = null;
			}

			// linked filters
			List<TalreLio.Spelling.Parsers.FilteringWordStream> filterList = new List<TalreLio.Spelling.Parsers.FilteringWordStream>();
			// The email, URL and punctuation generators are always included.
			filterList.Add(WordFilters[0]);
			filterList.Add(WordFilters[1]);
			filterList.Add(WordFilters[2]);

			// The first five optional filters are added when their property is true. The Check*
			// properties work the other way: an ignore filter is added when checking is turned
			// off, so CheckSourceComments set to false adds IgnoreComments. With all defaults the
			// list holds indices 0 through 7, eight filters.
			if (propService.GetProperty("CamelCaseAsSeparator", true))
			{
				filterList.Add(WordFilters[3]);
			}
			if (propService.GetProperty("IgnoreWordsWithNumbers", true))
			{
				filterList.Add(WordFilters[4]);
			}
			if (propService.GetProperty("IgnoreNonLetterWordBoundaries", true))
			{
				filterList.Add(WordFilters[5]);
			}
			if (propService.GetProperty("IgnoreEmailAddresses", true))
			{
				filterList.Add(WordFilters[6]);
			}
			if (propService.GetProperty("IgnoreUrls", true))
			{
				filterList.Add(WordFilters[7]);
			}
			if (!propService.GetProperty("CheckSourceSymbolNames", true))
			{
				filterList.Add(WordFilters[8]);
			}
			if (!propService.GetProperty("CheckSourceComments", true))
			{
				filterList.Add(WordFilters[9]);
			}
			if (!propService.GetProperty("CheckSourceStringLiterals", true))
			{
				filterList.Add(WordFilters[10]);
			}
			if (!propService.GetProperty("CheckXmlTags", true))
			{
				filterList.Add(WordFilters[11]);
			}
			if (!propService.GetProperty("CheckXmlContent", true))
			{
				filterList.Add(WordFilters[12]);
			}
			if (!propService.GetProperty("CheckXmlComments", true))
			{
				filterList.Add(WordFilters[13]);
			}

			return filterList.ToArray();
		}

		public override void InitializeService()
		{
			try
			{
				// Called only to detect whether the lookup tables load.
				LookupTables.IsReady();
			}
			catch (FileNotFoundException)
			{
				// the spelling engine could not be loaded, turn spell checking off so it does not bring down the whole IDE

				IPropertyService ps = (IPropertyService) ServiceManager.Services.GetService(typeof (IPropertyService));
				if (ps.GetProperty("EnableSpellChecking", false))
				{
					// Writes the string "False" so the stored setting reads back as false.
					ps.SetProperty("EnableSpellChecking", bool.FalseString);
				}
			}
			catch (Exception ex)
			{
				// Any other failure is logged and swallowed, leaving the setting unchanged.
				UnhandledExceptionManager.LogExceptionHandler("SpellCheckerService->InitializeService", ex);
			}
		}

		public override void UnloadService()
		{
			try
			{
				// Clears spelling adornments when the service unloads; failures are logged rather
				// than thrown.
				SpellingAdornmentManager.Instance().ClearAll();
			}
			catch (Exception ex)
			{
				UnhandledExceptionManager.LogExceptionHandler("SpellCheckerService->UnloadService", ex);
			}
		}

		#endregion

		#region Event handlers

		public void ReleaseKernel()
		{
			spellCheckKernel = null;
		}

		public void RequestRefresh()
		{
			RunningDocumentTablesEventHandler.Instance.RefreshOpenDocuments(true, false);
		}

		#endregion

		#region File Spell Check

		public List<TalreLio.Spelling.Word> FindMisspelledWords(IProjectFile projectFile, List<uint> spellCheckStates, uint globalAppIndex)
		{
			// Returns null instead of waiting while a check is running on this instance, so
			// callers must handle null. The finally block clears the flag even when parsing or
			// checking throws.
			if (lockService)
			{
				return null; // spellchecking locked
			}

			try
			{
				lockService = true;

				FileUtilityService.GetProjectItemContent(projectFile, sourceBuilder);

				TalreLio.Spelling.SourceWordParser parser = new TalreLio.Spelling.SourceWordParser(new System.IO.FileInfo(projectFile.FullName),sourceBuilder, spellCheckStates, GetWordParserFilters());
				List<TalreLio.Spelling.Word> errorWords = SpellKernel.FindMispelledWords(parser, globalAppIndex);

				// Fills in missing line text only after the kernel has produced its results.
				UpdateReportLines(sourceBuilder, errorWords);
				return errorWords;
			}
			finally
			{
                lockService = false; // spellchecking unlocked
			}
		}

		#endregion

		#region Helpers

		public string[] LoadDictionaryFiles()
		{
			ArrayList dicts = new ArrayList();

			// Names come from the "Dic" folder under the install path, after the helper sorts the
			// files by creation time; IndexOf drops duplicate base names.
			string baseDir = Path.Combine(FileUtilityService.InstalledAppPath, "Dic");
			if (Directory.Exists(baseDir))
			{
				DirectoryInfo dictDir = new DirectoryInfo(baseDir);
				FileInfo[] files = dictDir.GetFiles("*.dic");
				FileUtilityService.SortFilesByCreationTimeInDirectory(files);
				for (int j = files.Length, i = 0; i < j; i++)
				{
					string dictName = Path.GetFileNameWithoutExtension(files[i].FullName);
					int ind = dicts.IndexOf(dictName);
					if (ind < 0)
					{
						dicts.Add(dictName);
					}
				}
			}

			if (dicts != null)
			{
				// A missing folder or a folder with no .dic files gives null rather than an empty
				// array.
				if (dicts.Count > 0)
				{
					string[] lst = new string[dicts.Count];
					dicts.CopyTo(lst);
					return lst;
				}
			}

			return null;
		}

		#endregion

		/// <summary>
		/// Convert Report Linenumbers into line content for the Report Form 
		/// </summary>
		/// <param name="source">Source text of the file</param>
		/// <param name="lineNo">Zero-based index of the line to return</param>
		private static string WriteSourceCodeLines(StringBuilder source, int lineNo)
		{
			// Treats "\r\n", "\r" and "\n" each as one terminator. Example: "a\r\nb\nc" with
			// lineNo 1 skips the "\r\n" at 1–2, moves lineStart to 3, then at the "\n" at 4
			// returns ToString(3, 1), which is "b".
			int lineStart = 0;
			int lineIndex = 0;
			for (int instanceCount = source.Length, n = 0; n < instanceCount; n++)
			{
				char c = source[n];

				if (c == '\n' || c == '\r')
				{
					if (lineNo == lineIndex)
					{
						// The returned text excludes the terminator.
						return source.ToString(lineStart, n - lineStart);
					}

					lineStart = n + 1;
					if (c == '\r' && n + 1 < instanceCount)
					{
						if (source[n + 1] == '\n')
						{
							n++;
							lineStart++;
						}
					}
					lineIndex++;
				}
			}

			// An index past the last terminator, including a final line with no terminator after
			// it, yields an empty string.
			return string.Empty;
		}

		private void UpdateReportLines(StringBuilder source, List<TalreLio.Spelling.Word> matches)
		{
			// Null results leave the buffer and the words untouched.
			if (matches != null)
			{
				for (int n = matches.Count, i = 0; i < n; i++)
				{
					TalreLio.Spelling.Word word = matches[i];
					int j, ins;
					if (word.Positions != null)
					{
						for (j = 0, ins = word.Positions.Count; j < ins; j++)
						{
							TalreLio.Spelling.WordElement element = word.Positions[j];
							// Only line content that is null or whitespace is replaced, so
							// existing text is kept.
							if (element.SourceLine != null && (element.SourceLine.LineContent == null || element.SourceLine.LineContent.Trim().Length == 0))
							{
								// The position's line number is used directly as the zero-based
								// index into the buffer.
								int lineIndex = (int)element.StartPosition.Line;
								element.SourceLine.LineContent = WriteSourceCodeLines(source, lineIndex);
							}
						}
					}
				}
			}
		}
	}
}
