namespace DocumentationMaintenance.NativeTypes
{
    /// <summary>
    /// The command target the HTML document hands to its host when it shows its UI. The host
    /// handler only passes it on, so it declares no members.
    /// </summary>
    internal interface IItemEnumerator
    {
    }
}
