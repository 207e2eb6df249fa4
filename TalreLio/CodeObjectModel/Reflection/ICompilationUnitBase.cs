namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// Parse status shared by compilation units.
    /// </summary>
    public interface ICompilationUnitBase
    {
        /// <summary>
        /// Gets the parser status.
        /// </summary>
        bool ErrorsDuringCompile { get; }

        /// <summary>
        /// Gets/sets the validation message of data bindings in XAML file.
        /// </summary>
        string XamlValidationMessage { get; set; }
    }
}
