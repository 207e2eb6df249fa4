using System;
using System.Collections;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.Sdk.Core.Reflection
{
    public interface IProjectInfo : IElementInfo, IComparable
    {
        string Name { get; }
        string FileName { get; }
        string RootNamespace { get; }
        bool CaseSensitive { get; }
        ProjectInfoLanguage Language { get; }
        OutputTypeInfo OutputType { get; }
        ISolutionInfo Solution { get; }
        IAssemblyInfo AssemblyInfo { get; }
        string DocumentationFile { get; }
        string StartupObject { get; }
        bool HasStrongName { get; }
        bool IsSigned { get; }
        string AssemblyOriginatorKeyFile { get; }
        bool IsAspProject { get; }
        bool IsDotNetCoreProject { get; }
        bool ReferencedAtLeastOneUnsignedAssemblyOrProject { get; }
        IProjectFileInfo[] GetProjectFiles();
        object GetProperty(string propertyName);
        void SetProperty(string propertyName, object value);
        void AddFile(string filePath);
        void AddAssemblyInfo();
    }
}
