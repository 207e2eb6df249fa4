/*
 * Names of the XML documentation comment tags, kept as constants so each tag name is spelled in
 * one place. The private constructor prevents instances.
 */
using TalreLio.LorvoLor;
namespace TalreLio.GhostDoc
{
    internal sealed class DocCommentTag
    {
        /// <summary>
        /// The tags from here through author are ones that stand at the top level of a
        /// documentation comment.
        /// </summary>
        public const string Example = "example";
        public const string Exception = "exception";
        public const string Include = "include";
        public const string Param = "param";
        public const string TypeParam = "typeparam";
        public const string Permission = "permission";
        public const string Remarks = "remarks";
        public const string Returns = "returns";
        public const string SeeAlso = "seealso";
        public const string Summary = "summary";
        public const string Value = "value";
        public const string Author = "author";
        /// <summary>
        /// The tags from code through see are the ones normally written inside the text of another
        /// tag.
        /// </summary>
        public const string Code = "code";
        public const string List = "list";
        public const string Para = "para";
        public const string C = "c";
        public const string ParamRef = "paramref";
        public const string See = "see";

        private DocCommentTag()
        {
        }
    }
}
