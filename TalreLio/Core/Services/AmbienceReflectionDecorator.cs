/*
 * Wraps one IAmbience instance and implements the same interface by passing every call, with its
 * arguments unchanged, to that instance and returning its string as is. The wrapped object is the
 * only state. It is set once in the constructor and never replaced, so every conversion, including
 * the Conversions setting, reaches the same target. No member adds to, alters or caches the
 * output, so what callers get depends only on which ambience was wrapped. AmbienceService, for
 * example, builds one around a C# or Visual Basic generator, chosen from the file extension or
 * from the parsed compilation unit's language.
 */
using System;
using System.Text;
using TalreLio.CodeObjectModel.Reflection;
using ZetaLongPaths;
namespace TalreLio.Core.Services
{
	/// <summary>
	/// Wraps a language ambience and forwards every conversion
	/// request to it.
	/// </summary>
	public sealed class AmbienceReflectionDecorator : IAmbience
	{
		/// <summary>
		/// Holds the wrapped ambience that every member below calls; it is assigned only in the
		/// constructor.
		/// </summary>
		IAmbience decorator;
		/// <summary>
		/// The argument is stored without a null check, so a null value is accepted here and fails
		/// with a NullReferenceException only when a member first dereferences it.
		/// </summary>
		public AmbienceReflectionDecorator(IAmbience conv)
		{
			decorator = conv;
		}

		/// <summary>
		/// No copy of the setting is kept. Reads return the wrapped ambience's current value, and
		/// writes change that object, so anyone else holding the same inner instance sees the new
		/// value too.
		/// </summary>
		public Conversions Conversions
		{
			get { return decorator.Conversions; }
			set { decorator.Conversions = value; }
		}

		#region IAmbience Members

		public string UseStaticMethodMessage
		{
			get { return decorator.UseStaticMethodMessage; }
		}

		public string Convert(IUsing us)
		{
			return decorator.Convert(us);
		}

		public string Convert(IClassInterface c)
		{
			return decorator.Convert(c);
		}

		public string Convert(IField field)
		{
			return decorator.Convert(field);
		}

		public string Convert(IConstant constant)
		{
			return decorator.Convert(constant);
		}

		/// <summary>
		/// The constant and the literal are handed over as a pair; how they are combined into text
		/// is decided entirely by the wrapped ambience.
		/// </summary>
		public string Convert(IConstant constant, ILiteral literal)
		{
			return decorator.Convert(constant, literal);
		}
		
		public string Convert(ILocalConstant constant)
		{
			return decorator.Convert(constant);
		}

		public string Convert(IVariable var)
		{
			return decorator.Convert(var);
		}

		public string Convert(IProperty property)
		{
			return decorator.Convert(property);
		}

		/// <summary>
		/// Both arguments go through untouched, so any context the output depends on comes from the
		/// compilation unit the caller passes.
		/// </summary>
		public string Convert(IReturnType returnType, ICompilationUnit unit)
		{
			return decorator.Convert(returnType, unit);
		}

		public string Convert(IEvent e)
		{
			return decorator.Convert(e);
		}

		public string Convert(IIndexer indx)
		{
			return decorator.Convert(indx);
		}

		public string Convert(IMethod m)
		{
			return decorator.Convert(m);
		}

		public string Convert(IParameter param)
		{
			return decorator.Convert(param);
		}

		public string Convert(IEnum en)
		{
			return decorator.Convert(en);
		}

		public string Convert(IEnumMember em)
		{
			return decorator.Convert(em);
		}

		public string Convert(IDelegate d)
		{
			return decorator.Convert(d);
		}

		public string Convert(ParameterCollection parameters)
		{
			return decorator.Convert(parameters);
		}

		/// <summary>
		/// These overloads forward the member together with the caller's ParameterCollection;
		/// nothing here compares that collection with the member's own parameters.
		/// </summary>
		public string Convert(IMethod m, ParameterCollection parameters)
		{
			return decorator.Convert(m, parameters);
		}

		public string Convert(IIndexer indx, ParameterCollection parameters)
		{
			return decorator.Convert(indx, parameters);
		}

		public string Convert(IEvent e, ParameterCollection parameters)
		{
			return decorator.Convert(e, parameters);
		}

		/// <summary>
		/// isOptional, defaultValue and newName reach the wrapped ambience as given, with no
		/// validation or defaulting here.
		/// </summary>
		public string ConvertToParameter(ILocalVariable var, bool isOptional, string defaultValue, string newName)
		{
			return decorator.ConvertToParameter(var, isOptional, defaultValue, newName);
		}

		public string ConvertFieldToProperty(string newFieldName, IField field, IProperty property, string indentText)
		{
			return decorator.ConvertFieldToProperty(newFieldName, field, property, indentText);
		}

		public string ConvertMethodToProperty(IMethod method, IProperty property, string indentText)
		{
			return decorator.ConvertMethodToProperty(method, property, indentText);
		}

		public string ConvertToComment()
		{
			return decorator.ConvertToComment();
		}

		public string ConvertToReturn()
		{
			return decorator.ConvertToReturn();
		}

		public string Convert(ClassBaseCollection typeParameters)
		{
			return decorator.Convert(typeParameters);
		}

		public string ConvertToInterface(
			INamespaceDeclaration namespaceDeclaration,
			UsingMemberListDictionary usings,
			MemberCollection members,
			string interfaceName,
			ClassBaseCollection typeParameters)
		{
			// Arguments keep the interface's parameter order exactly, and the same holds for every
			// multi-argument forward below.
			return decorator.ConvertToInterface(
				namespaceDeclaration,
				usings,
				members,
				interfaceName,
				typeParameters);
		}

		public string ConvertTypeImplements(
			ITypeDeclaration currentTypeDeclaration,
			IClassInterface currentType,
			string fullClassBaseName,
			ClassBaseCollection typeParameters)
		{
			return decorator.ConvertTypeImplements(
				currentTypeDeclaration,
				currentType,
				fullClassBaseName,
				typeParameters);
		}

		public string ConvertMethodImplements(IMember member, string fullClassBaseName)
		{
			return decorator.ConvertMethodImplements(member, fullClassBaseName);
		}

		public string ConvertToMethod(IMethod method, string methodBody, string indentText)
		{
			return decorator.ConvertToMethod(method, methodBody, indentText);
		}

		/// <summary>
		/// This five-argument overload forwards to the matching five-argument overload, not to the
		/// three-argument one above, so each keeps its own formatting.
		/// </summary>
		public string ConvertToMethod(
			IMethod method,
			MemberModifiers modifiers,
			string methodBody,
			string indentText,
			string fullClassBaseNameImplementation)
		{
			return decorator.ConvertToMethod(
				method,
				modifiers,
				methodBody,
				indentText,
				fullClassBaseNameImplementation);
		}

		public string ConvertToMethodInvoke(IMethod method, bool includeEndOfStatement)
		{
			return decorator.ConvertToMethodInvoke(
				method,
				includeEndOfStatement);
		}

		/// <summary>
		/// GetModifierString and ConvertModifiers both take MemberModifiers, but each forwards to
		/// its own counterpart, so their results may differ.
		/// </summary>
		public string GetModifierString(MemberModifiers modifier)
		{
			return decorator.GetModifierString(modifier);
		}

		public string ConvertToType(
			string imports,
			string namespaceImports,
			string newNamespace,
			string type)
		{
			// All four parameters are strings, so swapping two of them here would still compile
			// but would put, for example, the namespace text in the imports slot of the generated
			// type.
			return decorator.ConvertToType(
				imports,
				namespaceImports,
				newNamespace,
				type);
		}

		/// <summary>
		/// Start and end namespace text are produced by independent calls; nothing here checks that
		/// an end is emitted for each start, so keeping them paired is up to the caller.
		/// </summary>
		public string ConvertToStartNamespaceDeclaration(string newNamespace)
		{
			return decorator.ConvertToStartNamespaceDeclaration(newNamespace);
		}

		public string ConvertToEndNamespaceDeclaration()
		{
			return decorator.ConvertToEndNamespaceDeclaration();
		}

		public string GetConstructorName(IMethod method)
		{
			return decorator.GetConstructorName(method);
		}

		public string GetEndOfStatement()
		{
			return decorator.GetEndOfStatement();
		}

		/// <summary>
		/// The existing attribute sections are passed through as given, so any decision based on
		/// attributes already present is made by the wrapped ambience.
		/// </summary>
		public string ConvertToAttribute(
			AttributeTargets targets,
			string attributeTypeName,
			string[] arguments,
			AttributeSectionCollection existingAttributeSections)
		{
			return decorator.ConvertToAttribute(
				targets,
				attributeTypeName,
				arguments,
				existingAttributeSections);
		}

		public string ConvertModifiers(MemberModifiers modifier)
		{
			return decorator.ConvertModifiers(modifier);
		}

		public string ConvertToPartType(string fullTypeName)
		{
			return decorator.ConvertToPartType(fullTypeName);
		}
		
		public string ConvertToProperty(
			IProperty property,
			MemberModifiers modifiers,
			string getBody,
			string setBody,
			string indentText,
			string fullClassBaseNameImplementation)
		{
			return decorator.ConvertToProperty(
				property,
				modifiers,
				getBody,
				setBody,
				indentText,
				fullClassBaseNameImplementation);
		}
		
		public string ConvertToIndexer(
			IIndexer indexer,
			MemberModifiers modifiers,
			string getBody,
			string setBody,
			string indentText)
		{
			return decorator.ConvertToIndexer(
				indexer,
				modifiers,
				getBody,
				setBody,
				indentText);
		}

		public string ConvertToEvent(
			IEvent ev,
			MemberModifiers modifiers,
			string fullClassBaseNameImplementation)
		{
			return decorator.ConvertToEvent(
				ev,
				modifiers,
				fullClassBaseNameImplementation);
		}

		/// <summary>
		/// Caption and content are forwarded unchanged, so any escaping or indentation of the
		/// region content happens in the wrapped ambience or in the caller.
		/// </summary>
		public string ConvertToRegionWithContent(string regionCaption, string regionContent)
		{
			return decorator.ConvertToRegionWithContent(
				regionCaption,
				regionContent);
		}

		#endregion




	}
}
