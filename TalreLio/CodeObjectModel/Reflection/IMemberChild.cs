/*
 * Describes an item whose Parent is an IMember, with a settable IsAssigned flag, Cleanup and
 * binary serialization.
 */
using System.IO;

namespace TalreLio.CodeObjectModel.Reflection
{
  public interface IMemberChild: IClassContent, IReturnTypeContent, IScope
  {
    IMember Parent { get; }
    bool IsAssigned { get; set; }
    void Cleanup();
    void Serialize(BinaryWriter writer);
  }
}
