/*
 * Describes an identifier with settable Type, Name, Definition and Parent; through its base
 * interfaces it also compares, clones and carries a Region, and it writes itself to a
 * BinaryWriter.
 */
using System;
using System.IO;
using TalreLio.CodeObjectModel.Serialization;

namespace TalreLio.CodeObjectModel.Reflection
{
  public interface IIdentifier: IComparable, IScope, ICloneable, ISerializable
  {
    IdentifierType Type { get; set; }
    string Name { get; set; }
    object Definition { get; set; }
    object Parent { get; set; }

    void PartialCleanup();
    void Cleanup();
    void Serialize(BinaryWriter writer);
    IExpression GetInvocationExpression();
    IExpression GetAssignmentExpression();
  }
}
