namespace DocumentationMaintenance
{
    /// <summary>
    /// An options page: the name its tree node shows, and Refresh, which applies its values.
    /// </summary>
    internal interface IDescribable
    {
        string Description2();

        void Refresh();
    }
}
