/*
 * A named source element with display, simple and fully qualified names and an XML doc comment,
 * and it can be renamed.
 */
using System;

namespace TalreLio.CodeItRight.Sdk.Core.Reflection
{
    public interface ICodeElementInfo : IElementInfo, IComparable
    {
        string DisplayName { get; }
        string Name { get; set; }
        string FullyQualifiedName { get; }
        string XmlComment { get; set; }
        bool HasXmlComments { get; }

        void Rename(string newName);
        void Comment();
    }
}
