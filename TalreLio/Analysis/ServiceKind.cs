namespace Analysis
{
    /// <summary>
    /// Outcome of one correction as the correction report records it: None is success, First an
    /// error, Second a skipped item.
    /// </summary>
    internal enum ServiceKind
    {
        None = 0,
        First = 1,
        Second = 2
    }
}
