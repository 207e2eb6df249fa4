namespace TalreLio.CodeItRight.Sdk.T4
{
    using System;
    using TalreLio.CodeObjectModel.Reflection;
    using TalreLio.Core.Services;

    #region XmlCommentType

    /// <summary>
    /// Represents the xml comment type for a code element of an argument.
    /// </summary>
    public class XmlCommentType
    {
        /// <summary>
        /// The code object.
        /// </summary>
        protected object _codeObject = null;

        /// <summary>
        /// The summary tag text.
        /// </summary>
        public string SummaryTagText
        {
            get
            {
                // The service is looked up on each read, so the text reflects the current rule
                // arguments in Context at the time the template reads it.
                IGhostDocService ghostDocService = (IGhostDocService)ServiceManager.Services.GetService(typeof(IGhostDocService));
                return ghostDocService.GetSummaryTagText(Context.RuleArgs, this._codeObject);
            }
        }

        /// <summary>
        /// The existing summary tag text.
        /// </summary>
        public string ExistingSummaryTagText
        {
            get
            {
                IGhostDocService ghostDocService = (IGhostDocService)ServiceManager.Services.GetService(typeof(IGhostDocService));
                return ghostDocService.GetExistingSummaryTagText(Context.RuleArgs, this._codeObject);
            }
        }

        /// <summary>
        /// The returns tag text.
        /// </summary>
        public string ReturnsTagText
        {
            get
            {
                IGhostDocService ghostDocService = (IGhostDocService)ServiceManager.Services.GetService(typeof(IGhostDocService));
                return ghostDocService.GetReturnsTagText(Context.RuleArgs, this._codeObject);
            }
        }

        /// <summary>
        /// The value tag text.
        /// </summary>
        public string ValueTagText
        {
            get
            {
                IGhostDocService ghostDocService = (IGhostDocService)ServiceManager.Services.GetService(typeof(IGhostDocService));
                return ghostDocService.GetValueTagText(Context.RuleArgs, this._codeObject);
            }
        }

        /// <summary>
        /// Initializes a new instance of the XmlCommentType class.
        /// </summary>
        public XmlCommentType()
        {
        }

        /// <summary>
        /// Initializes a new instance of the XmlCommentType class.
        /// </summary>
        /// <param name="codeElementInfo">The code element info.</param>
        public XmlCommentType(CodeItRight.Sdk.Core.Reflection.ICodeElementInfo codeElementInfo)
        {
            // Only type and member infos get a code object; any other kind leaves it null, which
            // the tag-text getters must tolerate.
            CodeItRight.Sdk.Core.Reflection.ITypeInfo typeInfo = codeElementInfo as CodeItRight.Sdk.Core.Reflection.ITypeInfo;

            if (typeInfo != null)
            {
                this._codeObject = CodeElementFactory.GetType(typeInfo);
            }
            else
            {
                CodeItRight.Sdk.Core.Reflection.IMemberInfo memberInfo = codeElementInfo as CodeItRight.Sdk.Core.Reflection.IMemberInfo;
                if (memberInfo != null)
                {
                    this._codeObject = CodeElementFactory.GetMember(memberInfo);
                }
            }
        }
    }
    #endregion XmlCommentType

    #region ParameterXmlCommentType

    /// <summary>
    /// Represents the xml comment type for a code element of a function parameter.
    /// </summary>
    public class ParameterXmlCommentType : XmlCommentType
    {
        private int index;

        /// <summary>
        /// The parameter tag text.
        /// </summary>
        public string ParaTagText
        {
            get
            {
                IGhostDocService ghostDocService = (IGhostDocService)ServiceManager.Services.GetService(typeof(IGhostDocService));
                // A null code object (element neither type nor member) or a negative index yields
                // an empty string without calling the service.
                if (this._codeObject != null && this.index >= 0)
                {
                    return ghostDocService.GetParameterTagText(Context.RuleArgs, this._codeObject, this.index);
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Initializes a new instance of the ParameterXmlCommentType class.
        /// </summary>
        /// <param name="codeElementInfo">The code of the parent function.</param>
        /// <param name="index">The index of the parameter in the function.</param>
        public ParameterXmlCommentType(CodeItRight.Sdk.Core.Reflection.ICodeElementInfo codeElementInfo, int index) : base(codeElementInfo)
        {
            this.index = index;
        }
    }
    #endregion ParameterXmlCommentType

    #region TypeParameterXmlCommentType

    /// <summary>
    /// Represents the xml comment type for a code element of a type parameter.
    /// </summary>
    public class TypeParameterXmlCommentType : XmlCommentType
    {
        private int index;

        /// <summary>
        /// The type parameter tag text.
        /// </summary>
        public string TypeParamTagText
        {
            get
            {
                IGhostDocService ghostDocService = (IGhostDocService)ServiceManager.Services.GetService(typeof(IGhostDocService));

                // Same guard as for parameters: no code object or a negative index gives an empty
                // string.
                if (this._codeObject != null && this.index >= 0)
                {
                    return ghostDocService.GetTypeParamTagText(Context.RuleArgs, this._codeObject, this.index);
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Initializes a new instance of the TypeParameterXmlCommentType class.
        /// </summary>
        /// <param name="codeElementInfo">The code of the parent element.</param>
        /// <param name="index">The index of the type parameter.</param>
        public TypeParameterXmlCommentType(CodeItRight.Sdk.Core.Reflection.ICodeElementInfo codeElementInfo, int index) : base(codeElementInfo)
        {
            this.index = index;
        }
    }
    #endregion TypeParameterXmlCommentType

    #region ReturnType

    /// <summary>
    /// Repesentes the return type of a method.
    /// </summary>
    public class ReturnType
    {
        private string fullName;

        /// <summary>
        /// Name of the method's return type.
        /// </summary>
        public string FullName
        {
            get { return this.fullName; }
        }

        /// <summary>
        /// Initializes a new instance of the ReturnType class.
        /// </summary>
        public ReturnType()
        {
            this.fullName = string.Empty;
        }

        /// <summary>
        /// Initializes a new instance of the ReturnType class.
        /// </summary>
        /// <param name="fullName">The full name of the type.</param>
        public ReturnType(string fullName) : this()
        {
            // A null name keeps the empty string set by the parameterless constructor, so FullName
            // is never null.
            if (fullName != null)
            {
                this.fullName = fullName;
            }
        }
    }
    #endregion ReturnType

    #region Parameter

    /// <summary>
    /// Represents a function parameter.
    /// </summary>
    public class Parameter
    {
        private string name;
        private ReturnType returnType;
        private int index;
        private ParameterXmlCommentType xmlComment;

        /// <summary>
        /// The XML comment of the parameter.
        /// </summary>
        public ParameterXmlCommentType XmlComment
        {
            get { return this.xmlComment; }
        }

        /// <summary>
        /// Name of the parameter.
        /// </summary>
        public string Name
        {
            get { return this.name; }
        }

        /// <summary>
        /// Return type of the parameter.
        /// </summary>
        public ReturnType ReturnType
        {
            get { return this.returnType; }
        }

        /// <summary>
        /// Index of the parameter.
        /// </summary>
        public int Index
        {
            get { return this.index; }
        }

        /// <summary>
        /// Initializes a new instance of the Parameter class.
        /// </summary>
        /// <param name="parameterInfo">The parameter info.</param>
        /// <param name="index">The parameter's index.</param>
        public Parameter(CodeItRight.Sdk.Core.Reflection.IParameterInfo parameterInfo, int index)
        {
            // With a null parameter info the name and return type fall back to empty values, the
            // index stays 0 and XmlComment stays null.
            if (parameterInfo != null)
            {
                this.name = parameterInfo.Name;

                CodeItRight.Sdk.Core.Reflection.IReturnTypeInfo returnTypeInfo = parameterInfo.ReturnType;
                if (returnTypeInfo != null)
                {
                    this.returnType = new ReturnType(returnTypeInfo.FullyQualifiedName);
                }
                this.index = index;
                // The comment is built from the parent element with this index, so the index must
                // match the parameter's position in the parent's parameter list.
                this.xmlComment = new ParameterXmlCommentType(parameterInfo.Parent, index);
            }

            if (this.name == null)
            {
                this.name = string.Empty;
            }

            if (this.returnType == null)
            {
                this.returnType = new ReturnType();
            }
        }
    }
    #endregion Parameter

    #region TypeParameter

    /// <summary>
    /// Represents a type parameter.
    /// </summary>
    public class TypeParameter
    {
        private string name;
        private int index;
        private TypeParameterXmlCommentType xmlComment;

        /// <summary>
        /// The XML comment of the parameter.
        /// </summary>
        public TypeParameterXmlCommentType XmlComment
        {
            get { return this.xmlComment; }
        }

        /// <summary>
        /// Name of the parameter.
        /// </summary>
        public string Name
        {
            get { return this.name; }
        }

        /// <summary>
        /// Index of the parameter.
        /// </summary>
        public int Index
        {
            get { return this.index; }
        }

        /// <summary>
        /// Initializes a new instance of the TypeParameter class.
        /// </summary>
        /// <param name="parent">The parent code element info.</param>
        /// <param name="typeParameterName">The type parameter's name.</param>
        /// <param name="index">The type parameter's index.</param>
        public TypeParameter(CodeItRight.Sdk.Core.Reflection.ICodeElementInfo parent, string typeParameterName, int index)
        {
            // A null name leaves the index at 0 and XmlComment null; only the name is given a
            // non-null default.
            if (typeParameterName != null)
            {
                this.name = typeParameterName;
                this.index = index;
                this.xmlComment = new TypeParameterXmlCommentType(parent, index);
            }

            if(this.name == null)
                this.name = string.Empty;
        }
    }

    #endregion TypeParameter

    #region CodeElement

    /// <summary>
    /// Represents a CodeElement.
    /// </summary>
    public class CodeElement
    {
        private CodeItRight.Sdk.Core.Reflection.ICodeElementInfo _codeElementInfo;
        private Parameter[]      parameters;
        private TypeParameter[]  typeParameters;
        private XmlCommentType   xmlComment;

        /// <summary>
        /// The XML comment of the code element.
        /// </summary>
        public XmlCommentType XmlComment
        {
            get { return this.xmlComment; }
        }

        /// <summary>
        /// Returns true if there's any parameter.
        /// </summary>
        public bool HasParameters
        {
            get { return this.parameters != null && this.parameters.Length > 0; }
        }

        /// <summary>
        /// Parameters of the code element (for method).
        /// </summary>
        public Parameter[] Parameters
        {
            get { return this.parameters; }
        }

        /// <summary>
        /// TypeParameters of the code element (for class, ...).
        /// </summary>
        public TypeParameter[] TypeParameters
        {
            get { return this.typeParameters; }
        }

        /// <summary>
        /// Name of the code element.
        /// </summary>
        public string Name
        {
            get {
                // Operators are tested before methods, so an operator yields "operator", "explicit
                // operator" or "implicit operator" plus its display name rather than the plain
                // method name.
                if (this._codeElementInfo is CodeItRight.Sdk.Core.Reflection.IMemberInfo) {
                    IMember mi = CodeElementFactory.GetMember(this._codeElementInfo as CodeItRight.Sdk.Core.Reflection.IMemberInfo);
                    if (mi != null)
                    {
                        // The cast is taken from the element info itself, not from the member
                        // returned by the factory, so the element info must implement IOperator
                        // for the operator forms to appear.
                        IOperator op = this._codeElementInfo as IOperator;
                        if (op != null)
                        {
                            if (op.Cast == OperatorConversion.Explicit)
                            {
                                return "explicit operator " + op.DisplayName;
                            }
                            else if (op.Cast == OperatorConversion.Implicit)
                            {
                                return "implicit operator " + op.DisplayName;
                            }
                            else
                            {
                                return "operator " + op.DisplayName;
                            }
                        }
                        else
                        {
                            IMethod method = this._codeElementInfo as IMethod;
                            if (method != null)
                            {
                                return method.DisplayName;
                            }
                            else
                            {
                                return mi.Name;
                            }
                        }
                    }
                }
                // Reached when the element is not a member or the factory returned no member;
                // falls back to the type display name, then to an empty string.
                if (this._codeElementInfo is CodeItRight.Sdk.Core.Reflection.ITypeInfo) {
                    IType type = CodeElementFactory.GetType(this._codeElementInfo as CodeItRight.Sdk.Core.Reflection.ITypeInfo);
                    if (type != null)
                    {
                        return type.DisplayName;
                    }
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns true if the code element is sealed.
        /// </summary>
        public bool IsSealed
        {
            get
            {
                if (this._codeElementInfo is CodeItRight.Sdk.Core.Reflection.ITypeInfo)
                {
                    IClassInterface ci = CodeElementFactory.GetType(this._codeElementInfo as CodeItRight.Sdk.Core.Reflection.ITypeInfo) as IClassInterface;
                    if (ci != null)
                    {
                        return ci.IsSealed;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// The return type of the code element.
        /// </summary>
        public ReturnType ReturnType
        {
            get
            {
                ReturnType returnType = null;

                CodeItRight.Sdk.Core.Reflection.IMethodInfo methodInfo = this._codeElementInfo as CodeItRight.Sdk.Core.Reflection.IMethodInfo;
                // A method returning System.Void gets an empty ReturnType, so templates can test
                // FullName for emptiness instead of comparing against void.
                if (methodInfo != null && methodInfo.ReturnType != null 
                    && !Utils.UsageRuleUtilities.IsReturnTypeEqualsSpecifiedType(methodInfo.ReturnType, "System.Void", methodInfo.CaseSensitive))
                {
                    returnType = new ReturnType(methodInfo.ReturnType.FullyQualifiedName);
                }

                if (returnType == null)
                {
                    returnType = new ReturnType();
                }
                
                return returnType;
            }
        }

        /// <summary>
        /// Returns true if the code element is a class.
        /// </summary>
        public bool IsClass
        {
            get
            {
                return this._codeElementInfo != null && this._codeElementInfo is CodeItRight.Sdk.Core.Reflection.IClassInfo;
            }
        }

        /// <summary>
        /// Returns true if the code element is an interface.
        /// </summary>
        public bool IsInterface
        {
            get
            {
                return this._codeElementInfo != null && this._codeElementInfo is CodeItRight.Sdk.Core.Reflection.IInterfaceInfo;
            }
        }

        /// <summary>
        /// Returns true if the code element is a struct.
        /// </summary>
        public bool IsStruct
        {
            get
            {
                return this._codeElementInfo != null && this._codeElementInfo is CodeItRight.Sdk.Core.Reflection.IStructInfo;
            }
        }

        /// <summary>
        /// Returns true if the code element is an enum.
        /// </summary>
        public bool IsEnum
        {
            get
            {
                return this._codeElementInfo != null && this._codeElementInfo is CodeItRight.Sdk.Core.Reflection.IEnumInfo;
            }
        }

        /// <summary>
        /// Returns true if the code element is a delegate.
        /// </summary>
        public bool IsDelegate
        {
            get
            {
                return this._codeElementInfo != null && this._codeElementInfo is CodeItRight.Sdk.Core.Reflection.IDelegateInfo;
            }
        }

        /// <summary>
        /// Returns true if the code element is a member.
        /// </summary>
        public bool IsMember
        {
            get
            {
                return this._codeElementInfo != null && this._codeElementInfo is CodeItRight.Sdk.Core.Reflection.IMemberInfo;
            }
        }

        /// <summary>
        /// Returns true if the code element is an event.
        /// </summary>
        public bool IsEvent
        {
            get
            {
                return this._codeElementInfo != null && this._codeElementInfo is CodeItRight.Sdk.Core.Reflection.IEventInfo;
            }
        }

        /// <summary>
        /// Returns true if the code element is an indexer.
        /// </summary>
        public bool IsIndexer
        {
            get
            {
                return this._codeElementInfo != null && this._codeElementInfo is CodeItRight.Sdk.Core.Reflection.IIndexerInfo;
            }
        }

        /// <summary>
        /// Returns true if the code element is a property.
        /// </summary>
        public bool IsProperty
        {
            get
            {
                return this._codeElementInfo != null &&
                    (
                      this._codeElementInfo is CodeItRight.Sdk.Core.Reflection.IPropertyBaseInfo
                    );
            }
        }

        /// <summary>
        /// Returns true if the code element is a constructor.
        /// </summary>
        public bool IsConstructor
        {
            get
            {
                // A constructor is also a method, so IsMethod is true for constructors as well.
                return this._codeElementInfo != null && this._codeElementInfo is CodeItRight.Sdk.Core.Reflection.IMethodInfo &&
                        ((CodeItRight.Sdk.Core.Reflection.IMethodInfo)this._codeElementInfo).IsConstructor;
            }
        }

        /// <summary>
        /// Returns true if the code element is a field.
        /// </summary>
        public bool IsField
        {
            get
            {
                // Enum members are reported as fields.
                return this._codeElementInfo != null &&
                    (
                      this._codeElementInfo is CodeItRight.Sdk.Core.Reflection.IFieldInfo ||
                      this._codeElementInfo is CodeItRight.Sdk.Core.Reflection.IEnumMemberInfo
                    );
            }
        }

        /// <summary>
        /// Returns true if the code element is a method.
        /// </summary>
        public bool IsMethod
        {
            get
            {
                return this._codeElementInfo != null && this._codeElementInfo is CodeItRight.Sdk.Core.Reflection.IMethodInfo;
            }
        }

        /// <summary>
        /// Returns true if the code element has get.
        /// </summary>
        public bool HasGet
        {
            get
            {
                if (this._codeElementInfo != null)
                {
                    IPropertyBase pr = this._codeElementInfo as IPropertyBase;
                    if (pr != null)
                    {
                        return pr.CanGet;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Returns true if the code element has set.
        /// </summary>
        public bool HasSet
        {
            get
            {
                if (this._codeElementInfo != null)
                {
                    IPropertyBase pr = this._codeElementInfo as IPropertyBase;
                    if (pr != null)
                    {
                        return pr.CanSet;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Returns true if the code element has return type.
        /// </summary>
        public bool HasReturnType
        {
            get
            {
                CodeItRight.Sdk.Core.Reflection.IMethodInfo method = this._codeElementInfo as CodeItRight.Sdk.Core.Reflection.IMethodInfo;
                if (method != null && method.ReturnType != null &&
                    !Utils.UsageRuleUtilities.IsReturnTypeEqualsSpecifiedType(method.ReturnType, "System.Void", method.CaseSensitive))
                {
                    return true;
                }

                // Delegates are checked through their invoke method, so a delegate returning void
                // reports no return type.
                CodeItRight.Sdk.Core.Reflection.IDelegateInfo dele = this._codeElementInfo as CodeItRight.Sdk.Core.Reflection.IDelegateInfo;
                if (dele != null) {
                    method = dele.GetMethod();
                    if (method != null && method.ReturnType != null &&
                        !Utils.UsageRuleUtilities.IsReturnTypeEqualsSpecifiedType(method.ReturnType, "System.Void", method.CaseSensitive)) {
                        return true;
                    }
                }

                // Properties and indexers count as having a return type unless their type compares
                // equal to System.Void.
                CodeItRight.Sdk.Core.Reflection.IPropertyBaseInfo prop = this._codeElementInfo as CodeItRight.Sdk.Core.Reflection.IPropertyBaseInfo;
                if (prop != null && prop.ReturnType != null &&
                    !Utils.UsageRuleUtilities.IsReturnTypeEqualsSpecifiedType(prop.ReturnType, "System.Void", prop.CaseSensitive))
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Returns true if the code element has type parameters.
        /// </summary>
        public bool HasTypeParameters
        {
            get
            {
                return this.typeParameters != null && this.typeParameters.Length > 0;
            }
        }

        /// <summary>
        /// Initializes a new instance of the CodeElement class.
        /// </summary>
        public CodeElement()
        {
            // The parameterless form has no element info, so every Is and Has property reports
            // false and Name is empty.
            this._codeElementInfo = null;
            if (this.parameters == null)
            {
                this.parameters = new Parameter[0];
            }

            if (this.typeParameters == null) {
                this.typeParameters = new TypeParameter[0];
            }
            this.xmlComment = new XmlCommentType();
        }

        /// <summary>
        /// Initializes a new instance of the CodeElement class.
        /// </summary>
        public CodeElement(CodeItRight.Sdk.Core.Reflection.ICodeElementInfo codeElementInfo)
        {
            // The comment object is built before any null check, so a null element still gets an
            // XmlCommentType whose code object stays null.
            this.xmlComment = new XmlCommentType(codeElementInfo);
            
            this._codeElementInfo = codeElementInfo;
            if (codeElementInfo != null)
            {
                CodeItRight.Sdk.Core.Reflection.IDelegateInfo delegateInfo = codeElementInfo as CodeItRight.Sdk.Core.Reflection.IDelegateInfo;
                if (delegateInfo != null)
                {
                    CodeItRight.Sdk.Core.Reflection.IMethodInfo delegateMethod = delegateInfo.GetMethod();
                    this.parameters = GetMethodParameters(delegateMethod);

                    IDelegate del = CodeElementFactory.GetType(delegateInfo) as IDelegate;
                    if (del != null && del.InvokeMethod != null && del.InvokeMethod.TypeParameters != null && del.InvokeMethod.TypeParameters.Count > 0)
                    {
                        this.typeParameters = this.GetTypeParameters(delegateInfo, del.InvokeMethod.TypeParameters);
                    }
                }

                // A delegate that is also a member would have its delegate parameters replaced
                // here; the later blocks follow the same rule, the last matching kind wins.
                CodeItRight.Sdk.Core.Reflection.IMemberInfo memberInfo = codeElementInfo as CodeItRight.Sdk.Core.Reflection.IMemberInfo;
                if (memberInfo != null)
                {
                    if (memberInfo is CodeItRight.Sdk.Core.Reflection.IMethodInfo)
                    {
                        this.parameters = GetMethodParameters(memberInfo as CodeItRight.Sdk.Core.Reflection.IMethodInfo);
                    }
                    else if (memberInfo is CodeItRight.Sdk.Core.Reflection.IIndexerInfo)
                    {
                        this.parameters = GetIndexerParameters(memberInfo as CodeItRight.Sdk.Core.Reflection.IIndexerInfo);
                    }
                }

                CodeItRight.Sdk.Core.Reflection.ITypeMembersInfo typeMemberInfo = this._codeElementInfo as CodeItRight.Sdk.Core.Reflection.ITypeMembersInfo;
                if (typeMemberInfo != null) {
                    IClassInterface ci = CodeElementFactory.GetType(typeMemberInfo) as IClassInterface;
                    if (ci != null && ci.TypeParameters != null && ci.TypeParameters.Count > 0)
                    {
                        this.typeParameters = this.GetTypeParameters(typeMemberInfo, ci.TypeParameters);
                    }
                }

                // Runs after the type block, so a method's own type parameters take precedence
                // over any set from an enclosing type info.
                CodeItRight.Sdk.Core.Reflection.IMethodInfo methodInfo = this._codeElementInfo as CodeItRight.Sdk.Core.Reflection.IMethodInfo;
                if (methodInfo != null) {
                    IMethod method = CodeElementFactory.GetMethod(methodInfo);
                    if (method != null && method.TypeParameters != null && method.TypeParameters.Count > 0)
                    {
                        this.typeParameters = this.GetTypeParameters(methodInfo, method.TypeParameters);
                    }
                }
            }

            // Every path leaves both arrays non-null, so templates can iterate them without null
            // checks; empty means none found.
            if (this.parameters == null)
            {
                this.parameters = new Parameter[0];
            }

            if (this.typeParameters == null) {
                this.typeParameters = new TypeParameter[0];
            }
        }

        /// <summary>
        /// Xml comment summary of the code element with name attribute.
        /// </summary>
        /// <returns>The xml comment summary.</returns>
        public string GetXmlCommentSummary()
        {
            return string.Empty;
        }

        /// <summary>
        /// Returns list parameters of the method.
        /// </summary>
        /// <param name="methodInfo">The method info.</param>
        /// <returns>The parameters of the code element.</returns>
        private static Parameter[] GetMethodParameters(CodeItRight.Sdk.Core.Reflection.IMethodInfo methodInfo)
        {
            if (methodInfo != null)
            {
                CodeItRight.Sdk.Core.Reflection.IParameterInfo[] parameterInfoList = methodInfo.GetParameters();
                if (parameterInfoList != null)
                {
                    int count = parameterInfoList.Length;
                    // Positions follow the order returned by GetParameters; that position is the
                    // index passed to the parameter comment lookup.
                    Parameter[] parameters = (Parameter[])Array.CreateInstance(typeof(Parameter), count);

                    for (int i = 0; i < count; i++)
                    {
                        CodeItRight.Sdk.Core.Reflection.IParameterInfo parameterInfo = parameterInfoList[i];
                        parameters[i] = new Parameter(parameterInfo, i);
                    }

                    return parameters;
                }
            }
            // A null method info or a null parameter list both give an empty array, never null.
            return new Parameter[0];
        }

        /// <summary>
        /// Returns list parameters of the indexer.
        /// </summary>
        /// <param name="indexerInfo">The indexer info.</param>
        /// <returns>The parameters of the code element.</returns>
        private static Parameter[] GetIndexerParameters(CodeItRight.Sdk.Core.Reflection.IIndexerInfo indexerInfo)
        {
            if (indexerInfo != null)
            {
                CodeItRight.Sdk.Core.Reflection.IParameterInfo[] parameterInfoList = indexerInfo.GetParameters();
                if (parameterInfoList != null)
                {
                    int count = parameterInfoList.Length;
                    Parameter[] parameters = (Parameter[])Array.CreateInstance(typeof(Parameter), count);

                    for (int i = 0; i < count; i++)
                    {
                        CodeItRight.Sdk.Core.Reflection.IParameterInfo parameterInfo = parameterInfoList[i];
                        parameters[i] = new Parameter(parameterInfo, i);
                    }

                    return parameters;
                }
            }
            // A null indexer info or a null parameter list both give an empty array, never null.
            return new Parameter[0];
        }

        /// <summary>
        /// Each type parameter gets its position in the collection as index, e.g. for two
        /// parameters the indexes are 0 and 1.
        /// </summary>
        private TypeParameter[] GetTypeParameters(CodeItRight.Sdk.Core.Reflection.ICodeElementInfo parent, ClassBaseCollection typeParameters) {
            if (typeParameters != null) {
                int count = typeParameters.Count;
                TypeParameter[] res = (TypeParameter[])Array.CreateInstance(typeof(TypeParameter), count);

                for (int i = 0; i < count; i++) {
                    IClassBase type = typeParameters[i];
                    res[i] = new TypeParameter(parent, type.Name, i);
                }

                return res;
            }

            return new TypeParameter[0];
        }
    }
    #endregion CodeElement
}
