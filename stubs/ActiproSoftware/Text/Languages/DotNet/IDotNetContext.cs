// Stand-in for ActiproSoftware.Text.Languages.DotNet.IDotNetContext (a code editor library; not served on NuGet for net48 here): the code around an offset, which completion,
// parameter info and quick info read (the stand-in keeps the offset in the document and in its parse data's snapshot).
namespace ActiproSoftware.Text.Languages.DotNet
{
    public interface IDotNetContext
    {
        TextSnapshotOffset SnapshotOffset { get; }

        TextSnapshotOffset ParseDataSnapshotOffset { get; }

        DotNetContextKind Kind { get; }
    }
}
