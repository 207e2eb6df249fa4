/*
 * Markup tag that also keeps a reference to its enclosing tag. The reference is assigned after
 * construction through the setter, not passed to the constructor.
 */
using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing
{
    internal sealed class ParentLinkedTag : MarkupTag
    {
        /// <summary>
        /// Null until set_ParentTag is called.
        /// </summary>
        private MarkupTag parentTag;

        public ParentLinkedTag(int kind, string name, IRegion region, IProjectFile projectFile, ICompilationUnit unit, 
                               TagAttributeCollection attributes, TagCollection children) :
            base(kind, name, region, projectFile, unit, attributes, children)
        {
        }

        public MarkupTag get_ParentTag()
        {
            return parentTag;
        }

        public void set_ParentTag(MarkupTag tag)
        {
            parentTag = tag;
        }
    }
}
