namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// How generated help topic names are formed from members.
    /// </summary>
    public enum HelpFileNamingMethod
    {
        MemberName,

        /// <summary>
        /// Uses a hash of the member name instead of the plain name.
        /// </summary>
        HashedMemberName,

        /// <summary>
        /// Names each topic by a new GUID.
        /// </summary>
        GUID
    }
}
