using System;
using System.Text;
using System.Text.RegularExpressions;
using EnvDTE;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.GhostDoc;

namespace DocComments
{
    /// <summary>
    /// Base of the comment generators CommentContext.GetCommandProcessor hands out, for types and
    /// for members: each builds its comment, inserts it or the bare template, or writes it at a
    /// selection.
    /// </summary>
    internal abstract class CodeCommentBase
    {
        /// <summary>
        /// The bare comment inserted where no rule is consulted.
        /// </summary>
        public const string Template = "<summary></summary>";

        private static readonly Regex ExcludeTag = new Regex("<exclude\\s*/>", RegexOptions.Compiled);

        /// <summary>The context of the run (the project file and its text).</summary>
        protected CommentContext namespaceName;

        /// <summary>The existing comment is not kept (it is replaced, not completed).</summary>
        protected bool isXml;

        /// <summary>The existing comment is not looked up at all.</summary>
        protected bool reparse;

        protected CodeLanguage language;

        /// <summary>The element's existing doc comment (&lt;doc&gt; XML), empty when it has none.</summary>
        protected string existingComment = string.Empty;

        /// <summary>The region of the existing comment in the file; null when it has none.</summary>
        protected IRegion commentStart;

        protected int modifiers;

        /// <summary>The name the rules see; null when the element could not be read.</summary>
        protected string _name;

        /// <summary>The element's display name.</summary>
        protected string entityName;

        /// <summary>The element: of the parsed model or of the IDE's code model.</summary>
        protected object member;

        protected IProjectFile currentFileContent;

        /// <summary>The inherited comment, loaded once by Signature.</summary>
        protected string detailedSignature;

        protected bool declarationIsSet;

        /// <summary>Set when the whole element is documented (file and type commands).</summary>
        public bool DocumentElement { get; set; }

        /// <summary>The comment the element inherits; the member generators load it.</summary>
        public virtual string Signature
        {
            get { return detailedSignature; }
        }

        public abstract string BuildComment();

        public abstract string InsertComment(bool standaloneTag);

        public abstract string InsertTemplate(bool standaloneTag);

        public abstract void WriteCommentTo(TextSelection selection);

        /// <summary>
        /// Builds the element's comment and inserts it; returns the comment, or null when there
        /// was nothing to document.
        /// </summary>
        public string Execute(bool showSelectRegionDialog)
        {
            return InsertComment(showSelectRegionDialog);
        }

        /// <summary>
        /// Puts the selection back at the element once its comment is written.
        /// </summary>
        public void FinishClear(TextSelection selection)
        {
            WriteCommentTo(selection);
        }

        /// <summary>
        /// The documentation rules of the package's configuration file.
        /// </summary>
        protected RuleConfiguration GetConfiguration()
        {
            var packageService = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
            return ((VsPackage)packageService.Package).RuleConfigurationFile.Configuration;
        }

        /// <summary>
        /// The comment that stands instead of a generated one: an existing comment marked
        /// &lt;exclude/&gt; is kept as it is. Null otherwise.
        /// </summary>
        protected string GetPresetComment()
        {
            if (!string.IsNullOrEmpty(existingComment) && ExcludeTag.IsMatch(existingComment))
            {
                return existingComment;
            }
            return null;
        }

        /// <summary>
        /// The name of a type as seen from a member (its full reflection name); an async member's
        /// Task&lt;T&gt; gives T.
        /// </summary>
        protected string GetTypeName(IReturnType returnType, IMember context)
        {
            if (returnType == null)
            {
                return string.Empty;
            }
            if (context != null && (context.Modifiers & MemberModifiers.Async) == MemberModifiers.Async
                && returnType.Name.IndexOf("Task`", StringComparison.Ordinal) >= 0
                && returnType.GenericArguments != null && returnType.GenericArguments.Count > 0)
            {
                returnType = returnType.GenericArguments[0];
            }
            return returnType.GetFullReflectionName(context);
        }

        /// <summary>
        /// The existing doc comment of an element of a parsed file (its comment lines joined) and
        /// the region those lines cover.
        /// </summary>
        protected string GetExistingComment(ICompilationUnit unit, StringBuilder content, object element, out IRegion region)
        {
            region = null;
            var text = new StringBuilder();
            CommentCollection comments = unit == null ? null : unit.GetXmlComment(element);
            for (int i = 0; comments != null && i < comments.Count; i++)
            {
                IComment comment = comments[i];
                string line = content == null || content.Length == 0 ? comment.Text : comment.GetTextFromBuffer(content);
                if (line == null)
                {
                    continue;
                }
                Extend(ref region, comment.Region);
                if (text.Length > 0)
                {
                    text.Append(Environment.NewLine);
                }
                text.Append(line.Trim());
            }
            return text.ToString();
        }

        /// <summary>
        /// The existing doc comment of an element of a script and the region it covers.
        /// </summary>
        protected string GetExistingComment(IScript script, object element, out IRegion region)
        {
            region = null;
            var text = new StringBuilder();
            CommentCollection comments = script == null ? null : script.ScriptComments.SearchByParent(element);
            for (int i = 0; comments != null && i < comments.Count; i++)
            {
                IComment comment = comments[i];
                if (comment.Text == null)
                {
                    continue;
                }
                Extend(ref region, comment.Region);
                if (text.Length > 0)
                {
                    text.Append(Environment.NewLine);
                }
                text.Append(comment.Text.Trim());
            }
            return text.ToString();
        }

        /// <summary>
        /// A comment as the rules read it: its lines without the language's doc-comment prefix,
        /// inside &lt;doc&gt;; empty for no comment.
        /// </summary>
        protected static string RemoveColor(string comment, CodeLanguage language)
        {
            if (string.IsNullOrEmpty(comment) || comment.Trim().Length == 0)
            {
                return string.Empty;
            }
            string prefix = language == CodeLanguage.Basic ? "^\\s*'''\\s?" : "^\\s*///\\s?";
            string text = Regex.Replace(comment.Trim(), prefix, string.Empty, RegexOptions.Multiline);
            if (!text.StartsWith("<doc>", StringComparison.OrdinalIgnoreCase))
            {
                text = "<doc>" + Environment.NewLine + text + Environment.NewLine + "</doc>";
            }
            return text;
        }

        /// <summary>
        /// The member modifier standing for a code-model access level.
        /// </summary>
        public static MemberModifiers PrepareMemberModifiers(vsCMAccess access)
        {
            switch (access)
            {
                case vsCMAccess.vsCMAccessPublic:
                    return MemberModifiers.Public;
                case vsCMAccess.vsCMAccessProtected:
                    return MemberModifiers.Protected;
                case vsCMAccess.vsCMAccessPrivate:
                    return MemberModifiers.Private;
                case vsCMAccess.vsCMAccessProject:
                    return MemberModifiers.Internal;
                case vsCMAccess.vsCMAccessProjectOrProtected:
                    return MemberModifiers.ProtectedInternal;
                default:
                    return MemberModifiers.None;
            }
        }

        private static void Extend(ref IRegion region, IRegion part)
        {
            if (part == null)
            {
                return;
            }
            if (region == null)
            {
                region = part.Clone();
                return;
            }
            region.EndLine = part.EndLine;
            region.EndColumn = part.EndColumn;
            region.EndOffset = part.EndOffset;
        }
    }
}
