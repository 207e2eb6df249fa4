/*
 * Turns the text of a JavaScript project file into a script model and stores it on that file, then
 * optionally fills the file's tag list. The interface entry point reads the item's content and
 * hands it to Parse with all languages. Parse normalizes the text and tokenizes it into a node
 * tree and parse units. It binds each top-level node into a new ProjectScript, copies the
 * collected comments and logs parse errors. It then swaps that script in for the file's previous
 * one. ApplyLanguageTags re-reads the file from disk and keeps a filtered subset of the tags a
 * ServerBlockParser yields. Results reach callers through the project file, not the return value.
 */
namespace Parsing
{
    using System;
    using System.IO;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Windows.Forms;

    using EnvDTE;
    using EnvDTE80;

    using TalreLio.Core.Services;
    using TalreLio.Core.ExceptionHandling;
    using TalreLio.GhostDoc.Core;

    using TalreLio.CodeObjectModel.Reflection;

    #region JavaScriptFileParser

    internal sealed class JavaScriptFileParser
        :
        IParser
    {
        #region JavaScriptFileParser()
        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="JavaScriptFileParser"/> class.
        /// </summary>
        public JavaScriptFileParser() : base()
        {
        }
        #endregion
        #region IParser.Parse(projectFile)

        ICompilationUnit IParser.Parse(IProjectFile projectFile)
        {
            string projectFileContent;
            // The content comes back through the out parameter and goes unchanged to the
            // three-argument Parse.
            FileUtilityService.GetProjectItemContent(projectFile, out projectFileContent);

            return Parse(projectFile, projectFileContent);
        }

        #endregion
        #region Parse(projectFile, fileContent)

        public ICompilationUnit Parse(IProjectFile projectFile, string fileContent)
        {
            // Passing Languages.All means tag collection runs whenever that value includes the
            // JavaScript flag tested in ApplyLanguageTags.
            return Parse(projectFile, fileContent,
                Languages.All);
        }

        #endregion
        #region Parse(projectFile, fileContent, languages)

        public ICompilationUnit Parse(IProjectFile projectFile, string fileContent, Languages languages)
        {
            // Normalization works by reference, so the emptiness check below sees the normalized
            // text, not the raw input.
            ContentNormalizer.Normalize(projectFile, ref fileContent);

            // On null or empty content no script is built and any existing projectFile.Script is
            // left as it was, but tags are still refreshed.
            if (String.IsNullOrEmpty(fileContent))
            {
                ApplyLanguageTags(projectFile, languages);

                return null;
            }

            ExpressionParser3 tokenizer = new ExpressionParser3(
                    SourceReaderFactory.Create(fileContent),
                    true);

            List<ParseUnit> parseUnits = new List<ParseUnit>();

            Scope scope = new Scope();
            NodeBuilder<INode, Binding> nodeTree = tokenizer.ParseDocument(ref parseUnits, ref scope);
            // On Windows, where Environment.NewLine is "\r\n", that pair is matched before the
            // single characters, so "a\r\nb\nc" gives ["a","b","c"]. StringSplitOptions.None keeps
            // empty lines, so array indices stay aligned with source line numbers.
            string[] scriptLines = fileContent.Split(new string[] { Environment.NewLine, "\r", "\n" }, StringSplitOptions.None);

            BuildContext sourceReader = new BuildContext(parseUnits, scriptLines, true);

            // build script model
            IScript mainScript = new ProjectScript(projectFile);

            foreach (INode node in nodeTree.GetNodes())
            {
                // Each top-level node gets a fresh binder with no enclosing function or statement,
                // but all of them bind into the same mainScript.
                ScriptNodeBinder scriptBlock = new ScriptNodeBinder(mainScript, (IScriptFunction)null, (IScriptStatement)null);
                scriptBlock.Bind<INode>(node, sourceReader);
            }

            // A null comment list means no comments were gathered, and the script's comment
            // collection is then never touched.
            if (sourceReader.GetComments() != null)
            {
                int commentCount = sourceReader.GetComments().Count;

                CommentCollection comments = new CommentCollection(commentCount);

                for (int i = 0; i < commentCount; i++)
                {
                    CommentItem comment = sourceReader.GetComments()[i];
                    comments.Add(new CommentAdapter(sourceReader.GetComments()[i]));
                }

                mainScript.ScriptComments.AddRange(comments);
            }

            // Parse errors are only logged; the partially built script is still assigned to the
            // project file below.
            foreach (ParseError error in tokenizer.Errors())
            {
                UnhandledExceptionManager.LogHandler(
                    String.Format(CultureInfo.InvariantCulture,
                        "JS parser error: {0} at ({1},{2}); file: \"{3}\"",
                        error.Code.ToString(),
                        error.Position.GetLine(),
                        error.Position.GetColumn(),
                        projectFile.FullName));
            }

            // The old script's collections are emptied before it is replaced, so any code still
            // holding that instance sees it empty.
            if (null != projectFile.Script)
            {
                projectFile.Script.Clear();
            }

            projectFile.Script = mainScript;

            ApplyLanguageTags(projectFile, languages);

            // Both paths return null; the parsed result is read from projectFile.Script and
            // projectFile.Tags.
            return null;
        }
        #endregion

        #region ApplyLanguageTags(projectFile, languages)

        private void ApplyLanguageTags(IProjectFile projectFile,
            Languages languages)
        {
            if (0 != (Languages.JavaScript &
                languages))
            {
                // Tags are replaced on every call, so tags from an earlier parse are dropped.
                projectFile.Tags = new TagCollection();

                // Tags are read from the file on disk by its full name, not from the fileContent
                // passed to Parse.
                FileTextReader tokenizer = new FileTextReader(
                    projectFile.FullName);

                ServerBlockParser tagListener = new ServerBlockParser(
                        projectFile, tokenizer);

                AddTags(projectFile, tagListener);
            }
        }

        #endregion

        #region ParseMembers(projectFile, fileContent, inheritedClass)

        public ICompilationUnit ParseMembers(IProjectFile projectFile,
            string fileContent, IClass inheritedClass)
        {
            return null;
        }

        #endregion

        #region AddTags(projectFile, tagListener)

        private void AddTags(IProjectFile projectFile, ServerBlockParser tagListener)
        {
            ITag tag = null;

            // The loop ends on the first tag of type 17, which is never added, so NextTag must
            // eventually return that type for the loop to stop.
            while ((tag = tagListener.NextTag()).Type != 17)
            {
                if (tag.Type == 6 || tag.Type == 7 || tag.Type == 0 ||
                    tag.Type == 2 || tag.Type == 4 || tag.Type == 13 ||
                    tag.Type == 14 || tag.Type == 20)
                {
                    continue;
                }

                // Type 1 tags are skipped only when their attribute collection exists and is
                // empty; a null collection keeps the tag.
                if (tag.Type == 1 && null != tag.Attributes && tag.Attributes.Count == 0)
                {
                    continue;
                }

                projectFile.Tags.Add(tag);
            }
        }

        #endregion
    }

    #endregion
}
