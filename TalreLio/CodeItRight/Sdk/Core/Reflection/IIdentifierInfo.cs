/*
 * An identifier occurrence with its kind, name and region, and with a parent and a definition that
 * are both untyped objects.
 */
using System;

using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.Sdk.Core.Reflection
{
    public interface IIdentifierInfo : IComparable
    {
        IdentifierType Type { get; }
        string Name { get; }
        object Definition { get; }
        object Parent { get; }
        IRegionInfo Region { get; }
    }
}
