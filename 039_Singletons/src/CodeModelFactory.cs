/*
 * Maps a single code-model object to the matching documentation adapter, so callers get a
 * DocCommentBase without knowing which object model produced the element. CreateCodeElement tests
 * the element against three families in turn. First come the reflection code-model interfaces,
 * then the EnvDTE automation types, then Roslyn syntax nodes matched by the full name of their
 * runtime type. Branches are tried top to bottom and the first match wins, so an object that
 * satisfies several tests takes the earliest branch. If nothing matches, or the element is null,
 * the result is null.
 */
namespace Singletons {
    /// <summary>
    /// Holds no state; every call works only on its arguments and the services it looks up.
    /// </summary>
    internal static class CodeModelFactory {
        /// <summary>
        /// Returns an adapter for element, or null. For reflection and EnvDTE elements, parent is
        /// ignored. For syntax nodes, parent is passed into the adapter, and most of those
        /// constructors take parent before element and do not take secondFlag.
        /// </summary>
        public static DocCommentBase CreateCodeElement(DocumentContext context, object element, object parent, TalreLio.GhostDoc.CodeLanguage language, bool firstFlag, bool secondFlag) {
            // A null element skips every branch and falls through to the final return null.
            if (element != null) {
                // A type declaration is swapped for its Parent before any test, so the chain
                // classifies the parent instead. For example, a declaration whose Parent is an
                // IClass yields a CodeClassAdapter for that parent.
                if (element is TalreLio.CodeObjectModel.Reflection.ITypeDeclaration) {
                    element = ((TalreLio.CodeObjectModel.Reflection.ITypeDeclaration)element).Parent;
                }

                // Classes and modules share the IClassBase-based class adapter; the cast through
                // as relies on both satisfying IClassBase.
                if (element is TalreLio.CodeObjectModel.Reflection.IClass || element is TalreLio.CodeObjectModel.Reflection.IModule) {
                    return new CodeClassAdapter(context, element as TalreLio.CodeObjectModel.Reflection.IClassBase, firstFlag, secondFlag);
                } else if (element is TalreLio.CodeObjectModel.Reflection.INamespaceDeclaration) {
                    return new CodeNamespaceAdapter(context, element as TalreLio.CodeObjectModel.Reflection.INamespaceDeclaration, firstFlag, secondFlag);
                } else if (element is TalreLio.CodeObjectModel.Reflection.ICompilationUnit) {
                    return new CodeFileAdapter(context, element as TalreLio.CodeObjectModel.Reflection.ICompilationUnit, firstFlag);
                } else if (element is TalreLio.CodeObjectModel.Reflection.IProjectFile) {
                    return new CodeFileAdapter(context, language, firstFlag);
                } else if (element is TalreLio.CodeObjectModel.Reflection.IInterface) {
                    return new CodeInterfaceAdapter(context, element as TalreLio.CodeObjectModel.Reflection.IInterface, firstFlag, secondFlag);
                } else if (element is TalreLio.CodeObjectModel.Reflection.IStruct) {
                    return new CodeStructAdapter(context, element as TalreLio.CodeObjectModel.Reflection.IStruct, firstFlag, secondFlag);
                } else if (element is TalreLio.CodeObjectModel.Reflection.IEnum) {
                    return new CodeEnumAdapter(context, element as TalreLio.CodeObjectModel.Reflection.IEnum, firstFlag, secondFlag);
                } else if (element is TalreLio.CodeObjectModel.Reflection.IDelegate) {
                    return new CodeDelegateAdapter(context, element as TalreLio.CodeObjectModel.Reflection.IDelegate, firstFlag, secondFlag);
                } else if (element is TalreLio.CodeObjectModel.Reflection.IEnumMember) {
                    return new CodeEnumMemberAdapter(context, element as TalreLio.CodeObjectModel.Reflection.IEnumMember, firstFlag, secondFlag);
                } else if (element is TalreLio.CodeObjectModel.Reflection.IEvent) {
                    return new CodeEventAdapter(context, element as TalreLio.CodeObjectModel.Reflection.IEvent, firstFlag, secondFlag);
                } else if (element is TalreLio.CodeObjectModel.Reflection.IConstant) {
                    return new CodeFieldAdapter(context, element as TalreLio.CodeObjectModel.Reflection.IConstant, firstFlag, secondFlag);
                } else if (element is TalreLio.CodeObjectModel.Reflection.IField) {
                    return new CodeFieldAdapter(context, element as TalreLio.CodeObjectModel.Reflection.IField, firstFlag, secondFlag);
                } else if (element is TalreLio.CodeObjectModel.Reflection.IMethod) {
                    return new CodeMethodAdapter(context, element as TalreLio.CodeObjectModel.Reflection.IMethod, firstFlag, secondFlag);
                } else if (element is TalreLio.CodeObjectModel.Reflection.IPropertyBase) {
                    return new CodePropertyAdapter(context, element as TalreLio.CodeObjectModel.Reflection.IPropertyBase, firstFlag, secondFlag);
                } else if (element is EnvDTE.CodeNamespace) {
                    return new CodeNamespaceAdapter(context, element as EnvDTE.CodeNamespace, language, firstFlag, secondFlag);
                } else if (element is EnvDTE80.CodeClass2) {
                    return new CodeClassAdapter(context, element as EnvDTE80.CodeClass2, language, firstFlag, secondFlag);
                } else if (element is EnvDTE80.CodeInterface2) {
                    return new CodeInterfaceAdapter(context, element as EnvDTE80.CodeInterface2, language, firstFlag, secondFlag);
                } else if (element is EnvDTE80.CodeStruct2) {
                    return new CodeStructAdapter(context, element as EnvDTE80.CodeStruct2, language, firstFlag, secondFlag);
                } else if (element is EnvDTE.CodeEnum) {
                    return new CodeEnumAdapter(context, element as EnvDTE.CodeEnum, language, firstFlag, secondFlag);
                } else if (element is EnvDTE.CodeDelegate) {
                    return new CodeDelegateAdapter(context, element as EnvDTE.CodeDelegate, language, firstFlag, secondFlag);
                } else if (element is EnvDTE80.CodeEvent) {
                    return new CodeEventAdapter(context, element as EnvDTE80.CodeEvent, language, firstFlag, secondFlag);
                } else if (element is EnvDTE80.CodeVariable2) {
                    var variable = (EnvDTE80.CodeVariable2)element;
                    // GetParent is called once for the null check and again for the type test. A
                    // variable whose parent is null or is not a CodeEnum drops through to the
                    // field adapter below.
                    if (InstanceHolder009.GetParent(variable) != null) {
                        if (InstanceHolder009.GetParent(variable) is EnvDTE.CodeEnum) {
                            return new CodeEnumMemberAdapter(context, element as EnvDTE80.CodeVariable2, language, firstFlag, secondFlag);
                        }
                    }

                    // Reached for any CodeVariable2 not inside a CodeEnum, including one with no
                    // parent.
                    return new CodeFieldAdapter(context, element as EnvDTE80.CodeVariable2, language, firstFlag, secondFlag);
                } else if (element is EnvDTE80.CodeFunction2) {
                    return new CodeMethodAdapter(context, element as EnvDTE80.CodeFunction2, language, firstFlag, secondFlag);
                } else if (element is EnvDTE.CodeProperty) {
                    return new CodePropertyAdapter(context, element as EnvDTE.CodeProperty, language, firstFlag, secondFlag);
                } else if (element is TalreLio.CodeObjectModel.Reflection.IScriptFunction) {
                    return new CodeScriptFunctionAdapter(context, element as TalreLio.CodeObjectModel.Reflection.IScriptFunction, firstFlag, secondFlag);
                } else if (element is TalreLio.CodeObjectModel.Reflection.IScriptVariable) {
                    return new CodeScriptVariableAdapter(context, element as TalreLio.CodeObjectModel.Reflection.IScriptVariable, firstFlag, secondFlag);
                } else if (element is TalreLio.CodeObjectModel.Reflection.ITypeScriptClass) {
                    return new CodeTypeScriptClassAdapter(context, element as TalreLio.CodeObjectModel.Reflection.ITypeScriptClass, firstFlag, secondFlag);
                } else if (element is TalreLio.CodeObjectModel.Reflection.ITypeScriptInterface) {
                    return new CodeTypeScriptInterfaceAdapter(context, element as TalreLio.CodeObjectModel.Reflection.ITypeScriptInterface, firstFlag, secondFlag);
                } else if (element is TalreLio.CodeObjectModel.Reflection.ITypeScriptEnum) {
                    return new CodeTypeScriptEnumAdapter(context, element as TalreLio.CodeObjectModel.Reflection.ITypeScriptEnum, firstFlag, secondFlag);
                } else if (element is TalreLio.CodeObjectModel.Reflection.ITypeScriptMethod) {
                    return new CodeTypeScriptMethodAdapter(context, element as TalreLio.CodeObjectModel.Reflection.ITypeScriptMethod, firstFlag, secondFlag);
                } else if (element is TalreLio.CodeObjectModel.Reflection.ITypeScriptProperty) {
                    return new CodeTypeScriptPropertyAdapter(context, element as TalreLio.CodeObjectModel.Reflection.ITypeScriptProperty, firstFlag, secondFlag);
                } else if (element is TalreLio.CodeObjectModel.Reflection.ITypeScriptMemberVariable) {
                    return new CodeTypeScriptMemberVariableAdapter(context, element as TalreLio.CodeObjectModel.Reflection.ITypeScriptMemberVariable, firstFlag, secondFlag);
                } else if (element is TalreLio.CodeObjectModel.Reflection.ITypeScriptVariable) {
                    return new CodeTypeScriptVariableAdapter(context, element as TalreLio.CodeObjectModel.Reflection.ITypeScriptVariable, firstFlag, secondFlag);
                } else {
                    // The resolver is fetched from the service container on every pass through
                    // this branch, but only the field and C# event-field cases call it.
                    var resolver = (IObjectResolver)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IObjectResolver));
                    var elementType = InstanceHolder1310.GetObjectType(element);
                    object eventValue;
                    // The switch compares exact full names, so a derived or differently named
                    // syntax type will not match here and falls to the marker tests below.
                    string typeName = InstanceHolder113.GetFullName(elementType);
                    switch (typeName) {
                        case "Microsoft.CodeAnalysis.CSharp.Syntax.NamespaceDeclarationSyntax":
                        case "Microsoft.CodeAnalysis.VisualBasic.Syntax.NamespaceStatementSyntax":
                        // Namespace adapters are the one syntax case that keeps element before
                        // parent and forwards both flags.
                        case "Microsoft.CodeAnalysis.VisualBasic.Syntax.NamespaceBlockSyntax":return new CodeNamespaceAdapter(context, element, parent, firstFlag, secondFlag);
                        case "Microsoft.CodeAnalysis.CSharp.Syntax.ClassDeclarationSyntax":
                        case "Microsoft.CodeAnalysis.VisualBasic.Syntax.ClassStatementSyntax":
                        // For example, a C# class node whose runtime type is
                        // ClassDeclarationSyntax produces CodeClassAdapter(context, parent,
                        // element, language, firstFlag). Visual Basic class and module statements
                        // share this case.
                        case "Microsoft.CodeAnalysis.VisualBasic.Syntax.ModuleStatementSyntax":return new CodeClassAdapter(context, parent, element, language, firstFlag);
                        case "Microsoft.CodeAnalysis.CSharp.Syntax.InterfaceDeclarationSyntax":
                        case "Microsoft.CodeAnalysis.VisualBasic.Syntax.InterfaceStatementSyntax":return new CodeInterfaceAdapter(context, parent, element, language, firstFlag);
                        case "Microsoft.CodeAnalysis.CSharp.Syntax.StructDeclarationSyntax":
                        case "Microsoft.CodeAnalysis.VisualBasic.Syntax.StructureStatementSyntax":return new CodeStructAdapter(context, parent, element, language, firstFlag);
                        // For a Visual Basic enum block, the adapter is built from a value read
                        // off the block through EnumTypeHelper, not from the block itself. This
                        // differs from the enum statement case just below.
                        case "Microsoft.CodeAnalysis.VisualBasic.Syntax.EnumBlockSyntax":return new CodeEnumAdapter(context, parent, EnumTypeHelper.GetValue(RuntimeHelper.GetRuntimeMember(), element, null), language, firstFlag);
                        case "Microsoft.CodeAnalysis.CSharp.Syntax.EnumDeclarationSyntax":
                        case "Microsoft.CodeAnalysis.VisualBasic.Syntax.EnumStatementSyntax":return new CodeEnumAdapter(context, parent, element, language, firstFlag);
                        case "Microsoft.CodeAnalysis.CSharp.Syntax.DelegateDeclarationSyntax":
                        case "Microsoft.CodeAnalysis.VisualBasic.Syntax.DelegateStatementSyntax":return new CodeDelegateAdapter(context, parent, element, language, firstFlag);
                        case "Microsoft.CodeAnalysis.CSharp.Syntax.FieldDeclarationSyntax":
                        // Field declarations pass both the raw node and the resolver's result for
                        // it, so the adapter receives two views of the same element.
                        case "Microsoft.CodeAnalysis.VisualBasic.Syntax.FieldDeclarationSyntax":return new CodeFieldAdapter(context, parent, element, resolver.Resolve(element), language, firstFlag);
                        case "Microsoft.CodeAnalysis.CSharp.Syntax.EnumMemberDeclarationSyntax":
                        case "Microsoft.CodeAnalysis.VisualBasic.Syntax.EnumMemberDeclarationSyntax":return new CodeEnumMemberAdapter(context, parent, element, language, firstFlag);
                        case "Microsoft.CodeAnalysis.CSharp.Syntax.EventDeclarationSyntax":return new CodeEventAdapter(context, parent, element, language, firstFlag);
                        // A C# event field is not wrapped directly; the adapter receives whatever
                        // the resolver returns for the node.
                        case "Microsoft.CodeAnalysis.CSharp.Syntax.EventFieldDeclarationSyntax":return new CodeEventAdapter(context, parent, resolver.Resolve(element), language, firstFlag);
                        case "Microsoft.CodeAnalysis.VisualBasic.Syntax.EventStatementSyntax":
                            // For a Visual Basic event statement, a value is first read from the
                            // node. Its runtime type decides which object the adapter wraps.
                            eventValue = ObjectValueHelper.GetValue(ValueAccessHelper.GetMember(), element);
                            // If the value's runtime type equals the marker type, that value
                            // becomes the adapter's element; otherwise the statement node itself
                            // is used.
                            if (TypeEqualityHelper.AreEqual(InstanceHolder1310.GetObjectType(eventValue), CodeTypeKindHelper.GetMarkerType())) {
                                return new CodeEventAdapter(context, parent, eventValue, language, firstFlag);
                            }

                            // Also covers a read value of any other type, so this case always
                            // returns an adapter.
                            return new CodeEventAdapter(context, parent, element, language, firstFlag);
                    }

                    // No exact name matched, so kind-marker types are tried next with the Matches
                    // test. As with the main chain, the first test that succeeds decides the
                    // adapter.
                    if (SelfHolder1352.Matches(elementType, ClassKindMarker.GetMarkerType())) {
                        return new CodeMethodAdapter(context, parent, element, language, firstFlag);
                    } else if (SelfHolder1352.Matches(elementType, PropertyKindMarker.GetMarkerType())) {
                        return new CodePropertyAdapter(context, parent, element, language, firstFlag);
                    } else if (TypeEqualityHelper.AreEqual(elementType, VariableKindMarker.GetMarkerType()) || SelfHolder1352.Matches(elementType, VariableKindMarker.GetMarkerType())) {
                        // A variable-kind node is still wrapped as a property. The member read
                        // here is used in place of the node when its runtime type equals the class
                        // marker type.
                        var variableValue = ObjectValueHelper.GetValue(VariableKindMarker.GetMember(), element);
                        if (TypeEqualityHelper.AreEqual(InstanceHolder1310.GetObjectType(variableValue), ClassTypeMarker.GetMarkerType())) {
                            return new CodePropertyAdapter(context, parent, variableValue, language, firstFlag);
                        }

                        return new CodePropertyAdapter(context, parent, element, language, firstFlag);
                    } else if (SelfHolder1352.Matches(elementType, MethodKindMarker.GetMarkerType())) {
                        var methodValue = ObjectValueHelper.GetValue(MethodKindMarker.GetMember(), element);
                        if (TypeEqualityHelper.AreEqual(InstanceHolder1310.GetObjectType(methodValue), MethodTypeMarker.GetMarkerType())) {
                            return new CodeMethodAdapter(context, parent, methodValue, language, firstFlag);
                        }

                        return new CodeMethodAdapter(context, parent, element, language, firstFlag);
                    }
                }
            }

            // Reached for a null element, or for a syntax object that matches no full name in the
            // switch and none of the kind-marker tests.
            return null;
        }
    }
}
