namespace Singletons
{
    /// <summary>
    /// Work without arguments or result, run later or on another thread.
    /// </summary>
    internal delegate void VoidCallback();
}
