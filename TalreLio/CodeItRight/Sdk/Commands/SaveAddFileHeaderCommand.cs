using System;
using System.Globalization;
using System.Text;
using TalreLio.CodeItRight.Sdk.Core.Utils;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using EnvDTE;

namespace TalreLio.CodeItRight.Sdk.Commands
{
  internal class SaveAddFileHeaderCommand : SaveSingleFileAbstractCommand
  {
    #region Constructors

    /// <summary>
    /// False unless the three-argument constructor sets it; while false, no parsing happens and
    /// existing comments are left alone.
    /// </summary>
    private bool _isStyleCopHeader;

    /// <summary>
    /// Runs the two-argument constructor first, so the file, template and output banners are set
    /// before the mode flag.
    /// </summary>
    public SaveAddFileHeaderCommand(IProjectFile projectFile, string commentContent, bool isStyleCopHeader)
      : this(projectFile, commentContent)
    {
      _isStyleCopHeader = isStyleCopHeader;
    }

    /// <summary>
    /// Raw header template; comment markers are added later by PrepareTemplateText, not when it is
    /// stored.
    /// </summary>
    private string _commentContent = string.Empty;
    /// <summary>
    /// Stores the file and template and sets the start, success and failure banners; the StyleCop
    /// flag keeps its default of false.
    /// </summary>
    public SaveAddFileHeaderCommand(IProjectFile projectFile, string commentContent)
		{
      _projectFile = projectFile;
      _commentContent = commentContent;

      _startOutputMessage = @"
  ------ Add file header operation started: ------

";
      _succeedOutputMessage = @"
  ---------------------- Done ----------------------
  Adding file header operation was done successfully.
";
      _failedOutputMessage = @"
  ---------------------- Done ----------------------
  Adding file header operation failed

";
		}
    #endregion

    #region ProcessCommand

    /// <summary>
    /// Order matters: the template is turned into comment text first, then the target region is
    /// looked up, and only a non-null region leads to an edit, which goes through the IDE helper
    /// that updates documentWasChanged.
    /// </summary>
    protected internal override void ProcessCommand(TextDocument textDocument, ref bool documentWasChanged)
    {
      string templateTextAsComment = PrepareTemplateText(_projectFile, _commentContent);

      // Check fo new line
      if (templateTextAsComment != null && templateTextAsComment.Length > 0 && !templateTextAsComment.EndsWith(Environment.NewLine))
      {
        templateTextAsComment += Environment.NewLine;
      }

      IRegion existingCopyrightCommentsRegion;
      // In default mode this is the fixed fallback region; in StyleCop mode it is the span of the
      // leading comment run when one was found.
      IRegion insertionRegion = GetCommentRegion(_projectFile, out existingCopyrightCommentsRegion);
      if (insertionRegion != null)
      {
        if (_isStyleCopHeader)
        {
          // To get right header format we shold replace existing header with new, or insert new instead of existing header
          if (existingCopyrightCommentsRegion != null)
          {
            // Add command to output log
            _outputStrings.Add(OutputViewService.PrepareOutputText("  Adding file header ...\n", _projectFile.FullName,
              existingCopyrightCommentsRegion.StartLine, existingCopyrightCommentsRegion.StartColumn));

            // Replace comments in IDE document
            SaveDocumentIDEHelperDecoratorProxy.ReplaceTextInRegion(textDocument, templateTextAsComment, existingCopyrightCommentsRegion.StartLine,
              existingCopyrightCommentsRegion.StartColumn, existingCopyrightCommentsRegion.EndLine, existingCopyrightCommentsRegion.EndColumn,
              true, ref documentWasChanged);
          }
          else
          {
            // Add command to output log
            _outputStrings.Add(OutputViewService.PrepareOutputText("  Adding file header ...\n", _projectFile.FullName,
              insertionRegion.EndLine, 1));

            // Insert comments to IDE document body
            SaveDocumentIDEHelperDecoratorProxy.InsertTextInRegion(textDocument, templateTextAsComment, insertionRegion.EndLine, 1,
              true, ref documentWasChanged);
          }
        }
        else
        {
          // Add command to output log
          _outputStrings.Add(OutputViewService.PrepareOutputText("  Adding file header ...\n", _projectFile.FullName,
            insertionRegion.StartLine, insertionRegion.StartColumn));

          // Insert comments to IDE document body
          SaveDocumentIDEHelperDecoratorProxy.InsertTextInRegion(textDocument, templateTextAsComment, insertionRegion.StartLine, 1,
            true, ref documentWasChanged);
        }
      }
    }

    private IRegion GetCommentRegion(IProjectFile projectFile, out IRegion existingCopyrightCommentsRegion)
    {
      existingCopyrightCommentsRegion = null;
      
      // The parser service is fetched even in default mode because the fallback region is created
      // through it.
      IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));

      // Add file header
      if (_isStyleCopHeader == true)
      {
        string unitContent = string.Empty;
        // If the parser has no compilation unit for this file, the method falls through to the
        // fixed region.
        ICompilationUnit unit = parserService.GetCompilationUnitFromProjectFileName(projectFile.Project.Name, projectFile.FullName);
        if (unit != null)
        {
          IRegion fileHeaderRegion;
          unitContent = GetHeaderTextFromComments(unit, unit.MiscComments,
            out fileHeaderRegion, out existingCopyrightCommentsRegion);

          // Misc comments are tried first; blank text, which also comes back when code precedes
          // the first comment, triggers a retry on XML doc comments, and that second call resets
          // both out values before setting them again.
          if (unitContent == null || unitContent.Trim().Length == 0)
          {
            unitContent = GetHeaderTextFromComments(unit, unit.XmlComments,
              out fileHeaderRegion, out existingCopyrightCommentsRegion);
          }

          // Only a found comment run yields a region; otherwise the fixed default is used.
          if (fileHeaderRegion != null)
          {
            return fileHeaderRegion;
          }
        }
      }

      // Fallback built from fixed arguments by the parser service; ProcessCommand writes at column
      // 1 of its start or end line.
      return parserService.CreateRegion(1, 1, 0, 1, 1, 0);
    }

    private string GetHeaderTextFromComments(ICompilationUnit unit, CommentCollection comments, out IRegion existingCommentsRegion,
      out IRegion existingCopyrightCommentsRegion)
    {
      existingCommentsRegion = null;
      existingCopyrightCommentsRegion = null;

      if (comments != null)
      {
        int commentsCount = comments.Count;
        if (commentsCount > 0)
        {
          // Get first comment
          IComment firstComment = comments[0];

          IComment lastComment = firstComment;
          IComment firstCopyrightComment = null;
          IComment lastCopyrightComment = null;

          if (firstComment != null && firstComment.Region != null)
          {
            int firstCommentEndLine = firstComment.Region.StartLine;
            if (firstCommentEndLine == 1 || firstCommentEndLine == 2 || firstCommentEndLine == 3)
            {
              // The run is only gathered when the first comment covers at most two lines (EndLine
              // minus StartLine at most 1); a longer first comment counts on its own as the whole
              // run.
              if (firstComment.Region.EndLine - firstComment.Region.StartLine <= 1)
              {
                // Create long multiple string header (line by line comments)
                for (int i = 0; i < commentsCount; i++)
                {
                  IComment nextComment = comments[i];
                  if (i > 0 && (nextComment == null || nextComment.Region == null ||
                      firstCommentEndLine + 1 != nextComment.Region.StartLine))
                  {
                    break;
                  }
                  firstCommentEndLine = nextComment.Region.StartLine;
                  lastComment = nextComment;

                  //Find stylecop header in comment
                  if (_isStyleCopHeader)
                  {
                    // Find first StyleCop header tag
                    string commentText = nextComment.Text;
                    if (commentText != null && commentText.Length >= "<copyright ".Length &&
                      commentText.IndexOf("<copyright ") >= 0)
                    {
                      firstCopyrightComment = nextComment;
                    }

                    // Find last StyleCop header tag
                    if (firstCopyrightComment != null && commentText != null && commentText.Length >= "</copyright>".Length &&
                      commentText.IndexOf("</copyright>") >= 0)
                    {
                      lastCopyrightComment = nextComment;
                    }

                    // Find last summary tag
                    if (firstCopyrightComment != null && lastCopyrightComment != null
                      && commentText != null && commentText.Length >= "</summary>".Length &&
                      commentText.IndexOf("</summary>") >= 0)
                    {
                      lastCopyrightComment = nextComment;
                    }
                  }
                }
              }

              // Get existing copyright comment region
              if (_isStyleCopHeader && firstCopyrightComment != null && lastCopyrightComment != null)
              {
                // The block spans from the opening comment's start to the closing comment's end;
                // ProcessCommand replaces exactly these coordinates.
                existingCopyrightCommentsRegion = firstCopyrightComment.Region.Clone();
                existingCopyrightCommentsRegion.EndColumn = lastCopyrightComment.Region.EndColumn;
                existingCopyrightCommentsRegion.EndLine = lastCopyrightComment.Region.EndLine;
                existingCopyrightCommentsRegion.EndOffset = lastCopyrightComment.Region.EndOffset;
              }

              // Create and get comment region
              if (firstComment != null && lastComment != null)
              {
                // Test if the header region is not empty
                IRegion fileHeaderRegion = firstComment.Region.Clone();
                fileHeaderRegion.EndColumn = fileHeaderRegion.StartColumn;
                fileHeaderRegion.EndLine = fileHeaderRegion.StartLine;
                fileHeaderRegion.EndOffset = fileHeaderRegion.StartOffset;
                fileHeaderRegion.StartColumn = 1;
                fileHeaderRegion.StartLine = 1;
                fileHeaderRegion.StartOffset = 1;
                string headerText = FileUtilityService.GetProjectFileRegionContent(unit.ProjectFile, fileHeaderRegion);
                if (headerText != null)
                {
                  headerText = headerText.Trim();
                  if (headerText.Length > 0)
                  {
                    return string.Empty;
                  }
                }

                // Create multi-line comment region
                IRegion commentRegion = firstComment.Region.Clone();
                // Spans from the first comment's start to the end of the run's last comment;
                // GetCommentRegion checks its text for blankness.
                commentRegion.EndColumn = lastComment.Region.EndColumn;
                commentRegion.EndLine = lastComment.Region.EndLine;
                commentRegion.EndOffset = lastComment.Region.EndOffset;

                existingCommentsRegion = commentRegion;
                return FileUtilityService.GetProjectFileRegionContent(unit.ProjectFile, commentRegion);
              }
            }
          }
        }
      }

      // There were no comment or header region
      return string.Empty;
    }

    /// <summary>
    /// Turns each non-blank template line into a comment in the target language, swaps the marker
    /// on lines already commented in the other language, and keeps lines that are already correct.
    /// Null or empty input gives an empty string.
    /// </summary>
    private static string PrepareTemplateText(IProjectFile projectFile, string templateText)
    {
      if (templateText != null && templateText.Length > 0)
      {
        // Detect project language from the file extension
        ProjectLanguage projectLanguage = ProjectLanguage.CSharp;
        // Only a .vb extension, compared case-insensitively, selects Visual Basic; any other
        // extension, or a null path, keeps C#.
        if (projectFile.FullName != null && System.IO.Path.GetExtension(projectFile.FullName).ToLower(CultureInfo.InvariantCulture).Equals(".vb"))
        {
          projectLanguage = ProjectLanguage.VisualBasic;
        }

        // Environment.NewLine is listed first, so where it is CRLF a CRLF pair splits once instead
        // of leaving an empty entry between; a lone LF or CR still splits.
        string[] lines = templateText.Split(new string[] { Environment.NewLine, "\n", "\r" }, StringSplitOptions.None);
        if (lines != null)
        {
          for (int i = 0, length = lines.Length; i < length; i++)
          {
            string line = lines[i];
            if (line != null)
            {
              // A blank last line, such as the one after a trailing break, stays unprefixed so the
              // joined text still ends with that break; other blank lines are also kept without a
              // marker.
              if (i == length - 1 && line.Trim().Length == 0)
              {
                //// The last line is an empty one, then we are not adding it to comment
                continue;
              }

              // Test if current line is not a comment line
              if (line.Trim().Length > 0)
              {
                if (projectLanguage == ProjectLanguage.CSharp)
                {
                  // In case of CSharp we can't insert comments to the lines of multi-line comments
                  if (line.Trim().StartsWith("/*"))
                  {
                    return templateText;
                  }
                  else if (line.Trim().StartsWith("'''"))
                  {
                    // The triple quote is tested before the single quote, which it also matches:
                    // "''' x" becomes "/// x", while "' x" becomes "// x".
                    lines[i] = ReplaceComment(line, "'''", "///");
                  }
                  else if (line.Trim().StartsWith("'"))
                  {
                    lines[i] = ReplaceComment(line, "'", "//");
                  }
                  else if (!line.Trim().StartsWith("//"))
                  {
                    lines[i] = "// " + line;
                  }
                }
                else if (projectLanguage == ProjectLanguage.VisualBasic)
                {
                  // Same ordering for Visual Basic: '///' is tested before '//', so "/// x"
                  // becomes "''' x" and "// x" becomes "' x".
                  if (line.Trim().StartsWith("///"))
                  {
                    lines[i] = ReplaceComment(line, "///", "'''");
                  }
                  else if (line.Trim().StartsWith("//"))
                  {
                    lines[i] = ReplaceComment(line, "//", "'");
                  }
                  else if (line.Trim().StartsWith("/*"))
                  {
                    lines[i] = ReplaceComment(line, "/*", "'");
                  }
                  else if (!line.Trim().StartsWith("'"))
                  {
                    // Plain text gets a single-quote prefix followed by a space.
                    lines[i] = "' " + line;
                  }
                }
              }
            }
          }

          // Rejoined with Environment.NewLine, so mixed breaks in the template all become the
          // platform newline.
          return string.Join(Environment.NewLine, lines);
        }
      }

      return string.Empty;
    }

    /// <summary>
    /// Replaces only the first occurrence, after any indentation, which is kept.
    /// </summary>
    private static string ReplaceComment(string content, string oldCommentString, string newCommentString)
    {
      StringBuilder strBld = new StringBuilder(content);
      // The start index and count limit the replacement to the marker's own characters; callers
      // only pass lines whose trimmed text begins with the marker, so the index is never -1.
      strBld.Replace(oldCommentString, newCommentString, content.IndexOf(oldCommentString, StringComparison.Ordinal), oldCommentString.Length);
      return strBld.ToString();
    }
    #endregion

    /// <summary>
    /// Disposes the base command before dropping the template; nothing happens when disposing is
    /// false.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        base.Dispose(disposing);
        _commentContent = null;
      }
    }
  }
}
