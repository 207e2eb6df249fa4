/*
 * Builds a reflection XML file in several passes over one file on disk. WriteAssemblyHeader
 * recreates the target file empty. Each WriteProjectMembers call appends plain members to the file
 * straight away and holds namespaces back in dictionaries. WriteReflectionDocument then prepends
 * the XML prolog, the assemblies list and the held INamespace entries, and appends the
 * CodeNamespace entries and the closing tags. The calls need that order, because the later ones
 * depend on fileName and on the state gathered earlier.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;
using System.Windows.Forms;
using TalreLio.CodeObjectModel.Reflection;
using EnvDTE;
using TalreLio.LorvoLor;
using TalreLio.GhostDoc;

namespace DocumentationMaintenance
{
  internal class ReflectionXmlWriter
  {
    /// <summary>
    /// Static, so both buffers are shared by every instance; each method resets Length to zero
    /// before or after use.
    /// </summary>
    private static readonly StringBuilder documentBuilder = new StringBuilder(1024);
    private static readonly StringBuilder writerBuilder = new StringBuilder(1024);

    /// <summary>
    /// Composite format string for one assembly entry: {0} takes a reference path, while the
    /// version, culture and file version are fixed.
    /// </summary>
    private static readonly string AssemblyTag = string.Concat(new string[]
    {
      "  <assembly name=\"{0}\">", "\r\n",
      "    <assemblydata version=\"1.0.0.0\" culture=\"\" key=\"\" hash=\"SHA1\" />", "\r\n",
      "    <attributes>", "\r\n",
      "      <attribute>", "\r\n",
      "        <type api=\"T:System.Reflection.AssemblyFileVersionAttribute\" ref=\"true\" />", "\r\n",
      "          <argument>", "\r\n",
      "            <type api=\"T:System.String\" ref=\"true\" />", "\r\n",
      "            <value>1.0.0.0</value>", "\r\n",
      "          </argument>", "\r\n",
      "      </attribute>", "\r\n",
      "    </attributes>", "\r\n",
      "  </assembly>"
    });

    private string fileName;
    /// <summary>
    /// Project names gathered by WriteProjectMembers; WriteReflectionDocument writes one assembly
    /// entry per distinct name and then clears the list.
    /// </summary>
    private readonly Collection<string> refSearchPaths = new Collection<string>();
    /// <summary>
    /// CodeNamespace keys grouped by reflection name, written by WriteNamespace after all other
    /// content.
    /// </summary>
    private readonly IDictionary<string, Collection<CodeNamespace>> namespaces =
      new Dictionary<string, Collection<CodeNamespace>>();
    /// <summary>
    /// INamespace keys by reflection name, kept only when the name is not already held in
    /// namespaces.
    /// </summary>
    private readonly IDictionary<string, INamespace> vnamespaces = new Dictionary<string, INamespace>();
    private readonly IDictionary<string, object> types =
      new Dictionary<string, object>();

    /// <summary>
    /// Passing an empty buffer with deleteFirst set leaves an empty file at the path.
    /// </summary>
    internal void WriteAssemblyHeader(string fileName)
    {
      this.fileName = fileName;
      writerBuilder.Length = 0;
      WriteFile(this.fileName, writerBuilder, true, false);
    }

    /// <summary>
    /// Each docs key that is neither kind of namespace is written and appended on its own, so
    /// writerBuilder holds only one member at a time.
    /// </summary>
    internal void WriteProjectMembers(
        IProject project,
        IDictionary<object, StringBuilder> docs,
        CodeLanguage language,
        IDoubleProgressMonitor progressMonitor,
        int workStep,
        ApiTopicWriter.MemberSource comparer)
    {
      if (project != null)
      {
        refSearchPaths.Add(project.Name);
      }

      Hashtable typesInFilesHt = new Hashtable();
      ProjectDocWriter writer = new ProjectDocWriter();

      foreach (object s in docs.Keys)
      {
        if (s is CodeNamespace)
        {
          string ns = HelpTopicWriter.GetReflectionName(s, CodeLanguage.CSharp, null);

          // Only the first CodeNamespace seen for a name is stored: each branch below creates the
          // collection and adds s, while a later key with the same name skips to continue.
          if (!namespaces.ContainsKey(ns))
          {
            if (vnamespaces.ContainsKey(ns))
            {
              namespaces.Add(ns, new Collection<CodeNamespace>());
              namespaces[ns].Add((CodeNamespace)s);
              continue;
            }
            else if (types.ContainsKey(ns))
            {
              namespaces.Add(ns, new Collection<CodeNamespace>());
              namespaces[ns].Add((CodeNamespace)s);
              continue;
            }
            else if (!namespaces.ContainsKey(ns))
            {
              namespaces.Add(ns, new Collection<CodeNamespace>());
            }
            namespaces[ns].Add((CodeNamespace)s);
          }
          continue;
        }
        else if (s is INamespace)
        {
          string ns = ((INamespace)s).ReflectionName;

          // A name already held as a CodeNamespace or an earlier INamespace wins; for example,
          // name A seen first as CodeNamespace and then as INamespace stays only in namespaces.
          if (!namespaces.ContainsKey(ns))
          {
            if (vnamespaces.ContainsKey(ns))
            {
              continue;
            }
            else if (types.ContainsKey(ns))
            {
              continue;
            }
            else
            {
              vnamespaces.Add(ns, (INamespace)s);
            }
          }
          continue;
        }

        StringBuilder buffer = writerBuilder.Append("\r\n");
        writer.WriteMember(
          typesInFilesHt,
          docs,
          s,
          project,
          writerBuilder,
          language,
          comparer);

        WriteFile(fileName, writerBuilder, false, false);

        writerBuilder.Length = 0;

        // DoEvents lets the Windows Forms message loop run between members so the UI stays
        // responsive; workStep rises by one per member.
        if (progressMonitor != null)
        {
          progressMonitor.Worked(workStep++);
          Application.DoEvents();
        }
      }
    }

    internal void WriteReflectionDocument(string referenceFilesPath, IDictionary<object, StringBuilder> docs, ApiTopicWriter.MemberSource comparer)
    {
      documentBuilder.Length = 0;
      StringBuilder buffer =
        documentBuilder.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
      buffer = documentBuilder.Append("\r\n");
      buffer =
        documentBuilder.Append("<reflection xmlns:msxsl=\"urn:schemas-microsoft-com:xslt\" xmlns:ddue=\"urn:ddue-extensions\">");
      buffer = documentBuilder.Append("\r\n");

      buffer = documentBuilder.Append(" <assemblies>");
      buffer = documentBuilder.Append("\r\n");

      // Tracks paths already written, so a project name added twice yields a single assembly
      // entry.
      Dictionary<string, string> refPathMap =
        new Dictionary<string, string>(refSearchPaths.Count);

      foreach (string refPath in refSearchPaths)
      {
        if (!refPathMap.ContainsKey(refPath))
        {
          buffer =
            documentBuilder.Append(
            string.Format(
              System.Threading.Thread.CurrentThread.CurrentCulture,
              AssemblyTag,
              refPath));
          buffer = documentBuilder.Append("\r\n");
          refPathMap.Add(refPath, refPath);
        }
      }
      refPathMap.Clear();
      refPathMap = null;

      buffer = documentBuilder.Append(" </assemblies>");
      buffer = documentBuilder.Append("\r\n");

      buffer = documentBuilder.Append("<apis>");

      ProjectDocWriter writer = new ProjectDocWriter();

      foreach (KeyValuePair<string, INamespace> pair in vnamespaces)
      {
        buffer = documentBuilder.Append("\r\n");
        writer.WriteMember(null, docs, pair.Value, null, documentBuilder, CodeLanguage.Unknown, comparer);
      }

      // Prepending puts the prolog, assemblies and INamespace entries ahead of the members already
      // in the file; if the file is missing, it is created with this text instead.
      WriteFile(fileName, documentBuilder, false, true);

      documentBuilder.Length = 0;

      // Appended after the existing members and followed by the closing apis and reflection tags.
      foreach (KeyValuePair<string, Collection<CodeNamespace>> pair in namespaces)
      {
        buffer = documentBuilder.Append("\r\n");
        writer.WriteNamespace(docs, pair.Key, pair.Value, null, documentBuilder, CodeLanguage.CSharp);
      }

      buffer = documentBuilder.Append("\r\n");
      buffer = documentBuilder.Append("</apis>");
      buffer = documentBuilder.Append("\r\n");

      buffer = documentBuilder.Append("</reflection>");

      WriteFile(fileName, documentBuilder, false, false);

      // Resets the shared buffers and the path list so a later document starts from empty buffers.
      writerBuilder.Length = 0;
      documentBuilder.Length = 0;
      refSearchPaths.Clear();
    }

    /// <summary>
    /// deleteFirst removes any existing file; a file that still exists then gets the buffer
    /// prepended or appended, and a missing one is created with CreateNew.
    /// </summary>
    private static void WriteFile(string fileName, StringBuilder buffer, bool deleteFirst, bool prepend)
    {
      if (deleteFirst)
      {
        if (File.Exists(fileName))
        {
          File.Delete(fileName);
        }
      }

      FileMode mode = FileMode.CreateNew;
      if (File.Exists(fileName))
      {
        if (prepend)
        {
          PrependToFile(fileName, buffer);
          return;
        }
        mode = FileMode.Append;
      }

      using (FileStream fileStream = new FileStream(
             fileName, mode, FileAccess.Write, FileShare.Write))
      {
        using (StreamWriter writer = new StreamWriter(fileStream))
        {
          writer.Write(buffer.ToString());
          writer.Flush();
        }
      }
    }

    /// <summary>
    /// Writes the buffer to a temporary file, copies the old content after it line by line, then
    /// copies the temporary file over the original. WriteLine ends each copied line with the
    /// writer's newline, so the result gains a trailing line break.
    /// </summary>
    private static void PrependToFile(string fileName, StringBuilder buffer)
    {
      string tempPath = Path.GetTempFileName();
      using (StreamWriter writer = new StreamWriter(tempPath))
      {
        using (StreamReader reader = new StreamReader(fileName))
        {
          writer.Write(buffer.ToString());
          while (!reader.EndOfStream)
          {
            writer.WriteLine(reader.ReadLine());
          }
        }
      }

      File.Copy(tempPath, fileName, true);
    }
  }
}
