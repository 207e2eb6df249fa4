// Stand-in for Infragistics.Win.EmbeddableElementDisplayStyle (Infragistics NetAdvantage, not served by any registry): the look of an editor.
namespace Infragistics.Win
{
    public enum EmbeddableElementDisplayStyle
    {
        Default,
        VisualStudio2005
    }
}
