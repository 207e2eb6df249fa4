using System.IO;

namespace TalreLio.CodeObjectModel.Serialization
{
    /// <summary>
    /// A code model element that writes itself to the parse cache.
    /// </summary>
    public interface ISerializable
    {
        void Serialize(BinaryWriter writer);
    }
}
