/*
 * Helpers for a help-topic writer that work on Visual Studio code-model elements. They skip over
 * nested delimited sections such as generic argument lists, and find the solution project that
 * owns a code element. They also write XML "element"/"api" entries for members, grouping
 * same-keyed members under one overload entry, and test whether a function shares its name with
 * another member of its parent.
 */
namespace DocumentationMaintenance
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.Xml;
  using EnvDTE;
  using TalreLio.CodeObjectModel.Reflection;
  using TalreLio.Core.Services;
  using TalreLio.Core.Utils;
  using TalreLio.GhostDoc;

  internal static partial class HelpTopicWriter
  {
    /// <summary>
    /// Expects i at an opening delimiter c and returns the index just past its matching c2. Nested
    /// c sections are skipped by recursion, and commas between items are stepped over. s must
    /// contain the closing c2 at each nesting level, or indexing runs past the end and throws.
    /// </summary>
    private static int SkipDelimitedSection(char c, char c2, string s, int i, CodeLanguage language)
    {
      i++;
      while (s[i] != c2)
      {
        char next = s[i];
        while (char.IsWhiteSpace(next))
        {
          next = s[++i];
        }

        if (next == c)
        {
          // For Basic, runs the Of-keyword skip from the current index before recursing into the
          // nested section.
          if (language == CodeLanguage.Basic)
          {
            i = SkipOptionalOfKeyword(s, i);
          }

          i = SkipDelimitedSection(c, c2, s, i, language);
          next = s[i];
        }

        // An identifier is passed over by SkipToDelimiter, and a nested section may follow it
        // after whitespace.
        if (char.IsLetterOrDigit(next))
        {
          i = SkipToDelimiter(s, i, c, c2);
          next = s[i];
          while (char.IsWhiteSpace(next))
          {
            next = s[++i];
          }

          if (next == c)
          {
            if (language == CodeLanguage.Basic)
            {
              i = SkipOptionalOfKeyword(s, i);
            }

            i = SkipDelimitedSection(c, c2, s, i, language);
            next = s[i];
          }
        }

        if (next == ',')
        {
          i++;
          next = s[i];
        }
        else if (next != c2)
        {
          i++;
        }
      }

      return ++i;
    }

    /// <summary>
    /// Skips whitespace, then at most one 'O' and then at most one 'f', each checked on its own. It
    /// returns the index of the first character not consumed.
    /// </summary>
    private static int SkipOptionalOfKeyword(string s, int i)
    {
      char c = s[i];
      while (char.IsWhiteSpace(c))
      {
        c = s[++i];
      }

      if (s[i] == 'O')
      {
        ++i;
      }

      if (s[i] == 'f')
      {
        ++i;
      }

      return i;
    }

    internal static IProject ResolveProject(object codeElement, IProject fallback)
    {
      // A non-null fallback is returned as is; lookup happens only when none was supplied.
      if (fallback == null)
      {
        Project project = null;
        try
        {
          if (codeElement is CodeClass)
          {
            project = ((CodeClass)codeElement).ProjectItem.ContainingProject;
          }
          else if (codeElement is CodeInterface)
          {
            project = ((CodeInterface)codeElement).ProjectItem.ContainingProject;
          }
          else if (codeElement is CodeStruct)
          {
            project = ((CodeStruct)codeElement).ProjectItem.ContainingProject;
          }
          else if (codeElement is CodeEnum)
          {
            project = ((CodeEnum)codeElement).ProjectItem.ContainingProject;
          }
          else if (codeElement is CodeFunction)
          {
            project = ((CodeFunction)codeElement).ProjectItem.ContainingProject;
          }
          else if (codeElement is CodeVariable)
          {
            project = ((CodeVariable)codeElement).ProjectItem.ContainingProject;
          }
        }
        catch (Exception)
        {
        }

        if (project != null)
        {
          // The DTE project is mapped to the solution's project by matching its Name.
          IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
          if (projectService.CurrentOpenSolution != null)
          {
            return projectService.CurrentOpenSolution.GetProjectByProjectName(project.Name);
          }
        }
      }

      return fallback;
    }

    private static void WriteMemberElements(XmlWriter writer, Collection<CodeElement> codeElements, CodeLanguage language)
    {
      if (codeElements != null)
      {
        if (codeElements.Count > 0)
        {
          // Groups elements by key so that members sharing a key can be written as one overload
          // entry. Elements for which IsOrdinaryFunction is true all share the key "#ctor". For
          // example, two methods named Foo and one named Bar give an "Overload:Ns.Type.Foo"
          // element holding two child entries, plus one plain entry for Bar.
          Dictionary<string, Collection<CodeElement>> tempDict = new Dictionary<string, Collection<CodeElement>>();

          for (int i = 0; i < codeElements.Count; i++)
          {
            CodeElement codeElement = codeElements[i];

            if (codeElement != null)
            {
              string cKey = codeElement.Name;
              if (CodeDomHelper.IsOrdinaryFunction(codeElement))
              {
                cKey = "#ctor";
              }

              if (!tempDict.ContainsKey(cKey))
              {
                tempDict.Add(cKey, new Collection<CodeElement>());
                tempDict[cKey].Add(codeElement);
              }
              else
              {
                tempDict[cKey].Add(codeElement);
              }
            }
          }

          // Output order follows the dictionary's key enumeration, not necessarily the input
          // order.
          foreach (string key in tempDict.Keys)
          {
            Collection<CodeElement> col = tempDict[key];
            if (col.Count > 1)
            {
              writer.WriteStartElement("element");
              string name = GetParentFullName(col[0]);
              // When the parent's full name cannot be read, the group's element is still opened
              // and closed, but it is written empty.
              if (name != null)
              {
                writer.WriteElementString("api", "Overload:" + name + "." + key);
                for (int j = col.Count, i = 0; i < j; i++)
                {
                  CodeElement element = col[i];
                  writer.WriteStartElement("element");

                  string s = GetReflectionName(element, language, null);
                  // A member whose reflection name is null gets an "element" with no "api" child.
                  if (s != null)
                  {
                    writer.WriteElementString("api", s);
                  }

                  writer.WriteEndElement();
                }
              }

              writer.WriteEndElement();
            }
            else
            {
              writer.WriteStartElement("element");
              string s = GetReflectionName(col[0], language, null);
              if (s != null)
              {
                writer.WriteElementString("api", s);
              }

              writer.WriteEndElement();
            }
          }
        }
      }
    }

    private static string GetParentFullName(CodeElement current)
    {
      // Both properties are read by reflection, so any element type exposing Parent and FullName
      // works. A missing parent, or a FullName that is not a string, yields null.
      object parent = ReflectionUtility.GetProperty("Parent", current);
      if (parent != null)
      {
        return ReflectionUtility.GetProperty("FullName", parent) as string;
      }
      else
      {
        return null;
      }
    }

    private static bool HasSameNamedMember(object parent, CodeFunction codeFunction)
    {
      if (parent != null)
      {
        CodeElements members = ReflectionUtility.GetProperty("Members", parent) as CodeElements;
        if (members != null)
        {
          string functionName = codeFunction.Name;

          IEnumerator ienum = members.GetEnumerator();
          try
          {
            while (ienum.MoveNext())
            {
              CodeElement member = (CodeElement)ienum.Current;
              // Reference comparison excludes the function itself, so a lone method does not match
              // its own name.
              if ((object)member != (object)codeFunction)
              {
                // string.Equals here is ordinal and case-sensitive, so names that differ only in
                // case do not count as a match.
                if (string.Equals(member.Name, functionName))
                {
                  return true;
                }
              }
            }
          }
          finally
          {
            // The enumerator is disposed in finally because an early return exits the loop while
            // it is still open.
            IDisposable disposable = ienum as IDisposable;
            if (disposable != null)
            {
              disposable.Dispose();
            }
          }
        }
      }

      return false;
    }
  }
}
