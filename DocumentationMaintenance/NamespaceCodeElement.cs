using TalreLio.Core.ExceptionHandling;
using TalreLio.LorvoLor;
namespace DocumentationMaintenance
{
    #region

    using System;

    using Microsoft.VisualStudio.Shell;

    using TalreLio.CodeObjectModel.Reflection;
    using TalreLio.GhostDoc;
    using EnvDTE;

    #endregion

    /// <summary>
    ///   Generates the documentation comment for a namespace.
    /// </summary>
    internal class NamespaceCodeElement : CommentGeneratorBase
    {
        #region Constructors and Destructors

        /// <summary>
        ///   Initializes a new instance of the <see cref="NamespaceCodeElement" /> class.
        /// </summary>
        /// <param name="context">The <see cref="ProjectFileContext" /> object.</param>
        /// <param name="namespaceDeclaration">
        ///   The <see cref="INamespaceDeclaration" /> object to use to retrieve information like the name of the namespace, existing comments etc.
        /// </param>
        /// <param name="deleteOldComment">Specifies if the old comment should be deleted.</param>
        /// <param name="removeExternal"></param>
        public NamespaceCodeElement ( ProjectFileContext context, INamespaceDeclaration namespaceDeclaration, bool deleteOldComment, bool removeExternal ) { element = context; isInline = deleteOldComment; isStatic = removeExternal; if ( namespaceDeclaration == null ) { return; } ICompilationUnit compunit = namespaceDeclaration.Unit; language2 = CodeLanguage.Unknown; if ( compunit.Language == ProjectLanguage.CSharp ) { language2 = CodeLanguage.CSharp; } else if ( compunit.Language == ProjectLanguage.VisualBasic ) { language2 = CodeLanguage.Basic; } try { if ( ! removeExternal ) { generatedComment = NormalizeDocBlock ( ReadCommentText ( compunit, context.GetContentBuilder ( ), namespaceDeclaration, out region ), language2 ); if ( deleteOldComment ) { generatedComment = string.Empty; } } else { generatedComment = string.Empty; } } catch ( Exception e ) { UnhandledExceptionManager.LogExceptionHandler("CodeType #ctor->existing comments: ", e); } owner2 = namespaceDeclaration; projectFile = context.GetProjectFile ( ); sourceText = namespaceDeclaration.FullyQualifiedName; identifier = namespaceDeclaration.Name; }

        /// <summary>
        ///   Initializes a new instance of the <see cref="NamespaceCodeElement" /> class.
        /// </summary>
        /// <param name="context">The <see cref="ProjectFileContext" /> object.</param>
        /// <param name="codeNamespace">
        ///   The <see cref="CodeNamespace" /> object to use to retrieve information like the name of the namespace, existing comments etc.
        /// </param>
        /// <param name="language">The language of the code.</param>
        /// <param name="deleteOldComment">Specifies if the old comment should be deleted.</param>
        /// <param name="removeExternal"></param>
        public NamespaceCodeElement ( ProjectFileContext context, CodeNamespace codeNamespace, CodeLanguage language, bool deleteOldComment, bool removeExternal ) { element = context; isInline = deleteOldComment; language2 = language; isStatic = removeExternal; if ( (object)codeNamespace == null ) { return; } try { if ( ! removeExternal ) { generatedComment = NormalizeDocBlock ( codeNamespace.DocComment, language ); if ( deleteOldComment ) { generatedComment = string.Empty; } } else { generatedComment = string.Empty; } } catch ( Exception ex ) { UnhandledExceptionManager.LogExceptionHandler("CodeNamespace #ctor->existing comments: ", ex); } owner2 = codeNamespace; sourceText = codeNamespace.FullName; identifier = codeNamespace.Name; }

        /// <summary>
        ///   Initializes a new instance of the <see cref="NamespaceCodeElement" /> class.
        /// </summary>
        /// <param name="context">The <see cref="ProjectFileContext" /> object.</param>
        /// <param name="syntaxNode">The syntax node of the namespace.</param>
        /// <param name="semanticModel">The semantic model used to resolve the namespace symbol.</param>
        /// <param name="deleteOldComment">Indicates if old comment of the item should be deleted.</param>
        /// <param name="removeExternal"></param>
        public NamespaceCodeElement ( ProjectFileContext context, object syntaxNode, object semanticModel, bool deleteOldComment, bool removeExternal ) { element = context; isInline = deleteOldComment; isStatic = removeExternal; object _namespace = ModelExtensionsReflection.GetGetDeclaredSymbol ( ).Invoke(null, new object[] { semanticModel, syntaxNode, null }); if ( _namespace == null ) { return; } Type parentType = syntaxNode.GetType(); language2 = CodeLanguage.Unknown; if ( ReferenceEquals(parentType, NamespaceDeclarationCache.NodeType ( )) ) { language2 = CodeLanguage.CSharp; } else if ( ReferenceEquals(parentType, NamespaceStatementReflector.SyntaxType ( )) || ReferenceEquals(parentType, NamespaceBlockReflector.SyntaxType ( )) ) { language2 = CodeLanguage.Basic; } try { if ( ! removeExternal ) { ApiTopicWriter codeComments = (ApiTopicWriter)TalreLio.Core.Services.ServiceManager.Services.GetService ( typeof (ApiTopicWriter) ); generatedComment = codeComments.GetCommentText ( syntaxNode, language2, true, out region ); if ( deleteOldComment ) { generatedComment = string.Empty; } } else { generatedComment = string.Empty; } } catch ( Exception e ) { UnhandledExceptionManager.LogExceptionHandler("CodeNamespace #ctor->existing comments: ", e); } owner2 = syntaxNode; projectFile = context.GetProjectFile ( ); sourceText = _namespace.ToString(); identifier = SymbolReflection.NameProperty ( ).GetValue(_namespace, null) as string; }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        ///   New comment for the <see cref="INamespaceDeclaration" /> or <see cref="CodeNamespace" /> object.
        /// </summary>
        /// <returns>New comment for the namespace.</returns>
        public override string GetSummaryTemplate ( )
        {
            // A non-empty ContentSeparator result is returned as it is. This skips the rule lookup
            // and every exclude check below.
            if ( ! string.IsNullOrEmpty(ContentSeparator ( )) )
            {
                return ContentSeparator ( );
            }
            
            // The rule arguments are built from the fully qualified name, the existing comment and
            // the language that the constructor stored.
            var args = new NamespaceRuleArgs(Rules ( ), sourceText, generatedComment, language2);
            
            var r = Rules ( ).NamespaceRules.FindMatchingRule(args);
            
            // A rule set with no matching namespace rule makes every call throw. This lookup runs
            // before the exclude checks, so an excluded namespace still needs a rule.
            if ( r == null )
            {
                throw new Exception("No default rule for namespace found.");
            }
            
            // An existing exclude or inheritdoc tag leaves the namespace untouched. Null signals
            // to callers that nothing should be written.
            if ( CommentGeneratorBase.IsExcludeTag ( generatedComment ) || CommentGeneratorBase.IsInheritDocTag ( generatedComment ) )
            {
                return null;
            }
            
            // An excluded namespace is still documented if the matched rule is enabled.
            if ( IsExcluded() )
            {
                if ( ! r.Enabled )
                {
                    return null;
                }
            }
            
            var newComment = string.Empty;

            // Comment-target owners pass this generator to the builder. Any other owner passes the
            // underlying element.
            if (IsCommentTarget(owner2))
            {
                newComment = DocCommentBuilder2.BuildDocComment(element, r, args, this);
            }
            else
            {
                newComment = DocCommentBuilder2.BuildDocComment(element, r, args, owner2);
            }

            return newComment;
        }

        /// <summary>
        ///   Creates the comment for the namespace and writes it into the document.
        /// </summary>
        /// <param name="flag"></param>
        /// <returns>The new comment, or null if no comment is created.</returns>
        public override string GetMemberTemplate ( bool flag )
        {
            // A null template means the namespace is skipped, and the document is left unchanged.
            var d = GetSummaryTemplate ( );

            if ( d == null )
            {
                return null;
            }

            // generatedComment holds the existing comment that the constructor read. It is empty
            // when deleteOldComment or removeExternal was set. isInline carries deleteOldComment.
            DocCommentUpdater.InsertDocComment ( element, language2, owner2, d, generatedComment, projectFile, region, isInline, flag );

            return d;
        }

        /// <summary>
        ///   Writes the exclude markup as the comment of the namespace.
        /// </summary>
        /// <param name="flag"></param>
        /// <returns>The written comment.</returns>
        public override string GetTypeTemplate ( bool flag )
        {
            // The exclude markup is written whatever the rules say, replacing the existing comment
            // in the same way as a generated one.
            var newComment = CommentGeneratorBase.ExcludeMarkup;

            DocCommentUpdater.InsertDocComment ( element, language2, owner2, newComment, generatedComment, projectFile, region, isInline, flag );

            return newComment;
        }

        /// <summary>
        ///  Toggles the comment at the selection, or at the header of the namespace when it is a code model namespace.
        /// </summary>
        /// <param name="textSelection"></param>
        public override void InsertComment ( TextSelection textSelection )
        {
            // Parser-based and comment-target owners toggle at the current selection. Any other
            // owner must be a CodeNamespace, or the cast below throws InvalidCastException.
            if ( owner2 is INamespaceDeclaration || IsCommentTarget ( owner2 ) )
            {
                CommentToggler.ToggleComment ( textSelection, false );

                return;
            }

            // The toggle is anchored at the namespace header rather than at the caret.
            CommentToggler.ToggleCommentAt ( textSelection, false, ((CodeNamespace)owner2).GetStartPoint(EnvDTE.vsCMPart.vsCMPartHeader) );
        }

        #endregion
    }
}
