// Stand-in for ActiproSoftware.Text.ITextSnapshot (a code editor library; not served on NuGet for net48 here): a document's text as it stood at one time,
// with offsets turned into line/character positions and back.
namespace ActiproSoftware.Text
{
    public interface ITextSnapshot
    {
        ICodeDocument Document { get; }

        string Text { get; }

        int Length { get; }

        TextRange PositionRangeToTextRange(TextPositionRange positionRange);

        TextPositionRange TextRangeToPositionRange(TextRange textRange);
    }
}
