using System;
using System.Collections;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.Sdk.Core.Reflection
{
    public interface IJavaScriptStatementElementInfo : IElementInfo, IComparable
    {
        IScriptStatement Statement { get; set; }
    }
}
