// Stand-in for ActiproSoftware.Text.Languages.CSharp.Implementation.CSharpTokenTagger (a code editor library; not served on NuGet for net48 here): classifies C# tokens
// (the stand-in's C# lexer makes none, so there is none to classify).
using ActiproSoftware.Text.Languages.DotNet.Implementation;
using ActiproSoftware.Text.Tagging.Implementation;

namespace ActiproSoftware.Text.Languages.CSharp.Implementation
{
    public class CSharpTokenTagger : TokenTagger
    {
        public CSharpTokenTagger(ICodeDocument document, DotNetClassificationTypeProvider classificationTypeProvider)
            : base(document)
        {
        }
    }
}
