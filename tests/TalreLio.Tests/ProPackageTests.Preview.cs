using System;
using System.IO;
using System.Linq;
using System.Threading;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using Xunit;

namespace TalreLio.Tests
{
    public partial class ProPackageTests
    {
        // View generated XML (8221) behind its gate (LookupTables.IsReady), the caret in Calc.Add: the member under the caret
        // and its file's unit are found, the preview unpacks the HTML Help template, copies the main transform into it and
        // ends at the build configuration's hidden name (EncodedBlobs.ResourceBlob114: no name, so Path.Combine fails), which
        // the preview logs to the log file; within a limit (a missing transform asked the user Abort/Retry/Ignore).
        [Fact]
        public void ViewGeneratedXmlEndsAtTheHiddenNameBehindItsGate()
        {
            object selection, command = BehindGate(8221, 7, out selection);
            Assert.True((bool)Call(command, null, "GetObjectUnderCursor", false, null));
            var unit = (ICompilationUnit)Call(null, "ViewGeneratedXmlCommand", "GetCompilationUnit", new object[] { null });
            object builder = ServiceManager.Services.GetService(pro.GetType("DocumentationMaintenance.HelpDocumentationBuilder", true));
            object last = pro.GetType("DocumentationMaintenance.ActiveCodeDocument").GetField("LastSelectionResult", All).GetValue(null);
            object source = Activator.CreateInstance(pro.GetType("DocumentationMaintenance.ApiTopicWriter+MemberSource", true), All, null, new[] { UnderCursor(), last }, null);
            string log = TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogFileName;
            long before = new FileInfo(log).Length;
            string[] folders = Directory.GetDirectories(Path.GetTempPath(), "TalreLio.GhostDoc`*");
            object xml = "";
            var preview = new Thread(() => { try { xml = Call(builder, null, "BuildDocumentation", dte, UnderCursor(), unit, true, true, false, false, null, source); } catch (Exception error) { xml = error; } });
            preview.Start();
            Assert.True(preview.Join(TimeSpan.FromMinutes(2)), "the preview did not end");
            Assert.Null(xml);
            Assert.Contains("Exception Type: System.ArgumentNullException\nException Message: Realtime preivew: Value cannot be null.\nParameter name: path2\nException Target Site: Combine", LoggedAfter(before));
            foreach (string folder in Directory.GetDirectories(Path.GetTempPath(), "TalreLio.GhostDoc`*").Except(folders)) Directory.Delete(folder, true);
        }

        // The log's length so far (the log of the test's user folder, written from the first entry on).
        internal static long LogLength()
        {
            string log = TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogFileName;
            return File.Exists(log) ? new FileInfo(log).Length : 0;
        }

        // What the code logged past the log's length before (the log stays open for writing), with plain line ends.
        internal static string LoggedAfter(long before)
        {
            using (var reader = new StreamReader(new FileStream(TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                reader.BaseStream.Seek(before, SeekOrigin.Begin);
                return reader.ReadToEnd().Replace("\r", "");
            }
        }
    }
}
