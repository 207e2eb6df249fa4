/*
 * A group of attributes that share one AttributeTargets value, tied to a project file and to a
 * parent object that SetParent assigns; sections can be compared.
 */
using System;
using System.IO;
using TalreLio.CodeObjectModel.Reflection.DeclarationBody;

namespace TalreLio.CodeObjectModel.Reflection
{
    public interface IAttributeSection : IComparable, IScope
    {
        IProjectFile ProjectFile { get; }

        AttributeTargets AttributeTarget { get; }

        AttributeCollection Attributes { get; }

        object Parent { get; }

        void SetParent(object parent);

        void PartialCleanup();

        void Serialize(BinaryWriter writer);
    }
}
