namespace TalreLio.Refactoring.Common
{
    /// <summary>
    /// The refactoring messages shown to the user, one shared instance.
    /// </summary>
    public sealed class Localizer
    {
        public static readonly Localizer Shared = new Localizer();

        private readonly Strings messageStrings = new Strings();

        private Localizer()
        {
        }

        public Strings MessageStrings
        {
            get { return messageStrings; }
        }

        public sealed class Strings
        {
            public string GettingTypeReferences
            {
                get { return "Getting type references"; }
            }
        }
    }
}
