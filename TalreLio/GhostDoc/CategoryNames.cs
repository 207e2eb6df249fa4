/*
 * Holds the display names of the four template categories as constants. The private constructor
 * keeps the class from being instantiated.
 */
using TalreLio.LorvoLor;
namespace TalreLio.GhostDoc
{
    public sealed class CategoryNames
    {
        public const string SummaryTemplates = "<summary> templates";
        public const string ReturnsTemplates = "<returns> templates";
        public const string ParamTemplates = "<param> templates";
        public const string ValueTemplates = "<value> templates";

        private CategoryNames()
        {
        }
    }
}
