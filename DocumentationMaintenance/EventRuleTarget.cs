/*
 * Builds the documentation comment for an event, using data from one of three sources: a
 * reflection-model event, a code-model event, or a declared symbol read through reflection. Each
 * constructor fills the state that GetSummaryTemplate reads later: parameter rule arguments,
 * return type, nullability, default text and extra tags. GetSummaryTemplate packs that state into
 * event rule arguments, finds the matching event rule and builds the comment text.
 * GetMemberTemplate then inserts that text into the element, while GetTypeTemplate inserts exclude
 * markup instead. InsertComment toggles a comment either at the selection or at the event's
 * header.
 */
using System;
namespace DocumentationMaintenance {
    
    
    internal class EventRuleTarget : CodeMemberComment {
        
        /// <summary>
        /// Holds one entry per event parameter, in parameter order, and is passed to the event rule
        /// arguments in GetSummaryTemplate.
        /// </summary>
        private TalreLio.GhostDoc.ParameterRuleArgs[] parameterRuleArgs;
        
        public EventRuleTarget(ProjectFileContext context, TalreLio.CodeObjectModel.Reflection.IEvent evt, bool includeSecondarySentences, bool isDocuTypeCommand) : 
                base(context, evt, includeSecondarySentences, isDocuTypeCommand) {
            // Starting with an empty array keeps the field non-null when the event has no
            // parameter collection.
            parameterRuleArgs = new TalreLio.GhostDoc.ParameterRuleArgs[0];
            TalreLio.CodeObjectModel.Reflection.ParameterCollection parameters = evt.Parameters;
            if ((null != parameters)) {
                int count = parameters.Count;
                parameterRuleArgs = new TalreLio.GhostDoc.ParameterRuleArgs[count];
                for (int i = 0; (i < count); i = (i + 1)) {
                    TalreLio.CodeObjectModel.Reflection.IParameter param = parameters[i];
                    // Nullability stays false when a parameter has no return type, so a missing
                    // type counts as not nullable.
                    bool nullable = false;
                    if ((null != param.ReturnType)) {
                        nullable = param.ReturnType.IsNullable;
                    }
                    // Each entry combines the rules, the parameter's type name resolved against
                    // the owning event, its nullability, its name, its modifier cast to int, and
                    // the language.
                    this.parameterRuleArgs[i] = new TalreLio.GhostDoc.ParameterRuleArgs(this.Rules(), this.GetReturnTypeName(((TalreLio.CodeObjectModel.Reflection.IReturnTypeContent)(param)).ReturnType, evt), nullable, ((TalreLio.CodeObjectModel.Reflection.IClassContent)(param)).Name, ((int)(param.Modifier)), this.language2);
                }
            }
        }

        public EventRuleTarget(ProjectFileContext context, EnvDTE80.CodeEvent evt, TalreLio.GhostDoc.CodeLanguage codeLanguage, bool includeSecondarySentences, bool isDocuTypeCommand) : 
                base(context, evt, codeLanguage, evt.Access, evt.DocComment, evt.Name, evt.Type, includeSecondarySentences, isDocuTypeCommand) {
            // For shared events, lineIndex is overwritten with the access modifiers plus the
            // DocuLoaded flag, cast to int; for other events it keeps the value the base
            // constructor left.
            if (evt.IsShared) {
                TalreLio.CodeObjectModel.Reflection.MemberModifiers oldModifiers = CommentGeneratorBase.ToMemberModifiers(evt.Access);
                oldModifiers |= TalreLio.CodeObjectModel.Reflection.MemberModifiers.DocuLoaded;
                this.lineIndex = ((int)(oldModifiers));
            }
            this.IsReturnNullable = CodeDomHelper.IsNullableType(evt.Type);
        }

        /// <summary>
        /// Gets the declared symbol by invoking a reflected method with code, the code model and
        /// null. It then passes that result as the model to the six-argument constructor.
        /// </summary>
        public EventRuleTarget(ProjectFileContext context, object code, object codeModel, TalreLio.GhostDoc.CodeLanguage language, bool isDocuTypeCommand) : 
                this(context, code, ModelExtensionsReflection.GetGetDeclaredSymbol().Invoke(null, new object[] {
                            code,
                            codeModel,
                            null}), codeModel, language, isDocuTypeCommand) {
        }

        public EventRuleTarget(ProjectFileContext context, object code, object codeModel, object model, TalreLio.GhostDoc.CodeLanguage language, bool isDocuTypeCommand) : 
                base(context, code, codeModel, model, language, isDocuTypeCommand) {
            if ((null != this.SourceSymbol)) {
                // Only symbols whose runtime type is assignable to the event symbol type are read
                // here; any other symbol leaves the defaults from the base constructor.
                if (EventSymbolAccessor.EventSymbolType().IsAssignableFrom(this.SourceSymbol.GetType())) {
                    this.defaultText = InheritedDocCommentHelper.GetWithRoslyn(this.SourceSymbol, model, language);
                    ApiTopicWriter writer = ((ApiTopicWriter)(TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(ApiTopicWriter))));
                    // The declaring syntax references are cast with as, so a value that is not
                    // enumerable is passed on as null.
                    this.ExtraTags = writer.GetMemberMappings(code, SymbolReflection.DeclaringSyntaxReferencesProperty().GetValue(this.SourceSymbol, null) as System.Collections.IEnumerable, language);
                    object eventType = EventSymbolAccessor.EventTypeProperty().GetValue(this.SourceSymbol, null);
                    // When the event type cannot be read, ReturnType and IsReturnNullable keep
                    // their earlier values.
                    if ((null != eventType)) {
                        this.ReturnType = writer.GetTrimmedName(eventType);
                        this.IsReturnNullable = writer.IsNullableType(eventType);
                    }
                }
            }
        }
        
        public override string DefaultText() {
            // shouldTrimSummary marks the default text as already loaded from the owner, so later
            // calls return the cached text. If the owner is neither kind of event, the flag stays
            // false and the existing defaultText is returned.
            if (!this.shouldTrimSummary) {
                if ((this.owner2 is TalreLio.CodeObjectModel.Reflection.IEvent)) {
                    this.defaultText = InheritedDocCommentHelper.GetInheritedMemberComment(((TalreLio.CodeObjectModel.Reflection.IEvent)(this.owner2)), this.language2);
                    this.shouldTrimSummary = true;
                }
                else if ((this.owner2 is EnvDTE80.CodeEvent)) {
                    this.defaultText = InheritedDocCommentHelper.GetCodeElementComment(((EnvDTE80.CodeEvent)(this.owner2)), this.language2);
                    this.shouldTrimSummary = true;
                }
            }
            return this.defaultText;
        }
        
        public override string GetSummaryTemplate() {
            // A non-empty content separator is returned as is, and no rule is evaluated.
            if (!string.IsNullOrEmpty(this.ContentSeparator())) {
                return this.ContentSeparator();
            }
            // Without source text no comment is produced, and callers treat null as nothing to
            // insert.
            if ((null == this.sourceText)) {
                return null;
            }
            this.defaultText = this.DefaultText();
            if ((this.owner2 is TalreLio.CodeObjectModel.Reflection.IEvent)) {
                this.ExtraTags = TypeReferenceCollector.CollectReferences(((TalreLio.CodeObjectModel.Reflection.IEvent)(this.owner2)));
            }
            TalreLio.LorvoLor.EventRuleArgs args = new TalreLio.LorvoLor.EventRuleArgs(this.Rules(), this.ParentKind, this.ParentFullName, this.TypeParameters, this.lineIndex, this.ReturnType, this.IsReturnNullable, this.sourceText, this.parameterRuleArgs, this.generatedComment, this.defaultText, this.language2, this.ExtraTags);
            TalreLio.GhostDoc.EventRule rule = this.Rules().EventRules.FindMatchingRule(args);
            if ((null == rule)) {
                // The rule lookup runs before the exclude and inheritdoc checks, so a missing rule
                // throws even for comments that would be skipped.
                throw new Exception("No default rule for events found.");
            }
            if ((CommentGeneratorBase.IsExcludeTag(this.generatedComment) || CommentGeneratorBase.IsInheritDocTag(this.generatedComment))) {
                return null;
            }
            // An excluded member is dropped only when its matching rule is disabled; an enabled
            // rule still produces a comment.
            if (this.IsExcluded()) {
                if (!rule.Enabled) {
                    return null;
                }
            }
            string str = string.Empty;
            // The last argument is this target when the owner is a comment target, and the owner
            // object itself otherwise.
            if (this.IsCommentTarget(this.owner2)) {
                str = DocCommentBuilder2.BuildDocComment(this.element, ((TalreLio.GhostDoc.Rule)(rule)), ((TalreLio.GhostDoc.MemberRuleArgs)(args)), ((object)(this)));
            }
            else {
                str = DocCommentBuilder2.BuildDocComment(this.element, ((TalreLio.GhostDoc.Rule)(rule)), ((TalreLio.GhostDoc.MemberRuleArgs)(args)), this.owner2);
            }
            return str;
        }
        
        public override string GetMemberTemplate(bool updateFlag) {
            string documentation = GetSummaryTemplate();
            // A null summary stops the method before anything is inserted into the element.
            if ((null == documentation)) {
                return null;
            }
            DocCommentUpdater.InsertDocComment(this.element, this.language2, this.owner2, documentation, this.generatedComment, this.projectFile, this.region, this.isInline, updateFlag);
            return documentation;
        }
        
        public override string GetTypeTemplate(bool updateFlag) {
            // Type templates skip rule matching and always insert the exclude markup.
            string documentation = CommentGeneratorBase.ExcludeMarkup;
            DocCommentUpdater.InsertDocComment(this.element, this.language2, this.owner2, documentation, this.generatedComment, this.projectFile, this.region, this.isInline, updateFlag);
            return documentation;
        }
        
        public override void InsertComment(EnvDTE.TextSelection selection) {
            // Class-content owners and comment targets are toggled at the current selection. Any
            // other owner is cast to a code-model event and toggled at the start of its header.
            if (((this.owner2 is TalreLio.CodeObjectModel.Reflection.IClassContent) 
                        || this.IsCommentTarget(this.owner2))) {
                CommentToggler.ToggleComment(selection, false);
            }
            else {
                CommentToggler.ToggleCommentAt(selection, false, ((EnvDTE80.CodeEvent)(this.owner2)).GetStartPoint(EnvDTE.vsCMPart.vsCMPartHeader));
            }
        }
    }
}
