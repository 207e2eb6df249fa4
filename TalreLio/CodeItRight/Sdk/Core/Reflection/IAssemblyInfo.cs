using System;

using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.Sdk.Core.Reflection
{
    public interface IAssemblyInfo : IElementInfo, IComparable
    {
        string Name { get; }
        string FileName { get; }

        IAttributeSectionInfo[] GetAttributes();
        void AddAttribute(string attributeName, params string[] arguments);
        void Sign(string snkFilePath);
        ITypeInfo[] GetTypes();
    }
}
