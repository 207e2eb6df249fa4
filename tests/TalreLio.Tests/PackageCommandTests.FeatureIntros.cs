using System;
using System.Linq;
using System.Windows.Forms;
using Analysis;
using Microsoft.VisualStudio.OLE.Interop;
using TalreLio.CodeItRight.Gui;
using TalreLio.WinForms.Controls;
using Xunit;

namespace TalreLio.Tests
{
    public partial class PackageCommandTests
    {
        [Fact]
        public void Command8793ShowsTheFeatureIntroductions()
        {
            // 8793 leaves its status to the shell (none of its own), which offers it: the IDE runs it through Exec. The form,
            // shown modally, lays out and draws its page with its HyperLabel through gdi32 (the stand-in, stubs/Win32); read
            // and closed by the answer.
            string page = null;
            Guid group = VersionInfo.ComponentIds.ComGuidPackage;
            Assert.Equal(new[] { "FeatureIntrosForm" }, Answered(() => Assert.Equal(0, ((IOleCommandTarget)package).Exec(ref group, 8793, 0, IntPtr.Zero, IntPtr.Zero)), form => page = Field<HyperLabel>(form, "introHyperLabel").Html));
            Assert.Contains("Turn Instant Review", page);
        }
    }
}
