/*
 * Holds a name and a ResourceKind value together with the IArchiveNode that contains them, all
 * fixed by the internal constructor.
 */
namespace Metadata;

internal sealed class ResourceEntry
{
    #region Fields

    private IArchiveNode container;
    private string name;
    private ResourceKind data;

    #endregion

    #region Constructors

    /// <summary>
    /// Arguments are stored without checks, so a null passes straight through to the matching
    /// property.
    /// </summary>
    internal ResourceEntry(IArchiveNode container, string name, ResourceKind data)
    {
        this.container = container;
        this.name = name;
        this.data = data;
    }

    #endregion

    #region Properties

    public IArchiveNode Container { get { return container; } }

    public string Name { get { return name; } }

    public ResourceKind Data { get { return data; } }

    #endregion
}
