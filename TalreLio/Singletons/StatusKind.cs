namespace Singletons
{
    /// <summary>
    /// State of the Instant Review run the margin glyph shows.
    /// </summary>
    internal enum StatusKind
    {
        Idle = 0,
        Active = 1,
        Closed = 2
    }
}
