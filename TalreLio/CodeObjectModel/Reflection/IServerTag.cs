namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// An ASP.NET server control tag (runat="server").
    /// </summary>
    public interface IServerTag : ITag
    {
        /// <summary>
        /// The ID attribute of the control.
        /// </summary>
        string ControlID { get; }

        string TagPrefix { get; }

        /// <summary>
        /// Full name of the control's type.
        /// </summary>
        string TypeName { get; }

        bool IsUserControl { get; }

        /// <summary>
        /// The Register directives that bring the control's tag prefix in.
        /// </summary>
        ITag[] RegisterTags { get; }

        /// <summary>
        /// The identifier of the control's type.
        /// </summary>
        ITypeIdentifier ReturnTypeDeclarationIdentifier { get; }
    }
}
