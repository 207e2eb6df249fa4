// Stand-in for Visual Studio's automation object (EnvDTE.DTE.ItemOperations, supplied by the IDE): the item
// operations, opening files in the stand-in editor.
using EnvDTE;

namespace VisualStudio.StandIn
{
    public partial class StandInDte
    {
        private StandInItemOperations itemOperations;

        public ItemOperations ItemOperations { get { return itemOperations ?? (itemOperations = new StandInItemOperations(this)); } }
    }
}
