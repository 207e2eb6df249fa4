using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing
{
    /// <summary>
    /// Readies a script file's text for the parser. A script file is parsed as it stands, so the
    /// text is left as it is.
    /// </summary>
    internal static class ScriptPreprocessor
    {
        public static void Preprocess(IProjectFile projectFile, ref string fileContent)
        {
        }
    }
}
