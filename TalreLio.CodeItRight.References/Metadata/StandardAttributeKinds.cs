namespace Metadata
{
    /// <summary>
    /// The framework types as one metadata reader sees them (MetadataReader keeps one per file).
    /// </summary>
    internal sealed class StandardAttributeKinds : AttributeKinds
    {
    }
}
