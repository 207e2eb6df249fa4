// Stand-in for ActiproSoftware.Text.Languages.CSharp.Implementation.CSharpContextFactory (a code editor library; not served on NuGet for net48 here): makes the context at an
// offset of a document, the offset taken over into the snapshot of the document's parse data.
using ActiproSoftware.Text.Languages.DotNet;

namespace ActiproSoftware.Text.Languages.CSharp.Implementation
{
    public class CSharpContextFactory
    {
        public IDotNetContext CreateContext(TextSnapshotOffset snapshotOffset)
        {
            return CreateContext(snapshotOffset, DotNetContextKind.Self);
        }

        public IDotNetContext CreateContext(TextSnapshotOffset snapshotOffset, DotNetContextKind kind)
        {
            ICodeDocument document = snapshotOffset.Snapshot == null ? null : snapshotOffset.Snapshot.Document;
            IDotNetParseData parseData = document == null ? null : document.ParseData as IDotNetParseData;
            TextSnapshotOffset parseDataOffset = parseData == null ? snapshotOffset : TranslateToParseDataSnapshot(parseData, snapshotOffset);
            return new Context(snapshotOffset, parseDataOffset, kind);
        }

        protected virtual TextSnapshotOffset TranslateToParseDataSnapshot(IDotNetParseData parseData, TextSnapshotOffset snapshotOffset)
        {
            return snapshotOffset.TranslateTo(parseData.Snapshot, TextOffsetTrackingMode.Default);
        }

        private class Context : IDotNetContext
        {
            public Context(TextSnapshotOffset snapshotOffset, TextSnapshotOffset parseDataSnapshotOffset, DotNetContextKind kind)
            {
                SnapshotOffset = snapshotOffset;
                ParseDataSnapshotOffset = parseDataSnapshotOffset;
                Kind = kind;
            }

            public TextSnapshotOffset SnapshotOffset { get; private set; }

            public TextSnapshotOffset ParseDataSnapshotOffset { get; private set; }

            public DotNetContextKind Kind { get; private set; }
        }
    }
}
