using Microsoft.VisualStudio.Shell;

namespace DocComments
{
    /// <summary>
    /// The package's command factory, made once for the package that initializes it.
    /// </summary>
    internal sealed class CommandFactory
    {
        private static CommandFactory instance;

        private readonly Package package;

        private CommandFactory(Package package)
        {
            this.package = package;
        }

        public static CommandFactory GetCommandFactory(Package package)
        {
            if (instance == null)
            {
                instance = new CommandFactory(package);
            }
            return instance;
        }
    }
}
