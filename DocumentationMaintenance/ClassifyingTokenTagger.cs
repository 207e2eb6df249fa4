using System.CodeDom.Compiler;
using ActiproSoftware.Text.Tagging.Implementation;
namespace DocumentationMaintenance;

[GeneratedCode("LanguageDesigner", "14.2.610.0")]
internal class ClassifyingTokenTagger : TokenTagger
{
    private global::DocumentationMaintenance.IClassificationProvider classificationTypeProvider;
    private global::ActiproSoftware.Text.Languages.CSharp.Implementation.CSharpTokenTagger cSharpTokenTagger;

    public ClassifyingTokenTagger(global::ActiproSoftware.Text.ICodeDocument document, global::DocumentationMaintenance.IClassificationProvider classificationTypeProvider) : base(document)
    {
        if (classificationTypeProvider == null) {
            throw new global::System.ArgumentNullException("classificationTypeProvider");
        }
        this.classificationTypeProvider = classificationTypeProvider;
        cSharpTokenTagger = new global::ActiproSoftware.Text.Languages.CSharp.Implementation.CSharpTokenTagger(document, new global::ActiproSoftware.Text.Languages.DotNet.Implementation.DotNetClassificationTypeProvider());
    }

    [global::System.Runtime.CompilerServices.SpecialName]
    public global::DocumentationMaintenance.IClassificationProvider GetClassificationTypeProvider()
    {
        return classificationTypeProvider;
    }

    public override global::ActiproSoftware.Text.IClassificationType ClassifyToken(global::ActiproSoftware.Text.Lexing.IToken token)
    {
        if (global::DocumentationMaintenance.CSharpTokenIdProvider.IsSpecialTokenId(token.Id))
        {
            return classificationTypeProvider.GetClassificationType();
        }
        if (global::DocumentationMaintenance.CSharpTokenIdProvider.IsClassifiedRangeId(token.Id))
        {
            return classificationTypeProvider.GetFallbackClassificationType();
        }
        return cSharpTokenTagger.ClassifyToken(token);
    }
}
