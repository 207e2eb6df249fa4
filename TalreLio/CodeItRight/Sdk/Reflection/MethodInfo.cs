/*
 * Wraps a method as a serializable info object. Parameters and the constructor and destructor
 * flags are captured at construction, while the body block, constants and variables are looked up
 * from the live method through CodeElementFactory on each call. Each editing member first finds
 * the live method, then builds a save command and runs it inside a using block. It does nothing
 * when the lookup fails. The four InsertCodeBlock wrappers funnel into one overload that turns
 * info arguments into statements. Ordering compares parameter lists before the base ordering.
 */
namespace TalreLio.CodeItRight.Sdk.Reflection
{
    using System;
    using System.Security.Permissions;
    
    using CodeObjectModel;
    using CodeObjectModel.Reflection;

    using Commands;

    using Core.Exceptions;
    using Core.Reflection;
    using Core.Utils;

    using TalreLio.Core.ExceptionHandling;


    [Serializable]
    public class MethodInfo : MemberInfo, IMethodInfo
    {
        private IParameterInfo[] _parameters;
        private bool _isConstructor;
        private bool _isDestructor;

        public MethodInfo(IMethod method)
            : base(method)
        {
            // Parameter infos are built with this instance as their parent member.
            _parameters = CodeElementInfoFactory.GetParameterInfoArray(method.Parameters.GetArray(), this);
            _isConstructor = method.IsConstructor;
            _isDestructor = method.IsDestructor;
        }

        bool IMethodInfo.IsAsync
        {
            // Async is a flag bit of the inherited Modifiers; other bits set alongside it don't
            // change the result.
            get { return (Modifiers & MemberInfoModifiers.Async) == MemberInfoModifiers.Async; }
        }

        /// <summary>
        /// Cuts the name at its first backtick. For example "Convert`1" becomes "Convert", a name
        /// without one is returned whole, and null stays null.
        /// </summary>
        public override string DisplayName
        {
            get
            {
                if (_name != null)
                {
                    int index = _name.IndexOf('`');

                    if (index >= 0)
                    {
                        return _name.Substring(0, index);
                    }
                }

                return _name;
            }
        }

        IBlockInfo IMethodInfo.Block
        {
            get
            {
                IMethod method = CodeElementFactory.GetMethod(this);

                if (method != null && method.Block != null)
                {
                    return CodeElementInfoFactory.GetBlockInfo(method.Block);
                }

                return null;
            }
        }

        bool IMethodInfo.IsConstructor
        {
            get { return _isConstructor; }
        }

        bool IMethodInfo.IsDestructor
        {
            get { return _isDestructor; }
        }

        /// <summary>
        /// Always false, whatever the wrapped method declares.
        /// </summary>
        bool IMethodInfo.IsGenericMethodDefinition
        {
            get { return false; }
        }

        IParameterInfo[] IMethodInfo.GetParameters()
        {
            // Returns the stored array itself, so a caller that changes an element changes this
            // instance's parameters.
            return _parameters;
        }

        void IMethodInfo.ChangeReturnType(string namespaceFullName, string newReturnType)
        {
            IMethod method = CodeElementFactory.GetMethod(this);

            if (method != null)
            {
                using (var command = new SaveChangeReturnTypeCommand(method, method.ProjectFile, namespaceFullName, newReturnType))
                {
                    command.Run();
                }
            }
        }

        ILocalConstantInfo[] IMethodInfo.GetConstants()
        {
            IMethod method = CodeElementFactory.GetMethod(this);

            if (method != null && method.Constants != null)
            {
                return CodeElementInfoFactory.GetLocalConstantInfoArray(method.Constants.GetArray());
            }

            return null;
        }

        IVariableInfo[] IMethodInfo.GetVariables()
        {
            IMethod method = CodeElementFactory.GetMethod(this);

            if (method != null && method.Variables != null)
            {
                return CodeElementInfoFactory.GetVariableInfoArray(method.Variables.GetArray());
            }

            return null;
        }

        void IMethodInfo.InsertBaseMethodCall(string code)
        {
            IMethod method = CodeElementFactory.GetMethod(this);

            if (method != null)
            {
                // Passes no parent, before or after statement, and true for the flag that
                // InsertCodeBlockAt always passes as false, with both insert-at flags false.
                using (var command = new SaveAddMemberCodeCommand(method, code, null, null, null, true, false, false))
                {
                    command.Run();
                }
            }
        }

        void IMethodInfo.InsertCodeBlockAtStart(string code, IStatementInfo parentStatementInfo)
        {
            // Each wrapper sets exactly one position argument: here the parent statement, with the
            // insert-at-start flag.
            InsertCodeBlockAt(code, parentStatementInfo, null, null, true, false);
        }

        void IMethodInfo.InsertCodeBlockAtEnd(string code, IStatementInfo parentStatementInfo)
        {
            InsertCodeBlockAt(code, parentStatementInfo, null, null, false, true);
        }

        void IMethodInfo.InsertCodeBlockBeforeStatement(string code, IStatementInfo statementInfoToInsertBefore)
        {
            // Before and after placements pass no parent statement and neither insert-at flag.
            InsertCodeBlockAt(code, null, statementInfoToInsertBefore, null, false, false);
        }

        void IMethodInfo.InsertCodeBlockAfterStatement(string code, IStatementInfo statementInfoToInsertAfter)
        {
            InsertCodeBlockAt(code, null, null, statementInfoToInsertAfter, false, false);
        }

        /// <summary>
        /// Each info argument is mapped to its live statement through
        /// CodeElementFactory.GetStatement, and all results go to one SaveAddMemberCodeCommand with
        /// the two flags.
        /// </summary>
        public void InsertCodeBlockAt(string code, IStatementInfo parentStatementInfo, IStatementInfo statementInfoToInsertBefore, IStatementInfo statementInfoToInsertAfter, bool insertAtStart, bool insertAtEnd)
        {
            IMethod method = CodeElementFactory.GetMethod(this);

            if (method != null)
            {
                IStatement parentStatement = CodeElementFactory.GetStatement(parentStatementInfo);

                IStatement beforeStatement = CodeElementFactory.GetStatement(statementInfoToInsertBefore);

                IStatement afterStatement = CodeElementFactory.GetStatement(statementInfoToInsertAfter);

                using (var command = new SaveAddMemberCodeCommand(method, code, parentStatement, beforeStatement, afterStatement, false, insertAtStart, insertAtEnd))
                {
                    command.Run();
                }                
            }
        }

        /// <summary>
        /// Places the code by line and column instead of by statement.
        /// </summary>
        public void InsertCodeBlockAt(string code, int startLine, int startColumn)
        {
            IMethod method = CodeElementFactory.GetMethod(this);

            if (method != null)
            {
                using (var command = new SaveAddMemberCodeCommand(method, code, startLine, startColumn))
                {
                    command.Run();
                }                
            }
        }

        void IMethodInfo.ChangeParametersList(ParameterCollection parameters)
        {
            IMethod method = CodeElementFactory.GetMethod(this);

            if (method != null)
            {
                using (var command = new SaveChangeParametersListCommand(method, parameters))
                {
                    command.Run();
                }    
            }
        }

        void IMethodInfo.RemoveParameterAt(int parameterIndex)
        {
            IMethod method = CodeElementFactory.GetMethod(this);

            if (method != null)
            {
                // Overloads are checked with the member's own case sensitivity; a method with
                // overloads makes the call throw before any search or edit.
                bool isContainsOverloads = MemberHelperProxy.IsContainsOverloads(method, ((IMemberInfo)this).CaseSensitive, true);

                if (isContainsOverloads)
                {
                    // This throw is outside the try below, so it reaches the caller instead of
                    // being logged.
                    throw new CirCorrectException("The method has overloads – can’t introduce breaking change.");
                }

                try
                {
                    // The search result collects the places to edit and is handed to the remove
                    // command with a single parameter index.
                    ProjectFileMemberRegionsListDictionary result = RefactoringWrapper.RunSearchForMethodCommand(method, isContainsOverloads, true);

                    using (SaveRemoveParameterCommand command = new SaveRemoveParameterCommand(result, new[] { parameterIndex }))
                    {
                        command.Run();
                    }
                }
                catch (Exception ex)
                {
                    // Failures in the search or the removal are logged and not rethrown, so the
                    // caller gets no signal that the parameter was not removed.
                    UnhandledExceptionManager.LogExceptionHandler("MethodInfo: ", ex);
                }
            }
        }

        void IMethodInfo.CommentBody()
        {
            IMethod method = CodeElementFactory.GetMethod(this);

            if (method != null)
            {
                // The command works on the method's body block in the method's own project file.
                using (SaveCommentedCodeCommand command = new SaveCommentedCodeCommand(method.Block, method.ProjectFile))
                {
                    command.Run();
                }
            }
        }


        #region ISerializable Members

        protected MethodInfo(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
            // _isConstructor and _isDestructor stay false when the data does not carry them.
            _parameters = (IParameterInfo[])info.GetValue("_parameters", typeof(IParameterInfo[]));

            // Entries are scanned instead of read by name because SerializationInfo.GetValue
            // throws SerializationException when a name is absent.
            foreach (System.Runtime.Serialization.SerializationEntry entry in info)
            {
                if (entry.Name == "_isConstructor")
                {
                    // Convert.ToBoolean accepts the stored boolean in whatever form the formatter
                    // returns.
                    _isConstructor = Convert.ToBoolean(entry.Value);
                }
                else if (entry.Name == "_isDestructor")
                {
                    _isDestructor = Convert.ToBoolean(entry.Value);
                }
            }
        }

        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            base.GetObjectData(info, context);

            // Parameters are written as the interface array type, matching the type read back in
            // the constructor above.
            info.AddValue("_parameters", _parameters, typeof(IParameterInfo[]));
            info.AddValue("_isConstructor", _isConstructor);
            info.AddValue("_isDestructor", _isDestructor);
        }

        #endregion

        /// <summary>
        /// Methods are ordered by their parameter lists first and only fall back to the base
        /// ordering when those compare equal.
        /// </summary>
        protected override int CompareTo(IElementInfo value)
        {
            IMethodInfo method = value as IMethodInfo;

            if (method != null)
            {
                int result = CompareTo(_parameters, method.GetParameters());

                if (result != 0)
                {
                    return result;
                }

                return base.CompareTo(value);
            }
            else
            {
                // Any element that is not an IMethodInfo, including null, sorts after this one.
                return -1;
            }
        }
    }
}
