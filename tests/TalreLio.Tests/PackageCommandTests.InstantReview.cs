using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Analysis;
using Microsoft.VisualStudio.OLE.Interop;
using TalreLio.CodeItRight.RulesEngine;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using VisualStudio.StandIn.Host;
using Xunit;

namespace TalreLio.Tests
{
    public partial class PackageCommandTests
    {
        // Instant Review of the active file (8792) with the built-in Instant Review profile: the file open through the
        // DTE is queued, and its review (handed to the UI thread by the command) reports its violations.
        [Fact]
        public void InstantReviewOfTheActiveFileReportsItsViolations()
        {
            var properties = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
            properties.SetProperty("InstantReview", "True");
            properties.SetProperty("InstantReviewProfile", RulesProfile.BuiltInInstantReviewName);
            string file = Path.Combine(folder, "A", "Bad.cs");
            VisualStudioHost.OpenAt(dte, file + ":3:5");
            Assert.Equal(OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED, Status(8792));
            Assert.Equal(0, VisualStudioHost.Invoke(package, VersionInfo.ComponentIds.ComGuidPackage, 8792));
            IRule[] reported = null;
            Until(() => (reported = Reviewed()).Length > 0, "the instant review reported nothing");
            Assert.Contains(reported, r => r.GetType().Name == "SourceFileNameShouldMatchPublicTypeName" && r.GetFullFileName() == file);
        }

        // A misspelled word on a later line of a comment is marked on the word (columns count from 1, as the parser's).
        [Theory]
        [InlineData("/* one\r\n   twoo */")]
        [InlineData("/* one\n   twoo */")]
        public void AMisspelledWordOnALaterLineOfACommentIsMarkedOnTheWord(string comment)
        {
            IRegionInfo region = new TalreLio.CodeItRight.Sdk.Reflection.RegionInfo(3, 5, 4, 10);
            region.StartOffset = 40;
            region = (IRegionInfo)typeof(FileAnalyzer).GetMethod("GetRegionOfToken", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(new FileAnalyzer(), new object[] { comment, region, "twoo" });
            Assert.Equal(new[] { 4, 4, 4, 8 }, new[] { region.StartLine, region.StartColumn, region.EndLine, region.EndColumn });
        }

        // The violations of the instant review's own analysis (the pool's AnalyzeService), which the editor would mark.
        private static IRule[] Reviewed()
        {
            object analysis = typeof(InstantReviewWorkersPool).GetField("_ruleSchedulingSink", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(InstantReviewWorkersPool.Instance);
            var violations = analysis == null ? null : (System.Collections.IEnumerable)typeof(AnalyzeService).GetField("violations", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(analysis);
            return violations == null ? new IRule[0] : violations.Cast<IRule>().ToArray();
        }
    }
}
