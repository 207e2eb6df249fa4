/*
 * Builds a reflection XML document on disk in three stages that must run in order.
 * WriteAssemblyDocument sets the output path and recreates the file empty. CollectProject, called
 * once per project, appends type-level topics straight to the file while holding back project
 * names and namespace entries. WriteReflectionXml then prepends the XML header, the assembly list
 * and the reflection-namespace topics ahead of those topics, and appends the code-namespace topics
 * and closing tags. The two static builders are shared by every instance, so two writers running
 * at once would clear and fill the same buffers.
 */
namespace DocComments
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.IO;
    using System.Text;
    using EnvDTE;
    using TalreLio.CodeObjectModel.Reflection;
    using TalreLio.GhostDoc;

    internal class ReflectionXmlWriter
    {
        /// <summary>
        /// Buffer for the document header and the namespace sections; it is emptied after each
        /// write so content is never written twice.
        /// </summary>
        private static readonly StringBuilder documentBuilder;
        /// <summary>
        /// Buffer for one type-level topic at a time.
        /// </summary>
        private static readonly StringBuilder topicBuilder;
        /// <summary>
        /// Format string with a single {0} slot for the assembly name; version and attribute values
        /// are fixed.
        /// </summary>
        private static readonly string assemblyTemplate;
        private string outputPath;
        private Collection<string> assemblyNames = new Collection<string>();
        /// <summary>
        /// Several CodeNamespace objects can share one reflection name, so they are grouped in a
        /// list under that name.
        /// </summary>
        private IDictionary<string, Collection<CodeNamespace>> codeNamespaces = new Dictionary<string, Collection<CodeNamespace>>();
        /// <summary>
        /// Keeps only the first INamespace seen for each reflection name; later ones with the same
        /// name are ignored.
        /// </summary>
        private IDictionary<string, INamespace> reflectionNamespaces = new Dictionary<string, INamespace>();

        static ReflectionXmlWriter()
        {
            documentBuilder = new StringBuilder(1024);
            topicBuilder = new StringBuilder(1024);
            string[] codeLines = new string[] { "  <assembly name=\"{0}\">", Environment.NewLine, "    <assemblydata version=\"1.0.0.0\" culture=\"\" key=\"\" hash=\"SHA1\" />", Environment.NewLine, "    <attributes>", Environment.NewLine, "      <attribute>", Environment.NewLine, "        <type api=\"T:System.Reflection.AssemblyFileVersionAttribute\" ref=\"true\" />", Environment.NewLine, "          <argument>", Environment.NewLine, "            <type api=\"T:System.String\" ref=\"true\" />", Environment.NewLine, "            <value>1.0.0.0</value>", Environment.NewLine, "          </argument>", Environment.NewLine, "      </attribute>", Environment.NewLine, "    </attributes>", Environment.NewLine, "  </assembly>" };
            assemblyTemplate = string.Concat(codeLines);
        }

        internal void WriteAssemblyDocument(string path)
        {
            this.outputPath = path;
            // Passing an empty buffer with overwrite set deletes any existing file and creates an
            // empty one, so later appends start from nothing.
            topicBuilder.Length = 0;
            WriteToFile(this.outputPath, topicBuilder, true, false);
        }

        internal void CollectProject(IProject project, IDictionary<object, StringBuilder> comments, CodeLanguage language)
        {
            if (project != null)
            {
                this.assemblyNames.Add(project.Name);
            }
            // One table is passed to every WriteTopic call in this loop.
            var processed = new Hashtable();
            var topicWriter = new ProjectTopicWriter();
            foreach (object item in comments.Keys)
            {
                string codeNamespaceName;
                string reflectionName;
                if (item is CodeNamespace)
                {
                    // The key is always computed as C#, whatever language was passed in.
                    codeNamespaceName = TopicWriter.GetReflectionName(item, CodeLanguage.CSharp);
                    if (this.codeNamespaces.ContainsKey(codeNamespaceName))
                    {
                        this.codeNamespaces[codeNamespaceName].Add((CodeNamespace) item);
                    }
                    else
                    {
                        this.codeNamespaces.Add(codeNamespaceName, new Collection<CodeNamespace>());
                        this.codeNamespaces[codeNamespaceName].Add((CodeNamespace) item);
                    }
                }
                else if (item is INamespace)
                {
                    reflectionName = ((INamespace) item).ReflectionName;
                    if (!this.reflectionNamespaces.ContainsKey(reflectionName))
                    {
                        this.reflectionNamespaces.Add(reflectionName, (INamespace) item);
                    }
                }
                else
                {
                    // Each remaining item is written and appended to the file at once, and the
                    // buffer is cleared afterwards so the next append does not repeat it.
                    topicBuilder.Append(Environment.NewLine);
                    topicWriter.WriteTopic(processed, comments, item, project, topicBuilder, language);
                    WriteToFile(this.outputPath, topicBuilder, false, false);
                    topicBuilder.Length = 0;
                }
            }
        }

        internal void WriteReflectionXml(string name, IDictionary<object, StringBuilder> comments)
        {
            documentBuilder.Length = 0;
            documentBuilder.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            documentBuilder.Append(Environment.NewLine);
            documentBuilder.Append("<reflection xmlns:msxsl=\"urn:schemas-microsoft-com:xslt\" xmlns:ddue=\"urn:ddue-extensions\">");
            documentBuilder.Append(Environment.NewLine);
            documentBuilder.Append(" <assemblies>");
            documentBuilder.Append(Environment.NewLine);
            // Skips repeated project names; for example, names A, B, A give two assembly elements.
            var written = new Dictionary<string, string>(this.assemblyNames.Count);
            foreach (string assemblyName in this.assemblyNames)
            {
                if (!written.ContainsKey(assemblyName))
                {
                    documentBuilder.Append(string.Format(CultureInfo.InvariantCulture, assemblyTemplate, assemblyName));
                    documentBuilder.Append(Environment.NewLine);
                    written.Add(assemblyName, assemblyName);
                }
            }
            written.Clear();
            written = null;
            documentBuilder.Append(" </assemblies>");
            documentBuilder.Append(Environment.NewLine);
            documentBuilder.Append("<apis>");
            var topicWriter = new ProjectTopicWriter();
            // The reflection namespaces are written into the header block, so they end up ahead of
            // the type topics already in the file.
            foreach (KeyValuePair<string, INamespace> pair in this.reflectionNamespaces)
            {
                documentBuilder.Append(Environment.NewLine);
                topicWriter.WriteTopic(null, comments, pair.Value, null, documentBuilder, CodeLanguage.Unknown);
            }
            // The file already holds the type topics from CollectProject, so the header block is
            // prepended rather than appended.
            WriteToFile(this.outputPath, documentBuilder, false, true);
            documentBuilder.Length = 0;
            // The code-namespace topics and the closing tags are appended after the type topics.
            foreach (KeyValuePair<string, Collection<CodeNamespace>> pair in this.codeNamespaces)
            {
                documentBuilder.Append(Environment.NewLine);
                topicWriter.WriteTopic(comments, pair.Key, pair.Value, null, documentBuilder, CodeLanguage.CSharp);
            }
            documentBuilder.Append(Environment.NewLine);
            documentBuilder.Append("</apis>");
            documentBuilder.Append(Environment.NewLine);
            documentBuilder.Append("</reflection>");
            WriteToFile(this.outputPath, documentBuilder, false, false);
            topicBuilder.Length = 0;
            documentBuilder.Length = 0;
            // Only the assembly names are reset; both namespace dictionaries keep their entries.
            this.assemblyNames.Clear();
        }

        private static void WriteToFile(string path, StringBuilder content, bool overwrite, bool prepend)
        {
            if (overwrite)
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
            // When the file is missing, CreateNew is used, even if prepend was requested.
            FileMode mode = FileMode.CreateNew;
            if (File.Exists(path))
            {
                if (prepend)
                {
                    PrependToFile(path, content);
                    return;
                }
                // An existing file that is not being prepended to is extended at its end.
                mode = FileMode.Append;
            }
            using (FileStream stream = new FileStream(path, mode, FileAccess.Write, FileShare.Write))
            {
                using (StreamWriter writer = new StreamWriter(stream))
                {
                    writer.Write(content.ToString());
                    writer.Flush();
                }
            }
        }

        private static void PrependToFile(string path, StringBuilder content)
        {
            // Builds the new contents in a temporary file, with the new content first and the old
            // file after it, then copies the result over the original.
            string tempPath = Path.GetTempFileName();
            using (StreamWriter writer = new StreamWriter(tempPath))
            {
                using (StreamReader reader = new StreamReader(path))
                {
                    writer.Write(content.ToString());
                    while (!reader.EndOfStream)
                    {
                        // WriteLine turns each line break into Environment.NewLine and adds a
                        // final newline even when the old file had none.
                        writer.WriteLine(reader.ReadLine());
                    }
                }
            }
            // The third argument allows the copy to replace the existing output file.
            File.Copy(tempPath, path, true);
        }
    }
}
