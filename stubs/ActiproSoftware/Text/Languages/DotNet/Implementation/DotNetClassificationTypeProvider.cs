// Stand-in for ActiproSoftware.Text.Languages.DotNet.Implementation.DotNetClassificationTypeProvider (a code editor library; not served on NuGet for net48 here):
// the classification types of .NET code (the stand-in's C# tagger classifies nothing with them).
namespace ActiproSoftware.Text.Languages.DotNet.Implementation
{
    public class DotNetClassificationTypeProvider
    {
    }
}
