using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Utils;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.Sdk.Utils
{
	/// <summary>
    /// Provides usage manipulation and query utilities.
    /// </summary>
    public sealed class UsageRulesUtils
	{
		#region Constructors
        
		/// <summary>
		/// Initializes the instance of the class.
		/// </summary>
		private UsageRulesUtils()
		{
		}

		#endregion

		#region Public methods

		/// <summary>
        /// Gets the type's finalizer.
        /// </summary>
        /// <param name="typeInfo">The description of the analyzed type.</param>
        /// <returns>The finalizer method if exists; otherwise <strong>null</strong>.</returns>
        public static IMethodInfo GetFinalizer(ITypeMembersInfo typeInfo)
        {
            // This class only forwards each call to UsageRuleUtilities; any null handling,
            // matching rule or search order comes from that class, so behaviour changes belong
            // there and not here.
            return UsageRuleUtilities.GetFinalizer(typeInfo);
        }

        /// <summary>
        /// Determines whether the Dispose method with the boolean parameter can be overriden in the specified type.
        /// </summary>
        /// <param name="typeInfo">The description of the analyzed type.</param>
        /// <returns>
        /// <strong>true</strong> if the Dispose method with the boolean parameter can be overriden in the specified type;
        /// otherwise, <strong>false</strong>.
        /// </returns>
        public static bool CanOverrideDisposeBool(ITypeMembersInfo typeInfo)
        {
            // The result is passed back unchanged, so a rule gets the same answer here as it would
            // by calling UsageRuleUtilities directly.
            return UsageRuleUtilities.CanOverrideDisposeBool(typeInfo);
        }

        /// <summary>
        /// Gets the method description thet represents the GetObjectData method of the specified type.
        /// </summary>
        /// <param name="typeInfo">The description of the analyzed type.</param>
        /// <returns>The method description; otherwise, <strong>null</strong>.</returns>
        public static IMethodInfo FindGetObjectDataMethod(ITypeMembersInfo typeInfo)
        {
            // Returns null when no matching method is found, so callers must check the result
            // before reading its statements.
            return UsageRuleUtilities.FindGetObjectDataMethod(typeInfo);
        }

        /// <summary>
        /// Gets the method description thet represents the deserialization constructor of the specified type.
        /// </summary>
        /// <param name="typeInfo">The description of the analyzed type.</param>
        /// <returns>The method description; otherwise, <strong>null</strong>.</returns>
        public static IMethodInfo GetDeserializationConstructor(ITypeMembersInfo typeInfo)
        {
            // Returns null when the type has no deserialization constructor; a null result here is
            // a normal outcome and not an error.
            return UsageRuleUtilities.GetDeserializationConstructor(typeInfo);
        }

        /// <summary>
        /// Determines whether the specified return type equals the specified type name.
        /// </summary>
        /// <param name="returnTypeInfo">The return type information to check.</param>
        /// <param name="specifiedTypeFullName">The specified return type full name.</param>
        /// <param name="isCaseSensitive">
        /// <strong>true</strong> if the type's name to be compared case sensitive; otherwise 
        /// <strong>false</strong>.
        /// </param>
        /// <returns>
        /// <strong>True</strong> if the return type equals the specified type name;
        /// otherwise, <strong>false</strong>.
        /// </returns>
        public static bool IsReturnTypeEqualsSpecifiedType(
            IReturnTypeInfo returnTypeInfo, string specifiedTypeFullName, bool isCaseSensitive)
        {
            // The isCaseSensitive flag is passed through as given; callers analysing projects
            // should take it from the project's own case sensitivity so that names compare the way
            // that language does.
            return UsageRuleUtilities.IsReturnTypeEqualsSpecifiedType(
                returnTypeInfo, specifiedTypeFullName, isCaseSensitive);
        }

        /// <summary>
        /// Gets the serializable fields.
        /// </summary>
        /// <param name="typeInfo">The description of the analyzed type.</param>
        /// <returns>An array of serializable fields.</returns>
        public static IFieldInfo[] GetSerializableFields(ITypeMembersInfo typeInfo)
        {
            // The array comes straight from UsageRuleUtilities; this wrapper adds no filtering or
            // copying of its own.
            return UsageRuleUtilities.GetSerializableFields(typeInfo);
        }

        /// <summary>
        /// Determines whether the specified method descrion describes some Finalize method.
        /// </summary>
        /// <param name="methodInfo">The description of the analyzed method.</param>
        /// <returns>
        /// <strong>True</strong> if the method <see cref="IMethodInfo"/> describes some 
        /// Finalize method, otherwise - <strong>false</strong>.
        /// </returns>
        public static bool IsFinalizeMethod(IMethodInfo methodInfo)
        {
            // Forwarded unchanged; this overload and IsDisposeMethod both test a single method
            // description, not a whole type.
            return UsageRuleUtilities.IsFinalizeMethod(methodInfo);
        }

        /// <summary>
        /// Determines whether the specified method descrion describes the Dispose method.
        /// </summary>
        /// <param name="methodInfo">The description of the analyzed method.</param>
        /// <returns>
        /// <strong>True</strong> if the method identifier equals "Dispose", otherwise
        /// - <strong>false</strong>.
        /// </returns>
        public static bool IsDisposeMethod(IMethodInfo methodInfo)
        {
            // Forwarded unchanged; per the contract above, only the method identifier decides the
            // result, so overloads named Dispose with any parameters can match.
            return UsageRuleUtilities.IsDisposeMethod(methodInfo);
        }

        /// <summary>
        /// Determines whether the specified method descrion describes the Dispose method 
        /// with the boolean parameter.
        /// </summary>
        /// <param name="methodInfo">The description of the analyzed method.</param>
        /// <returns>
        /// <strong>True</strong> if the method <see cref="IMethodInfo"/> describes the Dispose 
        /// method with the boolean parameter; otherwise - <strong>false</strong>.
        /// </returns>
        public static bool IsDisposeBoolMethod(IMethodInfo methodInfo)
        {
            // Use this rather than IsDisposeMethod when the boolean parameter matters, since
            // IsDisposeMethod does not look at parameters.
            return UsageRuleUtilities.IsDisposeBoolMethod(methodInfo);
        }

        /// <summary>
        /// Determines whether the specified field descrion describes the
        /// the disposed field.
        /// </summary>
        /// <param name="fieldInfo">The description of the analyzed field.</param>
        /// <returns>
        /// <strong>True</strong> if the field <see cref="IFieldInfo"/> describes the 
        /// the disposed field; otherwise - <strong>false</strong>.
        /// </returns>
        public static bool IsDisposeBoolField(IFieldInfo fieldInfo)
        {
            // Forwarded unchanged; the test is on a field description, paired with
            // FindDisposeBoolField for searching a whole type.
            return UsageRuleUtilities.IsDisposeBoolField(fieldInfo);
        }

        /// <summary>
        /// Gets the finalizer of the base class.
        /// </summary>
        /// <param name="classInfo">The description of the analyzed class.</param>
        /// <returns>The finalize method; otherwise - <strong>null</strong>.</returns>
        public static IMethodInfo GetBaseClassFinalizeMethod(IClassInfo classInfo)
        {
            // Takes IClassInfo rather than ITypeInfo, so only class descriptions can be passed
            // here; null means no finalizer was found on the base class.
            return UsageRuleUtilities.GetBaseClassFinalizeMethod(classInfo);
        }

        /// <summary>
        /// Gets the destructor of the base class.
        /// </summary>
        /// <param name="typeInfo">The description of the analyzed type.</param>
        /// <returns>The destructor; otherwise - <strong>null</strong>.</returns>
        public static IMethodInfo GetBaseClassDestructor(ITypeInfo typeInfo)
        {
            // Null means no destructor was found on the base class; callers must handle that case.
            return UsageRuleUtilities.GetBaseClassDestructor(typeInfo);
        }

		/// <summary>
		/// Gets the parameterless constructor of the base class.
		/// </summary>
        /// <param name="typeInfo">The description of the analyzed type.</param>
		/// <returns>The constructor; otherwise - <strong>null</strong>.</returns>
        public static IMethodInfo GetBaseClassParameterlessConstructor(ITypeInfo typeInfo)
		{
            // Null means the base class has no parameterless constructor that could be found.
            return UsageRuleUtilities.GetBaseClassParameterlessConstructor(typeInfo);
		}

        /// <summary>
        /// Determines whether the base class has the Dispose method.
        /// </summary>
        /// <param name="typeInfo">The description of the analyzed type.</param>
        /// <returns>
        /// <strong>True</strong> if the base class has the Dispose method; otherwise - <strong>false</strong>.
        /// </returns>
        public static bool HasBaseClassDisposeBoolMethod(ITypeInfo typeInfo)
        {
            // Forwarded unchanged; this looks at the base class, while FindDisposeBoolMethod looks
            // at the type itself.
            return UsageRuleUtilities.HasBaseClassDisposeBoolMethod(typeInfo);
        }

        /// <summary>
        /// Determines whether the base class has the disposed field.
        /// </summary>
        /// <param name="typeInfo">The description of the analyzed type.</param>
        /// <returns>
        /// <strong>True</strong> if the base class has the disposed field; otherwise - <strong>false</strong>.
        /// </returns>
        public static bool HasBaseClassDisposeBoolField(ITypeInfo typeInfo)
        {
            // Forwarded unchanged; this looks at the base class, while FindDisposeBoolField looks
            // at the type itself.
            return UsageRuleUtilities.HasBaseClassDisposeBoolField(typeInfo);
        }

        /// <summary>
        /// Finds the Dispose method in the specified type.
        /// </summary>
        /// <param name="typeInfo">The description of the analyzed type.</param>
        /// <returns>
        /// The Dispose method description; otherwise - <strong>null</strong>.
        /// </returns>
        public static IMethodInfo FindDisposeMethod(ITypeMembersInfo typeInfo)
        {
            // This overload passes no base-type flag; whether base members are searched is decided
            // inside UsageRuleUtilities.
            return UsageRuleUtilities.FindDisposeMethod(typeInfo);
        }

        /// <summary>
        /// Finds the Dispose method in the specified type; optionally - including the base type.
        /// </summary>
        /// <param name="typeInfo">
        /// The description of the analyzed type.
        /// </param>
        /// <param name="includeBaseTypeMembers">
        /// <strong>True</strong> to include the members of the base type; otherwise - <strong>false</strong>.
        /// </param>
        /// <returns>
        /// The Dispose method description; otherwise - <strong>null</strong>.
        /// </returns> 
        public static IMethodInfo FindDisposeMethod(
            ITypeMembersInfo typeInfo, bool includeBaseTypeMembers)
        {
            // Set includeBaseTypeMembers to true to also search members inherited from the base
            // type.
            return UsageRuleUtilities.FindDisposeMethod(typeInfo, includeBaseTypeMembers);
        }

        /// <summary>
        /// Finds the Dispose method in the specified type. The method should have the
        /// boolean parameter.
        /// </summary>
        /// <param name="typeInfo">The description of the analyzed type.</param>
        /// <returns>
        /// The Dispose method description; otherwise - <strong>null</strong>.
        /// </returns>
        public static IMethodInfo FindDisposeBoolMethod(ITypeMembersInfo typeInfo)
        {
            // Null means the type declares no Dispose method with a boolean parameter.
            return UsageRuleUtilities.FindDisposeBoolMethod(typeInfo);
        }

        /// <summary>
        /// Finds the disposed field in the specified type.
        /// </summary>
        /// <param name="typeInfo">The description of the analyzed type.</param>
        /// <returns>
        /// The disposed field description; otherwise - <strong>null</strong>.
        /// </returns>
        public static IFieldInfo FindDisposeBoolField(ITypeMembersInfo typeInfo)
        {
            // Null means the type has no field that counts as the disposed flag.
            return UsageRuleUtilities.FindDisposeBoolField(typeInfo);
        }

        /// <summary>
        /// Finds the Finalize method in the specified type.
        /// </summary>
        /// <param name="typeInfo">The description of the analyzed type.</param>
        /// <returns>
        /// The Finalize method description; otherwise - <strong>null</strong>.
        /// </returns>
        public static IMethodInfo FindFinalizeMethod(ITypeMembersInfo typeInfo)
        {
            // Kept separate from FindDestructor; both are forwarded, so which one matches a given
            // declaration is decided in UsageRuleUtilities.
            return UsageRuleUtilities.FindFinalizeMethod(typeInfo);
        }

        /// <summary>
        /// Finds the destructor in the specified type.
        /// </summary>
        /// <param name="typeInfo">The description of the analyzed type.</param>
        /// <returns>
        /// The destructor method description; otherwise - <strong>null</strong>.
        /// </returns>
        public static IMethodInfo FindDestructor(ITypeMembersInfo typeInfo)
        {
            // Null means the type declares no destructor.
            return UsageRuleUtilities.FindDestructor(typeInfo);
        }

		/// <summary>
		/// Determines whether the method of the base type is invoked in the specified method.
		/// </summary>
        /// <param name="methodInfo">The description of the analyzed method.</param>
		/// <param name="methodName">Name of the method to be invoked.</param>
		/// <returns>
		/// 	<c>true</c> if the method <see cref="MethodName"/> is invoked in the specifed method; 
		/// otherwise, <c>false</c>.
		/// </returns>
		public static bool MethodContainsBaseTypeMethodInvocation(
            IMethodInfo methodInfo, string methodName)
		{
            // Only the method name is matched; the parameters of the invoked base method are not
            // passed in.
            return UsageRuleUtilities.MethodContainsBaseTypeMethodInvocation(methodInfo, methodName);
		}

		/// <summary>
		/// Determines whether the method of the specified field is invoked in the 
		/// specified method.
		/// </summary>
        /// <param name="methodInfo">The description of the analyzed method.</param>
        /// <param name="fieldInfo">The description of the field of interest.</param>
		/// <param name="methodName">Name of the method to be invoked.</param>
        /// <returns>
		/// 	<c>true</c> if the method <see cref="fieldInfo"/> <see cref="MethodName"/>
		/// is invoked in the specifed method; otherwise, <c>false</c>.
		/// </returns>
		public static bool MethodContainsFieldMethodInvocation(
            IMethodInfo methodInfo, IFieldInfo fieldInfo, string methodName)
		{
            // Matches invocations of methodName made on the given field inside methodInfo.
            return UsageRuleUtilities.MethodContainsFieldMethodInvocation(
                methodInfo, fieldInfo, methodName);
		}

		/// <summary>
        /// Determines whether the specified method is invoked in the specifed method.
		/// </summary>
        /// <param name="methodInfo">The description of the analyzed method.</param>
		/// <param name="methodName">Name of the method to be invoked.</param>
		/// <returns>
		/// 	<c>true</c> if the method with the specified name is invoked in the 
        /// specifed method; otherwise, <c>false</c>.
		/// </returns>
		public static bool MethodContainsMethodInvocation(IMethodInfo methodInfo, string methodName)
		{
            // Unlike the two methods above, this matches the name without regard to the target of
            // the call.
            return UsageRuleUtilities.MethodContainsMethodInvocation(methodInfo, methodName);
		}

        /// <summary>
        /// Gets the first in the "Statement" collection in specified method found if clause, 
        /// that implements disposing.
        /// </summary>
        /// <param name="disposeMethod">The description of the analyzed method.</param>
        /// <returns>The description of the if clause.</returns>

        public static IStatementInfo GetDisposingIfBlockStatement(IMethodInfo disposeMethod)
        {
            // Only the first matching if statement in the statement collection is returned; later
            // ones are ignored.
            return UsageRuleUtilities.GetDisposingIfBlockStatement(disposeMethod);
        }

		/// <summary>
		/// Gets the member statements - the statements that are in the confines of the 
        /// specifed method or property member.
        /// If the specified med. is absent returns null.
		/// </summary>
        /// <param name="memberInfo">The descrition of the analyzed member.</param>
        /// <returns>The collection of the statements of the within the confines of the 
        /// speciled med.</returns>
		public static StatementCollection GetMemberStatements(IMemberInfo memberInfo)
		{
            // Per the contract above, null comes back when the member is absent, so guard before
            // enumerating.
            return UsageRuleUtilities.GetMemberStatements(memberInfo);
		}

		/// <summary>
		///  Determines the specified field is serialized in the specified method.
		/// </summary>
        /// <param name="fieldInfo">The description of the field of interest.</param>
        /// <param name="methodInfo">The description of the analyzed method.</param>
		/// <returns>
		///	<c>true</c> if the specified <see cref="fieldInfo"/> is serialized in the 
		/// specified <see cref="methodInfo"/>; otherwise, <c>false</c>.
		/// </returns>
		public static bool IsFieldSeialized(IFieldInfo fieldInfo, IMethodInfo methodInfo)
		{
            // The check is made within methodInfo, which is typically the GetObjectData method.
            return UsageRuleUtilities.IsFieldSeialized(fieldInfo, methodInfo);
		}

		/// <summary>
		/// Determines whether the following expression is a simple name such as: label or class name etc...
		/// </summary>
		/// <param name="expression">The expression instance.</param>
		/// <returns>
		/// 	<c>True</c> if the expression is simple name; otherwise, <c>false</c>.
		/// </returns>
		public static bool IsSimpleNameExpression(IExpression expression)
		{
            // Forwarded unchanged; this test is used together with the invocation-expression
            // checks below.
            return UsageRuleUtilities.IsSimpleNameExpression(expression);
		}

		/// <summary>
		/// Determines whether the following expression is a base type method invocation expression.
		/// </summary>
		/// <param name="expression">The expression to be checked.</param>
		/// <param name="args">The expected invocation options.</param>
		/// <returns>
		/// 	<c>true</c> if the expression is a base type method invocation expression; 
		/// otherwise, <c>false</c>.
		/// </returns>
		public static bool IsBaseTypeMethodInvocationExpression(IExpression expression, params object[] args)
		{
            // args is forwarded as given; what each entry must hold is set by UsageRuleUtilities.
            return UsageRuleUtilities.IsBaseTypeMethodInvocationExpression(expression, args);
		}

		/// <summary>
		/// Determines whether the following expression is a member access invocation expression.
		/// </summary>
		/// <param name="expression">The expression to be checked.</param>
		/// <param name="args">The expected invocation options.</param>
		/// <returns>
		/// 	<c>true</c> if the expression is a method invocation within member access expression; 
		/// otherwise, <c>false</c>.
		/// </returns>
		public static bool IsMethodInvocationInMemberAccessExpression(IExpression expression, params object[] args)
		{
            // args is forwarded as given, matching the convention used by the other expression
            // checks.
            return UsageRuleUtilities.IsMethodInvocationInMemberAccessExpression(expression, args);
		}

		/// <summary>
		/// Determines whether the following expression is a method invocation expression.
		/// </summary>
		/// <param name="expression">The expression to be checked.</param>
		/// <param name="args">The expected invocation options.</param>
		/// <returns>
		/// 	<c>true</c> if the expression is a method invocation expression; 
		/// otherwise, <c>false</c>.
		/// </returns>
		public static bool IsMethodInvocationExpression(IExpression expression, params object[] args)
		{
            // args is forwarded as given; an empty args array is also passed through.
            return UsageRuleUtilities.IsMethodInvocationExpression(expression, args);
		}
        #endregion
	}
}
