/*
 * Feedback command that is always listed and enabled. When run, it gathers the assembly's major
 * version, an evaluation flag derived from LookupTables and the local whole-hour UTC offset. It
 * formats these into a feedback address and opens that address through the shell. Any failure
 * along the way goes to the unhandled-exception logger instead of reaching the host.
 */
using System;
using System.Runtime.CompilerServices;
using TalreLio.Core.ExceptionHandling;
using System.Security.Cryptography;
using System.Diagnostics;
using Microsoft.VisualStudio.OLE.Interop;
using System.Globalization;
using System.Reflection;
namespace DocumentationMaintenance
{
    internal class FeedbackCommand : AddinAbstractCommand
    {
        public FeedbackCommand()
        {
            commandId = 8227u;
        }
        #region QueryStatus() Method

        [SpecialName]
        public override OLECMDF CommandFlags()
        {
            return OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED;
        }
        #endregion

        #region Execute() Method

        #region Execute Method

        public override void HandleCommand(IntPtr a, IntPtr d)
        {
            try
            {
                string version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                if (version != null)
                {
                    if (version.Length > 0)
                    {
                        version = version.Substring(0, version.IndexOf('.'));
                    }
                }
                // Stays true unless the IsReady call succeeds and GetActive then returns false; a
                // missing file or any other error leaves it true.
                bool isEvaluation = true;
                try
                {
                    LookupTables.IsReady();
                    if (!LookupTables.GetActive())
                    {
                        isEvaluation = false;
                    }
                }
                catch (System.IO.FileNotFoundException)
                {
                }
                catch (Exception)
                {
                }
                TimeSpan offset = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now);
                // Only the whole-hour part of the offset is used, so +5:30 gives "+5" and -3:30
                // gives "-3". Negative values already carry their minus sign from ToString, and
                // zero becomes "+0".
                int hours = offset.Hours;
                string timeZoneText = hours.ToString();
                if (hours >= 0)
                {
                    timeZoneText = StringConcatenator.Concat("+", timeZoneText);
                }
                ProcessStartInfo processStartInfo = new ProcessStartInfo();
                processStartInfo.UseShellExecute = true;
                // The product value is a hex digest of an embedded resource blob. UseShellExecute
                // lets the shell choose the handler for the formatted address.
                processStartInfo.FileName = StringFormatter.Format(CultureInfo.CurrentCulture, "http://vendor.example/support/feedback/?product={0}&version={1}&eval={2}&timezone=GMT{3}", new object[]
				{
					BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob050), 
					version, 
					isEvaluation, 
					timeZoneText
				}
				);
                processStartInfo.WindowStyle = ProcessWindowStyle.Normal;
                Process p = Process.Start(processStartInfo);
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.LogExceptionHandler(ex);
            }
        }
        #endregion

        #endregion
    }
}
