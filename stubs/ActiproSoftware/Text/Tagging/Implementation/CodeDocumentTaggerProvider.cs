// Stand-in for ActiproSoftware.Text.Tagging.Implementation.CodeDocumentTaggerProvider<T> (a code editor library; not served on NuGet for net48 here): the service giving each
// document a tagger of the given type.
using System;

namespace ActiproSoftware.Text.Tagging.Implementation
{
    public class CodeDocumentTaggerProvider<TTagger> : TaggerProviderBase<TTagger>
    {
        public CodeDocumentTaggerProvider(Type taggerType)
        {
            TaggerType = taggerType;
        }

        public Type TaggerType { get; private set; }
    }
}
