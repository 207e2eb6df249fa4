using System.IO;

namespace Metadata
{
    /// <summary>
    /// One module of an assembly (SiteNodeBase; RootNode for the manifest module): its name, the
    /// types it defines and its raw content.
    /// </summary>
    internal interface ResourceDirectory
    {
        string Title();
        ITypeInfo[] ChildNodes();
        ITypeInfo FindNodeByName(string name);
        ITypeInfo GetNodeAt(int token);
        IArchiveNode Owner();
        Stream GetStream();
        bool IsRoot();
    }
}
