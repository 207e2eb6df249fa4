using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using TalreLio.GhostDoc;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Writes the help build's topic file: one topic per documented element, each followed by the
    /// topics of its members.
    /// </summary>
    internal class TopicIndexWriter
    {
        private readonly IDictionary<string, string> writtenTopics = new Dictionary<string, string>();

        private readonly StringBuilder builder = new StringBuilder(1024);

        internal void BeginDocument()
        {
            builder.Length = 0;
            builder.Append(@"<?xml version=""1.0"" encoding=""utf-8""?>");
            builder.Append(Environment.NewLine);
            builder.Append("<topics>");
        }

        /// <summary>
        /// A topic whose reflection name is null, empty or already written since the last save is
        /// skipped.
        /// </summary>
        internal void AddTopics(IDictionary<object, StringBuilder> topics, CodeLanguage language, ApiTopicWriter.MemberSource memberSource)
        {
            MemberDocumentWriter memberWriter = new MemberDocumentWriter();
            foreach (object key in topics.Keys)
            {
                string topicName = HelpTopicWriter.GetReflectionName(key, language, memberSource);
                if (!string.IsNullOrEmpty(topicName) && !writtenTopics.ContainsKey(topicName))
                {
                    writtenTopics[topicName] = topicName;
                    builder.Append(Environment.NewLine);
                    builder.Append("  ");
                    memberWriter.WriteDocumentation(topics, topicName, key, builder, memberSource);
                }
            }
        }

        internal void SaveToFile(string path)
        {
            builder.Append(Environment.NewLine);
            builder.Append("</topics>");
            File.WriteAllText(path, builder.ToString());
            builder.Length = 0;
            writtenTopics.Clear();
        }
    }
}
