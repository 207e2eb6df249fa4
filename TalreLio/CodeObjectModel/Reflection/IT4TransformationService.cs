namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// Processes text templates for the settings editors.
    /// </summary>
    public interface IT4TransformationService
    {
        /// <summary>
        /// Compiles the template text; throws when it does not compile.
        /// </summary>
        void ValidateTemplate(string templateText);
    }
}
