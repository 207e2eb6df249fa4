namespace TalreLio.GhostDoc
{
    /// <summary>
    /// The free edition's import (054 OptionsForm) sets this before loading another file: false
    /// asks for no check of the file beyond what loading it does.
    /// </summary>
    public partial class RuleConfigurationFile
    {
        public bool ThrowIfInvalid { get; set; } = true;
    }
}
