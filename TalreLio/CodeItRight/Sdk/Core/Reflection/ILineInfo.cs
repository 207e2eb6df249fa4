using System;
using System.Collections;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.Sdk.Core.Reflection
{
    public interface ILineInfo : IElementInfo, IComparable
    {
        IProjectFileInfo ProjectFile { get; set; }
        IRegionInfo Region { get; }
        void CreateEditPoint();
        void ClearEditPoint();
    }
}
