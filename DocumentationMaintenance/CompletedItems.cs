/*
 * Wraps a delegate or enum declaration and turns it into documentation comment text. The
 * declaration can come from a reflection-style IDelegate/IEnum, an EnvDTE code element, or an
 * untyped object read through reflection property accessors. For delegates, each constructor
 * collects the return type, its nullability, the type parameter names and one ParameterRuleArgs
 * per parameter; the enum constructors hand everything to the base class. GetSummaryTemplate turns
 * these into rule arguments, finds the matching rule and builds the comment text.
 * GetMemberTemplate inserts that text into the file, GetTypeTemplate inserts the exclude markup
 * instead, and InsertComment toggles comment state at the selection or at the end of the
 * declaration header.
 */
using System.Collections.Generic;
using TalreLio.CodeObjectModel.Reflection;
using System;
using TalreLio.LorvoLor;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Adds delegate-specific data (return type, return nullability, parameters) to the shared
    /// CodeTypeElement state, so delegate rules can match on it.
    /// </summary>
    internal class DelegateAdapter : CodeTypeElement
    {
        #region Constructors

        /// <summary>
        /// The return type name is resolved even when InvokeMethod is null, because
        /// GetReturnTypeName receives the invoke method itself as an argument.
        /// </summary>
        public DelegateAdapter(ProjectFileContext a, TalreLio.CodeObjectModel.Reflection.IDelegate ti, bool preserveWhitespace, bool conditionalCompilation) : base(a, ti, preserveWhitespace, conditionalCompilation)
        {
            this.m_returnType = GetReturnTypeName(ti.ReturnType, ti.InvokeMethod);
            if (ti.InvokeMethod != null)
            {
                typeParameterNames = HelpTopicWriter.GetTypeParameterNames(ti.InvokeMethod);
                if (ti.InvokeMethod.ReturnType != null)
                {
                    m_returnTypeNullable = ti.InvokeMethod.ReturnType.IsNullable;
                }
            }
            // Starts as an empty array, so a delegate with no invoke method or a null parameter
            // collection reports zero parameters instead of a null array.
            this.parameters = new TalreLio.GhostDoc.ParameterRuleArgs[0];
            if (ti.InvokeMethod != null)
            {
                TalreLio.CodeObjectModel.Reflection.ParameterCollection pc = ti.InvokeMethod.Parameters;
                if (pc != null)
                {
                    int length = pc.Count;
                    this.parameters = new TalreLio.GhostDoc.ParameterRuleArgs[length];
                    for (int j = 0; j < length; ++j)
                    {
                        TalreLio.CodeObjectModel.Reflection.IParameter pi = pc[j];

                        // A parameter with no resolvable type is treated as non-nullable.
                        bool nullable = false;
                        if (pi.ReturnType != null)
                        {
                            nullable = pi.ReturnType.IsNullable;
                        }

                        // Each parameter's type name is resolved against the invoke method, and
                        // its modifier enum is passed on as an int.
                        this.parameters[j] = new TalreLio.GhostDoc.ParameterRuleArgs(Rules(), GetReturnTypeName(pi.ReturnType, ti.InvokeMethod), nullable, pi.Name, (int) pi.Modifier, language2);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the same data from the EnvDTE code model, where type names and nullability come
        /// from CodeDomHelper rather than from the element itself.
        /// </summary>
        public DelegateAdapter(ProjectFileContext a, EnvDTE.CodeDelegate cd, TalreLio.GhostDoc.CodeLanguage cl, bool preserveWhitespace, bool conditionalCompilation) : base(a, cd, cl, cd.Access, cd.DocComment, cd.FullName, preserveWhitespace, conditionalCompilation)
        {
            EnvDTE.CodeElements cpc = cd.Parameters;
            this.parameters = new TalreLio.GhostDoc.ParameterRuleArgs[cpc.Count];
            for (int j = 0; j < cpc.Count; ++j)
            {
                // EnvDTE collections are 1-based, so loop index 0 reads Item(1) and the last index
                // reads Item(Count).
                EnvDTE.CodeParameter cp = (EnvDTE.CodeParameter) cpc.Item(j + 1);

                string type = CodeDomHelper.GetTypeName(cp.Type);

                string name = cp.Name;
                this.parameters[j] = new TalreLio.GhostDoc.ParameterRuleArgs(Rules(), type, CodeDomHelper.IsNullableType(cp.Type), name, CodeDomHelper.GetParameterModifiers(cp, cl), cl);
            }

            this.typeParameterNames = CodeDomHelper.GetGenericParameters(cd, cl);

            this.m_returnType = CodeDomHelper.GetTypeName(cd.Type);
            this.m_returnTypeNullable = CodeDomHelper.IsNullableType(cd.Type);
        }

        /// <summary>
        /// This constructor fills the delegate fields only when codeElement exists and its type is
        /// assignable to the named-type type; in every other case it assigns none of them.
        /// </summary>
        public DelegateAdapter(ProjectFileContext a, object obj, object cc, TalreLio.GhostDoc.CodeLanguage tpc, bool isVb) : base(a, obj, cc, tpc, isVb)
        {
            if (codeElement != null)
            {
                // The converter comes from the service manager and is used to flatten type
                // parameters, trim type names and read nullability and modifiers.
                ApiTopicWriter natToDomConverter = (ApiTopicWriter) TalreLio.Core.Services.ServiceManager.Services.GetService(typeof (ApiTopicWriter));
                if (NamedTypeReflection.NamedTypeType().IsAssignableFrom(codeElement.GetType()))
                {
                    this.typeParameterNames = natToDomConverter.ToStringArray(NamedTypeReflection.TypeParametersProperty().GetValue(codeElement, null));

                    // The invoke method is read through reflection, so a null result just skips
                    // the return type and parameters.
                    object method = NamedTypeReflection.DelegateInvokeMethodProperty().GetValue(codeElement, null);
                    if (method != null)
                    {
                        object returntype = MethodSymbolAccessor.ReturnTypeProperty().GetValue(method, null);
                        if (returntype != null)
                        {
                            // The return type text is the symbol's ToString() form, not a trimmed
                            // name like the parameter types below.
                            this.m_returnType = returntype.ToString();
                            this.m_returnTypeNullable = natToDomConverter.IsNullableType(returntype);
                        }

                        System.Collections.IEnumerable parameters = MethodSymbolAccessor.ParametersProperty().GetValue(method, null) as System.Collections.IEnumerable;
                        if (parameters != null)
                        {
                            // The array is sized from the collection's Length property, read by
                            // reflection, and then filled in enumeration order, with j as the
                            // write position.
                            this.parameters = new TalreLio.GhostDoc.ParameterRuleArgs[(int) TalreLio.Core.Utils.ReflectionUtility.GetProperty("Length", parameters)];
                            int j = 0;
                            System.Collections.IEnumerator ie = parameters.GetEnumerator();
                            while (ie.MoveNext())
                            {
                                object param = ie.Current;

                                // Despite the variable names, parameterType holds the symbol's
                                // Name and goes into the name slot, while prefix holds the trimmed
                                // type name and goes into the type slot.
                                string parameterType = (string) SymbolReflection.NameProperty().GetValue(param, null);
                                // If the parameter has no symbol type, the type slot stays an
                                // empty string.
                                string prefix = string.Empty;

                                object paramReturnType = ParameterSymbolReflection.GetSymbolType().GetValue(param, null);
                                if (paramReturnType != null)
                                {
                                    prefix = natToDomConverter.GetTrimmedName(paramReturnType);
                                }

                                this.parameters[j++] = new TalreLio.GhostDoc.ParameterRuleArgs(Rules(), prefix, natToDomConverter.IsNullableType(paramReturnType), parameterType, natToDomConverter.GetParameterModifiers(param), tpc);
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Returns the stored array itself, not a copy.
        /// </summary>
        public TalreLio.GhostDoc.ParameterRuleArgs[] GetParameters() => this.parameters;

        public string GetReturnType() => this.m_returnType;

        public bool GetReturnsNullable() => this.m_returnTypeNullable;

        #endregion

        /// <summary>
        /// The checks run in a fixed order. A non-empty ContentSeparator wins outright, and missing
        /// source text yields null. The rule lookup comes next and throws if no rule matches, even
        /// for comments that are later dropped as exclude or inheritdoc. Finally, an excluded
        /// element keeps its comment only when the matched rule is enabled.
        /// </summary>
        public override string GetSummaryTemplate()
        {
            if (!string.IsNullOrEmpty(ContentSeparator()))
            {
                return ContentSeparator();
            }

            if (this.sourceText == null)
            {
                return null;
            }

            // Packs line index, return type data, source text, type parameters, parameters and the
            // existing generated comment, so rule matching can see the whole delegate.
            TalreLio.LorvoLor.DelegateRuleArgs r = new DelegateRuleArgs(Rules(), lineIndex, this.m_returnType, this.m_returnTypeNullable, sourceText, this.typeParameterNames, this.parameters, generatedComment, language2);
            TalreLio.GhostDoc.DelegateRule rule = Rules().DelegateRules.FindMatchingRule(r);
            if (rule == null)
            {
                throw new Exception("No default rule for delegate found.");
            }

            if (CommentGeneratorBase.IsExcludeTag(generatedComment) || CommentGeneratorBase.IsInheritDocTag(generatedComment))
            {
                return null;
            }
            
            if (IsExcluded())
            {
                if (!rule.Enabled)
                {
                    return null;
                }
            }

            string ruleText = string.Empty;
            // When owner2 is itself a comment target, this adapter is passed as the build context;
            // otherwise owner2 is passed.
            if (IsCommentTarget(this.owner2))
            {
                ruleText = DocCommentBuilder2.BuildDocComment<TalreLio.LorvoLor.DelegateRuleArgs>(this.element, rule, r, this);
            }
            else
            {
                ruleText = DocCommentBuilder2.BuildDocComment<TalreLio.LorvoLor.DelegateRuleArgs>(this.element, rule, r, this.owner2);
            }

            return ruleText;
        }

        /// <summary>
        /// Does not write anything when the summary is null, so ContentSeparator text and built
        /// comments are the only things inserted.
        /// </summary>
        public override string GetMemberTemplate(bool back_off)
        {
            string s = this.GetSummaryTemplate();
            if (s == null)
            {
                return null;
            }

            DocCommentUpdater.InsertDocComment(this.element, language2, this.owner2, s, generatedComment, projectFile, region, isInline, back_off);

            return s;
        }

        public override string GetTypeTemplate(bool back_off)
        {
            // Always inserts the exclude markup, without consulting any rule.
            string s = CommentGeneratorBase.ExcludeMarkup;
            DocCommentUpdater.InsertDocComment(this.element, language2, this.owner2, s, generatedComment, projectFile, region, isInline, back_off);
            return s;
        }

        /// <summary>
        /// The else branch casts owner2 to EnvDTE.CodeDelegate, so that branch requires such an
        /// owner. It places the toggle at the end of the delegate header rather than at the
        /// selection.
        /// </summary>
        public override void InsertComment(EnvDTE.TextSelection ts)
        {
            if (this.owner2 is TalreLio.CodeObjectModel.Reflection.IClassContent || IsCommentTarget(this.owner2))
            {
                CommentToggler.ToggleComment(ts, true);
            }
            else
            {
                CommentToggler.ToggleCommentAt(ts, true, ((EnvDTE.CodeDelegate) this.owner2).GetEndPoint(EnvDTE.vsCMPart.vsCMPartHeader));
            }
        }
        
        #region Fields

        /// <summary>
        /// These fields are read by the accessors and by GetSummaryTemplate.
        /// </summary>
        string m_returnType;
        TalreLio.GhostDoc.ParameterRuleArgs[] parameters;
        bool m_returnTypeNullable;

        #endregion
    }

    /// <summary>
    /// Follows the same comment flow as DelegateAdapter, but has no return type or parameters; all
    /// three constructors only forward to the base class.
    /// </summary>
    internal class EnumAdapter : CodeTypeElement
    {
        #region Constructors

        public EnumAdapter(ProjectFileContext a, TalreLio.CodeObjectModel.Reflection.IEnum me, bool preserveWhitespace, bool conditionalCompilation): base(a, me, preserveWhitespace, conditionalCompilation)
        {
        }

        public EnumAdapter(ProjectFileContext a, EnvDTE.CodeEnum ce, TalreLio.GhostDoc.CodeLanguage cl, bool preserveWhitespace, bool conditionalCompilation) : base(a, ce, cl, ce.Access, ce.DocComment, ce.FullName, preserveWhitespace, conditionalCompilation)
        {
        }

        public EnumAdapter(ProjectFileContext a, object obj, object cc, TalreLio.GhostDoc.CodeLanguage tpc, bool isVb) : base(a, obj, cc, tpc, isVb)
        {
        }

        #endregion

        /// <summary>
        /// Uses the same order of checks as the delegate version, so a missing enum rule throws
        /// before the exclude and inheritdoc checks.
        /// </summary>
        public override string GetSummaryTemplate()
        {
            if (!string.IsNullOrEmpty(ContentSeparator()))
            {
                return ContentSeparator();
            }

            if (sourceText == null)
            {
                return null;
            }

            // Enum rule arguments carry only the line index, source text, existing comment and
            // language.
            TalreLio.LorvoLor.EnumRuleArgs r = new EnumRuleArgs(Rules(), lineIndex, sourceText, generatedComment, language2);
            TalreLio.GhostDoc.EnumRule rule = Rules().EnumRules.FindMatchingRule(r);
            if (rule == null)
            {
                throw new Exception(@"No default rule for enum found.");
            }

            if (CommentGeneratorBase.IsExcludeTag(generatedComment) || CommentGeneratorBase.IsInheritDocTag(generatedComment))
            {
                return null;
            }
            
            if (IsExcluded())
            {
                if (!rule.Enabled)
                {
                    return null;
                }
            }

            string ruleText = string.Empty;
            if (IsCommentTarget(this.owner2))
            {
                ruleText = DocCommentBuilder2.BuildDocComment<TalreLio.LorvoLor.EnumRuleArgs>(this.element, rule, r, this);
            }
            else
            {
                ruleText = DocCommentBuilder2.BuildDocComment<TalreLio.LorvoLor.EnumRuleArgs>(this.element, rule, r, this.owner2);
            }

            return ruleText;
        }

        /// <summary>
        /// Returns null and inserts nothing when no summary text is produced.
        /// </summary>
        public override string GetMemberTemplate(bool back_off)
        {
            string s = this.GetSummaryTemplate();
            if (s == null)
            {
                return null;
            }

            DocCommentUpdater.InsertDocComment(this.element, language2, this.owner2, s, generatedComment, projectFile, region, isInline, back_off);

            return s;
        }

        public override string GetTypeTemplate(bool back_off)
        {
            // Inserts the exclude markup unconditionally.
            string s = CommentGeneratorBase.ExcludeMarkup;
            DocCommentUpdater.InsertDocComment(this.element, language2, this.owner2, s, generatedComment, projectFile, region, isInline, back_off);
            return s;
        }

        /// <summary>
        /// The else branch requires owner2 to be an EnvDTE.CodeEnum and anchors the toggle at the
        /// end of the enum header.
        /// </summary>
        public override void InsertComment(EnvDTE.TextSelection ts)
        {
            if (this.owner2 is TalreLio.CodeObjectModel.Reflection.IClassContent || IsCommentTarget(this.owner2))
            {
                CommentToggler.ToggleComment(ts, true);
            }
            else
            {
                CommentToggler.ToggleCommentAt(ts, true, ((EnvDTE.CodeEnum) this.owner2).GetEndPoint(EnvDTE.vsCMPart.vsCMPartHeader));
            }
        }
    }
}
