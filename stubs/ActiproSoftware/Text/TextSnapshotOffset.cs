// Stand-in for ActiproSoftware.Text.TextSnapshotOffset (a code editor library; not served on NuGet for net48 here): an offset in one snapshot of a document's text.
namespace ActiproSoftware.Text
{
    public struct TextSnapshotOffset
    {
        public TextSnapshotOffset(ITextSnapshot snapshot, int offset)
            : this()
        {
            Snapshot = snapshot;
            Offset = offset;
        }

        public ITextSnapshot Snapshot { get; private set; }

        public int Offset { get; private set; }

        /// <summary>
        /// The same offset in another snapshot. The stand-in keeps no history of the changes between a document's
        /// snapshots: the offset keeps its number, within the other snapshot's length.
        /// </summary>
        public TextSnapshotOffset TranslateTo(ITextSnapshot snapshot, TextOffsetTrackingMode trackingMode)
        {
            if (snapshot == Snapshot || snapshot == null)
            {
                return this;
            }

            return new TextSnapshotOffset(snapshot, System.Math.Min(Offset, snapshot.Length));
        }
    }
}
