namespace DocumentationMaintenance.NativeTypes
{
    /// <summary>
    /// The host information block (the native DOCHOSTUIINFO) the HTML document asks its host to
    /// fill: its size, the UI flags and the double-click behaviour.
    /// </summary>
    internal class NativeHeader
    {
        public int cbSize;

        public int dwFlags;

        public int dwDoubleClick;
    }
}
