using System;
using System.Collections;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.Sdk.Core.Reflection
{
    public interface IPropertyBaseInfo : IMemberInfo, ICodeElementInfo, IElementInfo, IComparable
    {
        bool CanGet { get; }
        bool CanSet { get; }
        IRegionInfo GetRegion { get; }
        IRegionInfo SetRegion { get; }
        IBlockInfo GetBlock { get; }
        IBlockInfo SetBlock { get; }
        IParameterInfo[] GetParameters();
        ILocalConstantInfo[] GetConstants();
        IVariableInfo[] GetVariables();
        void InsertCodeBlockAtStart(string code, IStatementInfo parentStatementInfo);
        void InsertCodeBlockAtEnd(string code, IStatementInfo parentStatementInfo);
        void InsertCodeBlockBeforeStatement(string code, IStatementInfo statementInfoToInsertBefore);
        void InsertCodeBlockAfterStatement(string code, IStatementInfo statementInfoToInsertAfter);
        void InsertCodeBlockAt(string code, IStatementInfo parentStatementInfo, IStatementInfo statementInfoToInsertBefore, IStatementInfo statementInfoToInsertAfter, bool insertAtStart, bool insertAtEnd);
    }
}
