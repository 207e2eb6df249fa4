/*
 * Turns parsed TypeScript syntax nodes into code-object-model pieces: a JsDoc block becomes an XML
 * documentation comment, and constructor and indexer members get fixed declared names.
 * JsDocComment XML-escapes the summary and each tag's name, parameter name and comment when it is
 * constructed, and records offset regions for them. On the first read of Text it pads the summary
 * with blank lines, folds tags that continue an earlier tag's text into that tag, and caches the
 * resulting doc element. ConstructorDeclaration and IndexerProperty let their base classes read
 * the member node, then replace the declared name with ".ctor" or "this" and rebuild the fully
 * qualified name from the parent type, else the namespace, else the bare name. IndexerProperty
 * also reads the node's parameters into its own collection before that base read.
 */
#region Usings

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Parser.TypeScript.TSObjectModel;
using CommentBase = CodeParsing.CommentBase;
using SimpleRegion = CodeParsing.SimpleRegion;

#endregion

namespace Parsing
{
    #region JsDocComment

    /// <summary>
    ///     JsDoc.
    /// </summary>
    internal sealed class JsDocComment : CommentBase
    {
        #region Private Fields

        /// <summary>
        /// Cached XML built by the Text getter; it is null until the first read, and after that
        /// read later tag or region changes no longer show up in Text.
        /// </summary>
        private string m_Text;

        /// <summary>
        /// Escaped summary text; the Text getter appends newlines to it on first read, so it may
        /// end with line breaks that the raw comment lacks.
        /// </summary>
        private string m_SummaryText;

        /// <summary>
        /// Tags in source order. Text sets their Inline flag and extends their Comment, and GetTags
        /// hands out this same list, so callers see those changes once Text has been read.
        /// </summary>
        private readonly
            List
                <JsDocTag
                >
                m_Tags;

        /// <summary>
        /// Region of the summary text; Text compares the first tag's StartLine with its EndLine to
        /// decide how many blank lines to add.
        /// </summary>
        private IRegion m_SummaryRegion;

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// The parser is stored as the parent object; jsDoc must not be null, since its members are
        /// read without a check.
        /// </summary>
        public JsDocComment(JsDoc jsDoc,
                            object parser)
        {
            // A missing comment becomes an empty string, so the summary is empty and Text later
            // leaves out the summary element.
            string commentString = jsDoc.comment ?? string.Empty;

            m_SummaryText = JsDocXmlNormalize(
                                              commentString);

            // Only the start offset (pos + 1) and an end offset are filled in, and the line and
            // column slots stay -1. The end offset is based on the normalized summary length, so
            // entities such as "&lt;" make it longer than the raw text. The Text getter compares
            // StartLine and EndLine of these regions, so the padding depends on what SimpleRegion
            // derives from these values.
            m_SummaryRegion =
                new SimpleRegion(-1,
                                 -1,
                                 jsDoc.pos + 1,
                                 -1,
                                 -1,
                                 jsDoc.pos + 1 +
                                 m_SummaryText.Length);

            // The source region spans the whole JsDoc node, from pos + 1 to end + 1, unlike the
            // summary region, which is sized by the summary text.
            sourceRegion =
                new SimpleRegion(-1,
                                 -1,
                                 jsDoc.pos + 1,
                                 -1,
                                 -1,
                                 jsDoc.end + 1);

            this.parentObject = parser;

            m_Tags =
                new List <JsDocTag>
                    ();

            // With no tags the list stays empty and Text emits only the summary inside the doc
            // element.
            if (jsDoc.tags != null)
            {
                int count = jsDoc.tags.Count();

                for (
                    int i = 0;
                    i < count;
                    i++)
                {
                    Tag
                        tagInfo =
                            jsDoc.tags[i];

                    // Tag names prefer escapedText over text, fall back to an empty string, and
                    // get the same escaping as the summary, so quotes or angle brackets cannot
                    // break the markup built in Text.
                    string tagName =
                        tagInfo.tagName !=
                        null
                            ? JsDocXmlNormalize(
                                                tagInfo
                                                    .tagName
                                                    .escapedText ??
                                                tagInfo
                                                    .tagName
                                                    .text ??
                                                string.Empty)
                            : string.Empty;
                    // Becomes the name attribute in Text; an empty string here means the element
                    // is written without that attribute.
                    string name =
                        tagInfo.name !=
                        null
                            ? JsDocXmlNormalize(
                                                tagInfo
                                                    .name
                                                    .escapedText ??
                                                tagInfo
                                                    .name
                                                    .text ??
                                                string.Empty)
                            : string.Empty;

                    // A null tag comment becomes an empty string, so the tag is still written,
                    // with empty content.
                    string comment =
                        JsDocXmlNormalize(
                                          tagInfo
                                              .comment ??
                                          string.Empty);

                    // Each tag region uses the same pos + 1 and end + 1 offsets as the source
                    // region; Text reads its StartLine only for the first tag.
                    m_Tags.Add(
                               new JsDocTag
                               {
                                   TagName = tagName,
                                   Name = name,
                                   Comment = comment,
                                   Region = new SimpleRegion(
                                       -1,
                                       -1,
                                       tagInfo.pos + 1,
                                       -1,
                                       -1,
                                       tagInfo.end + 1)
                               });
                }
            }
        }

        #endregion Public Constructors

        #region Public Properties

        /// <summary>Gets a xml comment</summary>
        public override string Text
        {
            // Everything below runs once: the first read pads the summary, marks and merges inline
            // tags, builds the XML and caches it in m_Text.
            get
            {
                if (m_Text == null)
                {
                    if (m_Tags != null)
                    {
                        int
                            tagsCount =
                                m_Tags
                                    .Count;

                        for (
                            int i = 0;
                            i < tagsCount;
                            i++)
                        {
                            JsDocTag
                                tagInfo =
                                    m_Tags[i];

                            // Only the first tag is checked, so blank lines between later tags are
                            // not carried into the output.
                            if (i == 0)
                            {
                                // Empty lines
                                if (tagInfo.Region
                                           .StartLine >
                                    m_SummaryRegion
                                        .EndLine +
                                    1)
                                {
                                    for (
                                        int j =
                                            m_SummaryRegion
                                                .EndLine +
                                            1;
                                        j <
                                        tagInfo.Region
                                               .StartLine;
                                        j++)
                                    {
                                        m_SummaryText =
                                            string
                                                .Concat(
                                                        m_SummaryText,
                                                        Environment
                                                            .NewLine);
                                    }
                                }
                            }
                        }

                        // This pass starts merging at index 1, since tag 0 has no predecessor to
                        // join and is never marked inline.
                        for (
                            int i = 0;
                            i < tagsCount;
                            i++)
                        {
                            JsDocTag
                                tagInfo =
                                    m_Tags[i];

                            if (i >
                                0)
                            {
                                // A tag counts as a continuation when the previous tag's comment
                                // ends with an opening brace, or ends with a backtick while this
                                // tag's comment starts with one.
                                if (JsDocStartColumnWithComment(
                                                                m_Tags,
                                                                i))
                                {
                                    tagInfo
                                            .Inline =
                                        true;

                                    // Runs of continuations all land in their first non-inline
                                    // tag. With tags A, B and C where B and C both continue, B is
                                    // appended to A, and the search for C skips the inline B and
                                    // also lands on A.
                                    JsDocTag
                                        previousTagInfo =
                                            JsDocPreviousNotInlineTagInfo(
                                                                          m_Tags,
                                                                          i -
                                                                          1);

                                    // Appended with no separator as "@", the tag name, a space and
                                    // the tag's comment, all already escaped. For example, a
                                    // previous comment "see {" and a tag named link with comment
                                    // "Foo}" give "see {@link Foo}".
                                    previousTagInfo
                                            .Comment
                                        =
                                        string
                                            .Concat(
                                                    previousTagInfo
                                                        .Comment,
                                                    string
                                                        .Format(
                                                                "@{0} {1}",
                                                                tagInfo
                                                                    .
                                                                    TagName,
                                                                tagInfo
                                                                    .
                                                                    Comment));
                                }
                            }
                        }
                    }

                    // The builder starts with room for 100 characters and grows as needed.
                    var text = new StringBuilder(100);

                    text.Append(
                                "<doc>");

                    // A summary that is empty or only whitespace produces no summary element, so
                    // the result can hold only tag elements inside the doc element.
                    if (!string.IsNullOrWhiteSpace(
                                                   m_SummaryText)
                    )
                    {
                        text.AppendFormat(
                                          "<summary>{0}</summary>",
                                          m_SummaryText);
                    }

                    if (m_Tags != null)
                    {
                        int
                            tagsCount =
                                m_Tags
                                    .Count;

                        for (
                            int i = 0;
                            i < tagsCount;
                            i++)
                        {
                            JsDocTag
                                tagInfo =
                                    m_Tags[i];

                            // Inline tags are skipped because their text already sits in the
                            // comment of an earlier tag.
                            if (tagInfo
                                    .Inline
                            )
                            {
                                continue;
                            }

                            string name =
                                tagInfo
                                    .Comment;

                            // The tag name becomes the element name, so a tag "param" with name
                            // "x" and comment "count" is written as <param name="x">count</param>,
                            // and without a name as <param>count</param>.
                            if (!
                                    string.IsNullOrWhiteSpace
                                        (
                                         tagInfo
                                             .Name
                                    )
                            )
                            {
                                text.AppendFormat(
                                                  "<{0} name=\"{1}\">{2}</{0}>",
                                                  tagInfo
                                                      .TagName,
                                                  tagInfo
                                                      .Name,
                                                  name);
                            }
                            else
                            {
                                text.AppendFormat(
                                                  "<{0}>{1}</{0}>",
                                                  tagInfo
                                                      .TagName,
                                                  name);
                            }
                        }
                    }

                    text.Append(
                                "</doc>");

                    m_Text =
                        text.ToString();
                }

                return m_Text;
            }
        }

        #endregion Public Properties

        #region Internal Methods

        /// <summary>
        /// Returns the summary region, which is sized from the escaped summary and not from the
        /// whole JsDoc node.
        /// </summary>
        internal IRegion GetRegion()
        {
            return m_SummaryRegion;
        }

        /// <summary>
        /// Replacing the region only changes Text's blank-line padding when done before the first
        /// read of Text, because the result is cached.
        /// </summary>
        internal void SetRegion(IRegion value)
        {
            m_SummaryRegion = value;
        }

        /// <summary>
        /// Returns the live list, so changes made through it before the first Text read change the
        /// generated XML.
        /// </summary>
        internal List
            <JsDocTag
            > GetTags()
        {
            return m_Tags;
        }

        #endregion Internal Methods

        #region Private Methods

        /// <summary>
        /// "&amp;" is replaced first so that the ampersands added by the later replacements are not
        /// escaped a second time. The result fits both as element content and inside the
        /// double-quoted name attribute that Text writes.
        /// </summary>
        private static string JsDocXmlNormalize(
                                                string s)
        {
            // Ampersands, double quotes and angle brackets are always escaped. A null argument
            // would throw, which is why callers substitute string.Empty first.
            return s.Replace("&",
                             "&amp;")
                    .Replace("\"",
                             "&quot;")
                    .Replace("<",
                             "&lt;")
                    .Replace(">",
                             "&gt;");
        }

        /// <summary>
        /// Walks back from index j to the nearest tag not marked inline. Index 0 is returned even
        /// if inline, but Text never marks tag 0, so the result is a non-inline tag.
        /// </summary>
        private static JsDocTag
            JsDocPreviousNotInlineTagInfo
                (
                    List
                        <JsDocTag
                        > tagsInfo,
                    int j
                )
        {
            while (j >
                   0)
            {
                if (!tagsInfo[j]
                         .Inline
                )
                {
                    break;
                }

                j--;
            }

            return tagsInfo[j];
        }

        /// <summary>
        /// Decides whether tag j continues the text of tag j - 1, so j must be at least 1. The
        /// previous comment is trimmed at its end and the current one at its start, so surrounding
        /// whitespace does not change the outcome.
        /// </summary>
        private static bool
            JsDocStartColumnWithComment
                (
                    List
                        <JsDocTag
                        > tagsInfo,
                    int j
                )
        {
            if (!string.IsNullOrWhiteSpace(
                                           tagsInfo[j -
                                                    1]
                                               .Comment))
            {
                if (tagsInfo[j -
                             1]
                        .Comment
                        .Length >
                    0)
                {
                    // An opening brace at the end of the previous comment is enough; the current
                    // tag's comment is not looked at in this case.
                    if (tagsInfo[j -
                                 1]
                            .Comment
                            .TrimEnd()
                            .EndsWith(
                                      "{"))
                    {
                        return
                            true;
                    }

                    // A trailing backtick only counts with a leading backtick on this tag:
                    // previous "use `" with current "` here" gives true, while current "here"
                    // gives false.
                    if (tagsInfo[j -
                                 1]
                            .Comment
                            .TrimEnd()
                            .EndsWith(
                                      "`"))
                    {
                        if (!
                                string.IsNullOrWhiteSpace
                                    (
                                     tagsInfo[j]
                                         .Comment
                                )
                        )
                        {
                            if (tagsInfo[j
                                             ]
                                    .Comment
                                    .Length >
                                0)
                            {
                                if (tagsInfo[j
                                                 ]
                                        .Comment
                                        .TrimStart()
                                        .StartsWith(
                                                    "`"))
                                {
                                    return
                                        true;
                                }
                            }
                        }
                    }
                }
            }

            return
                false;
        }

        #endregion Private Methods

        #region JsDocTag

        /// <summary>
        /// Mutable holder for one tag's escaped values and region; the Text getter changes Inline
        /// and Comment in place.
        /// </summary>
        internal sealed class JsDocTag
        {
            #region Public Constructors

            public JsDocTag()
            {
            }

            #endregion Public Constructors

            #region Public Properties

            public string TagName { get; set; }

            public string Name { get; set; }

            public string Comment { get; set; }

            public IRegion Region { get; set; }

            /// <summary>
            /// True once Text has folded this tag into an earlier one; such a tag is not written as
            /// an element of its own.
            /// </summary>
            public bool Inline
            {
                get;
                set;
            }

            #endregion Public Properties
        }

        #endregion JsDocTag
    }

    #endregion JsDocComment

    #region ConstructorDeclaration

    /// <summary>
    ///     Constructor.
    /// </summary>
    internal sealed class ConstructorDeclaration
        : TypeScriptMethod,
          ITypeScriptConstructor
    {
        #region Public Constructors

        public ConstructorDeclaration(
            ITypeScriptCompilationUnit
                unit,
            ITypeScriptNamespace ns,
            ITypeScriptType type)
            : base(unit,
                   ns,
                   type)
        {
        }

        #endregion Public Constructors

        #region Public Methods

        /// <summary>
        /// The base read runs first, so the declared and fully qualified names it may set are then
        /// overwritten.
        /// </summary>
        public override void ReadMember(
            Member node)
        {
            base.ReadMember(node);

            // Every constructor gets the fixed name ".ctor", whatever name the node carries.
            declaredName = ".ctor";

            // The parent type wins over the namespace; a parent named "Ns.Foo" gives
            // "Ns.Foo..ctor", with two dots because the name itself starts with one.
            if (Parent != null)
            {
                fullyQualifiedName =
                    string.Concat(Parent
                                      .FullyQualifiedName,
                                  ".",
                                  declaredName);
            }
            else if (Namespace != null)
            {
                fullyQualifiedName =
                    string.Concat(Namespace
                                      .FullyQualifiedName,
                                  ".",
                                  declaredName);
            }
            else
            {
                // With neither a parent nor a namespace the name stays bare: ".ctor".
                fullyQualifiedName =
                    declaredName;
            }
        }

        #endregion Public Methods
    }

    #endregion ConstructorDeclaration

    #region IndexerProperty

    /// <summary>
    ///     Indexer.
    /// </summary>
    internal sealed class IndexerProperty
        : TypeScriptProperty,
          ITypeScriptIndexer
    {
        /// <summary>
        /// Indexer parameters live here, apart from anything the base property class keeps.
        /// </summary>
        private readonly
            TypeScriptParameterCollection
                m_Parameters;

        #region Public Constructors

        public IndexerProperty(
            ITypeScriptCompilationUnit
                unit,
            ITypeScriptNamespace ns,
            ITypeScriptType type)
            : base(unit,
                   ns,
                   type)
        {
            m_Parameters =
                new TypeScriptParameterCollection
                    ();
        }

        #endregion Public Constructors

        #region Public Properties

        /// <summary>
        ///     Gets a the parameter collection.
        /// </summary>
        public TypeScriptParameterCollection
            Parameters
        {
            get
            {
                return
                    m_Parameters;
            }
        }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Parameters are read before the base read and the name is set after it, so "this"
        /// replaces any name the base sets. The collection is never cleared, so reading a second
        /// node appends to the parameters already held.
        /// </summary>
        public override void ReadMember(
            Member node)
        {
            if (node.parameters !=
                null)
            {
                foreach (
                    Parameter
                        parameter
                    in
                    node.parameters
                )
                {
                    // Each parameter is created with the compilation unit and this indexer as its
                    // owner, then filled from its node.
                    var node2 =
                        new TypeScriptParameter(
                            Unit,
                            this);

                    node2.ReadParameter(
                                        parameter);

                    m_Parameters
                        .Add(
                             node2);
                }
            }

            base.ReadMember(
                            node);

            // Indexers are named "this"; with a parent type "Ns.Foo" the fully qualified name
            // becomes "Ns.Foo.this".
            declaredName = "this";

            if (Parent != null)
            {
                fullyQualifiedName =
                    string.Concat(Parent
                                      .FullyQualifiedName,
                                  ".",
                                  declaredName);
            }
            else if (Namespace != null)
            {
                fullyQualifiedName =
                    string.Concat(Namespace
                                      .FullyQualifiedName,
                                  ".",
                                  declaredName);
            }
            else
            {
                fullyQualifiedName =
                    declaredName;
            }
        }

        #endregion Public Methods
    }

    #endregion IndexerProperty
}
