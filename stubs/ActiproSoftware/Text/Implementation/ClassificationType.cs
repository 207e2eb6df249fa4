// Stand-in for ActiproSoftware.Text.Implementation.ClassificationType (a code editor library; not served on NuGet for net48 here): a classification type with its key and description.
namespace ActiproSoftware.Text.Implementation
{
    public class ClassificationType : IClassificationType
    {
        public ClassificationType(string key, string description)
        {
            Key = key;
            Description = description;
        }

        public string Key { get; private set; }

        public string Description { get; private set; }
    }
}
