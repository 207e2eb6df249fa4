using CodeParsing;

namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// A region the caller fills in field by field; every position starts unset (-1), as in the
    /// parser's regions.
    /// </summary>
    internal sealed class DefaultRegion : RegionBase
    {
        public override int StartLine { get; set; } = -1;

        public override int StartColumn { get; set; } = -1;

        public override int EndLine { get; set; } = -1;

        public override int EndColumn { get; set; } = -1;

        public override int StartOffset { get; set; } = -1;

        public override int EndOffset { get; set; } = -1;

        public override int Length { get; set; } = -1;
    }
}
