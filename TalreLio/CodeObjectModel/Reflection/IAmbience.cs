using System;
using TalreLio.CodeObjectModel.Reflection.CompilationUnit;
using TalreLio.CodeObjectModel.Reflection.DeclarationBody;
using TalreLio.CodeObjectModel.Reflection.DeclarationBody.Members;
using TalreLio.CodeObjectModel.Reflection.DeclarationBody.TypeParameters;

namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// Defines the properties and operations of code ambience conversions.
    /// </summary>
    public interface IAmbience
    {
        /// <summary>
        /// Gets or sets the conversion flags.
        /// </summary>
        /// <value>The conversion flags.</value>
        Conversions Conversions { get; set; }

        /// <summary>
        /// Gets the use static method message.
        /// </summary>
        /// <value>The use static method message.</value>
        string UseStaticMethodMessage { get; }

        /// <summary>
        /// Converts the specified using.
        /// </summary>
        /// <param name="us">The u.</param>
        string Convert(IUsing us);

        /// <summary>
        /// Converts the specified type.
        /// </summary>
        /// <param name="c">The type.</param>
        string Convert(IClassInterface c);

        /// <summary>
        /// Converts the specified delegate.
        /// </summary>
        /// <param name="d">The d.</param>
        string Convert(IDelegate d);

        /// <summary>
        /// Converts the specified enum.
        /// </summary>
        /// <param name="en">The en.</param>
        string Convert(IEnum en);

        /// <summary>
        /// Converts the specified enum member.
        /// </summary>
        /// <param name="em">The em.</param>
        string Convert(IEnumMember em);

        /// <summary>
        /// Converts the specified indexer.
        /// </summary>
        /// <param name="indx">The indx.</param>
        string Convert(IIndexer indx);

        /// <summary>
        /// Converts the specified field.
        /// </summary>
        /// <param name="field">The field.</param>
        string Convert(IField field);

        /// <summary>
        /// Converts the constant.
        /// </summary>
        /// <param name="constant">The constant.</param>
        string Convert(IConstant constant);

        /// <summary>
        /// Converts the constant with specified literal.
        /// </summary>
        /// <param name="constant">The constant.</param>
        /// <param name="literal">The literal.</param>
        string Convert(IConstant constant, ILiteral literal);

        /// <summary>
        /// Converts the constant.
        /// </summary>
        /// <param name="constant">The constant.</param>
        string Convert(ILocalConstant constant);

        /// <summary>
        /// Converts the specified property.
        /// </summary>
        /// <param name="property">The property.</param>
        string Convert(IProperty property);

        /// <summary>
        /// Converts the specified event.
        /// </summary>
        /// <param name="e">The e.</param>
        string Convert(IEvent e);

        /// <summary>
        /// Converts the specified m.
        /// </summary>
        /// <param name="m">The m.</param>
        string Convert(IMethod m);

        /// <summary>
        /// Converts the specified parameter.
        /// </summary>
        /// <param name="param">The param.</param>
        string Convert(IParameter param);

        /// <summary>
        /// Converts the specified var.
        /// </summary>
        /// <param name="var">The var.</param>
        string Convert(IVariable var);

        /// <summary>
        /// Converts the specified parameters.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        string Convert(ParameterCollection parameters);

        /// <summary>
        /// Converts the name and parameters of the specified method (without its return type).
        /// </summary>
        /// <param name="m">The method.</param>
        /// <param name="parameters">The parameters.</param>
        string Convert(IMethod m, ParameterCollection parameters);

        /// <summary>
        /// Converts the specified indexer.
        /// </summary>
        /// <param name="indx">The indexer.</param>
        /// <param name="parameters">The parameters.</param>
        string Convert(IIndexer indx, ParameterCollection parameters);

        /// <summary>
        /// Converts the specified event.
        /// </summary>
        /// <param name="e">The event.</param>
        /// <param name="parameters">The parameters.</param>
        string Convert(IEvent e, ParameterCollection parameters);

        /// <summary>
        /// Converts to parameter.
        /// </summary>
        /// <param name="var">The local variable.</param>
        /// <param name="isOptional">if set to <c>true</c> [is optional].</param>
        /// <param name="defaultValue">The default value.</param>
        /// <param name="newName">The new name.</param>
        string ConvertToParameter(ILocalVariable var, bool isOptional, string defaultValue, string newName);

        /// <summary>
        /// Converts to definition of field to property.
        /// </summary>
        /// <param name="newFieldName">Name of the new field.</param>
        /// <param name="field">The field.</param>
        /// <param name="property">The property.</param>
        /// <param name="indentText">The indent text.</param>
        string ConvertFieldToProperty(string newFieldName, IField field, IProperty property, string indentText);

        /// <summary>
        /// Converts to definition of method to property.
        /// </summary>
        /// <param name="method">The method.</param>
        /// <param name="property">The property.</param>
        /// <param name="indentText">The indent text.</param>
        string ConvertMethodToProperty(IMethod method, IProperty property, string indentText);

        /// <summary>
        /// Converts to comment script code.
        /// </summary>
        string ConvertToComment();

        /// <summary>
        /// Converts to return script code.
        /// </summary>
        string ConvertToReturn();

        /// <summary>
        /// Converts the specified return type.
        /// </summary>
        /// <param name="returnType">Type of the return.</param>
        /// <param name="unit">The unit.</param>
        string Convert(IReturnType returnType, ICompilationUnit unit);

        /// <summary>
        /// Converts the specified type parameters.
        /// </summary>
        /// <param name="typeParameters">The type parameters.</param>
        string Convert(ClassBaseCollection typeParameters);

        /// <summary>
        /// Converts to interface definition.
        /// </summary>
        /// <param name="namespaceDeclaration">The namespace declaration.</param>
        /// <param name="usings">The usings.</param>
        /// <param name="members">The members.</param>
        /// <param name="interfaceName">Name of the interface.</param>
        /// <param name="typeParameters">The type parameters.</param>
        string ConvertToInterface(INamespaceDeclaration namespaceDeclaration, UsingMemberListDictionary usings, MemberCollection members, string interfaceName, ClassBaseCollection typeParameters);

        /// <summary>
        /// Converts to type definition of the type implementation of interface.
        /// </summary>
        /// <param name="currentTypeDeclaration">The current type declaration.</param>
        /// <param name="currentType">The current type.</param>
        /// <param name="fullClassBaseName">Full name of the class base.</param>
        /// <param name="typeParameters">The type parameters.</param>
        string ConvertTypeImplements(ITypeDeclaration currentTypeDeclaration, IClassInterface currentType, string fullClassBaseName, ClassBaseCollection typeParameters);

        /// <summary>
        /// Converts to method definition of method implementation of interface.
        /// </summary>
        /// <param name="member">The member.</param>
        /// <param name="fullClassBaseName">Full name of the class base.</param>
        string ConvertMethodImplements(IMember member, string fullClassBaseName);

        /// <summary>
        /// Converts the specified method.
        /// </summary>
        /// <param name="method">The method.</param>
        /// <param name="methodBody">The method body.</param>
		/// <param name="indentText">The indent text.</param>
        string ConvertToMethod(IMethod method, string methodBody, string indentText);

        /// <summary>
        /// Converts to method invoke.
        /// </summary>
        /// <param name="method">The method.</param>
        /// <param name="includeEndOfStatement">if set to <c>true</c> include end of statement.</param>
        string ConvertToMethodInvoke(IMethod method, bool includeEndOfStatement);

        /// <summary>
        /// Converts to type script-code.
        /// </summary>
        /// <param name="imports">The imports.</param>
        /// <param name="namespaceImports">The namespace imports.</param>
        /// <param name="newNamespace">The new namespace.</param>
        /// <param name="type">The type.</param>
        string ConvertToType(string imports, string namespaceImports, string newNamespace, string type);

        /// <summary>
        /// Converts to start namespace declaration code.
        /// </summary>
        /// <param name="newNamespace">The new namespace.</param>
        string ConvertToStartNamespaceDeclaration(string newNamespace);

        /// <summary>
        /// Converts to end namespace declaration code.
        /// </summary>
        string ConvertToEndNamespaceDeclaration();

        /// <summary>
        /// Gets the string which represent the specified modifier.
        /// </summary>
        /// <param name="modifier">The modifier.</param>
        string GetModifierString(MemberModifiers modifier);

        /// <summary>
        /// Gets the name of the constructor.
        /// </summary>
        /// <param name="method">The method.</param>
        string GetConstructorName(IMethod method);

        /// <summary>
        /// Gets the end of statement.
        /// </summary>
        string GetEndOfStatement();

        /// <summary>
        /// Converts to attribute script-code.
        /// </summary>
        /// <param name="targets">The targets.</param>
        /// <param name="attributeTypeName">Name of the type.</param>
        /// <param name="arguments">The arguments.</param>
        /// <param name="existingAttributeSections">The existing attribute sections.</param>
        string ConvertToAttribute(AttributeTargets targets, string attributeTypeName, string[] arguments, AttributeSectionCollection existingAttributeSections);

        /// <summary>
        /// Converts to modifiers script-code.
        /// </summary>
        /// <param name="modifier">The modifier.</param>
        string ConvertModifiers(MemberModifiers modifier);

        /// <summary>
        /// Converts to part (partial or module) type.
        /// </summary>
        /// <param name="fullTypeName">Full name of the type.</param>
        string ConvertToPartType(string fullTypeName);

        /// <summary>
        /// Converts to method definition.
        /// </summary>
        /// <param name="method">The method.</param>
        /// <param name="modifiers">The modifiers.</param>
        /// <param name="methodBody">The method body.</param>
		/// <param name="indentText">The indent text.</param>
		/// <param name="fullClassBaseNameImplementation">The full name of the class base implementation.</param>
        string ConvertToMethod(IMethod method, MemberModifiers modifiers, string methodBody, string indentText, string fullClassBaseNameImplementation);

        /// <summary>
        /// Converts to property definition.
        /// </summary>
        /// <param name="property">The property.</param>
        /// <param name="modifiers">The modifiers.</param>
        /// <param name="getBody">The get body.</param>
        /// <param name="setBody">The set body.</param>
		/// <param name="indentText">The indent text.</param>
		/// <param name="fullClassBaseNameImplementation">The full name of the class base implementation.</param>
        string ConvertToProperty(IProperty property, MemberModifiers modifiers, string getBody, string setBody, string indentText, string fullClassBaseNameImplementation);

        /// <summary>
        /// Converts to indexer definition.
        /// </summary>
        /// <param name="indexer">The indexer.</param>
        /// <param name="modifiers">The modifiers.</param>
        /// <param name="getBody">The get body.</param>
        /// <param name="setBody">The set body.</param>
		/// <param name="indentText">The indent text.</param>
        string ConvertToIndexer(IIndexer indexer, MemberModifiers modifiers, string getBody, string setBody, string indentText);

        /// <summary>
        /// Converts to event definition.
        /// </summary>
        /// <param name="ev">The event.</param>
        /// <param name="modifiers">The modifiers.</param>
		/// <param name="fullClassBaseNameImplementation">The full name of the class base implementation.</param>
        string ConvertToEvent(IEvent ev, MemberModifiers modifiers, string fullClassBaseNameImplementation);

		/// <summary>
		/// Converts to regiotn with content script-code.
		/// </summary>
		/// <param name="regionCaption">The region caption.</param>
		/// <param name="regionContent">Content of the region.</param>
		string ConvertToRegionWithContent(string regionCaption, string regionContent);
    }
}
