/*
 * Builds a comment-generator object for one code member from one of four sources: a parsed member
 * model, a script or TypeScript comment object, a Visual Studio automation code element, or syntax
 * and symbol objects read through reflection. The constructors fill the inherited base fields
 * (context, language, existing comment text, modifiers, identifier, source text), and most also
 * record the containing type's full name, its kind as a lowercase word and its type parameter
 * names. In the first three constructors, existing comment text is kept only when the member is
 * not flagged as a test method and XML comments are not excluded; otherwise it is emptied. The
 * accessors expose the comment node, return type and nullability to callers.
 */
namespace DocumentationMaintenance
{
    using System;
    using System.Collections.Generic;
    using EnvDTE;
    using EnvDTE80;
    using TalreLio.CodeObjectModel.Reflection;
    using TalreLio.Core.ExceptionHandling;
    using TalreLio.Core.Services;
    using TalreLio.Core.Utils;
    using TalreLio.GhostDoc;
    using System.Reflection;
    using System.Collections;

    internal class CodeMemberComment : CommentGeneratorBase
    {
        /// <summary>
        /// Fully qualified name of the containing type; the automation-element constructor strips a
        /// class's generic argument list, and the script constructor leaves it empty.
        /// </summary>
        protected string ParentFullName;
        /// <summary>
        /// Lowercase kind of the containing type (class, struct, interface or enum); stays null
        /// when no parent type matched, and is empty in the script path and after a failed parent
        /// lookup.
        /// </summary>
        protected string ParentKind;
        /// <summary>
        /// Names of the containing type's type parameters; null in the script constructor.
        /// </summary>
        protected string[] TypeParameters;
        protected string ReturnType;
        /// <summary>
        /// Taken from the member model's return type only when one exists; false otherwise.
        /// </summary>
        protected bool IsReturnNullable;
        protected Dictionary<string, ICollection<string>> ExtraTags;
        /// <summary>
        /// Symbol object handed to the fourth constructor; its containing type, name and
        /// accessibility are read by reflection.
        /// </summary>
        protected object SourceSymbol;
        /// <summary>
        /// Code element created for the descriptor's parent syntax node; set only by the fourth
        /// constructor and returned by GetCommentNode.
        /// </summary>
        protected object CommentNode;

        /// <summary>
        /// Builds from a parsed member model; when the member or its unit is null it returns right
        /// after storing context and the inline flag, so every later field keeps its default.
        /// </summary>
        public CodeMemberComment(ProjectFileContext context, IMember member, bool excludeXmlComment, bool isTestMethod)
        {
            this.element = context;
            this.isInline = excludeXmlComment;
            if ((member == null) || (member.Unit == null))
            {
                return;
            }
            this.isStatic = isTestMethod;
            // Languages other than C# and Visual Basic leave language2 unchanged.
            if (member.Unit.Language == ProjectLanguage.CSharp)
            {
                this.language2 = CodeLanguage.CSharp;
            }
            else if (member.Unit.Language == ProjectLanguage.VisualBasic)
            {
                this.language2 = CodeLanguage.Basic;
            }
            try
            {
                if (!this.isStatic)
                {
                    // Reading the comment also fills region through the out parameter, so with
                    // excludeXmlComment set the region is still kept while the text is discarded.
                    this.generatedComment = CommentGeneratorBase.NormalizeDocBlock(this.ReadCommentText(member.Unit, context.GetContentBuilder(), member, out this.region), this.language2);
                    if (excludeXmlComment)
                    {
                        this.generatedComment = string.Empty;
                    }
                }
                else
                {
                    this.generatedComment = string.Empty;
                }
            }
            catch (Exception ex)
            {
                // A failure while reading is logged and construction continues, so
                // generatedComment may stay unassigned.
                UnhandledExceptionManager.LogExceptionHandler("CodeMember #ctor->existing comments: ", ex);
            }
            // lineIndex receives the member's modifiers as an integer.
            this.lineIndex = (int) member.Modifiers;
            this.sourceText = member.Name;
            this.identifier = member.Name;
            this.owner2 = member;
            this.projectFile = context.GetProjectFile();
            this.ReturnType = GetReturnTypeName(member.ReturnType, member);
            IType parent = member.Parent;
            this.TypeParameters = HelpTopicWriter.GetTypeParameterNames(parent as ITypeParameters);
            this.ParentFullName = parent.FullyQualifiedName;
            // Without a return type the nullability flag keeps its default of false.
            if (member.ReturnType != null)
            {
                this.IsReturnNullable = member.ReturnType.IsNullable;
            }
            // A parent matching none of these checks leaves ParentKind null.
            if (parent is IClass)
            {
                this.ParentKind = "class";
            }
            else if (parent is IStruct)
            {
                this.ParentKind = "struct";
            }
            else if (parent is IInterface)
            {
                this.ParentKind = "interface";
            }
        }

        /// <summary>
        /// Builds from a script comment object; testMethodCode serves as both source text and
        /// identifier, and the member-level fields are reset to empty, null or false.
        /// </summary>
        public CodeMemberComment(ProjectFileContext context, object comment, string testMethodCode, bool excludeXmlComment, bool isTestMethod, CodeLanguage language)
        {
            this.element = context;
            this.projectFile = context.GetProjectFile();
            this.language2 = language;
            this.isInline = excludeXmlComment;
            this.isStatic = isTestMethod;
            try
            {
                if (!this.isStatic)
                {
                    if (language != CodeLanguage.TypeScript)
                    {
                        this.generatedComment = CommentGeneratorBase.NormalizeDocBlock(this.ReadScriptCommentText(this.projectFile.Script, comment, out this.region), this.language2);
                    }
                    else
                    {
                        // For TypeScript the compilation unit is fetched from the parser service,
                        // and comment text is adopted only when exactly one comment matches the
                        // object; zero or several matches leave generatedComment unassigned.
                        ITypeScriptCompilationUnit unit = null;
                        if (this.projectFile != null)
                        {
                            unit = ((IParserService) ServiceManager.Services.GetService(typeof(IParserService))).GetCompilationUnitFromProjectFile(this.projectFile) as ITypeScriptCompilationUnit;
                        }
                        if (unit != null)
                        {
                            if (unit.Comments != null)
                            {
                                CommentCollection commentCollection = unit.Comments.SearchByParent(comment);
                                if ((commentCollection != null) && (commentCollection.Count == 1))
                                {
                                    this.region = commentCollection[0].Region;
                                    this.generatedComment = commentCollection[0].Text;
                                }
                            }
                        }
                    }
                    if (excludeXmlComment)
                    {
                        this.generatedComment = string.Empty;
                    }
                }
                else
                {
                    this.generatedComment = string.Empty;
                }
            }
            catch
            {
                // Any failure while reading clears the comment instead of logging it.
                this.generatedComment = string.Empty;
            }
            this.lineIndex = 0;
            this.sourceText = testMethodCode;
            this.owner2 = comment;
            this.ReturnType = string.Empty;
            this.identifier = testMethodCode;
            this.TypeParameters = null;
            this.ParentFullName = string.Empty;
            this.IsReturnNullable = false;
            this.ParentKind = string.Empty;
            // Only TypeScript members get a parent kind here, chosen as class, enum or interface;
            // any other object leaves it empty.
            if (comment is ITypeScriptMember)
            {
                ITypeScriptType parent = ((ITypeScriptMember) comment).Parent;
                if (parent is ITypeScriptClass)
                {
                    this.ParentKind = "class";
                }
                else if (parent is ITypeScriptEnum)
                {
                    this.ParentKind = "enum";
                }
                else if (parent is ITypeScriptInterface)
                {
                    this.ParentKind = "interface";
                }
            }
        }

        /// <summary>
        /// Builds from a Visual Studio automation element, using the caller-supplied comment text
        /// and type reference instead of reading them from source.
        /// </summary>
        public CodeMemberComment(ProjectFileContext context, object codeElement, CodeLanguage language, vsCMAccess access, string existingComment, string memberText, CodeTypeRef typeRef, bool excludeXmlComment, bool isTestMethod)
        {
            this.element = context;
            this.language2 = language;
            this.isInline = excludeXmlComment;
            this.isStatic = isTestMethod;
            try
            {
                if (!this.isStatic)
                {
                    if (excludeXmlComment)
                    {
                        this.generatedComment = string.Empty;
                    }
                    else
                    {
                        this.generatedComment = CommentGeneratorBase.NormalizeDocBlock(existingComment, this.language2);
                    }
                }
                else
                {
                    this.generatedComment = string.Empty;
                }
            }
            catch
            {
                this.generatedComment = string.Empty;
            }
            // The automation access value is converted to member modifiers and stored as an
            // integer.
            this.lineIndex = (int) CommentGeneratorBase.ToMemberModifiers(access);
            this.sourceText = memberText;
            this.owner2 = codeElement;
            this.ReturnType = CodeDomHelper.GetTypeName(typeRef);
            // The type checks are independent, so a later match would overwrite an earlier one; an
            // element matching none leaves identifier unassigned.
            if (codeElement is CodeFunction2)
            {
                this.identifier = ((CodeFunction2) codeElement).Name;
            }
            if (codeElement is CodeProperty)
            {
                this.identifier = ((CodeProperty) codeElement).Name;
            }
            if (codeElement is CodeEvent)
            {
                this.identifier = ((CodeEvent) codeElement).Name;
            }
            if (codeElement is CodeVariable2)
            {
                this.identifier = ((CodeVariable2) codeElement).Name;
            }
            try
            {
                // Parent is read by reflection because the element is typed as object; class,
                // interface and struct are tried in that order.
                object objA = ReflectionUtility.GetProperty("Parent", codeElement);
                CodeClass2 class2 = objA as CodeClass2;
                if (class2 != null)
                {
                    this.ParentFullName = class2.FullName;
                    // For a class named "Ns.Box<T>", IndexOf('<') is 6 and the name becomes
                    // "Ns.Box"; a name starting with '<' is left as is, and interface and struct
                    // names are never stripped.
                    if (this.ParentFullName.IndexOf('<') > 0)
                    {
                        this.ParentFullName = this.ParentFullName.Substring(0, this.ParentFullName.IndexOf('<'));
                    }
                    this.ParentKind = "class";
                }
                else
                {
                    CodeInterface2 interface2 = objA as CodeInterface2;
                    if (interface2 != null)
                    {
                        this.ParentFullName = interface2.FullName;
                        this.ParentKind = "interface";
                    }
                    else
                    {
                        CodeStruct2 struct2 = objA as CodeStruct2;
                        if (struct2 != null)
                        {
                            this.ParentFullName = struct2.FullName;
                            this.ParentKind = "struct";
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // On failure the parent data is reset to empty and the exception logged, so
                // construction still completes.
                this.ParentFullName = string.Empty;
                this.ParentKind = string.Empty;
                UnhandledExceptionManager.LogExceptionHandler(exception);
            }
        }

        /// <summary>
        /// Builds from syntax and symbol objects reached through reflection accessors; the base
        /// constructor stores context, descriptor, language and the exclusion flag.
        /// </summary>
        public CodeMemberComment(ProjectFileContext context, object part, object node, object descriptor, CodeLanguage language, bool excludeXmlComment) : base(context, descriptor, language, excludeXmlComment)
        {
            ApiTopicWriter service = (ApiTopicWriter) ServiceManager.Services.GetService(typeof(ApiTopicWriter));
            object target = SyntaxNodeAccessor.ParentProperty().GetValue(descriptor, null);
            if (target != null)
            {
                // For Visual Basic, a type block or enum block parent is replaced by its opening
                // statement, so the code element is created from that statement rather than the
                // whole block.
                if (this.Language == CodeLanguage.Basic)
                {
                    Type objA = target.GetType();
                    if (objA == TypeBlockReflector.SyntaxType())
                    {
                        target = TypeBlockReflector.Begin().GetValue(target, null);
                    }
                    else if (ReferenceEquals(objA, EnumBlockSyntaxAccessor.EnumBlockSyntaxType()))
                    {
                        target = EnumBlockSyntaxAccessor.EnumStatementProperty().GetValue(target, null);
                    }
                }
            }
            // The code element is created from whichever target remains, even a null one, before
            // the symbol is examined.
            this.CommentNode = CodeElementFactory.CreateCodeElement(context, target, part, language, excludeXmlComment, true);
            this.SourceSymbol = node;
            if (this.SourceSymbol != null)
            {
                object obj3 = SymbolReflection.ContainingTypeProperty().GetValue(this.SourceSymbol, null);
                this.identifier = (string) SymbolReflection.NameProperty().GetValue(this.SourceSymbol, null);
                // For containing type "Ns.Widget" and name "Resize", sourceText becomes
                // "Ns.Widget.Resize".
                this.sourceText = string.Concat(obj3.ToString(), ".", this.identifier);
                // Modifiers come from the symbol's declared accessibility, then shadowing
                // modifiers found through the descriptor are added.
                MemberModifiers modifiers = service.GetMemberModifiers(this.SourceSymbol, (int) SymbolReflection.DeclaredAccessibilityProperty().GetValue(this.SourceSymbol, null));
                modifiers = service.AddShadowingModifiers(this.SourceSymbol, descriptor, modifiers);
                this.lineIndex = (int) modifiers;
                object obj4 = obj3;
                if (obj4 != null)
                {
                    // Only a named-type container supplies type parameters, parent name and kind;
                    // each branch returns, so nothing after this block runs when a symbol exists.
                    if (NamedTypeReflection.NamedTypeType().IsAssignableFrom(obj4.GetType()))
                    {
                        object p = NamedTypeReflection.TypeParametersProperty().GetValue(obj4, null);
                        this.TypeParameters = service.ToStringArray(p);
                        this.ParentFullName = obj4.ToString();
                        // The byte values 5, 7, 2 and 10 are mapped to enum, interface, class and
                        // struct; any other value leaves ParentKind unset.
                        switch (((byte) TypeSymbolAccessor.TypeKindProperty().GetValue(obj4, null)))
                        {
                            case 5:
                                this.ParentKind = "enum";
                                return;

                            case 7:
                                this.ParentKind = "interface";
                                return;

                            case 2:
                                this.ParentKind = "class";
                                return;

                            case 10:
                                this.ParentKind = "struct";
                                return;
                        }
                    }
                    return;
                }
            }
            else
            {
                // With no parent syntax, the declaration diagnostics are requested with two null
                // arguments and each one is logged; identifier, source text and parent data stay
                // unset.
                IEnumerable enumerable = SemanticModelAccessor.GetDeclarationDiagnosticsMethod().Invoke(part, new object[2]) as IEnumerable;
                if (enumerable != null)
                {
                    IEnumerator enumerator = enumerable.GetEnumerator();
                    if (enumerator != null)
                    {
                        while (enumerator.MoveNext())
                        {
                            object current = enumerator.Current;
                            object message = DiagnosticAccessor.GetMessageMethod().Invoke(current, new object[1]);
                            // A null message logs the prefix alone, since concatenating null adds
                            // nothing.
                            UnhandledExceptionManager.LogHandler("CodeMember symbol error: " + ((message == null) ? null : message.ToString()));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Null after any constructor other than the fourth.
        /// </summary>
        public object GetCommentNode()
        {
            return this.CommentNode;
        }

        /// <summary>
        /// Empty after the script constructor and unassigned after the fourth.
        /// </summary>
        public string GetReturnType()
        {
            return this.ReturnType;
        }

        /// <summary>
        /// False unless the member-model constructor found a nullable return type.
        /// </summary>
        public bool IsReturnNullable2()
        {
            return this.IsReturnNullable;
        }

        public override string GetSummaryTemplate()
        {
            throw new NotImplementedException();
        }

        public override string GetMemberTemplate(bool excludeMultilineText)
        {
            throw new NotImplementedException();
        }

        public override string GetTypeTemplate(bool preserveExistingEntries)
        {
            throw new NotImplementedException();
        }

        public override void InsertComment(TextSelection selection)
        {
            throw new NotImplementedException();
        }
    }
}
