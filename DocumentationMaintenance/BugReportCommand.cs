/*
 * Opens a support page with the shell's default handler when the add-in command runs. It fills an
 * address template with the product's major version, an evaluation flag, the local UTC offset
 * hours, and the host IDE's version and edition. The command always reports itself as enabled and
 * supported. Any failure while building or launching the address is logged rather than raised.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Globalization;
using System.IO;

using Microsoft.VisualStudio.OLE.Interop;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using Constants = TalreLio.Core.Constants;

namespace DocumentationMaintenance
{
    internal class BugReportCommand : AddinAbstractCommand
    {
        public BugReportCommand()
        {
            commandId = 8256u;
        }

        public override OLECMDF CommandFlags()
        {
            {
                return OLECMDF.OLECMDF_ENABLED | OLECMDF.OLECMDF_SUPPORTED;
            }
        }

        public override void HandleCommand(IntPtr vaIn, IntPtr vaOut)
        {
            try
            {
                ProcessStartInfo psi = new ProcessStartInfo();
                // Shell execution makes the address given as FileName open in its registered
                // handler instead of being run as an executable.
                psi.UseShellExecute = true;

                string urlTemplate = "https://vendor.example/fwlink/support/bug-bounty?product={0}&version={1}&eval={2}&timezone=GMT{3}&vsversion={4}&vsedition={5}";

                string productVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                if (productVersion != null)
                {
                    if (productVersion.Length > 0)
                    {
                        productVersion = productVersion.Substring(0, productVersion.IndexOf('.'));
                    }
                }

                // Starts as evaluation and is cleared only when the tables are ready and report
                // inactive, so any exception leaves it true.
                bool evaluation = true;
                try
                {
                    LookupTables.IsReady();
                    if (!LookupTables.GetActive())
                    {
                        evaluation = false;
                    }
                }
                catch (FileNotFoundException)
                {
                }
                catch (Exception)
                {
                    // do nothing
                }

                TimeSpan d = TimeZoneInfo.Local.GetUtcOffset(DateTime.Now);
                // Only whole hours are sent: an offset of +5:30 gives "+5", -3:00 gives "-3", and
                // zero gives "+0".
                int h = d.Hours;
                string hours = h.ToString();
                if (h >= 0)
                {
                    hours = "+" + hours;
                }

                string currentVsVersion = Constants.Version;
                // From major version 15 on, the full version string replaces the short one.
                if (Constants.VersionAsInt >= 15)
                {
                    currentVsVersion = Constants.FullVsVersion;
                }

                string currentVsVersionEdition = ((IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService))).ApplicationObject.Edition;
                // Formatting uses the invariant culture, and the boolean flag is written as True
                // or False.
                string url = string.Format(CultureInfo.InvariantCulture, urlTemplate, BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob050), productVersion, evaluation, hours, currentVsVersion, currentVsVersionEdition);

                psi.FileName = url;
                psi.WindowStyle = ProcessWindowStyle.Normal;

                Process browserProcess = Process.Start(psi);
            }
            catch (Exception ex)
            {
                // Errors are logged here so that they do not escape the command handler.
                UnhandledExceptionManager.LogExceptionHandler(ex);
            }
        }
    }
}
