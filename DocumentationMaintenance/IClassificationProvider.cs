namespace DocumentationMaintenance
{
    /// <summary>
    /// The classification types the T4 language's token tagger gives its own tokens: the
    /// keyword type (a directive's name) and the type of everything else the template adds around
    /// the C# code (the block delimiters).
    /// </summary>
    internal interface IClassificationProvider
    {
        ActiproSoftware.Text.IClassificationType GetClassificationType();

        ActiproSoftware.Text.IClassificationType GetFallbackClassificationType();
    }
}
