// Stand-in for Sandcastle's table-of-contents tool (an outside program not on this machine) as the documentation
// package's comment preview calls it: without Sandcastle's transforms no table of contents is built.
namespace DocComments
{
    public static class SandcastleUtils
    {
        public static void BuildVS_solutionTOC(string tocFile, string reflectionFile, string transformPath)
        {
        }
    }
}
