using System;
using System.Collections;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.Sdk.Core.Reflection
{
    public interface IProjectFileInfo : IElementInfo, IComparable
    {
        string Name { get; }
        string FullName { get; }
        IProjectInfo Project { get; }
        string HeaderText { get; }
        ICodeRegionInfo[] GetCodeRegions();
        bool Rename(string newName);
        ITypeInfo[] GetTypes();
        void ReplaceCodeBlock(IRegionInfo regionInfo, string newCode);
        void ReplaceCodeBlock(IRegionInfo regionInfo, string newCode, bool format);
        void AddEndOfLineComment(string commentText, int line);
        void AddHeaderText(string templateText);
        void AddHeaderText(Hashtable parameters, string templateText);
        string GetTextByRegion(IRegionInfo regionInfo);
        string GetLineText(IRegionInfo regionInfo);
    }
}
