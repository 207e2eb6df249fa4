namespace TalreLio.WinForms.Controls
{
    /// <summary>
    /// One piece of the HTML HyperLabel shows: a tag or a run of text, the attributes parsed from it,
    /// its place in the tag tree and the position the layout pass gave it.
    /// </summary>
    internal struct HierarchyNode
    {
        // Source and kind.
        public string TagStr;
        public bool IsTag;
        public ItemState Mode;
        public string[] Words;

        // Tree.
        public short Index;
        public short ParentIndex;
        public short IndexInParent;
        public short ChildCount;
        public short[] ChildIndices;

        // Attributes.
        public string FontName;
        public float FontSize;
        public int TextColor;
        public string Href;
        public string Name;
        public string LinkTitle;
        public string Source;
        public string AltText;
        public int ImageWidth;
        public int ImageHeight;
        public short HSpace;
        public short VSpace;
        public short Border;
        public short CellPadding;
        public short CellSpacing;
        public float WidthPercent;
        public float CellWidth;
        public short ColSpan;
        public bool Centered;
        public bool RightAligned;

        // Layout.
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
        public int Width;
        public int Indent;
        public bool IsNumbered;
        public int Number;
    }
}
