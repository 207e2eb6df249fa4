using System;
using System.Collections;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.Sdk.Core.Reflection
{
    public interface ISolutionInfo : IElementInfo, IComparable
    {
        string Name { get; }
        string Location { get; }
        IProjectInfo[] GetProjects();
    }
}
