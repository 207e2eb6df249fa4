/*
 * Shows an about box with a version line and a license status area. The constructor runs setup,
 * prefixes the version text with a decoded resource string, then asks LookupTables for a count to
 * show in the status label. If that lookup throws FileNotFoundException, a chain of checks on
 * LookupTables picks one of four status messages, decides which renewal, details and activation
 * controls stay visible, and bolds the status font. Any other exception goes to the shared
 * handled-exception service, and ApplyLayout runs after either catch. Each event handler and
 * helper forwards to one delegate instance, passing the dialog first.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using TalreLio.Core.Services;

namespace DocumentationMaintenance
{
    internal partial class AboutDialog : Form
    {
        private Label productNameLabel;

        private Label versionLabel;

        private Label descriptionLabel;

        private Label copyrightLabel;

        private Label editionLabel;

        private LinkLabel websiteLinkLabel;

        private LinkLabel supportLinkLabel;

        private Label infoLabel;

        private GroupBox licenseGroupBox;

        private Label licenseStatusLabel;

        private PictureBox logoPictureBox;

        private ToolTip toolTip;

        private IContainer components;

        private Button closeButton;

        private Button registerButton;

        private Label licenseDetailsLabel;

        private Label renewalLabel;

        private LinkLabel renewLinkLabel;

        private LinkLabel activateLinkLabel;

        private Button systemInfoButton;

        public AboutDialog()
        {
            InitializeComponent();
            // The version text is set before the try block, so it appears even when the license
            // lookup fails.
            SingletonHolder1453.SetText(versionLabel, StringConcatenator.Concat(BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob002), TalreLio.GhostDoc.Platform.GhostDoc.VersionText));
            try
            {
                // Its result is not used. If it throws FileNotFoundException, control skips the
                // count message and goes to the fallback branches below.
                LookupTables.IsReady();
                int count = LookupTables.GetCount();
                // The count is formatted with the current culture and put into a decoded format
                // string, so both the number and the message follow the user's locale.
                SingletonHolder1453.SetText(licenseStatusLabel, StringFormatter.Format(CultureInfoProvider.GetCurrentCulture(), BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob051), new object[1]
                {
                    SingletonHolder0363.Format(ref count, CultureInfoProvider.GetCurrentCulture())
                }));
            }
            catch (FileNotFoundException)
            {
                // This records whether the final else branch ran. After the font change, it
                // decides whether the status label gives way to the activation link.
                bool hideStatus = false;
                Label renewal = renewalLabel;
                bool visible;
                // The chained assignment sets visible to false and hides both the renewal link and
                // the renewal label before any branch runs. The third branch hides them again.
                SelfHolder001.SetVisible(renewLinkLabel, visible = false);
                SelfHolder001.SetVisible(renewal, visible);
                // Only the first matching branch applies, in this order: enabled, a negative
                // index, visible, and otherwise the fallback that sets hideStatus.
                if (LookupTables.GetEnabled())
                {
                    SingletonHolder1453.SetText(licenseStatusLabel, BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob071));
                }
                else if (LookupTables.GetIndex() < 0)
                {
                    Label statusLabel = licenseStatusLabel;
                    string prefix = BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob076);
                    // The date shown is now plus GetIndex() days. This branch needs a negative
                    // index, so the date is in the past. For example, an index of -3 gives the
                    // date three days ago.
                    System.DateTime date = Marker133.GetNow();
                    date = DateTimeAdder.AddDays(ref date, LookupTables.GetIndex());
                    SingletonHolder1453.SetText(statusLabel, StringConcatenator.Concat(prefix, InstanceHolder015.Format(ref date)));
                }
                else if (LookupTables.GetVisible())
                {
                    SingletonHolder1453.SetText(licenseStatusLabel, BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob074));
                    // Only this branch resizes the status label to 296 by 44 pixels and moves the
                    // details label to (12, 63) beneath it.
                    SingletonHolder048.SetSize(licenseStatusLabel, new System.Drawing.Size(296, 44));
                    SingletonHolder1453.SetText(licenseDetailsLabel, BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob075));
                    Marker010.SetLocation(licenseDetailsLabel, new System.Drawing.Point(12, 63));
                    SelfHolder001.SetVisible(renewalLabel, false);
                    SelfHolder001.SetVisible(renewLinkLabel, false);
                }
                else
                {
                    SingletonHolder1453.SetText(licenseStatusLabel, BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob052));
                    hideStatus = true;
                }
                // Whichever branch ran, the status font is replaced with a bold font of the same
                // family and size.
                InstanceHolder352.SetFont(licenseStatusLabel, new System.Drawing.Font(GlyphMarker90.GetFamily(Holder060.GetFont(licenseStatusLabel)), SingletonHolder0354.GetSize(Holder060.GetFont(licenseStatusLabel)), System.Drawing.FontStyle.Bold));
                if (hideStatus)
                {
                    SelfHolder001.SetVisible(licenseStatusLabel, false);
                    Label details = licenseDetailsLabel;
                    Label renewalText = renewalLabel;
                    bool hidden;
                    // The chained assignments hide the renewal link, the renewal label and the
                    // details label, and then the activation link is shown.
                    SelfHolder001.SetVisible(renewLinkLabel, hidden = false);
                    SelfHolder001.SetVisible(renewalText, visible = hidden);
                    SelfHolder001.SetVisible(details, visible);
                    SelfHolder001.SetVisible(activateLinkLabel, true);
                    // The activation link goes at the status label's left edge. Its top is two
                    // pixels less than the height value read from that label, so a height of 44
                    // gives a top of 42.
                    Marker010.SetLocation(activateLinkLabel, new System.Drawing.Point(GlyphMarker104.GetLeft(licenseStatusLabel), ControlHeightReader.Read(licenseStatusLabel) - 2));
                }
            }
            catch (Exception ex)
            {
                ((TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)(object)ServiceManager.Services.GetService(ArchiveStorageGateway.GetTypeFromHandle(typeof(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService).TypeHandle))).HandledExceptionHandler(ex);
            }
            // Layout runs only after texts, sizes and visibility are settled, whichever path the
            // constructor took.
            ApplyLayout();
        }

        private void InitializeComponent()
        {
            AboutDialogInitializer.Instance.Invoke(this);
        }

        private void OnWebsiteLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            OptionGroup10.Empty.Invoke(this, sender, e);
        }

        private void OnGroupBoxLayout(object sender, LayoutEventArgs e)
        {
            Holder123.Current.Invoke(this, sender, e);
        }

        private void OnDialogLoad(object sender, EventArgs e)
        {
            Marker107.Fallback.Invoke(this, sender, e);
        }

        private void OnSupportLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            SingletonHolder1103.DefaultValue110.Invoke(this, sender, e);
        }

        private void OnRenewLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            InstanceHolder069.Default.Invoke(this, sender, e);
        }

        private void OnActivateLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            EmptyHolder03.Empty.Invoke(this, sender, e);
        }

        /// <summary>
        /// Being static, this works on any form passed in, not only this dialog.
        /// </summary>
        internal static void CenterOnParent(Form form)
        {
            ProgressBarRenderer.Shared.Invoke(form);
        }

        private void OnRegisterButtonClick(object sender, EventArgs e)
        {
            CurrentHolder02.Current.Invoke(this, sender, e);
        }

        private void OnSystemInfoButtonClick(object sender, EventArgs e)
        {
            OptionGroup115.Empty.Invoke(this, sender, e);
        }

        /// <summary>
        /// The six strings and this dialog go to the shared composer, and its string is returned
        /// unchanged.
        /// </summary>
        private string ComposeMessage(string first, string second, string third, string fourth, string fifth, string sixth)
        {
            return AboutMessageComposer.Instance.Invoke(this, first, second, third, fourth, fifth, sixth);
        }

        private void ApplyLayout()
        {
            ProfileSampler.Default.Invoke(this);
        }
    }
}
