/*
 * Base class for language ambiences. It stores a Conversions flag value for each instance and
 * declares every IAmbience member abstract, so the concrete generators produce all of the text.
 * The flag value starts at 31 and can be read or replaced through the Conversions property. Each
 * HasOption method reports whether one power-of-two bit of that value is set. The value is kept as
 * the enum type but is tested through int casts, so combinations that no named enum member stands
 * for work just the same.
 */
using System;
using System.CodeDom;
using TalreLio.CodeObjectModel.Reflection;
namespace ErrorReporting
{
	/// <summary>
	/// Converts types, classes, methods and names
	/// back and forth from flat text format to fully
	/// qualified language element names.
	/// </summary>
	internal abstract class AbstractAmbience : IAmbience
	{
		/// <summary>
		/// Composite format string with one placeholder that wraps its argument in square brackets;
		/// for example string.Format(AttributeFormat, "Serializable") gives "[Serializable]".
		/// </summary>
		protected const string AttributeFormat = "[{0}]";
		/// <summary>
		/// 31 is 1 + 2 + 4 + 8 + 16, so on a new instance HasOptionOne through HasOptionSixteen
		/// return true, while HasOptionThirtyTwo and HasOptionSixtyFour return false.
		/// </summary>
		Conversions conversions = (Conversions)31;

		protected AbstractAmbience()
		{
		}

		/// <summary>
		/// The setter accepts any value, including bits above 64 that no method here tests; such
		/// bits are stored but never read.
		/// </summary>
		public Conversions Conversions
		{
			get { return conversions; }
			set { conversions = value; }
		}

		/// <summary>
		/// Masks out one bit and compares it with itself; with the default of 31, 31 &amp; 16 is
		/// 16, so this returns true.
		/// </summary>
		public bool HasOptionSixteen()
		{
			return ((int)conversions & 16) == 16;
		}

		public bool HasOptionOne()
		{
			return ((int)conversions & 1) == 1;
		}

		/// <summary>
		/// With the default of 31 this returns false, since 31 &amp; 32 is 0; only a value set
		/// through the property can turn it on.
		/// </summary>
		public bool HasOptionThirtyTwo()
		{
			return ((int)conversions & 32) == 32;
		}

		public bool HasOptionTwo()
		{
			return ((int)conversions & 2) == 2;
		}

		public bool HasOptionFour()
		{
			return ((int)conversions & 4) == 4;
		}

		public bool HasOptionEight()
		{
			return ((int)conversions & 8) == 8;
		}

		/// <summary>
		/// 64 is the highest bit any method here tests.
		/// </summary>
		public bool HasOptionSixtyFour()
		{
			return ((int)conversions & 64) == 64;
		}
		
		#region IAmbience Members

		/// <summary>
		/// Every interface member is abstract, so a subclass must implement each overload
		/// separately, including both ConvertToMethod signatures and all Convert overloads; this
		/// base supplies none of the output text.
		/// </summary>
		public abstract string UseStaticMethodMessage {get;}
		public abstract string Convert(IUsing us);
		public abstract string Convert(IClassInterface c);
		public abstract string Convert(IDelegate d);
		public abstract string Convert(IEnum en);
		public abstract string Convert(IEnumMember em);
		public abstract string Convert(IField field);
		public abstract string Convert(IConstant constant);
		public abstract string Convert(IConstant constant, ILiteral literal);
		public abstract string Convert(ILocalConstant constant);
		public abstract string Convert(IProperty property);
		public abstract string Convert(IEvent e);
		public abstract string Convert(IIndexer indx);
		public abstract string Convert(IMethod m);
		public abstract string Convert(IParameter param);
		public abstract string Convert(IVariable var);
		public abstract string Convert(ParameterCollection parameters);
		public abstract string Convert(IMethod m, ParameterCollection parameters);
		public abstract string Convert(IIndexer indx, ParameterCollection parameters);
		public abstract string Convert(IEvent e, ParameterCollection parameters);
		public abstract string ConvertToParameter(ILocalVariable var, bool isOptional, string defaultValue, string newName);
		public abstract string ConvertFieldToProperty(string newFieldName, IField field, IProperty property, string indentText);
		public abstract string ConvertMethodToProperty(IMethod method, IProperty property, string indentText);
		public abstract string ConvertToComment();
		public abstract string ConvertToReturn();
		public abstract string Convert(IReturnType returnType, ICompilationUnit unit);
		public abstract string Convert(ClassBaseCollection typeParameters);
		public abstract string ConvertToInterface(INamespaceDeclaration namespaceDeclaration, UsingMemberListDictionary usings, MemberCollection members, string interfaceName, ClassBaseCollection typeParameters);
		public abstract string ConvertTypeImplements(ITypeDeclaration currentTypeDeclaration, IClassInterface currentType, string fullClassBaseName, ClassBaseCollection typeParameters);
		public abstract string ConvertMethodImplements(IMember member, string fullClassBaseName);
		public abstract string ConvertToMethod(IMethod method, string methodBody, string indentText);
		public abstract string ConvertToMethodInvoke(IMethod method, bool includeEndOfStatement);
		public abstract string ConvertToType(string imports,string namespaceImports, string newNamespace,string type);
		public abstract string ConvertToStartNamespaceDeclaration(string newNamespace);
		public abstract string ConvertToEndNamespaceDeclaration();
		public abstract string GetModifierString(MemberModifiers modifier);
		public abstract string GetConstructorName(IMethod method);
		public abstract string GetEndOfStatement();
		public abstract string ConvertToAttribute(AttributeTargets targets, string attributeTypeName, string[] arguments, AttributeSectionCollection existingAttributeSections);
		public abstract string ConvertModifiers(MemberModifiers modifier);
		public abstract string ConvertToPartType(string fullTypeName);
		public abstract string ConvertToMethod(IMethod method, MemberModifiers modifiers, string methodBody, string indentText, string fullClassBaseNameImplementation);
		public abstract string ConvertToProperty(IProperty property, MemberModifiers modifiers, string getBody, string setBody, string indentText, string fullClassBaseNameImplementation);
		public abstract string ConvertToIndexer(IIndexer indexer, MemberModifiers modifiers, string getBody, string setBody, string indentText);
		public abstract string ConvertToEvent(IEvent ev, MemberModifiers modifiers, string fullClassBaseNameImplementation);
		public abstract string ConvertToRegionWithContent(string regionCaption, string regionContent);
		#endregion
	}
}
