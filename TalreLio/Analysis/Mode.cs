namespace Analysis
{
    /// <summary>
    /// Icon of a CustomTooltip's title, sent with TTM_SETTITLE; Low is the information icon (1).
    /// </summary>
    internal enum Mode
    {
        Low = 1
    }
}
