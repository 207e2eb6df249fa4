/*
 * Builds field documentation comments, and comments for enum members that arrive through the
 * IMember path, and inserts them into the source. BuildComment packs the stored member data into
 * FieldRuleArgs, asks the configured field rules for a match, and renders that rule with
 * XmlDocBuilder. Insertion passes the built text or the fixed template to DocCommentInserter,
 * using the existing comment and comment start from construction.
 */
using System.Configuration;
using EnvDTE;
using EnvDTE80;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Utils;
using TalreLio.GhostDoc;
using TalreLio.LorvoLor;

namespace DocComments
{
    /// <summary>
    ///     Represents a field
    /// </summary>
    internal class FieldComment:
        CodeMemberComment
    {
        /// <summary>
        /// Enum members go through the base IMember constructor unchanged.
        /// </summary>
        public FieldComment(CommentContext context,
            IEnumMember enumMember, bool isXml, bool reparse):
            base(context, enumMember, isXml, reparse)
        {
        }

        /// <summary>
        ///     Creates a new instance.
        /// </summary>
        /// <param name="context">The comment context</param>
        /// <param name="variable">The member</param>
        public FieldComment(CommentContext context,
            CodeVariable2 variable, CodeLanguage language, bool isXml, bool reparse): 
            base(context, variable, language, variable.Access, variable.DocComment, variable.Name, variable.Type, isXml, reparse)
        {
            // Static is added to the access-derived modifiers for every CodeVariable2, without
            // checking the variable's own declaration.
            MemberModifiers modifiers = PrepareMemberModifiers(variable.Access);
            modifiers |= MemberModifiers.Static;
            this.modifiers = (int) modifiers;
        }

        /// <summary>
        ///     Builds the comment.
        /// </summary>
        /// <returns>The comment or <c>null</c></returns>
        public override string BuildComment()
        {
            // A non-blank preset comment is returned before any rule lookup.
            if (!StringUtility.IsNullOrWhiteSpace(GetPresetComment()))
            {
                return GetPresetComment();
            }

            if (_name == null)
            {
                return null;
            }
            // Unlike events, fields pass an empty detailed signature and a null attribute map.
            FieldRuleArgs cmai = new FieldRuleArgs(
                GetConfiguration(), ParentKind, ParentFullName, TypeParameters, modifiers, ReturnTypeName, 
                ReturnNullable, _name, existingComment, string.Empty, language, null);

            var rules = GetConfiguration().FieldRules;
            FieldRule currentRule = rules.FindMatchingRule(cmai);
            if (currentRule == null)
            {
                // Having no matching rule is a configuration error, not a null result.
                throw new ConfigurationErrorsException("No default rule for fields found.");
            }
            string comment = XmlDocBuilder.BuildForField(currentRule, cmai);
            return comment;
        }

        /// <summary>
        ///     Builds the comment and inserts it.
        /// </summary>
        /// <returns>The comment or <c>null</c></returns>
        public override string InsertComment(bool standaloneTag)
        {
            string root = BuildComment();
            // A null result, which comes from a missing name, means nothing is inserted.
            if (root == null)
            {
                return null;
            }
            else
            {
                DocCommentInserter.InsertDocComment(namespaceName, language, member, root, existingComment, currentFileContent, commentStart, isXml, standaloneTag);

                return root;
            }
        }

        public override string InsertTemplate(bool standaloneTag)
        {
            // The fixed template is inserted without any rule processing.
            string template = CodeCommentBase.Template;
            DocCommentInserter.InsertDocComment(namespaceName, language, member, template, existingComment, currentFileContent, commentStart, isXml, standaloneTag);
            return template;
        }

        public override void WriteCommentTo(TextSelection selection)
        {
            // Parsed members get no explicit point; code-model variables are positioned at the
            // start of their header.
            if (member is IClassContent)
            {
                CommentWriter.SetActivePoint(selection, true);
            }
            else
            {
                CommentWriter.SetActivePoint(selection, true,
                                                ((CodeVariable2) member).GetStartPoint(vsCMPart.vsCMPartHeader));
            }
        }
    }
}
