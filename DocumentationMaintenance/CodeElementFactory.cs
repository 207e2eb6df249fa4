/*
 * Maps a code element from one of several code models to the comment generator that documents it,
 * or returns null when nothing fits. The element is tested against a fixed sequence of type
 * checks, and the first one that matches decides the result. Elements from the TalreLio reflection
 * interfaces are handled first, then EnvDTE code-model types, then script and TypeScript types. A
 * type declaration is first swapped for its parent element before any check runs. Every branch
 * passes on the context and the deleteOldComment flag, and most also pass removeExternal.
 */
namespace DocumentationMaintenance
{
    #region


    using Microsoft.VisualStudio.Shell;

    using TalreLio.CodeObjectModel.Reflection;
    using TalreLio.Core.Services;
    using TalreLio.GhostDoc;
    using EnvDTE;
    using EnvDTE80;

    #endregion

    /// <summary>
    ///   Factory that returns the correct <see cref="CommentGeneratorBase" /> object.
    /// </summary>
    internal static class CodeElementFactory
    {
        #region Methods

        /// <summary>
        ///   Returns a suitable <see cref="CommentGeneratorBase" /> object for the specified parameter.
        /// </summary>
        /// <param name="context"> The <see cref="ProjectFileContext" /> object.</param>
        /// <param name = "codeElement">The <see cref = "object" /> to handle.</param>
        /// <param name = "additionalData">Not used.</param>
        /// <param name = "language"></param>
        /// <param name = "deleteOldComment"></param>
        /// <param name = "removeExternal"></param>
        /// <returns>A new <see cref="CommentGeneratorBase" /> object, or null if the element is not supported.</returns>
        public static CommentGeneratorBase CreateCodeElement ( ProjectFileContext context, object codeElement, object additionalData, CodeLanguage language, bool deleteOldComment, bool removeExternal )
        {
            // A null element skips every check and falls through to the null return at the end.
            if ( codeElement != null )
            {
                // The declaration is replaced by its Parent, so the checks below match the owning
                // element rather than the declaration itself. If that parent matches none of the
                // checks, the method returns null.
                if ( codeElement is ITypeDeclaration )
                {
                    codeElement = ( (ITypeDeclaration)codeElement ).Parent;
                }

                // Classes and modules share one generator, which receives the element cast to
                // IClassBase.
                if ( codeElement is IClass || codeElement is IModule )
                {
                    return new ClassDocumentation ( context, codeElement as IClassBase, deleteOldComment, removeExternal );
                }

                if ( codeElement is INamespaceDeclaration )
                {
                    return new NamespaceCodeElement ( context, codeElement as INamespaceDeclaration, deleteOldComment, removeExternal );
                }

                // A compilation unit gets a file-header builder built from the unit itself. Unlike
                // most branches, removeExternal is not passed here.
                if ( codeElement is ICompilationUnit )
                {
                    return new FileHeaderBuilder ( context, codeElement as ICompilationUnit, deleteOldComment );
                }

                // A project file also gets a file-header builder, but this overload receives the
                // language argument in place of the element. As in the branch above,
                // removeExternal is not passed.
                if ( codeElement is IProjectFile )
                {
                    return new FileHeaderBuilder ( context, language, deleteOldComment );
                }

                if ( codeElement is IInterface )
                {
                    return new InterfaceDocumentation ( context, codeElement as IInterface, deleteOldComment, removeExternal );
                }

                if ( codeElement is IStruct )
                {
                    return new StructDocumentation ( context, codeElement as IStruct, deleteOldComment, removeExternal );
                }

                if ( codeElement is IEnum )
                {
                    return new EnumAdapter ( context, codeElement as IEnum, deleteOldComment, removeExternal );
                }

                if ( codeElement is IDelegate )
                {
                    return new DelegateAdapter ( context, codeElement as IDelegate, deleteOldComment, removeExternal );
                }

                if ( codeElement is IEnumMember )
                {
                    return new EnumMemberDocumenter ( context, codeElement as IEnumMember, deleteOldComment, removeExternal );
                }

                if ( codeElement is IEvent )
                {
                    return new EventRuleTarget ( context, codeElement as IEvent, deleteOldComment, removeExternal );
                }

                // Constants and fields both map to FieldDocumenter through different constructor
                // overloads. Because the checks run in order and the first match wins, an element
                // that matched both interfaces would take this constant branch.
                if ( codeElement is IConstant )
                {
                    return new FieldDocumenter ( context, codeElement as IConstant, deleteOldComment, removeExternal );
                }

                if ( codeElement is IField )
                {
                    return new FieldDocumenter ( context, codeElement as IField, deleteOldComment, removeExternal );
                }

                if ( codeElement is IMethod )
                {
                    return new MemberDocumentation ( context, codeElement as IMethod, deleteOldComment, removeExternal );
                }

                if ( codeElement is IPropertyBase )
                {
                    return new PropertyDocumentTemplate ( context, codeElement as IPropertyBase, deleteOldComment, removeExternal );
                }

                // From here on the checks cover EnvDTE code-model types. These overloads take the
                // caller's language argument, while the reflection-model branches above do not
                // receive it.
                if ( codeElement is CodeNamespace )
                {
                    return new NamespaceCodeElement ( context, codeElement as CodeNamespace, language, deleteOldComment, removeExternal );
                }

                if ( codeElement is CodeClass2 )
                {
                    return new ClassDocumentation ( context, codeElement as CodeClass2, language, deleteOldComment, removeExternal );
                }

                if ( codeElement is CodeInterface2 )
                {
                    return new InterfaceDocumentation ( context, codeElement as CodeInterface2, language, deleteOldComment, removeExternal );
                }

                if ( codeElement is CodeStruct2 )
                {
                    return new StructDocumentation ( context, codeElement as CodeStruct2, language, deleteOldComment, removeExternal );
                }

                if ( codeElement is CodeEnum )
                {
                    return new EnumAdapter ( context, codeElement as CodeEnum, language, deleteOldComment, removeExternal );
                }

                if ( codeElement is CodeDelegate )
                {
                    return new DelegateAdapter ( context, codeElement as CodeDelegate, language, deleteOldComment, removeExternal );
                }

                if ( codeElement is CodeEvent )
                {
                    return new EventRuleTarget ( context, codeElement as CodeEvent, language, deleteOldComment, removeExternal );
                }

                // CodeVariable2 is used both for enum members and for fields, so its parent
                // decides which generator is built.
                if ( codeElement is CodeVariable2 )
                {
                    var variable = (CodeVariable2)codeElement;

                    // A variable with no parent, or whose parent is not a CodeEnum, skips this
                    // block and is treated as a field.
                    if ( CodeModelHelper.GetParent ( variable ) != null )
                    {
                        if ( CodeModelHelper.GetParent ( variable ) is CodeEnum )
                        {
                            // For example, a member inside an EnvDTE enum has a CodeEnum parent
                            // and gets an EnumMemberDocumenter.
                            return new EnumMemberDocumenter ( context, codeElement as CodeVariable2, language, deleteOldComment, removeExternal );
                        }
                    }

                    // Every other variable, including one whose parent could not be resolved, is
                    // documented as a field.
                    return new FieldDocumenter ( context, codeElement as CodeVariable2, language, deleteOldComment, removeExternal );
                }

                if ( codeElement is CodeFunction2 )
                {
                    return new MemberDocumentation ( context, codeElement as CodeFunction2, language, deleteOldComment, removeExternal );
                }

                if ( codeElement is CodeProperty )
                {
                    return new PropertyDocumentTemplate ( context, codeElement as CodeProperty, language, deleteOldComment, removeExternal );
                }

                // Script and TypeScript elements are checked last, each with its own generator and
                // no language argument.
                if ( codeElement is IScriptFunction )
                {
                    return new JavaScriptFunctionCode ( context, codeElement as IScriptFunction, deleteOldComment, removeExternal );
                }

                if ( codeElement is IScriptVariable )
                {
                    return new JavaScriptVariableCode ( context, codeElement as IScriptVariable, deleteOldComment, removeExternal );
                }

                if ( codeElement is ITypeScriptClass )
                {
                    return new TypeScriptClassDocumenter ( context, codeElement as ITypeScriptClass, deleteOldComment, removeExternal );
                }

                if ( codeElement is ITypeScriptInterface )
                {
                    return new TypeScriptInterfaceDocumenter ( context, codeElement as ITypeScriptInterface, deleteOldComment, removeExternal );
                }

                if ( codeElement is ITypeScriptEnum )
                {
                    return new TypeScriptEnumDocumenter ( context, codeElement as ITypeScriptEnum, deleteOldComment, removeExternal );
                }

                // TypeScript methods, properties and member variables each have their own
                // generator and are checked before the plain TypeScript variable test.
                if ( codeElement is ITypeScriptMethod )
                {
                    return new TypeScriptMethodDocumenter ( context, codeElement as ITypeScriptMethod, deleteOldComment, removeExternal );
                }

                if ( codeElement is ITypeScriptProperty )
                {
                    return new TypeScriptPropertyDocumenter ( context, codeElement as ITypeScriptProperty, deleteOldComment, removeExternal );
                }

                if ( codeElement is ITypeScriptMemberVariable )
                {
                    return new TypeScriptMemberDocumenter ( context, codeElement as ITypeScriptMemberVariable, deleteOldComment, removeExternal );
                }

                // This TypeScript variable check is the last one. An element that passed every
                // earlier test without matching ends up at the null return below.
                if ( codeElement is ITypeScriptVariable )
                {
                    return new TypeScriptVariableDocumenter ( context, codeElement as ITypeScriptVariable, deleteOldComment, removeExternal );
                }
            }
            
            // This line is reached for a null element or an unsupported type, so callers must
            // handle a null generator.
            return null;
        }

        #endregion
    }
}
