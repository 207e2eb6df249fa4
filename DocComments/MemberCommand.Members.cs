/*
 * Builds XML documentation comments for properties, indexers and script variables, then inserts
 * them into the source or moves the editor caret next to them. PropertyCommentGenerator accepts
 * either a reflection-style IPropertyBase or an EnvDTE CodeProperty. Its constructors record the
 * accessors and, for indexers, one rule argument per parameter. BuildComment feeds these facts
 * into a rule argument object, asks the configuration for the first matching rule and renders the
 * text with XmlDocBuilder. InsertComment then passes that text to DocCommentInserter.
 * ScriptVariableCommentGenerator runs the same flow with field arguments and the JavaScript
 * variable rule set.
 */
using System;
using EnvDTE;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.GhostDoc;
using TalreLio.LorvoLor;

namespace DocComments {
    /// <summary>
    /// Comment generator for properties and indexers; the chosen constructor decides whether the
    /// member is a reflection object or a CodeProperty, and later members branch on that type.
    /// </summary>
    internal class PropertyCommentGenerator : CodeMemberComment
    {
        /// <summary>
        /// Placeholder type and name given to the indexer argument when its getter or parameter
        /// cannot be read.
        /// </summary>
        private const string cst_ARG_ERROR = "ERROR";

        private Accessors _access;

        /// <summary>
        /// True when the member is an indexer; selects the indexer rule set in BuildComment.
        /// </summary>
        private bool _indexer;

        private bool _get;

        private bool _set;

        /// <summary>
        /// One entry per indexer parameter; stays null for ordinary properties built from
        /// IPropertyBase.
        /// </summary>
        private ParameterRuleArgs[] _parameters;

        public PropertyCommentGenerator(CommentContext context,
                                        IPropertyBase member,
                                        bool excludeIndents,
                                        bool excludeSummaryIndent)
            : base(context, member, excludeIndents, excludeSummaryIndent)
        {
            _access = CodeModelUtils.GetAccessModifier(member);
            _get = member.CanGet;
            _set = member.CanSet;

            // Any IIndexer is treated as an indexer regardless of its name, unlike the
            // CodeProperty constructor, which must infer it from the name.
            _indexer = member is IIndexer;
            if (_indexer)
            {
                // Starts as an empty array so that a null parameter collection still yields zero
                // rules rather than null.
                _parameters = new ParameterRuleArgs[0];
                var paramCollection = ((IIndexer) member).Parameters;
                if (paramCollection != null)
                {
                    int count = paramCollection.Count;

                    _parameters = new ParameterRuleArgs[count];
                    for (int i = 0; i < count; i++)
                    {
                        IParameter param = paramCollection[i];
                        // A parameter without a return type is treated as not nullable.
                        bool isNullable = false;
                        if (param.ReturnType != null)
                            isNullable = param.ReturnType.IsNullable;
                        ParameterRuleArgs args = new ParameterRuleArgs(GetConfiguration(),
                                                                       GetTypeName(param.ReturnType, member),
                                                                       isNullable,
                                                                       param.Name,
                                                                       (int) param.Modifier,
                                                                       language);
                        _parameters[i] = args;
                    }
                }
            }
        }

        public PropertyCommentGenerator(CommentContext context,
                                        CodeProperty member,
                                        CodeLanguage language,
                                        bool excludeIndents,
                                        bool excludeSummaryIndent)
            : base(context,
                   member,
                   language,
                   member.Access,
                   member.DocComment,
                   member.Name,
                   member.Type,
                   excludeIndents,
                   excludeSummaryIndent)
        {
            // Both get and set flags come from one accessor value; Accessors.GetAndSet sets both.
            _access = CodeModelHelper.GetPropertyAccessors(member);
            _get = _access == Accessors.Get || _access == Accessors.GetAndSet;
            _set = _access == Accessors.Set || _access == Accessors.GetAndSet;
            ReturnNullable = CodeModelHelper.IsNullableType(member.Type);

            // && binds tighter than ||, so this reads as (C# and named this) or (Basic and named
            // Item); a qualified name such as Outer.this also matches through EndsWith.
            if (language == CodeLanguage.CSharp &&
                (member.Name == "this" || member.Name.EndsWith(".this")) ||
                language == CodeLanguage.Basic &&
                (member.Name == "Item" || member.Name.EndsWith(".Item")))
            {
                _indexer = true;

                string argType = cst_ARG_ERROR;
                string argName = cst_ARG_ERROR;
                CodeFunction func = null;
                // Reading the getter can throw, for example on a write-only indexer; the exception
                // is swallowed, func stays null and the argument keeps the error placeholder.
                try { func = member.Getter; }
                catch {}

                int modifier = 0;
                bool nullable = false;
                switch (language)
                {
                    case CodeLanguage.CSharp:
                    case CodeLanguage.CPlusPlus:
                        {
                            if (func != null)
                            {
                                // EnvDTE collections are 1-based, so Item(1) is the first
                                // parameter; only that one is described, and modifier and nullable
                                // stay at 0 and false.
                                var param = (CodeParameter) func.Parameters.Item(1);
                                argType = CodeModelHelper.GetTypeName(param.Type);
                                argName = param.Name;
                            }
                        }
                        break;
                    case CodeLanguage.Basic:
                        {
                            // Scans until the first item that is actually a CodeParameter, takes
                            // its type, name, modifiers and nullability, then stops; if none is
                            // found, the placeholders remain.
                            for (int i = 1; func != null && i <= func.Parameters.Count; i++)
                            {
                                var param = func.Parameters.Item(i) as CodeParameter;
                                if (param != null)
                                {
                                    argType = CodeModelHelper.GetTypeName(param.Type);
                                    argName = param.Name;
                                    modifier = CodeModelHelper.GetParameterModifiers(param, language);
                                    nullable = CodeModelHelper.IsNullableType(param.Type);
                                    break;
                                }
                            }
                        }
                        break;
                }

                // Always exactly one rule, so a multi-parameter indexer seen through this
                // constructor is documented by a single argument.
                _parameters = new ParameterRuleArgs[1];
                _parameters[0] = new ParameterRuleArgs(GetConfiguration(),
                    argType,
                    nullable,
                    argName,
                    modifier,
                    language);
            }
        }

        #region Member's members

        /// <summary>
        /// Lazily fetches the member's signature text once and caches it behind declarationIsSet. A
        /// member of neither type leaves the flag unset and returns whatever detailedSignature
        /// already held.
        /// </summary>
        public override string Signature
        {
            get
            {
                if (!declarationIsSet)
                {
                    if (member is IPropertyBase)
                    {
                        detailedSignature = DocCommentHelper.GetInheritedDocComment((IPropertyBase) member, language);
                        declarationIsSet = true;
                    }
                    else if (member is CodeProperty)
                    {
                        detailedSignature = DocCommentHelper.GetDocCommentFromCodeElement((CodeProperty) member, language);
                        declarationIsSet = true;
                    }
                }
                return detailedSignature;
            }
        }

        public bool CanRead()
        {
            return _get;
        }

        public bool CanWrite()
        {
            return _set;
        }

        public ParameterRuleArgs[] GetParameterRules()
        {
            return _parameters;
        }

        /// <summary>
        /// Returns a preset comment if one exists, null if the member has no name, and otherwise
        /// the text produced by the first matching indexer or property rule.
        /// </summary>
        public override string BuildComment()
        {
            if (!string.IsNullOrEmpty(GetPresetComment()))
                return GetPresetComment();
            if (_name == null)
                return null;

            // Reading Signature here fills the cache before it is handed to the rule arguments.
            detailedSignature = Signature;

            // Identifier usages are collected only for reflection members; for a CodeProperty,
            // AttributeMap keeps its earlier value.
            if (member is IPropertyBase)
                AttributeMap = Analysis.MemberReferenceCollector.CollectIdentifierUsages((IPropertyBase) member);

            string documentation = string.Empty;
            if (_indexer)
            {
                IndexerRuleArgs args = new IndexerRuleArgs(GetConfiguration(),
                                                           ParentKind,
                                                           ParentFullName,
                                                           TypeParameters,
                                                           modifiers,
                                                           ReturnTypeName,
                                                           ReturnNullable,
                                                           _parameters,
                                                           _access,
                                                           existingComment,
                                                           detailedSignature,
                                                           language,
                                                           AttributeMap);

                IndexerRule rule = GetConfiguration().IndexerRules.FindMatchingRule(args);
                // The rule sets are expected to contain a default rule that matches anything, so a
                // miss is treated as a configuration error and throws.
                if (rule == null)
                    throw new ApplicationException("No default rule for indexers found.");

                documentation = XmlDocBuilder.BuildForIndexer(rule, args);
            }
            else
            {
                // Unlike the indexer branch, this passes _name rather than the parameter
                // rules.
                PropertyRuleArgs args = new PropertyRuleArgs(GetConfiguration(),
                                                             ParentKind,
                                                             ParentFullName,
                                                             TypeParameters,
                                                             modifiers,
                                                             ReturnTypeName,
                                                             ReturnNullable,
                                                             _name,
                                                             _access,
                                                             existingComment,
                                                             detailedSignature,
                                                             language,
                                                             AttributeMap);

                PropertyRule rule = GetConfiguration().PropertyRules.FindMatchingRule(args);
                if (rule == null)
                    throw new ApplicationException("No default rule for properties found.");

                documentation = XmlDocBuilder.BuildForProperty(rule, args);
            }

            return documentation;
        }

        /// <summary>
        /// Builds the comment and inserts it at the member. A null result, as for an unnamed
        /// member, skips insertion and returns null.
        /// </summary>
        public override string InsertComment(bool update)
        {
            string documentation = BuildComment();
            if (documentation == null)
                return null;

            DocCommentInserter.InsertDocComment(namespaceName, language, member, documentation, existingComment,
                                                currentFileContent, commentStart, isXml, update);

            return documentation;
        }

        public override string InsertTemplate(bool update)
        {
            // Inserts the fixed template without building or looking up a rule, so it does not
            // depend on _name.
            string documentation = CodeCommentBase.Template;

            DocCommentInserter.InsertDocComment(namespaceName, language, member, documentation, existingComment,
                                                currentFileContent, commentStart, isXml, update);

            return documentation;
        }

        /// <summary>
        /// Moves the caret for the written comment; a CodeProperty also supplies its header start
        /// point as the position.
        /// </summary>
        public override void WriteCommentTo(TextSelection selection)
        {
            if (member is IClassContent)
            {
                CommentWriter.SetActivePoint(selection, false);
            }
            else
            {
                CommentWriter.SetActivePoint(selection, false, ((CodeProperty) member).GetStartPoint(vsCMPart.vsCMPartHeader));
            }
        }

        #endregion
    }

    /// <summary>
    /// Comment generator for script variables; it reuses the field rule arguments but selects rules
    /// from the JavaScript variable set.
    /// </summary>
    internal class ScriptVariableCommentGenerator : CodeMemberComment
    {
        public ScriptVariableCommentGenerator(CommentContext context,
                                              IScriptVariable member,
                                              bool excludeIndents,
                                              bool excludeSummaryIndent)
            : base(context, member, member.Name, excludeIndents, excludeSummaryIndent) {}

        public override string BuildComment()
        {
            if (!string.IsNullOrEmpty(GetPresetComment()))
                return GetPresetComment();
            if (_name == null)
                return null;

            // No signature text and no identifier usage map are passed, so rules can only match on
            // the name, type and context.
            FieldRuleArgs args = new FieldRuleArgs(GetConfiguration(),
                                                   ParentKind,
                                                   ParentFullName,
                                                   TypeParameters,
                                                   modifiers,
                                                   ReturnTypeName,
                                                   ReturnNullable,
                                                   _name,
                                                   existingComment,
                                                   string.Empty,
                                                   language,
                                                   null);

            JavaScriptVariableRule rule = GetConfiguration().JavaScriptVarialbeRules.FindMatchingRule(args);
            if (rule == null)
                throw new ApplicationException("No default rule for javascript variable found.");

            string documentation = XmlDocBuilder.BuildForJavaScriptVariable(rule, args);

            return documentation;
        }

        public override string InsertComment(bool update)
        {
            string documentation = BuildComment();
            if (documentation == null)
                return null;

            DocCommentInserter.InsertDocComment(namespaceName, language, member, documentation, existingComment,
                                                currentFileContent, commentStart, isXml, update);

            return documentation;
        }

        public override string InsertTemplate(bool update)
        {
            string documentation = CodeCommentBase.Template;

            DocCommentInserter.InsertDocComment(namespaceName, language, member, documentation, existingComment,
                                                currentFileContent, commentStart, isXml, update);

            return documentation;
        }

        /// <summary>
        /// Sets the active point with the flag true, unlike the property and script function
        /// generators, which pass false; a member of any other type leaves the selection untouched.
        /// </summary>
        public override void WriteCommentTo(TextSelection selection)
        {
            if (member is IScriptVariable)
            {
                CommentWriter.SetActivePoint(selection, true);
            }
        }
    }
}
