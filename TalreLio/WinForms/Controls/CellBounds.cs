namespace TalreLio.WinForms.Controls
{
    /// <summary>
    /// Left and right edge of one cell of the table row being rendered.
    /// </summary>
    internal struct CellBounds
    {
        public int Left;
        public int Right;
    }
}
