namespace DocumentationMaintenance.NativeTypes
{
    /// <summary>
    /// A point in screen coordinates (the native POINT), where the HTML document asks for its
    /// context menu.
    /// </summary>
    internal class NativePoint
    {
        public int x;

        public int y;
    }
}
