// Stand-in for ActiproSoftware.Text.TextSnapshotRange (a code editor library; not served on NuGet for net48 here): a range of offsets in one snapshot.
namespace ActiproSoftware.Text
{
    public struct TextSnapshotRange
    {
        public TextSnapshotRange(ITextSnapshot snapshot, TextRange textRange)
            : this()
        {
            Snapshot = snapshot;
            TextRange = textRange;
        }

        public ITextSnapshot Snapshot { get; private set; }

        public TextRange TextRange { get; private set; }

        public int StartOffset
        {
            get { return TextRange.StartOffset; }
        }

        public int Length
        {
            get { return TextRange.Length; }
        }
    }
}
