/*
 * Declares the callback signature for code that reacts to commands by name.
 */
namespace DocumentationMaintenance
{
    /// <summary>
    /// Handlers get only the command's name and return nothing.
    /// </summary>
    internal delegate void CommandCallback(string commandName);
}
