namespace Support
{
    /// <summary>
    /// A page of the options dialog: the title its tree node shows, and Refresh, which saves the page's settings.
    /// </summary>
    internal interface ITitled
    {
        string Title { get; }

        void Refresh();
    }
}
