/*
 * Exposes one parsed statement to callers outside CodeItRight through the IStatementInfo
 * interface. Each interface method first looks up the live IStatement for this info object with
 * CodeElementFactory.GetStatement. The four getters then turn the statement's expressions,
 * identifiers, local constants or variables into info arrays. The two edit methods instead run a
 * save command against that statement. When no statement can be found, the getters return null and
 * the edit methods do nothing.
 */
using System;
using TalreLio.Core.Services;
using TalreLio.CodeObjectModel;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeItRight.Sdk.Commands;
using TalreLio.CodeItRight.Sdk.Core.Utils;
using TalreLio.CodeItRight.Sdk.Core.Reflection;

namespace TalreLio.CodeItRight.Sdk.Reflection
{
    /// <summary>
    ///  Defines a statement information inside a code block.
    ///  Provides public methods for working with this component outside CodeItRight
    /// </summary>
    [Serializable]
    public class StatementInfo : BlockInfo, IStatementInfo
    {
        public StatementInfo(IStatement stmt)
            : base(stmt)
        {
        }

        #region IStatementInfo Members

        IExpressionInfo[] IStatementInfo.GetExpressions()
        {
            // The statement is looked up again on every call and not kept in a field, so each
            // result reflects the code model as it is at the time of the call.
            IStatement statement = CodeElementFactory.GetStatement(this);
            if (statement != null)
            {
                return CodeElementInfoFactory.GetExpressionsInfoArray(statement.Expressions);
            }
            return null;
        }

        IIdentifierInfo[] IStatementInfo.GetIdentifiers()
        {
            IStatement statement = CodeElementFactory.GetStatement(this);
            if (statement != null)
            {
                // Identifiers, constants and variables are collections and are turned into arrays
                // with GetArray first, while Expressions is passed to the factory as it is.
                return CodeElementInfoFactory.GetIdentifiersInfoArray(statement.Identifiers.GetArray());
            }
            return null;
        }

        ILocalConstantInfo[] IStatementInfo.GetConstants()
        {
            IStatement statement = CodeElementFactory.GetStatement(this);
            if (statement != null)
            {
                return CodeElementInfoFactory.GetLocalConstantInfoArray(statement.Constants.GetArray());
            }
            return null;
        }

        IVariableInfo[] IStatementInfo.GetVariables()
        {
            IStatement statement = CodeElementFactory.GetStatement(this);
            if (statement != null)
            {
                return CodeElementInfoFactory.GetVariableInfoArray(statement.Variables.GetArray());
            }
            return null;
        }

        void IStatementInfo.InsertCode(string code)
        {
            IStatement statement = CodeElementFactory.GetStatement(this);
            // Editing also needs a Region on the statement; without one the call returns silently,
            // with no exception and nothing changed.
            if (statement != null && statement.Region != null)
            {
                // The using block disposes the command once Run returns, and also when Run throws.
                using (SaveAddExpressionCodeCommand cmd = new SaveAddExpressionCodeCommand(statement, code))
                {
                    cmd.Run();
                }
            }
        }

        void IStatementInfo.ReplaceCodeBlock(string newCode)
        {
            IStatement statement = CodeElementFactory.GetStatement(this);
            if (statement != null && statement.Region != null)
            {
                using (SaveReplaceStatementCodeCommand cmd = new SaveReplaceStatementCodeCommand(statement, newCode))
                {
                    cmd.Run();
                }
            }
        }

        #endregion
    }
}
