using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Xml;
using TalreLio.CodeItRight.Sdk.Core.Collections;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using Moq;
using Xunit;

namespace TalreLio.Tests
{
    // The rules engine hands its violations, as rules, to the rules collection, which writes the
    // violations report (the XML the report style sheet and the command-line analyser read).
    public class RulesReportTests
    {
        // A violation as the engine holds it once a rule has found one.
        internal sealed class Violation : IRule
        {
            public string ID { get; set; }
            public string Name { get; set; }
            public string Title { get; set; }
            public string Category { get; set; }
            public string Author { get { return "Author"; } }
            public string Email { get { return null; } }
            public string Url { get { return null; } }
            public string ViolationDescription { get; set; }
            public string CorrectDescription { get { return null; } }
            public bool IsStyleCopRule { get { return false; } }
            public SeverityLevel Severity { get; set; }
            public RuleScopes Scopes { get; set; }
            public RuleTargets Targets { get; set; }
            public RuleTargets AvailableTargets { get { return Targets; } }
            public Languages Languages { get; set; }
            public ActiveStatus Status { get; set; }
            public Note ExclusionNote { get; set; }
            public string[] AutoCorrectionOptions { get; set; }
            public bool CanCorrect { get; set; }
            public int SelectedCorrectionIndex { get; set; }
            public bool SkipOnCheckAll { get { return false; } }
            public IElementInfo Element { get; set; }
            public string Project { get; set; }
            public string File { get; set; }
            public string ItemFullyQualifiedName { get; set; }
            public string LineNumber { get; set; }
            public string ItemName { get; set; }
            public string ItemType { get; set; }
            public bool Check(IElementInfo element) { return true; }
            public bool Correct(int correctionOptionIndex) { return false; }
            public string[] GetRuleCategories() { return new[] { Category }; }
            public string GetFullFileName() { return File; }
            public Type[] GetTypeTargets() { return new Type[0]; }
            public void SubscribeToCorrectionOptionIndexChanged() { }
            public void Write(XmlTextWriter writer, bool writeElement) { }
            public void CreateRuleEditPoint(string fileName) { }
            public void CreateRuleEditPoint() { }
            public void ClearRuleEditPoint() { }
            public object GetDisplayedElement() { return null; }
            public void ResolveElementLocation(out IProjectFileInfo projectFileInfo, out IRegionInfo regionInfo) { projectFileInfo = null; regionInfo = null; }
            public void ResolveElementLocation(out IProjectFileInfo projectFileInfo, out IRegionInfo regionInfo, bool getDeclarationRegion) { ResolveElementLocation(out projectFileInfo, out regionInfo); }
            public void ResolveElementLocation(out IProjectFileInfo projectFileInfo, out IRegionInfo regionInfo, bool getDeclarationRegion, bool skipElementToDisplay) { ResolveElementLocation(out projectFileInfo, out regionInfo); }
            public StringCollection GetUserOptions() { return null; }
            public void SetUserOptions(StringCollection userOptions, int currentIndex, bool canCorrect) { }
            public void Deserialize() { }
            public void Cleanup() { }
            public void Dispose() { }
            public object Clone() { return MemberwiseClone(); }
        }

        private static XmlDocument Export(RulesCollection rules)
        {
            if (ServiceManager.Services.GetService(typeof(IProjectService)) == null)
            {
                var projectService = new Mock<IProjectService>();
                ServiceManager.Services.AddService(projectService.As<IService>().Object);
            }
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");
            try
            {
                rules.ExportToXml(file, "ViolationsReport.xsl", "Default Profile", "Warning", "1.0", "00:00:02", null, null);
                var document = new XmlDocument();
                document.Load(file);
                return document;
            }
            finally
            {
                System.IO.File.Delete(file);
            }
        }

        [Fact]
        public void WritesOneViolationElementPerRuleWithItsSeverityScopesAndTargetsByName()
        {
            var rules = new RulesCollection();
            rules.Add(new Violation
            {
                ID = "CR0001", Name = "MarkEnumsWithFlags", Title = "Mark enums with flags", Category = "Design",
                Severity = SeverityLevel.CriticalWarning, Scopes = RuleScopes.Public | RuleScopes.Private,
                Targets = RuleTargets.Class | RuleTargets.Method, File = "Program.cs", Project = "App",
                ViolationDescription = "Enum <b>Colors</b> has" + Environment.NewLine + "no flags.", AutoCorrectionOptions = new[] { "Add FlagsAttribute" },
                CanCorrect = true
            });
            rules.Add(new Violation { ID = "CR0002", Name = "Second", Severity = SeverityLevel.Error });

            XmlDocument report = Export(rules);

            XmlElement root = report.DocumentElement;
            Assert.Equal("CodeItRightReport", root.Name);
            Assert.Equal("Default Profile", root.GetAttribute("profile"));
            Assert.Equal("Warning", root.GetAttribute("severityThreshold"));
            XmlNodeList violations = root.SelectNodes("Violations/Violation");
            Assert.Equal(2, violations.Count);
            var first = (XmlElement)violations[0];
            Assert.Equal("CR0001", first.GetAttribute("ruleID"));
            Assert.Equal("CriticalWarning", first["Severity"].InnerText);
            Assert.Equal("Public, Private", first["Scopes"].InnerText);
            Assert.Equal("Class, Method", first["Targets"].InnerText);
            Assert.Equal("Active", first["Status"].InnerText);
            Assert.Equal("Enum Colors has no flags.", first["ViolationDescription"].InnerText);
            Assert.Equal("1", first.SelectSingleNode("CorrectDescriptions/@index").Value);
            Assert.Equal("Error", violations[1]["Severity"].InnerText);
        }

        // The violations of a data file, read back through the rules collection: each written as a Violation of the
        // given type and name with its Element, and the given note, with no whitespace between the nodes.
        private static RulesCollection ReadViolations(params string[] typeNameAndNote)
        {
            string violation = "<Violation typeName=\"{0}\" assemblyName=\"" + typeof(Violation).Assembly.FullName
                               + "\" name=\"{1}\" category=\"Design\"><Element>AA==</Element>{2}</Violation>";
            var xml = new System.Text.StringBuilder("<Violations count=\"" + typeNameAndNote.Length / 3 + "\">");
            for (int i = 0; i < typeNameAndNote.Length; i += 3)
            {
                xml.AppendFormat(violation, typeNameAndNote[i], typeNameAndNote[i + 1], typeNameAndNote[i + 2]);
            }
            var reader = new XmlTextReader(new StringReader(xml.Append("</Violations>").ToString()));
            reader.MoveToContent();
            var violations = new RulesCollection();
            violations.ReadViolations(reader);
            return violations;
        }

        // Violations as a data file holds them with no whitespace between the nodes are read back
        // each with its name and exclusion note.
        [Fact]
        public void ViolationsReadWithoutWhitespaceKeepEachViolationAndItsNote()
        {
            RulesCollection violations = ReadViolations(typeof(Violation).FullName, "First", "",
                typeof(Violation).FullName, "Second", "<Note user=\"u\" text=\"Meant\" date=\"2020-01-02.03.04.05.000\" />");
            Assert.Equal(new[] { "First", "Second" }, violations.CopyTo().Select(r => r == null ? null : r.Name));
            Assert.Equal("Meant", violations[1].ExclusionNote.Text);
        }

        // A violation of a rule type that is no longer there, with its (empty) note, between two others: the others
        // are read.
        [Fact]
        public void AViolationOfAMissingRuleLeavesTheOthersRead()
        {
            RulesCollection violations = ReadViolations(typeof(Violation).FullName, "First", "<Note />",
                "Sample.Missing", "Missing", "<Note />", typeof(Violation).FullName, "Third", "<Note />");
            Assert.Equal(new[] { "First", null, "Third" }, violations.CopyTo().Select(r => r == null ? null : r.Name));
        }
    }
}
