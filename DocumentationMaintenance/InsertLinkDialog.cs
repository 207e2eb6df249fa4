using System;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using mshtml;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Provides access to the helper for inserting a web addresses.
    /// </summary>
    internal sealed partial class InsertLinkDialog : Form
    {
        /// <summary>
        /// The text the dialog was opened with.
        /// </summary>
        private string initialText;

        /// <summary>
        /// Initializes a new instance of the <see cref="InsertLinkDialog"/> class.
        /// </summary>
        /// <param name="clipboardItem">The existing link element, if any.</param>
        /// <param name="fallbackItem">The selected text.</param>
        public InsertLinkDialog(HTMLAnchorElementClass clipboardItem, string fallbackItem)
        {
            initialText = fallbackItem;
            InitializeComponent();

            string clipboardText = Clipboard.GetText(TextDataFormat.Text);
            bool urlFromClipboard = false;

            if (!string.IsNullOrWhiteSpace(clipboardText))
            {
                // A bare "http:" is too short to count. The clipboard text must be longer and
                // start with "http:" or "https:" in any case.
                if (clipboardText.Length > "http:".Length &&
                    (clipboardText.StartsWith("http:", StringComparison.CurrentCultureIgnoreCase) ||
                    clipboardText.StartsWith("https:", StringComparison.CurrentCultureIgnoreCase)))
                {
                    UrlTextBox.TextBox.Text = clipboardText.Trim();
                    urlFromClipboard = true;
                }
            }
            // The selection is tried only when the clipboard gave no address.
            if (!urlFromClipboard && !string.IsNullOrWhiteSpace(fallbackItem))
            {
                if (IsValidUrl(fallbackItem))
                {
                    UrlTextBox.TextBox.Text = initialText.Trim();
                }
            }

            // A null selection leaves the display text empty.
            TitleTextBox.TextBox.Text = initialText != null ? initialText.Trim() : string.Empty;

            // Applied last, so an existing link's address, text and target override anything taken
            // from the clipboard or the selection.
            if (clipboardItem != null)
            {
                // ToLower makes the check case-insensitive, so "_BLANK" also ticks the box.
                if (string.IsNullOrWhiteSpace(clipboardItem.target) == false
                    && String.Equals(clipboardItem.target.ToLower(), "_blank"))
                {
                    OpenInNewWindowCheckBox.Checked = true;
                }

                // Any address ending in "#" is reduced to "#" alone. An empty or blank address
                // clears the field.
                UrlTextBox.TextBox.Text = string.IsNullOrWhiteSpace(clipboardItem.href) == false
                    ? (clipboardItem.href.EndsWith("#") ? "#" : clipboardItem.href)
                    : string.Empty;
                TitleTextBox.TextBox.Text = clipboardItem.innerText;
            }

            // Sets the button state even when nothing above filled in an address.
            SetState();
        }

        /// <summary>
        /// Regular expression for a valid URL.
        /// </summary>
        private static readonly Regex urlRex = new Regex(@"(?i)(http(s)?:\/\/)?(\w{2,25}\.)+\w{3}([a-z0-9\-?=$-_.+!*()]+)(?i)",
            RegexOptions.Compiled | RegexOptions.Singleline);

        /// <summary>
        /// Gets the HTML string for the link.
        /// </summary>
        /// <value>The link HTML.</value>
        public string LinkHtml
        {
            get
            {
                // Returns null, not an empty anchor, when the address is blank, so callers must
                // handle null.
                if (string.IsNullOrWhiteSpace(UrlTextBox.TextBox.Text.Trim()))
                {
                    return null;
                }

                StringBuilder builder = new StringBuilder();
                builder.AppendFormat("<a href=\"{0}\" ", UrlTextBox.TextBox.Text.Trim());

                if (OpenInNewWindowCheckBox.Checked)
                {
                    builder.Append(" target=\"_blank\"");
                }

                builder.AppendFormat(">{0}</a>", WebUtility.HtmlEncode(TitleTextBox.TextBox.Text));

                return builder.ToString();
            }
        }

        /// <summary>
        /// Handles the Click event of the OkButton control.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments.</param>
        private void OKButton_Click(object sender, EventArgs e)
        {
            string url = UrlTextBox.TextBox.Text;
            // Blank display text falls back to the address so the link has visible text.
            if (string.IsNullOrWhiteSpace(TitleTextBox.TextBox.Text.Trim()))
            {
                TitleTextBox.TextBox.Text = url;
            }

            DialogResult = DialogResult.OK;
            Close();
        }

        void UrlTextBox_TextChanged(object sender, EventArgs e)
        {
            SetState();
        }

        private void CancelBtn_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Verifies whether an URL is valid.
        /// </summary>
        /// <param name="url">The URL.</param>
        /// <returns><c>true</c> if the URL is valid; otherwise <c>false</c>.</returns>
        private static bool IsValidUrl(string url)
        {
            return urlRex.IsMatch(url);
        }

        /// <summary>
        /// Sets the state of the ok button.
        /// </summary>
        private void SetState()
        {
            // Insert stays disabled while the address is empty or only whitespace.
            OKButton.Enabled = UrlTextBox.TextBox.Text.Trim().Length > 0;
        }
    }
}
