using System.CodeDom.Compiler;
using ActiproSoftware.Text.Tagging.Implementation;
namespace DocumentationMaintenance;

[GeneratedCode("LanguageDesigner", "14.2.610.0")]
internal class ClassifyingTaggerProvider : TaggerProviderBase<global::DocumentationMaintenance.ClassifyingTokenTagger>, global::ActiproSoftware.Text.Tagging.ICodeDocumentTaggerProvider
{
    private global::DocumentationMaintenance.IClassificationProvider classificationTypeProvider;

    public ClassifyingTaggerProvider(global::DocumentationMaintenance.IClassificationProvider classificationTypeProvider) : base()
    {
        if (classificationTypeProvider == null) {
            throw new global::System.ArgumentNullException("classificationTypeProvider");
        }
        this.classificationTypeProvider = classificationTypeProvider;
    }

    public global::ActiproSoftware.Text.Tagging.ITagger<T> GetTagger<T>(global::ActiproSoftware.Text.ICodeDocument document) where T : global::ActiproSoftware.Text.Tagging.ITag
    {
        if (typeof(global::ActiproSoftware.Text.Tagging.ITagger<T>).IsAssignableFrom(typeof(global::DocumentationMaintenance.ClassifyingTokenTagger)))
        {
            global::DocumentationMaintenance.ClassifyingTaggerProvider.TaggerFactory factory = new global::DocumentationMaintenance.ClassifyingTaggerProvider.TaggerFactory(this, document);
            return (global::ActiproSoftware.Text.Tagging.ITagger<T>)(object)document.Properties.GetOrCreateSingleton<global::DocumentationMaintenance.ClassifyingTokenTagger>(typeof(global::ActiproSoftware.Text.Tagging.ITagger<global::ActiproSoftware.Text.Tagging.ITokenTag>), new global::ActiproSoftware.Text.Utility.PropertyDictionary.Creator<global::DocumentationMaintenance.ClassifyingTokenTagger>(factory.CreateTagger));
        }
        else
        {
            return null;
        }
    }

    internal class TaggerFactory
    {
        private global::ActiproSoftware.Text.ICodeDocument document;
        private global::DocumentationMaintenance.ClassifyingTaggerProvider provider;

        internal TaggerFactory(global::DocumentationMaintenance.ClassifyingTaggerProvider provider, global::ActiproSoftware.Text.ICodeDocument document)
        {
            this.provider = provider;
            this.document = document;
        }

        public global::DocumentationMaintenance.ClassifyingTokenTagger CreateTagger()
        {
            return new global::DocumentationMaintenance.ClassifyingTokenTagger(document, provider.classificationTypeProvider);
        }
    }

}
