/*
 * Provides stateless helpers that inspect a source line as a plain string and edit a project file
 * through IProjectFileInfo.ReplaceCodeBlock. The string checks take 1-based column indexes, except
 * IsEndOfLine, which is 0-based. The editing methods reshape the IRegionInfo they are given in
 * place before replacing it, so a caller that still needs the original region must pass a copy.
 * GetLineBeforeText and GetLineAfterText move their region up or down one line on each call, and
 * RemoveText uses this to walk forward over blank lines. TryParseAtRegion asks the parser service
 * for the declaration that starts on a given line.
 */
using System;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeObjectModel;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace App.Support
{
  internal static class ElementDeclarationHelper
  {
    #region Public static properties

    /// <summary>
    /// Two-space indent string, built once when the type is initialized.
    /// </summary>
    public static readonly string Space = new String(' ', 2);

    #endregion

    #region Public static methods

    /// <summary>
    /// Index is 0-based here: any index at or past the end counts as end of line, as does a '\r' or
    /// '\n' at that position; e.g. for "ab\r", index 2 gives true and index 1 gives false.
    /// </summary>
    public static bool IsEndOfLine(string text, int index)
    {
      if (index >= text.Length)
        return true;

      if (index >= text.Length) return false;

      if (text[index] == '\r' || text[index] == '\n')
        return true;

      return false;
    }

    /// <summary>
    /// Rewrites the region to run from column 1 of the previous line to column 1 of its own start
    /// line, then reads that text; any exception yields an empty string. The region stays changed,
    /// so each repeated call moves one more line up.
    /// </summary>
    public static string GetLineBeforeText(IProjectFileInfo projectFile, IRegionInfo region)
    {
      try
      {
        region.StartColumn = 1;
        region.StartLine -= 1;
        region.EndLine = region.StartLine + 1;
        region.EndColumn = 1;

        return projectFile.GetLineText(region);
      }
      catch (Exception)
      {
      }

      return String.Empty;
    }

    /// <summary>
    /// Does the same as GetLineBeforeText one line down; RemoveText relies on this in-place advance
    /// to read successive lines through a single cloned region.
    /// </summary>
    public static string GetLineAfterText(IProjectFileInfo projectFile, IRegionInfo region)
    {
      try
      {
        region.StartColumn = 1;
        region.StartLine += 1;
        region.EndLine = region.StartLine + 1;
        region.EndColumn = 1;

        return projectFile.GetLineText(region);
      }
      catch (Exception)
      {
      }

      return String.Empty;
    }

    /// <summary>
    /// Columns are 1-based.
    /// </summary>
    public static bool IsLineStart(int column)
    {
      return column == 1;
    }

    /// <summary>
    /// The tested text starts at the character in 1-based position index, so index must be at least
    /// 1. A word matches only when it is strictly shorter than that text, so a word that ends
    /// exactly at the end of the string is not found. Each element must be a string, or the foreach
    /// cast throws.
    /// </summary>
    public static bool IsFollowedBy(string text, int index, params object[] nextWord)
    {
      if (nextWord == null) 
        return false;

      string prevText = text.Substring(index - 1);

      foreach (string s in nextWord)
      {
        if (prevText.Length <= s.Length) 
          continue;

        if (prevText.StartsWith(s)) 
          return true;
      }

      return false;
    }

    /// <summary>
    /// Looks forward from the 1-based index. It returns true when the remaining text is longer than
    /// one character and contains '\r', and the text after that '\r' is also longer than one
    /// character and contains another '\r'; e.g. "x\r\n\r\n" from index 1 gives true.
    /// </summary>
    public static bool IsPreviousEmptyLines(string text, int index)
    {
      if (text == null) return false;
      string first = text.Substring(index - 1);

      if (first != null)
      {
        if (first.Length > 1)
        {
          int idx = first.IndexOf('\r');
          if (idx >= 0) //  find next '\r'
          {
            first = first.Substring(idx + 1);

            if (first != null)
            {
              if (first.Length > 1)
              {
                idx = first.IndexOf('\r');
                if (idx >= 0) //  find for empty string
                  return true;
              }
            }
          }

        }
      }

      return false;
    }

    /// <summary>
    /// Checks the first index - 1 characters, i.e. the text before the 1-based position. As in
    /// IsFollowedBy, that text must be strictly longer than the word.
    /// </summary>
    public static bool IsPrecededBy(string text, int index, params object[] prevWord)
    {
      if (prevWord == null) return false;

      string matchText = text.Substring(0, index - 1);

      foreach (string s in prevWord)
      {
        if (matchText.Length > s.Length)
        {
          if (matchText.EndsWith(s))
            return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Collapses the region to an empty span at StartColumn, so ReplaceCodeBlock inserts a line
    /// break plus spaceText there and pushes what follows onto a new line.
    /// </summary>
    public static void LeftShiftPreviousText(IProjectFileInfo projectFile, IRegionInfo region, string spaceText)
    {
      region.EndColumn = region.StartColumn;

      projectFile.ReplaceCodeBlock(region,
        Environment.NewLine + spaceText, true);
    }

    /// <summary>
    /// Does the same as LeftShiftPreviousText, but inserts at EndColumn, after the region's text.
    /// </summary>
    public static void RightShiftNextText(IProjectFileInfo projectFile, IRegionInfo region, string spaceText)
    {
      region.StartColumn = region.EndColumn;

      projectFile.ReplaceCodeBlock(region,
        Environment.NewLine + spaceText, true);
    }

    /// <summary>
    /// A zero-width span at StartColumn turns the replacement into an insertion.
    /// </summary>
    public static void AddSpaceBefore(IProjectFileInfo projectFile, IRegionInfo region)
    {
      region.EndColumn = region.StartColumn;
      projectFile.ReplaceCodeBlock(region, " ");
    }

    public static void AddSpaceAfter(IProjectFileInfo projectFile, IRegionInfo region)
    {
      region.StartColumn = region.EndColumn;
      projectFile.ReplaceCodeBlock(region, " ");
    }

    /// <summary>
    /// Widens the region leftward over whitespace. Example: for "a   b" with b at column 5, the
    /// span starts as 4–5; the loop then adds columns 3 and 2 and stops at 'a', so columns 2 to 5
    /// (the three spaces) are replaced with nothing.
    /// </summary>
    public static void RemoveSpaceBefore(IProjectFileInfo projectFile, string lineText, IRegionInfo region)
    {
      region.EndColumn = region.StartColumn;
      // The column just left of the region is always included, whether or not it is whitespace;
      // lineText[StartColumn - 2] is the 1-based column before the current start.
      region.StartColumn = region.StartColumn - 1;

      while (region.StartColumn - 2 >= 0 && Char.IsWhiteSpace(lineText[region.StartColumn - 2]))
      {
        region.StartColumn -= 1;
      }

      projectFile.ReplaceCodeBlock(region, String.Empty);
    }

    /// <summary>
    /// Example: for "a   b" with the region ending at column 2, the span starts as 2–3; the loop
    /// adds columns 3 and 4 and stops at 'b' in column 5, so the span 2–5 is removed.
    /// </summary>
    public static void RemoveSpaceAfter(IProjectFileInfo projectFile, string lineText, IRegionInfo region)
    {
      region.StartColumn = region.EndColumn;
      region.EndColumn = region.EndColumn + 1;

      while (region.EndColumn - 1 < lineText.Length && Char.IsWhiteSpace(lineText[region.EndColumn - 1]))
      {
        region.EndColumn = region.EndColumn + 1;
      }

      projectFile.ReplaceCodeBlock(region, String.Empty);
    }

    /// <summary>
    /// If lineText contains a line break, the whole line is removed: the region becomes column 1 of
    /// StartLine through column 1 of the next line. Otherwise only lineText.Length columns from
    /// StartColumn are removed, and the method returns early.
    /// </summary>
    public static void RemoveText(IProjectFileInfo projectFile, string lineText, IRegionInfo region)
    {
      if (lineText.Length > 0 && (lineText.Contains("\r") || lineText.Contains("\n")))
      {
        region.StartColumn = 1;
        region.EndLine = region.StartLine + 1;
        region.EndColumn = 1;
      }
      else
      {
        region.EndColumn = region.StartColumn + lineText.Length;
        projectFile.ReplaceCodeBlock(region, String.Empty);
        return;
      }

      // The clone acts as a read-ahead cursor: each GetLineAfterText call moves it one line
      // further, while region itself only grows its EndLine.
      var temp = (IRegionInfo) region.Clone();
      var afterLineText = GetLineAfterText(projectFile, temp);
      // Each following line that is whitespace only and still carries a line break is added to the
      // removal, so blank lines after the removed line go with it.
      while (afterLineText != null && afterLineText.Length > 0 && afterLineText.Trim().Length == 0 && (afterLineText.Contains("\r") || afterLineText.Contains("\n")))
      {
        region.EndLine += 1;
        afterLineText = GetLineAfterText(projectFile, temp);
        if (afterLineText == null || afterLineText.Length == 0)
        {
          // restore previous region.EndLine as we take one line from next code
          region.EndLine -= 1;
          break;
        }
      }

      if (afterLineText.Length > 0)
      {
        if (!lineText.Contains("\r"))
        {
          if (!lineText.Contains("\n"))
          {
            region.EndColumn = region.StartColumn + afterLineText.Length;
          }
        }
      }

      projectFile.ReplaceCodeBlock(region, String.Empty);
    }

    /// <summary>
    /// Removes the given region exactly as passed, without reshaping it.
    /// </summary>
    public static void RemoveRegionOnly(IProjectFileInfo projectFile, IRegionInfo region)
    {
      projectFile.ReplaceCodeBlock(region, String.Empty);
    }

    public static void ReplaceRegion(IProjectFileInfo projectFile, IRegionInfo region, string newCodeText)
    {
      projectFile.ReplaceCodeBlock(region, newCodeText);
    }

    /// <summary>
    /// Returns true when the line holds any non-whitespace text that does not begin with "//". For
    /// example, "  int x;" gives true, while "  // note" and an all-whitespace line give false; a
    /// lone '/' as the last character counts as text.
    /// </summary>
    public static bool IsThereLineBeforeCursor(string lineText)
    {
      int len = lineText.Length;

      for (int idx = 0; idx < len; idx++)
      {
        char ch = lineText[idx];

        if (!Char.IsWhiteSpace(ch))
        {
          if (ch == '/' && idx < (len - 1))
          {
            if (lineText[idx + 1] == '/')
            {
              //! if '//'
              return false;
            }
          }
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// i and idx advance together, so i ends as the count of leading whitespace characters. For
    /// example, "\t  x" returns "\t  ", and an all-whitespace line is returned whole.
    /// </summary>
    public static string BeforeLineText(string lineText)
    {
      int i = 0;
      int len = lineText.Length;

      for (int idx = 0; idx < len; i++, idx++)
      {
        char ch = lineText[idx];

        if (!Char.IsWhiteSpace(ch))
          break;
      }

      if (i > 0)
        return lineText.Substring(0, i);

      return String.Empty;
    }

    /// <summary>
    /// Computes the same count as BeforeLineText: 3 for "\t  x", and 0 for an empty string.
    /// </summary>
    public static int BeforeLineTextLength(string lineText)
    {
      int i = 0;
      int len = lineText.Length;

      for (int idx = 0; idx < len; i++, idx++)
      {
        char ch = lineText[idx];

        if (!Char.IsWhiteSpace(ch))
          break;
      }

      return i;
    }

    /// <summary>
    /// Reshapes the region to column 1 of StartLine through column 1 of the next line, then
    /// replaces that span with an empty string.
    /// </summary>
    public static void AddLineAfterRegion(IProjectFileInfo projectFile, IRegionInfo region)
    {
      region.StartColumn = 1;
      region.EndColumn = 1;
      region.EndLine = region.StartLine + 1;
      projectFile.ReplaceCodeBlock(region, String.Empty);
    }

    /// <summary>
    /// Queries the parser at the first non-whitespace column of the region's start line (indent
    /// length + 1). In order, it accepts a member whose modifiers start on that line, any namespace
    /// declaration, or a type whose declaration in this file (looked up by projectFile.FullName)
    /// has modifiers starting on that line. Anything else returns false, with obj left null.
    /// </summary>
    public static bool TryParseAtRegion(IProjectFileInfo projectFile, IRegionInfo region, string lineText, out object obj)
    {
      obj = null;

      var parserFile = TalreLio.CodeItRight.Sdk.CodeElementFactory.GetProjectFile(projectFile);
      var parserSvc =
        (IParserService)ServiceManager.Services.GetService(typeof(IParserService));

      var statements = new StatementCollection();
      int startColumn = ElementDeclarationHelper.BeforeLineTextLength(lineText);
      object o = parserSvc.GetObjectFromCursorPosition(parserFile,
        region.StartLine, startColumn + 1);

      if (o != null)
      {
        // A member whose modifiers start on another line falls through to the namespace and type
        // checks.
        var member = o as IMember;
        if (member != null)
        {
          if (member.ModifiersRegion != null)
          {
            if (member.ModifiersRegion.StartLine == region.StartLine)
            {
              obj = member;
              return true;
            }
          }
        }

        var ns = o as INamespaceDeclaration;
        if (ns != null)
        {
          // found namespace declaration
          obj = ns;
          return true;
        }

        var type = o as IType;
        if (type != null)
        {
          if (type.TypeDeclarations != null)
          {
            if (type.TypeDeclarations.Count > 0)
            {
              if (type.TypeDeclarations.Contains(projectFile.FullName))
              {
                var typeDecalaration = type.TypeDeclarations[projectFile.FullName];
                if (typeDecalaration.ModifiersRegion != null)
                {
                  if (typeDecalaration.ModifiersRegion.StartLine == region.StartLine)
                  {
                    // found type declaration
                    obj = type;
                    return true;
                  }
                }
              }
            }
          }
        }
      }

      return false;
    }

    public static bool IsEmptyOrWhitespace(string text)
    {
      return String.IsNullOrWhiteSpace(text);
    }

    public static bool HasContent(string text)
    {
      return !String.IsNullOrWhiteSpace(text);
    }

    /// <summary>
    /// Counts the trailing whitespace characters; "ab  " gives 2.
    /// </summary>
    public static int GetTrailingWhitestace(string text)
    {
      return text.Length - text.TrimEnd().Length;
    }

    /// <summary>
    /// Returns the 0-based index of the last non-whitespace character: "ab  " gives 1, and an empty
    /// or all-whitespace string gives -1.
    /// </summary>
    public static int GetLastNonSpaceIndex(string text)
    {
      return text.TrimEnd().Length - 1;
    }

    #endregion
  }
}
