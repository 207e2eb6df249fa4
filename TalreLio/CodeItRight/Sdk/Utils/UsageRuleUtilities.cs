/*
 * Helpers for code-analysis rules that inspect a parsed code model. They find dispose, finalize,
 * destructor, constructor and serialization members of a type by name and signature, and they walk
 * the direct base types returned by GetBaseTypes. Signature checks on parameter and return types
 * go through IsReturnTypeEqualsSpecifiedType, which looks up the named type in the owning project
 * and compares the two. Body searches turn an info object into its code-model method, then recurse
 * through statements and inner expressions, handing each expression to a matcher delegate that
 * recognises one tree shape. Every matcher first skips an optional wrapper node recognised by
 * IsExpressionHasExpressionType, then descends by first child through Unary, Primary and
 * Invocation levels; the class holds no state apart from one constant.
 */
using System;
using System.Collections;
using System.ComponentModel.Design;

using TalreLio.CodeItRight.Sdk.Core;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using CoreReflection = TalreLio.CodeItRight.Sdk.Core.Reflection;
using CoreUtils = TalreLio.CodeItRight.Sdk.Core.Utils;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.Sdk.Utils
{
	/// <summary>
	/// Rule utilities.
	/// </summary>
	public static class UsageRuleUtilities
	{
		/// <summary>
		/// Cast to ExpressionType in IsExpressionHasExpressionType. A node with this numeric type
		/// is handled exactly like ExpressionType.Expression, so every matcher unwraps it as the
		/// optional outer wrapper.
		/// </summary>
		private const int OldExpressionType = 33;
		
		#region Constructors


		#endregion

		
		#region Methods
		/// <summary>
		/// Gets the finalizer/destructor of a type.
		/// </summary>
		/// <param name="typeInfo">A type info.</param>
		/// <returns>A finalizer/destructor or <b>null</b> respectively.</returns>
		public static IMethodInfo GetFinalizer(ITypeMembersInfo typeInfo)
		{
			ProjectInfoLanguage projectLanguage = typeInfo.Project.Language;
			// The project language decides the search. C# types are scanned for a member flagged
			// IsDestructor. VB.NET types are scanned for a parameterless Finalize with a void or
			// absent return type.
			if (projectLanguage.Equals(ProjectInfoLanguage.CSharp))
			{
				return FindDestructor(typeInfo);
			}
			else
			{
				if (projectLanguage.Equals(ProjectInfoLanguage.VBNet))
				{
					return FindFinalizeMethod(typeInfo);
				}
			}
			// Reached for any language other than C# and VB.NET. No member lookup is done for
			// those, so the result is null even if the type declares a matching method.
			return null;
		}

		/// <summary>
		/// Checks if a type has or inherits a Dispose(bool) method that can be overridden.
		/// </summary>
		/// <param name="typeInfo">A type.</param>
		/// <returns></returns>
		public static bool CanOverrideDisposeBool(this ITypeMembersInfo typeInfo)
		{
			// A Dispose(bool) declared on the type is tested first. Only when none is found are
			// the entries of GetBaseTypes searched through HasBaseClassDisposeBoolMethod.
			if (FindDisposeBoolMethod(typeInfo) != null)
				return true;

			return HasBaseClassDisposeBoolMethod(typeInfo);
		}

		/// <summary>
		/// Finds the GetObjectData method of a type.
		/// </summary>
		/// <param name="typeInfo">A type info.</param>
		/// <returns>A method info or <b>null</b>.</returns>
		public static IMethodInfo FindGetObjectDataMethod(ITypeMembersInfo typeInfo)
		{
			// Members are scanned in GetMembers order, and the first non-constructor method with
			// the required name and two-parameter signature is returned. A null member array or no
			// match yields null.
			IMemberInfo[] members = typeInfo.GetMembers();
			if (members != null)
			{
				for (int i = 0; i < members.Length; i++)
				{
					IMethodInfo methodInfo = members[i] as IMethodInfo;
					if (methodInfo != null)
					{
						if (!methodInfo.IsConstructor)
						{
							// This flag from the method itself governs the name comparison and
							// both parameter-type comparisons. In a case-insensitive project,
							// "getobjectdata" therefore matches.
							bool caseSensitive = methodInfo.CaseSensitive;

							if (methodInfo.Name != null)
							{
								// Quick pre-filter: "GetObjectData" has 13 characters, so names of
								// any other length skip the string comparison.
								if (methodInfo.Name.Length == 13)
								{
									if (String.Compare(methodInfo.Name, "GetObjectData", (caseSensitive) ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
									{
										IParameterInfo[] parameters = methodInfo.GetParameters();
										if (parameters != null)
										{
											int parametersLength = parameters.Length;
											// Arity must be exactly 2, and order matters:
											// SerializationInfo first, StreamingContext second. A
											// reversed pair or a three-parameter overload is
											// rejected.
											if (parametersLength == 2)
											{
												IParameterInfo parameterInfo0 = parameters[0];
												if (IsReturnTypeEqualsSpecifiedType(parameterInfo0.ReturnType, "System.Runtime.Serialization.SerializationInfo", caseSensitive))
												{
													IParameterInfo parameterInfo1 = parameters[1];
													if (IsReturnTypeEqualsSpecifiedType(parameterInfo1.ReturnType, "System.Runtime.Serialization.StreamingContext", caseSensitive))
													{
														return methodInfo;
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Gets the deserialization constructor.
		/// </summary>
		/// <param name="typeInfo">A type.</param>
		/// <returns></returns>
		public static IMethodInfo GetDeserializationConstructor(ITypeMembersInfo typeInfo)
		{
			// Unlike FindGetObjectDataMethod, a null type info is accepted here and yields null.
			// The first constructor in member order with the (SerializationInfo, StreamingContext)
			// signature wins.
			if (typeInfo != null)
			{
				IMemberInfo[] members = typeInfo.GetMembers();
				if (members != null)
				{
					for (int i = 0; i < members.Length; i++)
					{
						IMethodInfo methodInfo = members[i] as IMethodInfo;
						if (methodInfo != null)
						{
							if (methodInfo.IsConstructor)
							{
								IParameterInfo[] parameters = methodInfo.GetParameters();
								if (parameters != null)
								{
									int parametersLength = parameters.Length;
									if (parametersLength == 2)
									{
										IParameterInfo parameterInfo0 = parameters[0];
										if (IsReturnTypeEqualsSpecifiedType(parameterInfo0.ReturnType, "System.Runtime.Serialization.SerializationInfo", methodInfo.CaseSensitive))
										{
											IParameterInfo parameterInfo1 = parameters[1];
											if (IsReturnTypeEqualsSpecifiedType(parameterInfo1.ReturnType, "System.Runtime.Serialization.StreamingContext", methodInfo.CaseSensitive))
											{
												return methodInfo;
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Checks if a method is the deserialization constructor.
		/// </summary>
		/// <param name="memberInfo">A method.</param>
		/// <returns></returns>
		public static bool IsDeserializationConstructor(IMemberInfo memberInfo)
		{
			// Applies the same signature test as GetDeserializationConstructor to one member.
			// Non-methods, ordinary methods and constructors with other parameter lists return
			// false.
			IMethodInfo methodInfo = memberInfo as IMethodInfo;
			if (methodInfo != null)
			{
				if (methodInfo.IsConstructor)
				{
					IParameterInfo[] parameters = methodInfo.GetParameters();
					if (parameters != null)
					{
						int parametersLength = parameters.Length;
						if (parametersLength == 2)
						{
							IParameterInfo parameterInfo0 = parameters[0];
							if (IsReturnTypeEqualsSpecifiedType(parameterInfo0.ReturnType, "System.Runtime.Serialization.SerializationInfo", methodInfo.CaseSensitive))
							{
								IParameterInfo parameterInfo1 = parameters[1];
								if (IsReturnTypeEqualsSpecifiedType(parameterInfo1.ReturnType, "System.Runtime.Serialization.StreamingContext", methodInfo.CaseSensitive))
								{
									return true;
								}
							}
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Checks if a method info is a VS.NET test initializer.
		/// </summary>
		/// <param name="methodInfo">A method info.</param>
		/// <returns><b>true</b> if the method is a test initializer;
		/// otherwise, <b>false</b>.</returns>
		public static bool IsVSUnitTestInitializer(IMethodInfo methodInfo)
		{
			// Every one of these must hold: the method is static, its return type's full name is
			// "System.Void", it has exactly one parameter of type TestContext, and it carries
			// either AssemblyInitializeAttribute or ClassInitializeAttribute.
			if (methodInfo.IsStatic)
			{
				if (methodInfo.ReturnType != null)
				{
					if (methodInfo.ReturnType.FullyQualifiedName != null)
					{
						// The == operator compares ordinally and with case, whatever
						// methodInfo.CaseSensitive says. The parameter and attribute checks below
						// honour that flag instead.
						if (methodInfo.ReturnType.FullyQualifiedName == "System.Void")
						{
							IParameterInfo[] parameters = methodInfo.GetParameters();
							if (parameters != null && parameters.Length == 1)
							{
								IParameterInfo parameterInfo = parameters[0];
								if (parameterInfo != null)
								{
									if (IsReturnTypeEqualsSpecifiedType(parameterInfo.ReturnType, "Microsoft.VisualStudio.TestTools.UnitTesting.TestContext", methodInfo.CaseSensitive))
									{
										// Either attribute is enough. AssemblyInitialize is tested
										// first, but the order does not change the result.
										if (RuleUtilities.HasAttribute(methodInfo, "Microsoft.VisualStudio.TestTools.UnitTesting.AssemblyInitializeAttribute", methodInfo.CaseSensitive))
										{
											return true;
										}
										else if (RuleUtilities.HasAttribute(methodInfo, "Microsoft.VisualStudio.TestTools.UnitTesting.ClassInitializeAttribute", methodInfo.CaseSensitive))
										{
											return true;
										}
									}
								}
							}
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Checks if a return type is the specified type.
		/// </summary>
		/// <param name="returnTypeInfo">A return type info.</param>
		/// <param name="specifiedTypeFullName">The specified type full name.</param>
		/// <param name="isCaseSensitive">Whether the comparison is case sensitive.</param>
		/// <returns><b>true</b> if the return type is the specified type; otherwise <b>false.</b></returns>
		public static bool IsReturnTypeEqualsSpecifiedType(IReturnTypeInfo returnTypeInfo, string specifiedTypeFullName, bool isCaseSensitive)
		{
			// A null return type info gives false. That lets callers pass parameter.ReturnType and
			// field.ReturnType without checking it themselves.
			if (returnTypeInfo != null)
			{
				// The named type is looked up for the project that owns the return type's file.
				// When the file or its project is missing, null is passed as the project name.
				ITypeInfo specifiedTypeInfo = RuleUtilities.GetTypeInfoByFullName((returnTypeInfo.ProjectFile != null && returnTypeInfo.ProjectFile.Project != null) ? returnTypeInfo.ProjectFile.Project.Name : null, specifiedTypeFullName);
				// The result is stored as ITypeInfo, so this is the interface's own GetType member
				// giving the resolved declared type, not System.Object.GetType.
				ITypeInfo returnType = returnTypeInfo.GetType();
				// Both resolved types are compared with the caller's case rule. Either may be null
				// at this point, depending on what the lookups found.
				return RuleUtilities.Compare(returnType, specifiedTypeInfo, isCaseSensitive);
			}
			return false;
		}

		/// <summary>
		/// Gets the serializable fields.
		/// </summary>
		/// <param name="typeInfo">the type.</param>
		/// <returns></returns>
		public static IFieldInfo[] GetSerializableFields(ITypeMembersInfo typeInfo)
		{
			// Collects the instance fields that lack NonSerializedAttribute and whose declared
			// type carries SerializableAttribute. The ArrayList only buffers matches until they
			// are copied into a typed array.
			ArrayList list = new ArrayList();
			IMemberInfo[] members = typeInfo.GetMembers();
			if (members != null)
			{
				for (int i = 0; i < members.Length ; i++)
				{
					IFieldInfo fieldInfo = members[i] as IFieldInfo;
					if (fieldInfo != null)
					{
						// The field's case flag is also used for the attribute lookup on the
						// field's type, not only for the field itself.
						bool fieldName_CaseSensitive = fieldInfo.CaseSensitive;

						if (!fieldInfo.IsStatic)
						{
							if (!RuleUtilities.HasAttribute(fieldInfo, "System.NonSerializedAttribute", fieldName_CaseSensitive))
							{
								if (fieldInfo.ReturnType != null)
								{
									ITypeInfo fieldReturnType = fieldInfo.ReturnType.GetType();
									if (fieldReturnType != null)
									{
										// Inclusion depends on the attribute of the field's type,
										// not of the type that contains the field. A field whose
										// type info cannot be resolved is left out.
										if (RuleUtilities.HasAttribute(fieldReturnType, "System.SerializableAttribute", fieldName_CaseSensitive))
										{
											list.Add(fieldInfo);
										}
									}
								}
							}
						}
					}
				}
			}
			// When nothing qualifies, the result is null rather than a zero-length array, so
			// callers must test for null.
			if (list.Count > 0)
			{
				IFieldInfo[] fields = new IFieldInfo[list.Count];
				// Copies list.Count elements starting at index 0. The typed array therefore keeps
				// member order.
				list.CopyTo(0, fields, 0, list.Count);
				return fields;
			}
			return null;
		}

		/// <summary>
		/// Checks if a method is the finalize method.
		/// </summary>
		/// <param name="methodInfo">A method.</param>
		/// <returns></returns>
		public static bool IsFinalizeMethod(IMethodInfo methodInfo)
		{
			// Accepts a method named "Finalize" (8 characters, compared with the method's case
			// rule) with an absent or void return type and no parameters. A null parameter array
			// counts as none. Static-ness and accessibility are not checked.
			if (methodInfo.Name != null)
			{
				if (methodInfo.Name.Length == 8)
				{
					if (String.Compare(methodInfo.Name, "Finalize", (methodInfo.CaseSensitive) ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
					{
						if ((methodInfo.ReturnType == null) || IsReturnTypeEqualsSpecifiedType(methodInfo.ReturnType, "System.Void", methodInfo.CaseSensitive))
						{
							IParameterInfo[] parameters = methodInfo.GetParameters();
							if (parameters == null || parameters.Length == 0)
							{
								return true;
							}
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Checks if a method is the dispose void method.
		/// </summary>
		/// <param name="methodInfo">A method.</param>
		/// <returns></returns>
		public static bool IsDisposeMethod(this IMethodInfo methodInfo)
		{
			// An instance Dispose() with no parameters and an absent or void return type. Static
			// methods and any overload with parameters, such as Dispose(bool), return false.
			if (!methodInfo.IsStatic)
			{
				if (methodInfo.Name != null)
				{
					if (methodInfo.Name.Length == 7)
					{
						if (String.Compare(methodInfo.Name, "Dispose", (methodInfo.CaseSensitive) ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
						{
							if ((methodInfo.ReturnType == null) || IsReturnTypeEqualsSpecifiedType(methodInfo.ReturnType, "System.Void", methodInfo.CaseSensitive))
							{
								IParameterInfo[] parameters = methodInfo.GetParameters();
								if (parameters == null || parameters.Length == 0)
								{
									return true;
								}
							}
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Checks if a method is the dispose bool method.
		/// </summary>
		/// <param name="methodInfo">A method.</param>
		/// <returns></returns>
		public static bool IsDisposeBoolMethod(IMethodInfo methodInfo)
		{
			// Same test as IsDisposeMethod, except that exactly one System.Boolean parameter is
			// required. A null parameter array fails here, whereas IsDisposeMethod reads null as
			// zero parameters.
			if (!methodInfo.IsStatic)
			{
				if (methodInfo.Name != null)
				{
					if (methodInfo.Name.Length == 7)
					{
						if (String.Compare(methodInfo.Name, "Dispose", (methodInfo.CaseSensitive) ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
						{
							if ((methodInfo.ReturnType == null) || IsReturnTypeEqualsSpecifiedType(methodInfo.ReturnType, "System.Void", methodInfo.CaseSensitive))
							{
								IParameterInfo[] parameters = methodInfo.GetParameters();
								if (parameters != null)
								{
									if (parameters.Length == 1)
									{
										IParameterInfo parameterInfo = parameters[0];
										if (IsReturnTypeEqualsSpecifiedType(parameterInfo.ReturnType, "System.Boolean", methodInfo.CaseSensitive))
										{
											return true;
										}
									}
								}
							}
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Checks if a field is the dispose bool field.
		/// </summary>
		/// <param name="fieldInfo">A field.</param>
		/// <returns></returns>
		public static bool IsDisposeBoolField(IFieldInfo fieldInfo)
		{
			// Recognises a protected instance field named "disposed" (8 characters). A field whose
			// return type is absent is accepted just like one typed System.Boolean.
			if (fieldInfo.IsProtected)
			{
				if (!fieldInfo.IsStatic)
				{
					if (fieldInfo.Name != null)
					{
						if (fieldInfo.Name.Length == 8)
						{
							if (String.Compare(fieldInfo.Name, "disposed", (fieldInfo.CaseSensitive) ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
							{
								if ((fieldInfo.ReturnType == null) || IsReturnTypeEqualsSpecifiedType(fieldInfo.ReturnType, "System.Boolean", fieldInfo.CaseSensitive))
								{
									return true;
								}
							}
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Gets the base class Finalize method.
		/// </summary>
		/// <param name="classInfo">A class.</param>
		/// <returns></returns>
		public static IMethodInfo GetBaseClassFinalizeMethod(IClassInfo classInfo)
		{
			// Walks GetBaseTypes in order, skipping entries that are not IClassInfo and classes of
			// type Struct. Returns the first base whose Finalize lookup passes IsFinalizeMethod.
			ITypeInfo[] baseTypes = classInfo.GetBaseTypes();
			if (baseTypes != null)
			{
				for (int i = 0; i < baseTypes.Length; i++)
				{
					IClassInfo baseClass = baseTypes[i] as IClassInfo;
					if (baseClass != null)
					{
						if (baseClass.ClassType != ClassInfoType.Struct)
						{
							IMemberInfo[] members = baseClass.SearchMember("Finalize");
							if (members != null)
							{
								// The lookup must return exactly one member. If SearchMember
								// reports two members named Finalize, that base is skipped
								// entirely instead of being searched for the right overload.
								if (members.Length == 1)
								{
									IMethodInfo methodInfo = members[0] as IMethodInfo;
									if (methodInfo != null)
									{
										if (IsFinalizeMethod(methodInfo))
										{
											return methodInfo;
										}
									}
								}
							}
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Gets the base class destructor.
		/// </summary>
		/// <param name="typeInfo">A class.</param>
		/// <returns></returns>
		public static IMethodInfo GetBaseClassDestructor(ITypeInfo typeInfo)
		{
			ITypeInfo[] baseTypes = typeInfo.GetBaseTypes();
			if (baseTypes != null)
			{
				for (int i = 0; i < baseTypes.Length; i++)
				{
					IClassInfo baseClass = baseTypes[i] as IClassInfo;
					if (baseClass != null)
					{
						if (baseClass.ClassType != ClassInfoType.Struct)
						{
							// The member name is built from the base class name; for a base named
							// Foo the lookup is "~Foo". The single result must also be flagged
							// IsDestructor.
							IMemberInfo[] members = baseClass.SearchMember("~" + baseClass.Name);
							if (members != null)
							{
								if (members.Length == 1)
								{
									IMethodInfo methodInfo = members[0] as IMethodInfo;
									if (methodInfo != null)
									{
										if (methodInfo.IsDestructor)
										{
											return methodInfo;
										}
									}
								}
							}
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Gets the base class parameterless constructor.
		/// </summary>
		/// <param name="typeInfo">A class.</param>
		/// <returns></returns>
		public static IMethodInfo GetBaseClassParameterlessConstructor(ITypeInfo typeInfo)
		{
			// Returns the first constructor with zero parameters from the first non-struct base
			// class that has one. Base types are scanned in GetBaseTypes order and members in
			// GetMembers order.
			ITypeInfo[] baseTypes = typeInfo.GetBaseTypes();
			if (baseTypes != null)
			{
				for (int i = 0; i < baseTypes.Length; i++)
				{
					IClassInfo baseClass = baseTypes[i] as IClassInfo;
					if (baseClass != null)
					{
						if (baseClass.ClassType != ClassInfoType.Struct)
						{
							IMemberInfo[] members = baseClass.GetMembers();
							if (members != null)
							{
								for (int j = 0; j < members.Length; j++)
								{
									IMethodInfo methodInfo = members[j] as IMethodInfo;
									if (methodInfo != null)
									{
										if (methodInfo.IsConstructor)
										{
											IParameterInfo[] parameters = methodInfo.GetParameters();
											// A null parameter array is treated as a parameterless
											// constructor, the same as an empty one.
											if (parameters == null)
											{
												return methodInfo;
											}
											else if (parameters != null)
											{
												int parametersLength = parameters.Length;
												if (parametersLength == 0)
												{
													return methodInfo;
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Gets the parameterless constructor.
		/// </summary>
		/// <param name="typeInfo">A type.</param>
		/// <returns></returns>
		public static IMethodInfo GetParameterlessConstructor(ITypeInfo typeInfo)
		{
			// Only ITypeMembersInfo values that are not structs are searched. For a struct or
			// another kind of type info the result is null, the same as for a class with no
			// parameterless constructor.
			ITypeMembersInfo typeMembersInfo = typeInfo as ITypeMembersInfo;
			if (typeMembersInfo != null)
			{
				if (typeMembersInfo.ClassType != ClassInfoType.Struct)
				{
					IMemberInfo[] members = typeMembersInfo.GetMembers();
					if (members != null)
					{
						for (int i = 0; i < members.Length; i++)
						{
							IMethodInfo methodInfo = members[i] as IMethodInfo;
							if (methodInfo != null)
							{
								if (methodInfo.IsConstructor)
								{
									IParameterInfo[] parameters = methodInfo.GetParameters();
									if (parameters == null)
									{
										return methodInfo;
									}
									else if (parameters != null)
									{
										int parametersLength = parameters.Length;
										if (parametersLength == 0)
										{
											return methodInfo;
										}
									}
								}
							}
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Checks if a class has the base class dispose bool method.
		/// </summary>
		/// <param name="typeInfo">A class.</param>
		/// <returns></returns>
		public static bool HasBaseClassDisposeBoolMethod(this ITypeInfo typeInfo)
		{
			// Unlike the Finalize and destructor lookups, struct bases are not skipped and every
			// member named Dispose is tried. A base that declares both Dispose() and Dispose(bool)
			// therefore still matches.
			ITypeInfo[] baseTypes = typeInfo.GetBaseTypes();
			if (baseTypes != null)
			{
				for (int i = 0; i < baseTypes.Length; i++)
				{
					IClassInfo baseClass = baseTypes[i] as IClassInfo;
					if (baseClass != null)
					{
						IMemberInfo[] members = baseClass.SearchMember("Dispose");
						if (members != null)
						{
							if (members.Length > 0)
							{
								for (int j = 0; j < members.Length; j++)
								{
									IMethodInfo methodInfo = members[j] as IMethodInfo;
									if (methodInfo != null)
									{
										if (IsDisposeBoolMethod(methodInfo)) return true;
									}
								}
							}
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Checks if a class has the base class dispose bool field.
		/// </summary>
		/// <param name="typeInfo">A class.</param>
		/// <returns></returns>
		public static bool HasBaseClassDisposeBoolField(this ITypeInfo typeInfo)
		{
			// Same walk as HasBaseClassDisposeBoolMethod, but for fields named "disposed" that
			// pass IsDisposeBoolField: protected, instance and boolean or untyped.
			ITypeInfo[] baseTypes = typeInfo.GetBaseTypes();
			if (baseTypes != null)
			{
				for (int i = 0; i < baseTypes.Length; i++)
				{
					IClassInfo baseClass = baseTypes[i] as IClassInfo;
					if (baseClass != null)
					{
						IMemberInfo[] members = baseClass.SearchMember("disposed");
						if (members != null)
						{
							if (members.Length > 0)
							{
								for (int j = 0; j < members.Length; j++)
								{
									IFieldInfo fieldInfo = members[j] as IFieldInfo;
									if (fieldInfo != null)
									{
										if (IsDisposeBoolField(fieldInfo)) return true;
									}
								}
							}
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Finds the Dispose method of a type.
		/// </summary>
		/// <param name="typeInfo">A class.</param>
		/// <returns></returns>
		public static IMethodInfo FindDisposeMethod(this ITypeMembersInfo typeInfo)
		{
			// Passes false, so the first Dispose() found is returned even when it is abstract.
			return FindDisposeMethod(typeInfo, false);
		}

		/// <summary>
		/// Finds the Dispose method of a type.
		/// </summary>
		/// <param name="typeInfo">A class.</param>
		/// <param name="includeBaseTypeMembers">Only accept a non-abstract method.</param>
		/// <returns></returns>
		public static IMethodInfo FindDisposeMethod(this ITypeMembersInfo typeInfo, bool includeBaseTypeMembers)
		{
			if (typeInfo != null)
			{
				// Works on code-model methods rather than info members. The type must convert
				// through CodeElementFactory.GetType to an IClassInterface, otherwise the result
				// is null. Matching uses the private IsDisposeMethod(IMethod, bool) with the
				// type's case flag.
				IClassInterface classInterface = CodeElementFactory.GetType(typeInfo) as IClassInterface;
				if (classInterface != null)
				{
					MethodCollection methods = classInterface.Methods;
					if (methods != null)
					{
						for (int i = 0; i < methods.Count; i++)
						{
							IMethod findMethod = methods[i];
							if (findMethod != null)
							{
								if (IsDisposeMethod(findMethod, typeInfo.CaseSensitive))
								{
									// When the flag is true, abstract Dispose() methods are
									// skipped and the scan moves on to later methods. When it is
									// false, the first match is returned either way.
									if (includeBaseTypeMembers)
									{
										if (!findMethod.IsAbstract)
											return CodeElementInfoFactory.GetMethodInfo(findMethod);
									}
									else
									{
										// The match is turned back into an IMethodInfo, so callers
										// stay in the info layer.
										return CodeElementInfoFactory.GetMethodInfo(findMethod);
									}
								}
							}
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Finds the dispose bool method of a type.
		/// </summary>
		/// <param name="typeInfo">A class.</param>
		/// <returns></returns>
		public static IMethodInfo FindDisposeBoolMethod(this ITypeMembersInfo typeInfo)
		{
			// Every member named Dispose is tried in order, and the first that passes
			// IsDisposeBoolMethod is returned. Dispose() and static overloads fall through.
			IMemberInfo[] members = typeInfo.SearchMember("Dispose");
			if (members != null)
			{
				if (members.Length > 0)
				{
					for (int j = 0; j < members.Length; j++)
					{
						IMethodInfo boolMethod = members[j] as IMethodInfo;
						if (boolMethod != null)
						{
							if (IsDisposeBoolMethod(boolMethod))
							{
								return boolMethod;
							}
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Finds the dispose bool field of a type.
		/// </summary>
		/// <param name="typeInfo">A class.</param>
		/// <returns></returns>
		public static IFieldInfo FindDisposeBoolField(this ITypeMembersInfo typeInfo)
		{
			// Returns the first member named "disposed" that passes IsDisposeBoolField. Properties
			// or methods with that name fail the IFieldInfo cast and are skipped.
			IMemberInfo[] members = typeInfo.SearchMember("disposed");
			if (members != null)
			{
				if (members.Length > 0)
				{
					for (int j = 0; j < members.Length; j++)
					{
						IFieldInfo boolField = members[j] as IFieldInfo;
						if (boolField != null)
						{
							if (IsDisposeBoolField(boolField))
							{
								return boolField;
							}
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Finds the Finalize method of a type.
		/// </summary>
		/// <param name="typeInfo">A class.</param>
		/// <returns></returns>
		public static IMethodInfo FindFinalizeMethod(this ITypeMembersInfo typeInfo)
		{
			// Used by GetFinalizer for VB.NET projects. Among members named Finalize, the first
			// that passes IsFinalizeMethod is returned.
			IMemberInfo[] members = typeInfo.SearchMember("Finalize");
			if (members != null)
			{
				if (members.Length > 0)
				{
					for (int j = 0; j < members.Length; j++)
					{
						IMethodInfo methodInfo = members[j] as IMethodInfo;
						if (methodInfo != null)
						{
							if (IsFinalizeMethod(methodInfo))
							{
								return methodInfo;
							}
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Finds the destructor.
		/// </summary>
		/// <param name="typeInfo">The type.</param>
		/// <returns></returns>
		public static IMethodInfo FindDestructor(this ITypeMembersInfo typeInfo)
		{
			// Used by GetFinalizer for C# projects. The IsDestructor flag decides, not the member
			// name, so every member is scanned.
			IMemberInfo[] members = typeInfo.GetMembers();
			if (members != null)
			{
				if (members.Length > 0)
				{
					for (int j = 0; j < members.Length; j++)
					{
						IMethodInfo methodInfo = members[j] as IMethodInfo;
						if (methodInfo != null)
						{
							if (methodInfo.IsDestructor)
								return methodInfo;
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Checks if a specific method contains an invocation to
		/// another method in base types.
		/// </summary>
		/// <param name="methodInfo">A method.</param>
		/// <param name="methodName">The method name in base types.</param>
		/// <returns></returns>
		public static bool MethodContainsBaseTypeMethodInvocation(IMethodInfo methodInfo, string methodName)
		{
			// For a C# constructor the result depends only on whether InitExpression is set.
			// methodName is not consulted, and the body is not searched.
			IMethod method = CodeElementFactory.GetMethod(methodInfo);
			if (method != null)
			{
				if (method.IsConstructor && method.ProjectFile != null && method.ProjectFile.Project != null)
				{
					if (method.ProjectFile.Project.Language.Equals(ProjectLanguage.CSharp))
					{
						//	constructor initializer in C#
						return (method.InitExpression != null);
					}
				}

				// Other methods, and constructors in other languages, have their expression
				// statements searched recursively with IsBaseTypeMethodInvocationExpression, with
				// methodName as args[0]. A null methodName accepts any base-access call.
				if (method.Block != null)
				{
					MethodBoolExpressionInvoker expressionInvoker = new MethodBoolExpressionInvoker(IsBaseTypeMethodInvocationExpression);
					return FindBaseTypeMethodExpressionInStatements(StatementType.Expression, (method.Block).Statements, expressionInvoker, methodName);
				}
			}
			return false;
		}

		/// <summary>
		/// Checks if a method contains a field invocation.
		/// </summary>
		/// <remarks>is same as {this.field.Method()}</remarks>
		/// <param name="methodInfo">A method.</param>
		/// <param name="fieldInfo">A field.</param>
		/// <param name="methodName">The method name.</param>
		/// <returns></returns>
		public static bool MethodContainsFieldMethodInvocation(IMethodInfo methodInfo, IFieldInfo fieldInfo, string methodName)
		{
			// Applies the same C# constructor rule as MethodContainsBaseTypeMethodInvocation. For
			// such constructors, fieldInfo and methodName are ignored.
			IMethod method = CodeElementFactory.GetMethod(methodInfo);
			if (method != null)
			{
				if (method.IsConstructor && method.ProjectFile != null && method.ProjectFile.Project != null)
				{
					if (method.ProjectFile.Project.Language.Equals(ProjectLanguage.CSharp))
					{
						// constructor initializer in C#
						return (method.InitExpression != null);
					}
				}

				if (method.Block != null)
				{
					MethodBoolExpressionInvoker expressionInvoker = new MethodBoolExpressionInvoker(IsFieldMethodInvocationExpression);
					// Argument order must match the casts in IsFieldMethodInvocationExpression:
					// fieldInfo becomes args[0] and methodName becomes args[1].
					return FindBaseTypeMethodExpressionInStatements(StatementType.Expression, (method.Block).Statements, expressionInvoker, fieldInfo, methodName);
				}
			}
			return false;
		}

		/// <summary>
		/// Checks if a specific method contains an invocation to
		/// another method.
		/// </summary>
		/// <param name="methodInfo">A method.</param>
		/// <param name="methodName">The invoked method name.</param>
		/// <returns></returns>
		public static bool MethodContainsMethodInvocation(IMethodInfo methodInfo, string methodName)
		{
			// Has no constructor rule: every method with a body is searched. The matcher accepts
			// any member-access call whose member name equals methodName, whatever object it is
			// called on.
			IMethod method = CodeElementFactory.GetMethod(methodInfo);
			if (method != null)
			{
				if (method.Block != null)
				{
					MethodBoolExpressionInvoker expressionInvoker = new MethodBoolExpressionInvoker(IsMethodInvocationInMemberAccessExpression);
					return FindBaseTypeMethodExpressionInStatements(StatementType.Expression, (method.Block).Statements, expressionInvoker, methodName);
				}
			}
			return false;
		}

		/// <summary>
		/// Gets the disposing if block statement.
		/// </summary>
		/// <param name="disposeMethod">the dispose bool method.</param>
		/// <returns></returns>
		public static IStatementInfo GetDisposingIfBlockStatement(this IMethodInfo disposeMethod)
		{
			// Returns the first statement under the first "if (disposing)" check found depth-first
			// in the body, wrapped as an IStatementInfo. Methods without a code-model body give
			// null.
			IMethod method = CodeElementFactory.GetMethod(disposeMethod);
			if (method != null)
			{
				if (method.Block != null)
				{
					return CodeElementInfoFactory.GetStatementInfo(FindDisposingIfStatementInStatements((method.Block).Statements));
				}
			}
			return null;
		}

		/// <summary>
		/// Gets the statements of a member.
		/// </summary>
		/// <param name="memberInfo">A member.</param>
		/// <returns></returns>
		public static StatementCollection GetMemberStatements(IMemberInfo memberInfo)
		{
			// For a method, the block's own statement collection is returned. For a property, the
			// getter statements and then the setter statements are merged into a new collection.
			// Other members give null.
			IMember member = CodeElementFactory.GetMember(memberInfo);
			if (member != null)
			{
				IMethod memberMethod = member as IMethod;
				if (memberMethod != null)
				{
					IBlock block = memberMethod.Block;
					if (block != null)
					{
						return block.Statements;
					}
				}
				
				IPropertyBase memberProperty = member as IPropertyBase;
				if (memberProperty != null)
				{
					// A new collection holds both accessors. A property with neither a get nor a
					// set block yields an empty collection, not null.
					StatementCollection statements = new StatementCollection();
					IBlock block = memberProperty.GetBlock;
					if (block != null)
					{
						statements.AddRange(block.Statements);
					}
					block = memberProperty.SetBlock;
					if (block != null)
					{
						statements.AddRange(block.Statements);
					}
					return statements;
				}
			}
			return null;
		}

		/// <summary>
		/// Checks if a type has the default constructor.
		/// </summary>
		/// <param name="typeInfo">A current type.</param>
		/// <returns></returns>
		public static bool HasDefaultConstructor(ITypeMembersInfo typeInfo)
		{
			// True when the type declares a constructor with no parameters, counting a null
			// parameter array as none. Only the members returned by GetMembers are examined.
			IMemberInfo[] members = typeInfo.GetMembers();
			if (members != null)
			{
				for (int i = 0; i < members.Length; i++)
				{
					IMethodInfo methodInfo = members[i] as IMethodInfo;
					if (methodInfo != null)
					{
						if (methodInfo.IsConstructor)
						{
							IParameterInfo[] parameters = methodInfo.GetParameters();
							if (parameters == null || parameters.Length == 0)
							{
								return true;
							}
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Checks if a field is serialized.
		/// </summary>
		/// <param name="fieldInfo">A field.</param>
		/// <param name="methodInfo">The GetObjectData method.</param>
		/// <returns></returns>
		public static bool IsFieldSeialized(IFieldInfo fieldInfo, IMethodInfo methodInfo)
		{
			// methodInfo is expected to be GetObjectData. Its body is searched for an AddValue
			// call whose second argument names fieldInfo.
			IMethod method = CodeElementFactory.GetMethod(methodInfo);
			if (method != null)
			{
				if (method.Block != null)
				{
					return FindExpressionInStatements(method.Block.Statements, fieldInfo);
				}
			}
			return false;
		}

		/// <summary>
		/// Checks if you can add a constructor in a specified class.
		/// </summary>
		/// <param name="typeInfo">A class.</param>
		/// <returns></returns>
		public static bool CanAddDefaultConstructor(ITypeMembersInfo typeInfo)
		{
			// The first base entry that is a class info and not an interface is taken as the base
			// class. Only that one base is examined for a parameterless constructor.
			IClassInfo classBase = null;
			ITypeInfo[] baseTypes = typeInfo.GetBaseTypes();
			if (baseTypes != null)
			{
				for (int i = 0; i < baseTypes.Length; i++)
				{
					IClassInfo baseClass = baseTypes[i] as IClassInfo;
					if (baseClass != null)
					{
						if (baseClass.ClassType != ClassInfoType.Interface)
						{
							classBase = baseClass;
							break;
						}
					}
				}

				// For example, a type whose base entries are all interfaces reaches this point
				// with no base class, and adding a constructor is allowed.
				if (classBase == null)
				{
					return true;
				}

				IMemberInfo[] members = classBase.GetMembers();
				if (members != null)
				{
					for (int i = 0; i < members.Length; i++)
					{
						IMethodInfo methodInfo = members[i] as IMethodInfo;
						if (methodInfo != null)
						{
							if (methodInfo.IsConstructor)
							{
								IParameterInfo[] parameters = methodInfo.GetParameters();
								if (parameters == null)
								{
									return true;
								}
								else if (parameters != null)
								{
									int parametersLength = parameters.Length;
									if (parametersLength == 0)
									{
										return true;
									}
								}
							}
						}
					}
				}
			}
			// Also reached when GetBaseTypes returns null, and when the chosen base declares only
			// constructors with parameters.
			return false;
		}

		#region FindBaseTypeMethodExpressionInStatements
		/// <summary>
		/// Signature shared by the expression matchers. The walkers forward the caller's args array
		/// unchanged, so each matcher casts the positions it expects.
		/// </summary>
		private delegate bool MethodBoolExpressionInvoker(IExpression expression, params object[] args);

		/// <summary>
		/// Finds a specific expression in statements.
		/// </summary>
		/// <param name="statements">A collection of statements.</param>
		/// <returns></returns>
		private static bool FindBaseTypeMethodExpressionInStatements(StatementType statementFilter, StatementCollection statements, MethodBoolExpressionInvoker methodInvoker, params object[] args)
		{
			// Depth-first walk. Expression statements that match the filter have their expressions
			// searched. Nested statements are searched whatever their type, so calls inside if or
			// loop bodies are found. The walk stops at the first true.
			if (statements != null)
			{
				for (int i = 0; i < statements.Count; i++)
				{
					IStatement statement = statements[i];
					if (statement.StatementType == statementFilter)
					{
						// Expressions of statements outside the filter, such as an if condition,
						// are never given to the matcher, although their child statements are
						// still visited.
						if (FindBaseTypeMethodExpressionInExpressions(statement.Expressions, methodInvoker, args))
							return true;
					}
					if (statement.Statements != null)
					{
						if (statement.Statements.Count > 0)
						{
							if (FindBaseTypeMethodExpressionInStatements(statementFilter, statement.Statements, methodInvoker, args))
								return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Finds a specific expression in expressions.
		/// </summary>
		/// <param name="expressions">A collection of expressions.</param>
		/// <returns></returns>
		private static bool FindBaseTypeMethodExpressionInExpressions(ExpressionCollection expressions, MethodBoolExpressionInvoker methodInvoker, params object[] args)
		{
			// Pre-order: each expression is tested before its inner expressions. Because a matcher
			// starts from whatever node it receives, a call nested inside another expression's
			// children can match too.
			if (expressions != null)
			{
				for (int i = 0; i < expressions.Count; i++)
				{
					IExpression expression = expressions[i];
					// args is already an object[], so it binds straight to the params parameter
					// rather than being wrapped in another array.
					if (methodInvoker(expression, args))
							return true;
					if (expression.InnerExpressions != null)
					{
						if (expression.InnerExpressions.Count > 0)
						{
							if (FindBaseTypeMethodExpressionInExpressions(expression.InnerExpressions, methodInvoker, args))
								return true;
						}
					}
				}
			}
			return false;
		}
		#endregion

		/// <summary>
		/// Determines whether the specified expression is simple name expression.
		/// </summary>
		/// <param name="expression">The expression.</param>
		/// <returns>
		///     <c>true</c> if the specified expression is simple name expression; otherwise, <c>false</c>.
		/// </returns>
		public static bool IsSimpleNameExpression(IExpression expression)
		{
			IExpression simpleNameExpression;
			// The matched node is discarded; only the yes/no answer is returned.
			return IsSimpleNameExpression(expression, out simpleNameExpression);
		}

		/// <summary>
		/// Determines whether the specified expression is simple name expression.
		/// </summary>
		/// <param name="expression">The expression.</param>
		/// <returns>
		///     <c>true</c> if the specified expression is simple name expression; otherwise, <c>false</c>.
		/// </returns>
		public static bool IsSimpleNameExpression(IExpression expression, out IExpression simpleNameExpression)
		{
			// Set first so that every false path leaves the out value null.
			simpleNameExpression = null;
			IExpression exp = expression;
			// The optional outer wrapper is skipped by taking its first child. For example, a tree
			// of Expression, Unary, Primary and SimpleName with identifier "count" returns true,
			// with the SimpleName node as the out value.
			if (IsExpressionHasExpressionType(exp))
			{
				if (exp.InnerExpressions != null)
				{
					if (exp.InnerExpressions.Count > 0)
					{
						exp = exp.InnerExpressions[0];
					}
				}
			}

			// The expected shape is Unary, then Primary, then SimpleName with
			// at least one identifier. Anything else leaves the out value null.
			if (exp.ExpressionType.Equals(ExpressionType.Unary))
			{
				if (exp.InnerExpressions != null)
				{
					if (exp.InnerExpressions.Count > 0)
					{
						exp = exp.InnerExpressions[0];
						if (exp.ExpressionType.Equals(ExpressionType.Primary))
						{
							if (exp.InnerExpressions != null)
							{
								if (exp.InnerExpressions.Count > 0)
								{
									exp = exp.InnerExpressions[0];
									if (exp.ExpressionType.Equals(ExpressionType.SimpleName))
									{
										if (exp.Identifiers != null)
										{
											if (exp.Identifiers.Count > 0)
											{
												simpleNameExpression = exp;
												return true;
											}
										}
									}
								}
							}
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Check if specified expression is a method invoke. (NAME.METHOD())
		/// </summary>
		/// <param name="expression"></param>
		/// <param name="args"></param>
		/// <returns></returns>
		public static bool IsBaseTypeMethodInvocationExpression(IExpression expression, params object[] args)
		{
			// args[0] must be a string or null. A null name means any invocation on a base access
			// is accepted.
			string methodName = (string)args[0];
			IExpression exp = expression;
			if (IsExpressionHasExpressionType(exp))
			{
				if (exp.InnerExpressions != null)
				{
					if (exp.InnerExpressions.Count > 0)
					{
						exp = exp.InnerExpressions[0];
					}
				}
			}

			// Required shape: optional wrapper, Unary, Primary, an extra Primary for C# only,
			// Invocation, Primary, then BaseAccess. Each step follows the first child only.
			if (exp.ExpressionType.Equals(ExpressionType.Unary))
			{
				if (exp.InnerExpressions != null)
				{
					if (exp.InnerExpressions.Count > 0)
					{
						exp = exp.InnerExpressions[0];
						if (exp.ExpressionType.Equals(ExpressionType.Primary))
						{
							if (exp.InnerExpressions != null)
							{
								if (exp.InnerExpressions.Count > 0)
								{
									// A C# parse wraps the member reference in one more
									// Primary level than VB does. For C# that extra level
									// must be there and be non-empty, or the match fails.
									if (expression.ProjectFile.Project.Language.Equals(ProjectLanguage.CSharp))
									{
										exp = exp.InnerExpressions[0];
										if (!exp.ExpressionType.Equals(ExpressionType.Primary))
										{
											return false;
										}
										if (exp.InnerExpressions == null || exp.InnerExpressions.Count == 0)
										{
											return false;
										}
									}

									// For VB this is the first child of the outer Primary.
									// For C# it is the first child of the extra Primary
									// level.
									exp = exp.InnerExpressions[0];
									if (exp.ExpressionType.Equals(ExpressionType.Invocation))
									{
										if (exp.InnerExpressions != null)
										{
											if (exp.InnerExpressions.Count > 0)
											{
												exp = exp.InnerExpressions[0];
												if (exp.ExpressionType.Equals(ExpressionType.Primary))
												{
													if (exp.InnerExpressions != null)
													{
														if (exp.InnerExpressions.Count > 0)
														{
															exp = exp.InnerExpressions[0];
															if (exp.ExpressionType.Equals(ExpressionType.BaseAccess))
															{
																// With no name given, the identifiers are not
																// inspected at all.
																if (methodName == null)
																{
																	return true;
																}
																else if (exp.Identifiers != null)
																{
																	// Exactly one identifier is required, and it is
																	// compared by length first. The case rule comes from
																	// the project's CaseSensitive setting, not the
																	// method's. For example, with methodName "Dispose"
																	// in a case-insensitive project, an identifier
																	// "dispose" matches.
																	if (exp.Identifiers.Count == 1)
																	{
																		if (exp.Identifiers[0].Name != null)
																		{
																			if (methodName != null)
																			{
																				if (exp.Identifiers[0].Name.Length == methodName.Length)
																				{
																					if (String.Compare(exp.Identifiers[0].Name, methodName, (expression.ProjectFile.Project.CaseSensitive) ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
																					{
																						return true;
																					}
																				}
																			}
																		}																
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Check if specified expression is a method invoke. (this.FIELD.METHOD())
		/// </summary>
		/// <param name="expression"></param>
		/// <param name="args"></param>
		/// <returns></returns>
		private static bool IsFieldMethodInvocationExpression(IExpression expression, params object[] args)
		{
			// args[0] is the field and args[1] the invoked method name, in the order
			// MethodContainsFieldMethodInvocation passes them.
			IFieldInfo fieldInfo = (IFieldInfo)args[0];
			string methodName = (string)args[1];

			IExpression exp = expression;
			if (IsExpressionHasExpressionType(exp))
			{
				if (exp.InnerExpressions != null)
				{
					if (exp.InnerExpressions.Count > 0)
					{
						exp = exp.InnerExpressions[0];
					}
				}
			}

			// The Unary level is optional here, unlike in IsBaseTypeMethodInvocationExpression,
			// where it is required.
			if (exp.ExpressionType.Equals(ExpressionType.Unary))
			{
				if (exp.InnerExpressions != null)
				{
					if (exp.InnerExpressions.Count > 0)
					{
						exp = exp.InnerExpressions[0];
					}
				}
			}

			// Required shape: Primary, an optional extra Primary, Invocation, Primary, then a
			// MemberAccess naming the method. Its first child must be Primary, then SimpleName or
			// ThisAccess naming the field.
			if (exp.ExpressionType.Equals(ExpressionType.Primary))
			{
				if (exp.InnerExpressions != null)
				{
					if (exp.InnerExpressions.Count > 0)
					{
						exp = exp.InnerExpressions[0];
						if (exp.ExpressionType.Equals(ExpressionType.Primary))
						{
							if (exp.InnerExpressions != null)
							{
								if (exp.InnerExpressions.Count > 0)
								{
									exp = exp.InnerExpressions[0];
								}
							}
						}

						// When the optional inner Primary level was not present, this tests
						// the node reached after the Primary step directly.
						if (exp.ExpressionType.Equals(ExpressionType.Invocation))
						{
							if (exp.InnerExpressions != null)
							{
								if (exp.InnerExpressions.Count > 0)
								{
									exp = exp.InnerExpressions[0];
									if (exp.ExpressionType.Equals(ExpressionType.Primary))
									{
										if (exp.InnerExpressions != null)
										{
											if (exp.InnerExpressions.Count > 0)
											{
												exp = exp.InnerExpressions[0];
												// The MemberAccess identifier holds the invoked
												// method name. Its first inner expression is the
												// object the method is called on.
												if (exp.ExpressionType.Equals(ExpressionType.MemberAccess))
												{
													if (exp.Identifiers != null)
													{
														if (exp.Identifiers.Count == 1)
														{
															if (exp.Identifiers[0].Name != null)
															{
																if (methodName != null)
																{
																	if (exp.Identifiers[0].Name.Length == methodName.Length)
																	{
																		if (String.Compare(exp.Identifiers[0].Name, methodName, (expression.ProjectFile.Project.CaseSensitive) ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
																		{
																			exp = exp.InnerExpressions[0];
																			if (exp.ExpressionType.Equals(ExpressionType.Primary))
																			{
																				if (exp.InnerExpressions != null)
																				{
																					if (exp.InnerExpressions.Count > 0)
																					{
																						exp = exp.InnerExpressions[0];
																						// The object node must carry one identifier equal to
																						// the field name. For example, field "stream" with
																						// methodName "Close" matches a call shaped like
																						// stream.Close().
																						if (exp.ExpressionType.Equals(ExpressionType.SimpleName) || exp.ExpressionType.Equals(ExpressionType.ThisAccess))
																						{
																							if (exp.Identifiers != null)
																							{
																								if (exp.Identifiers.Count == 1)
																								{
																									if (exp.Identifiers[0].Name != null)
																									{
																										if (fieldInfo != null)
																										{
																											// Compared by length first, then with the project's
																											// case rule.
																											if (exp.Identifiers[0].Name.Length == fieldInfo.Name.Length)
																											{
																												if (String.Compare(exp.Identifiers[0].Name, fieldInfo.Name, (expression.ProjectFile.Project.CaseSensitive) ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
																												{
																													return true;
																												}
																											}
																										}
																									}
																								}
																							}
																						}
																					}
																				}
																			}
																		}
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Matcher used by MethodContainsMethodInvocation. Shape: optional wrapper, optional Unary,
		/// Primary, Invocation, Primary, then a MemberAccess with one identifier equal to args[0].
		/// The object before the member access is not examined, and a null name never matches.
		/// </summary>
		public static bool IsMethodInvocationInMemberAccessExpression(IExpression expression, params object[] args)
		{
			string methodName = (string)args[0];

			IExpression exp = expression;
			if (IsExpressionHasExpressionType(exp))
			{
				if (exp.InnerExpressions != null)
				{
					if (exp.InnerExpressions.Count > 0)
					{
						exp = exp.InnerExpressions[0];
					}
				}
			}

			if (exp.ExpressionType.Equals(ExpressionType.Unary))
			{
				if (exp.InnerExpressions != null)
				{
					if (exp.InnerExpressions.Count > 0)
					{
						exp = exp.InnerExpressions[0];
					}
				}
			}

			if (exp.ExpressionType.Equals(ExpressionType.Primary))
			{
				if (exp.InnerExpressions != null)
				{
					if (exp.InnerExpressions.Count > 0)
					{
						exp = exp.InnerExpressions[0];
						if (exp.ExpressionType.Equals(ExpressionType.Invocation))
						{
							if (exp.InnerExpressions != null)
							{
								if (exp.InnerExpressions.Count > 0)
								{
									exp = exp.InnerExpressions[0];
									if (exp.ExpressionType.Equals(ExpressionType.Primary))
									{
										if (exp.InnerExpressions != null)
										{
											if (exp.InnerExpressions.Count > 0)
											{
												exp = exp.InnerExpressions[0];
												if (exp.ExpressionType.Equals(ExpressionType.MemberAccess))
												{
													if (exp.Identifiers != null)
													{
														if (exp.Identifiers.Count == 1)
														{
															if (exp.Identifiers[0].Name != null)
															{
																if (methodName != null)
																{
																	if (exp.Identifiers[0].Name.Length == methodName.Length)
																	{
																		if (String.Compare(exp.Identifiers[0].Name, methodName, (expression.ProjectFile.Project.CaseSensitive) ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
																		{
																			return true;
																		}
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Matches a call on a plain name: optional wrapper, optional Unary, Primary, an optional
		/// extra Primary, Invocation, Primary, then SimpleName or ThisAccess with one identifier
		/// equal to args[0]. A member-access call such as x.Run() does not reach the name test.
		/// </summary>
		public static bool IsMethodInvocationExpression(IExpression expression, params object[] args)
		{
			string methodName = (string)args[0];

			IExpression exp = expression;
			if (IsExpressionHasExpressionType(exp))
			{
				if (exp.InnerExpressions != null)
				{
					if (exp.InnerExpressions.Count > 0)
					{
						exp = exp.InnerExpressions[0];
					}
				}
			}

			if (exp.ExpressionType.Equals(ExpressionType.Unary))
			{
				if (exp.InnerExpressions != null)
				{
					if (exp.InnerExpressions.Count > 0)
					{
						exp = exp.InnerExpressions[0];
					}
				}
			}

			if (exp.ExpressionType.Equals(ExpressionType.Primary))
			{
				if (exp.InnerExpressions != null)
				{
					if (exp.InnerExpressions.Count > 0)
					{
						exp = exp.InnerExpressions[0];
						// The extra Primary level is optional here, so both the C# and VB
						// shapes reach the member reference.
						if (exp.ExpressionType.Equals(ExpressionType.Primary))
						{
							if (exp.InnerExpressions != null)
							{
								if (exp.InnerExpressions.Count > 0)
								{
									exp = exp.InnerExpressions[0];
								}
							}
						}

						if (exp.ExpressionType.Equals(ExpressionType.Invocation))
						{
							if (exp.InnerExpressions != null)
							{
								if (exp.InnerExpressions.Count > 0)
								{
									exp = exp.InnerExpressions[0];
									if (exp.ExpressionType.Equals(ExpressionType.Primary))
									{
										if (exp.InnerExpressions != null)
										{
											if (exp.InnerExpressions.Count > 0)
											{
												exp = exp.InnerExpressions[0];
												if (exp.ExpressionType.Equals(ExpressionType.SimpleName) || exp.ExpressionType.Equals(ExpressionType.ThisAccess))
												{
													if (exp.Identifiers != null)
													{
														if (exp.Identifiers.Count == 1)
														{
															if (exp.Identifiers[0].Name != null)
															{
																if (methodName != null)
																{
																	if (exp.Identifiers[0].Name.Length == methodName.Length)
																	{
																		if (String.Compare(exp.Identifiers[0].Name, methodName, (expression.ProjectFile.Project.CaseSensitive) ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
																		{
																			return true;
																		}
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Recognises the optional outer wrapper that every matcher skips first:
		/// ExpressionType.Expression or the numeric OldExpressionType. Every other type returns
		/// false.
		/// </summary>
		internal static bool IsExpressionHasExpressionType(IExpression expression)
		{
			if (expression.ExpressionType.Equals(ExpressionType.Expression))
				return true;

			if (expression.ExpressionType == (ExpressionType)OldExpressionType)
				return true;

			return false;
		}

		/// <summary>
		/// Finds the statement guarded by an "if (disposing)" check.
		/// </summary>
		/// <param name="statements">A collection of statements.</param>
		/// <returns></returns>
		private static IStatement FindDisposingIfStatementInStatements(StatementCollection statements)
		{
			// Depth-first search for an If statement with a non-empty body whose first condition
			// expression reduces to a single identifier "disposing". The path is optional wrapper,
			// optional Unary, Primary, then SimpleName.
			if (statements != null)
			{
				for (int i = 0; i < statements.Count; i++)
				{
					IStatement statement = statements[i];
					if (statement.StatementType == StatementType.If)
					{
						if (statement.Statements != null)
						{
							if (statement.Statements.Count > 0)
							{
								if (statement.Expressions != null)
								{
									if (statement.Expressions.Count > 0)
									{
										IExpression expression = statement.Expressions[0];
										
										if (IsExpressionHasExpressionType(expression))
										{
											if (expression.InnerExpressions != null)
											{
												if (expression.InnerExpressions.Count > 0)
												{
													expression = expression.InnerExpressions[0];
												}
											}
										}
										
										if (expression.ExpressionType.Equals(ExpressionType.Unary))
										{
											if (expression.InnerExpressions != null)
											{
												if (expression.InnerExpressions.Count > 0)
												{
													expression = expression.InnerExpressions[0];
												}
											}
										}

										if (expression.ExpressionType.Equals(ExpressionType.Primary))
										{
											if (expression.InnerExpressions != null)
											{
												if (expression.InnerExpressions.Count > 0)
												{
													expression = expression.InnerExpressions[0];
													if (expression.ExpressionType.Equals(ExpressionType.SimpleName))
													{
														if (expression.Identifiers != null)
														{
															if (expression.Identifiers.Count == 1)
															{
																if (expression.Identifiers[0].Name != null)
																{
																	if ("disposing".Length == expression.Identifiers[0].Name.Length)
																	{
																		if (String.Compare(expression.Identifiers[0].Name, "disposing", (expression.ProjectFile.Project.CaseSensitive) ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
																		{
																			// The If statement's first child statement is
																			// returned, not the If itself.
																			return statement.Statements[0];
																		}
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
					// Every statement's children are searched, including If statements that did
					// not match. A disposing check nested inside another block or branch is
					// therefore still found.
					if (statement.Statements != null)
					{
						if (statement.Statements.Count > 0)
						{
							IStatement foundStatement = FindDisposingIfStatementInStatements(statement.Statements);
							if (foundStatement != null)
								return foundStatement;
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Finds if the fieldInfo is added in AddValue.
		/// </summary>
		/// <param name="statements">A collection of statements.</param>
		/// <param name="fieldInfo">The field.</param>
		/// <returns></returns>
		private static bool FindExpressionInStatements(StatementCollection statements, IFieldInfo fieldInfo)
		{
			// Same depth-first walk as FindBaseTypeMethodExpressionInStatements, but limited to
			// Expression statements and fixed to the AddValue test.
			if (statements != null)
			{
				for (int i = 0; i < statements.Count; i++)
				{
					IStatement statement = statements[i];
					if (statement.StatementType == StatementType.Expression)
					{
						if (FindExpressionInExpressions(statement.Expressions, fieldInfo))
							return true;
					}
					if (statement.Statements != null)
					{
						if (statement.Statements.Count > 0)
						{
							if (FindExpressionInStatements(statement.Statements, fieldInfo))
								return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Finds a specific expression in expressions.
		/// </summary>
		/// <param name="expressions">A collection of expressions.</param>
		/// <returns></returns>
		private static bool FindExpressionInExpressions(ExpressionCollection expressions, IFieldInfo fieldInfo)
		{
			// Pre-order over each expression and its inner expressions, stopping at the first
			// AddValue call that names the field.
			if (expressions != null)
			{
				for (int i = 0; i < expressions.Count; i++)
				{
					IExpression expression = expressions[i];
					if (IsAddValueInvocationForField(expression, fieldInfo))
					{
						return true;
					}
					if (expression.InnerExpressions != null)
					{
						if (expression.InnerExpressions.Count > 0)
						{
							if (FindExpressionInExpressions(expression.InnerExpressions, fieldInfo))
								return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Parses the expression for the method. 
		/// {info.AddValue("field", this.field [/fieldinfo.GetValue(this)/], typeof(field.GetType()));}
		/// </summary>
		/// <param name="expression">An expression.</param>
		/// <param name="fieldInfo">A FieldInfo type.</param>
		/// <returns>true if the field is serialized.</returns>
		private static bool IsAddValueInvocationForField(IExpression expression, IFieldInfo fieldInfo)
		{
			// Read once up front. The shape checks below take the language from the second
			// argument's own node instead.
			IExpression exp = expression;
			ProjectLanguage projectLanguage = expression.ProjectFile.Project.Language;

			if (IsExpressionHasExpressionType(exp))
			{
				if (exp.InnerExpressions != null)
				{
					if (exp.InnerExpressions.Count > 0)
					{
						exp = exp.InnerExpressions[0];
					}
				}
			}

			if (exp.ExpressionType.Equals(ExpressionType.Unary))
			{
				if (exp.InnerExpressions != null)
				{
					if (exp.InnerExpressions.Count > 0)
					{
						exp = exp.InnerExpressions[0];
					}
				}
			}

			if (exp.ExpressionType.Equals(ExpressionType.Primary))
			{
				if (exp.InnerExpressions != null)
				{
					if (exp.InnerExpressions.Count > 0)
					{
						exp = exp.InnerExpressions[0];
						// The invocation must have exactly two children: the called member at
						// index 0 and its argument list at index 1. Invocations with any other
						// child count are skipped.
						if (exp.ExpressionType.Equals(ExpressionType.Invocation) && exp.InnerExpressions != null && (exp.InnerExpressions.Count == 2))
						{
							IExpression memberRef_do = exp.InnerExpressions[0];
							IExpression memberReference2_do = exp.InnerExpressions[1];

							if (memberRef_do.ExpressionType.Equals(ExpressionType.Primary))
							{
								if (memberRef_do.InnerExpressions != null)
								{
									if (memberRef_do.InnerExpressions.Count > 0)
									{
										memberRef_do = memberRef_do.InnerExpressions[0];
										// The called member must be a MemberAccess named AddValue.
										// The receiver, such as info, is not checked.
										if (memberRef_do.ExpressionType.Equals(ExpressionType.MemberAccess))
										{
											if (memberRef_do.Identifiers != null)
											{
												if (memberRef_do.Identifiers.Count > 0)
												{
													string name = memberRef_do.Identifiers[0].Name;
													if (name != null)
													{
														if ("AddValue".Length == name.Length)
														{
															// The case rule here comes from the field's
															// CaseSensitive flag, while the other matchers use
															// the project's setting.
															if (String.Compare(name, "AddValue", (fieldInfo.CaseSensitive) ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
															{
																if (memberReference2_do.ExpressionType.Equals(ExpressionType.ArgumentList))
																{
																	// Index 1 is the second argument, the value. The
																	// first argument, the serialized name, is not
																	// compared, so AddValue("x", this.count) still
																	// counts as serializing count.
																	if (memberReference2_do.InnerExpressions != null && memberReference2_do.InnerExpressions.Count >= 2)
																	{
																		memberReference2_do = memberReference2_do.InnerExpressions[1];
																		if (memberReference2_do.ExpressionType.Equals(ExpressionType.Argument))
																		{
																			if (memberReference2_do.InnerExpressions != null)
																			{
																				if (memberReference2_do.InnerExpressions.Count > 0)
																				{
																					memberReference2_do = memberReference2_do.InnerExpressions[0];

																					if (IsExpressionHasExpressionType(memberReference2_do))
																					{
																						if (memberReference2_do.InnerExpressions != null)
																						{
																							if (memberReference2_do.InnerExpressions.Count > 0)
																							{
																								memberReference2_do = memberReference2_do.InnerExpressions[0];
																							}
																						}
																					}

																					// For the value argument, the Unary level is
																					// required, not optional, so the value must have the
																					// Unary, Primary, name shape to match.
																					if (memberReference2_do.ExpressionType.Equals(ExpressionType.Unary))
																					{
																						if (memberReference2_do.InnerExpressions != null)
																						{
																							if (memberReference2_do.InnerExpressions.Count > 0)
																							{
																								memberReference2_do = memberReference2_do.InnerExpressions[0];
																								if (memberReference2_do.ExpressionType.Equals(ExpressionType.Primary))
																								{
																									if (memberReference2_do.InnerExpressions != null)
																									{
																										if (memberReference2_do.InnerExpressions.Count > 0)
																										{
																											memberReference2_do = memberReference2_do.InnerExpressions[0];

																											// C# adds one more Primary level (as in
																											// this.count). When that level is absent the node is
																											// used as it is, so a bare field name also matches.
																											if (memberReference2_do.ProjectFile.Project.Language.Equals(ProjectLanguage.CSharp))
																											{
																												if (memberReference2_do.ExpressionType.Equals(ExpressionType.Primary))
																												{
																													if (memberReference2_do.InnerExpressions != null)
																													{
																														if (memberReference2_do.InnerExpressions.Count > 0)
																														{
																															memberReference2_do = memberReference2_do.InnerExpressions[0];
																														}
																													}
																												}
																											}

																											if (memberReference2_do.ExpressionType.Equals(ExpressionType.SimpleName) || memberReference2_do.ExpressionType.Equals(ExpressionType.ThisAccess))
																											{
																												if (memberReference2_do.Identifiers != null)
																												{
																													if (memberReference2_do.Identifiers.Count > 0)
																													{
																														name = memberReference2_do.Identifiers[0].Name;
																														// A field with a null name never matches.
																														if (name != null && fieldInfo.Name != null)
																														{
																															if (name.Length == fieldInfo.Name.Length)
																															{
																																if (String.Compare(name, fieldInfo.Name, (fieldInfo.CaseSensitive) ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
																																{
																																	return true;
																																}
																															}
																														}
																													}
																												}
																											}
																										}
																									}
																								}
																							}
																						}
																					}
																				}
																			}
																		}
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Checks if a method is the dispose method.
		/// </summary>
		/// <param name="method">A method.</param>
		/// <param name="isCaseSensitive">Whether the comparison is case sensitive.</param>
		/// <returns></returns>
		private static bool IsDisposeMethod(IMethod method, bool isCaseSensitive)
		{
			// Code-model counterpart of IsDisposeMethod(IMethodInfo): an instance method with no
			// parameters, named Dispose, whose return type is absent or whose FullyQualifiedName
			// equals "System.Void". The caller's case rule is used.
			if (!method.IsStatic)
			{
				ParameterCollection parameters = method.Parameters;
				if (parameters == null || parameters.Count == 0)
				{
					string methodName = method.Name;
					if (methodName != null)
					{
						if (methodName.Length == 7)
						{
							if (String.Compare(methodName, "Dispose", (isCaseSensitive) ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
							{
								// The return type is compared as a name string, without looking up
								// the type. A null FullyQualifiedName compares as unequal, so it
								// does not match.
								if ((method.ReturnType == null) || String.Compare(method.ReturnType.FullyQualifiedName, "System.Void", (isCaseSensitive) ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
								{
									return true;
								}
							}
						}
					}
				}
			}
			return false;
		}
		#endregion
	}
}
