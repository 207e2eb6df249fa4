namespace DocumentationMaintenance.NativeTypes
{
    /// <summary>
    /// A rectangle (the native RECT), the border the HTML document asks its host to resize.
    /// </summary>
    internal class NativeRectangle
    {
        public int left;

        public int top;

        public int right;

        public int bottom;
    }
}
