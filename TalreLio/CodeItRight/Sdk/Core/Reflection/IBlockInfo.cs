/*
 * A statement block described by its index, its statement kind, its owning member, its parent
 * statement and its source region, listing the statements it holds.
 */
using System;

using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.Sdk.Core.Reflection
{
    public interface IBlockInfo : IElementInfo, IComparable
    {
        int Index { get; }
        StatementType StatementType { get; }
        IMemberInfo Member { get; }
        IStatementInfo Parent { get; }
        IRegionInfo Region { get; }

        IStatementInfo[] GetStatements();
        void Comment();
    }
}
