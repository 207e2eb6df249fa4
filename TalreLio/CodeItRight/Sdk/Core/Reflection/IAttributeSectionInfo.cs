/*
 * An attribute section described by its target, its project file and the code element that owns
 * it, and listing the attributes it holds.
 */
using System;

using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.Sdk.Core.Reflection
{
    public interface IAttributeSectionInfo : IComparable
    {
        AttributeTargets AttributeTarget { get; }
        IProjectFileInfo ProjectFile { get; }
        ICodeElementInfo Parent { get; }

        IAttributeInfo[] GetAttributes();
        void MoveToAssemblyInfo();
        void Comment();
    }
}
