namespace TalreLio.WinForms.Controls
{
    /// <summary>
    /// Layout state of one open table while HyperLabel renders: its box, spacing, the current row and the cells of that row.
    /// </summary>
    internal struct TableInfo
    {
        /// <summary>At most 17 columns, as in the column width pass.</summary>
        private const int MaxCells = 17;

        public int Left;
        public int Top;
        public int Width;
        public int Height;
        public int Border;
        public int CellPadding;
        public int CellSpacing;
        public int CellOffset;
        public int CellRight;
        public int RowTop;
        public int RowHeight;
        public short CellCount;
        public short NodeIndex;
        public bool Centered;
        public CellBounds[] Cells;

        public void Reset()
        {
            this = default(TableInfo);
            Cells = new CellBounds[MaxCells];
        }
    }
}
