/*
 * Builds a topics XML document as text in a shared StringBuilder and writes it to a file, and
 * separately merges several projects' topic files into one file. The calls must come in order:
 * BeginDocument starts the root, AddTopics appends topics, and SaveToFile closes the root, writes
 * the file and resets the state. The per-instance dictionary ensures that each reflection name is
 * written only once within a document. ExportProjects uses its own writer and does not touch the
 * shared builder.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using TalreLio.GhostDoc;
using TalreLio.CodeObjectModel.Reflection;

#endregion

namespace DocComments {

  #region Class TopicExporter

  internal class TopicExporter {

    private IDictionary<string, string> parentGuids = 
      new Dictionary<string, string>();

    public TopicExporter() {
    }

    #region Private Static Fields

    /// <summary>
    /// Static, so every TopicExporter instance appends to this same buffer.
    /// </summary>
    private static readonly StringBuilder xmlbuilder = new StringBuilder(1024);

    #endregion

    #region Methods

    internal void BeginDocument() {
      // Discards any text left over from an earlier document.
      xmlbuilder.Length = 0;
      xmlbuilder.Append(@"<?xml version=""1.0"" encoding=""utf-8""?>");
      xmlbuilder.Append(Environment.NewLine);
      xmlbuilder.Append("<topics>");
    }


    internal void SaveToFile(string path) {
      xmlbuilder.Append(Environment.NewLine);
      xmlbuilder.Append("</topics>");

      // The existing file is deleted first because FileMode.CreateNew throws when the file already
      // exists.
      if (File.Exists(path)) {
        File.Delete(path);
      }

      FileStream fs = File.Open(
        path, FileMode.CreateNew, FileAccess.Write, FileShare.Write);
      using (StreamWriter writer = new StreamWriter(fs)) {
        writer.Write(xmlbuilder.ToString());
        writer.Flush();
      }

      // Both are cleared, so the next BeginDocument starts with no text and no remembered names.
      xmlbuilder.Length = 0;
      parentGuids.Clear();
    }

    internal void AddTopics(
      IDictionary<object, StringBuilder> topics, CodeLanguage language) {
      DocumentationWriter documentationWriter = new DocumentationWriter();
      foreach (object key in topics.Keys) {
        string guid = TopicWriter.GetReflectionName(key, language);
        // Keys with a null or empty name are skipped. If two keys map to the same name, only the
        // first is written.
        if (guid != null) {
          if (guid.Length > 0 && !parentGuids.ContainsKey(guid)) {
            parentGuids[guid] = guid;
            xmlbuilder.Append(Environment.NewLine);
            xmlbuilder.Append("  ");
            documentationWriter.WriteMembers(topics, guid, key, xmlbuilder);
          }
        }
      }
    }

    internal static void ExportProjects(string path, ProjectListDictionary projects) {
      if (projects != null) {
        string mergePath = Path.Combine(path,
          RegistryValueNames.GetValueName(RegistryValueNames.ValueNameKeys.TopicMergeFile));
        XmlWriterSettings writerSettings = new XmlWriterSettings();
        writerSettings.Indent = true;
        writerSettings.NewLineOnAttributes = true;
        writerSettings.OmitXmlDeclaration = true;
        // Newlines inside text are written as character entities.
        writerSettings.NewLineHandling = NewLineHandling.Entitize;

        StringBuilder builder = new StringBuilder();
        XmlWriter writer = XmlWriter.Create(builder, writerSettings);

        int count = projects.Count;
        try {
          writer.WriteStartElement("topics");
          for (int i = 0; i < count; i++) {
            IProject p = projects[i];
            // Each project's topic file is the project name, an underscore, and then the merge
            // file name, in the same directory.
            string projPath = Path.Combine(path, p.Name + "_" + Path.GetFileName(mergePath));
            // A project named Core with a merge file named topics.xml is read from
            // Core_topics.xml. Projects without such a file add nothing.
            if (File.Exists(projPath)) {
              using (Stream stream = File.Open(
                projPath, FileMode.Open, FileAccess.Read, FileShare.Read)) {
                using (StreamReader sr = new StreamReader(stream)) {
                  XmlDocument doc = new XmlDocument();
                  // No resolver is set, so external references in the loaded file are not fetched.
                  doc.XmlResolver = null;
                  doc.LoadXml(sr.ReadToEnd());
                  XmlNodeList list = doc.SelectNodes("/topics/topic");
                  if (list != null) {
                    foreach (XmlNode node in list) {
                      // Each topic is copied verbatim, without re-escaping, followed by a newline.
                      writer.WriteRaw(node.OuterXml + Environment.NewLine);
                    }
                  }
                }
              }
            }
          }
          writer.WriteEndElement();
        } finally {
          if (writer != null) {
            // Closing the writer flushes its output into builder before builder is read below.
            writer.Close();
          }
        }

        using (Stream stream = File.Open(
          mergePath, FileMode.OpenOrCreate, FileAccess.Write, FileShare.Write)) {
          // OpenOrCreate keeps the old contents, so the stream is truncated; otherwise a shorter
          // merge would leave old bytes at the end.
          stream.SetLength(0);
          using (StreamWriter writer2 = new StreamWriter(stream)) {
            writer2.Write(builder.ToString());
            writer2.Flush();
          }
        }
      }
    }

    #endregion
  }

  #endregion
}
