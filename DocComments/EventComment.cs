/*
 * Builds event documentation comments and inserts them into the source. An instance comes from
 * either a parsed IEvent or a Visual Studio CodeEvent through the matching base constructor.
 * BuildComment packs the stored member data into EventRuleArgs, asks the configured event rules
 * for a match, and renders that rule with XmlDocBuilder. InsertComment and InsertTemplate hand
 * their text to DocCommentInserter, together with the existing comment and the comment start
 * captured during construction.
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
    ///     Provides information about a comment for events
    /// </summary>
    internal class EventComment:
        CodeMemberComment
    {
        public EventComment(CommentContext context, IEvent ev, bool isXml,
            bool reparse):
            base(context, ev, isXml, reparse)
        {
        }

        public EventComment(CommentContext context, CodeEvent ev,
            CodeLanguage language, bool isXml, bool reparse)
            : base(context, ev, language, ev.Access,
                   ev.DocComment, ev.Name, ev.Type, isXml, reparse)
        {
            // The base constructor builds modifiers from access alone, so shared events rebuild
            // them and add Static.
            if (ev.IsShared)
            {
                MemberModifiers memberModifiers = PrepareMemberModifiers(ev.Access);
                memberModifiers |= MemberModifiers.Static;
                modifiers = (int) memberModifiers;
            }
            // The code-model base constructor never sets nullability, so it is computed here from
            // the event's type.
            ReturnNullable = CodeModelHelper.IsNullableType(ev.Type);
        }

        public override string Signature
        {
            get
            {
                // The signature is fetched once and cached through declarationIsSet. For a member
                // that is neither an IEvent nor a CodeEvent, the flag stays false and the current
                // detailedSignature is returned.
                if (!declarationIsSet)
                {
                    if (member is IEvent)
                    {
                        detailedSignature       = DocCommentHelper.GetInheritedDocComment((IEvent) member, language);
                        declarationIsSet = true;
                    }
                    else if (member is CodeEvent)
                    {
                        detailedSignature       = DocCommentHelper.GetDocCommentFromCodeElement((CodeEvent) member, language);
                        declarationIsSet = true;
                    }
                }
                return detailedSignature;
            }
        }


        /// <summary>
        ///     Builds the comment.
        /// </summary>
        /// <returns>The comment or <c>null</c></returns>
        public override string BuildComment()
        {
            // A non-blank preset comment takes priority over rule-based building.
            if (!StringUtility.IsNullOrWhiteSpace(GetPresetComment()))
            {
                return GetPresetComment();
            }
            // A null name gives null, which InsertComment treats as nothing to insert.
            if (_name == null)
            {
                return null;
            }
            detailedSignature = Signature;
            // Identifier usages are collected only for parsed events; for code-model events
            // AttributeMap keeps whatever value it already holds.
            if (member is IEvent)
            {
                AttributeMap = Analysis.MemberReferenceCollector.CollectIdentifierUsages((IEvent) member);
            }
            // Events take no parameters, so the rule arguments get an empty parameter array.
            EventRuleArgs seca = new EventRuleArgs(GetConfiguration(), ParentKind, ParentFullName, TypeParameters, modifiers, ReturnTypeName, 
                ReturnNullable, _name, new ParameterRuleArgs[0], existingComment, detailedSignature, language, AttributeMap);
            var rules = GetConfiguration().EventRules;
            EventRule currentRule = rules.FindMatchingRule(seca);
            if (currentRule == null)
            {
                // Even a default rule must match; when the configuration has no match, building
                // fails with a configuration error instead of returning null.
                throw new ConfigurationErrorsException("No default rule for events found.");
            }
            string comment = XmlDocBuilder.BuildForEvent(currentRule, seca);
            return comment;
        }

        public override string InsertComment(bool standaloneTag)
        {
            string root = BuildComment();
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
            // The fixed template is inserted as it is, without rules or the preset comment.
            string template = CodeCommentBase.Template;
            DocCommentInserter.InsertDocComment(namespaceName, language, member, template, existingComment, currentFileContent, commentStart, isXml, standaloneTag);
            return template;
        }

        public override void WriteCommentTo(TextSelection selection)
        {
            // Parsed members get no explicit point; code-model events are positioned at the start
            // of their header.
            if (member is IClassContent)
            {
                CommentWriter.SetActivePoint(selection, false);
            }
            else
            {
                CommentWriter.SetActivePoint(selection, false,
                                                ((CodeEvent) member).GetStartPoint(vsCMPart.vsCMPartHeader));
            }
        }
    }
}
