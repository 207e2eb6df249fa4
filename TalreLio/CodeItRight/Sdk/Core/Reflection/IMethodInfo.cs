using System;
using System.Collections;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.Sdk.Core.Reflection
{
    public interface IMethodInfo : IMemberInfo, ICodeElementInfo, IElementInfo, IComparable
    {
        bool IsAsync { get; }
        IBlockInfo Block { get; }
        bool IsConstructor { get; }
        bool IsDestructor { get; }
        bool IsGenericMethodDefinition { get; }
        IParameterInfo[] GetParameters();
        void ChangeReturnType(string namespaceFullName, string newReturnType);
        ILocalConstantInfo[] GetConstants();
        IVariableInfo[] GetVariables();
        void InsertBaseMethodCall(string code);
        void InsertCodeBlockAtStart(string code, IStatementInfo parentStatementInfo);
        void InsertCodeBlockAtEnd(string code, IStatementInfo parentStatementInfo = null);
        void InsertCodeBlockBeforeStatement(string code, IStatementInfo statementInfoToInsertBefore);
        void InsertCodeBlockAfterStatement(string code, IStatementInfo statementInfoToInsertAfter);
        void InsertCodeBlockAt(string code, IStatementInfo parentStatementInfo, IStatementInfo statementInfoToInsertBefore, IStatementInfo statementInfoToInsertAfter, bool insertAtStart, bool insertAtEnd);
        void InsertCodeBlockAt(string code, int startLine, int startColumn);
        void ChangeParametersList(ParameterCollection parameters);
        void RemoveParameterAt(int parameterIndex);
        void CommentBody();
    }
}
