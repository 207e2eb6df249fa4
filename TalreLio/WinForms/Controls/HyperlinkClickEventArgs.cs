using System;

namespace TalreLio.WinForms.Controls
{
    /// <summary>
    /// Carries the target of a clicked "exec::" link (the text after the prefix).
    /// </summary>
    public class HyperlinkClickEventArgs : EventArgs
    {
        private readonly string href;

        public HyperlinkClickEventArgs(string href)
        {
            this.href = href;
        }

        public string HRef
        {
            get { return href; }
        }
    }
}
