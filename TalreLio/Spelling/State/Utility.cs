namespace TalreLio.Spelling.State
{
    #region Event Delegates

    /// <summary>
    /// Represents the method that handles an event that has no data.
    /// </summary>
    public delegate void EmptyHandler();

    #endregion
}
