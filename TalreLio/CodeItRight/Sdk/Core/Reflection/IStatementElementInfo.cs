using System;
using System.Collections;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.Sdk.Core.Reflection
{
    public interface IStatementElementInfo : IElementInfo, IComparable
    {
        IStatement Statement { get; set; }
    }
}
