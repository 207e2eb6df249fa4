namespace TalreLio.CodeItRight.Plugins.StyleCop.Correct.DocumentationRules
{
    using System.Collections;

    using TalreLio.CodeItRight.Sdk.T4;
    using TalreLio.CodeObjectModel.Reflection;

    /// <summary>
    /// The documentation text a settings template gives for the element and comment in the
    /// replacements.
    /// </summary>
    internal static class GhostDocServiceExtensions
    {
        public static string FormatXmlComment(this IGhostDocService service, string template, Hashtable replacements)
        {
            Context.Initialize(replacements);
            return T4TransformationService.Create().ProcessTemplate(template);
        }
    }
}
