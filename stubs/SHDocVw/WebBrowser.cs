// Stand-in for SHDocVw.WebBrowser (the Internet Explorer browser COM interface, a Windows COM library no registry serves):
// the members the rule help pane calls on a browser window.
namespace SHDocVw
{
    public interface WebBrowser
    {
        /// <summary>The page shown (an mshtml document).</summary>
        object Document { get; }

        void Navigate(string URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers);
    }
}
