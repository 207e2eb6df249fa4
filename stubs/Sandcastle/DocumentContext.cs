// Stand-in for Sandcastle's BuildAssembler (the help compiler's topic assembler, an outside program not on this
// machine): the context the build components of one topic share.
namespace DocComments
{
    public class DocumentContext
    {
    }
}
