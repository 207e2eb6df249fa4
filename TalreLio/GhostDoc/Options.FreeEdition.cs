namespace TalreLio.GhostDoc
{
    /// <summary>
    /// The options the free edition's general page edits besides the engine's
    /// (054 GeneralOptionsPanel): the folder of the configuration file and the longest comment
    /// kept on a single line.
    /// </summary>
    public partial class Options
    {
        public string ConfigurationFolderPath { get; set; } = string.Empty;

        public int MaxLineChars { get; set; } = 100;
    }
}
