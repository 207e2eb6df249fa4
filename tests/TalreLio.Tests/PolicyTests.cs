using System;
using System.IO;
using System.Linq;
using Microsoft.TeamFoundation.VersionControl.Client;
using TalreLio.CodeItRight;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TeamFoundation.StandIn;
using Xunit;

namespace TalreLio.Tests
{
    // The check-in policy (030) in the IDE where the analysis package runs (sited and with the solution open as in
    // PackageCommandTests), handed a pending check-in by the check-in window's stand-in.
    [Collection("ServiceManager")]
    public class PolicyTests : IDisposable
    {
        private readonly PackageCommandTests ide = new PackageCommandTests();

        public void Dispose()
        {
            ide.Dispose();
        }

        [Fact]
        public void EvaluateAnalysesThePendingFilesOfTheCheckinBehindTheLicenceCheck()
        {
            // Checked for the check-in: the edited Bad.cs and its folder, which the policy skips.
            string file = Path.Combine(ide.folder, "A", "Bad.cs");
            var policy = new Policy();
            policy.Initialize(new StandInPendingCheckin(ide.dte, new PendingChange(ItemType.Folder, false, true, Path.GetDirectoryName(file)), new PendingChange(ItemType.File, false, true, file)));
            // The run over the collected files stops at its licence check (HostBridge.HasAccess) with the expired
            // evaluation's message, and the check-in is let through.
            PolicyFailure[] failures = null;
            Assert.Equal(new[] { "MessageBoxForm" }, PackageCommandTests.Answered(() => failures = policy.Evaluate()));
            Assert.Empty(failures);
            // Behind it, the analysis of the pending file's project files (as Evaluate collects them) reports the
            // file's violations, which turn the run false and Evaluate's answer into the "analysis failed" failure.
            var files = ((IProjectService)ServiceManager.Services.GetService(typeof(IProjectService))).GetProjectFilesByFileName(file).ToArray();
            var violations = ((Analysis.AnalyzeService)ServiceManager.Services.GetService(typeof(Analysis.AnalyzeService))).Analyze(files, false);
            Assert.Contains(violations.Cast<IRule>(), r => r.GetFullFileName() == file);
        }
    }
}
