using System;
using System.Collections;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.Sdk.Core.Reflection
{
    public interface IStatementInfo : IBlockInfo, IElementInfo, IComparable
    {
        IExpressionInfo[] GetExpressions();
        IIdentifierInfo[] GetIdentifiers();
        ILocalConstantInfo[] GetConstants();
        IVariableInfo[] GetVariables();
        void InsertCode(string code);
        void ReplaceCodeBlock(string newCode);
    }
}
