using System;
using System.Linq;
using TalreLio.GhostDoc;
using TalreLio.GhostDoc.Import;
using TalreLio.GhostDoc.Rules;
using TalreLio.LorvoLor;
using Xunit;

namespace TalreLio.Tests
{
    // The documentation engine reads the shipped Configuration.gdc, finds the matching rule for the
    // arguments built from a code element and expands the rule's $(...) templates.
    public class DocCommentEngineTests
    {
        private static RuleConfiguration Load()
        {
            var file = new RuleConfigurationFile(RuleConfigurationFile.RuleConfigurationFileName);
            file.Load();
            return file.Configuration;
        }

        private static ParameterRuleArgs Param(RuleConfiguration c, string type, string name, CodeLanguage language = CodeLanguage.CSharp)
        {
            return new ParameterRuleArgs(c, type, false, name, 0, language);
        }

        private static MethodRuleArgs Method(RuleConfiguration c, string name, string returnType, ParameterRuleArgs[] parameters,
            string inherited = null, CodeLanguage language = CodeLanguage.CSharp)
        {
            return new MethodRuleArgs(c, "class", "Customer", null, 0, returnType, false, name, null, parameters, null, inherited, language, null);
        }

        [Fact]
        public void MethodGetsSummaryAndParamFromItsWords()
        {
            var c = Load();
            var args = Method(c, "GetCustomerName", "string", new[] { Param(c, "int", "customerId") });
            var rule = c.MethodRules.FindMatchingRule(args);
            Assert.IsType<OfTheSuffixMethodRule>(rule);
            Assert.Equal("Gets the name of the customer.", rule.GetSummaryTagText(args));
            Assert.Equal("The customer ID.", rule.GetParamTagText(args, 0));
        }

        [Fact]
        public void AcronymComesFromTheConfiguration()
        {
            var c = Load();
            var args = Method(c, "GetUiState", "string", new ParameterRuleArgs[0]);
            Assert.Equal("Gets the UI state.", c.MethodRules.FindMatchingRule(args).GetSummaryTagText(args));
            c.Acronyms.Remove("UI");
            args = Method(c, "GetUiState", "string", new ParameterRuleArgs[0]);
            Assert.Equal("Gets the ui state.", c.MethodRules.FindMatchingRule(args).GetSummaryTagText(args));
        }

        [Fact]
        public void BooleanPropertyGetsTrueAndFalseMacrosExpanded()
        {
            var c = Load();
            var args = new PropertyRuleArgs(c, "class", "Customer", null, 0, "bool", false, "IsEnabled", Accessors.GetAndSet, null, null, CodeLanguage.CSharp, null);
            var rule = c.PropertyRules.FindMatchingRule(args);
            Assert.Equal("Gets or sets a value indicating whether this instance is enabled.", rule.GetSummaryTagText(args));
            Assert.Equal("<c>true</c> if this instance is enabled; otherwise, <c>false</c>.", rule.GetValueTagText(args));
        }

        [Fact]
        public void ConstructorAndEventGetTheirSentences()
        {
            var c = Load();
            var ctor = new ConstructorRuleArgs(c, "class", "Customer", null, 0, new[] { Param(c, "string", "name") }, null, null, CodeLanguage.CSharp, null);
            var ctorRule = c.ConstructorRules.FindMatchingRule(ctor);
            Assert.Equal("Initializes a new instance of the <see cref=\"Customer\"/> class.", ctorRule.GetSummaryTagText(ctor));
            Assert.Equal("The name.", ctorRule.GetParamTagText(ctor, 0));
            var ev = new EventRuleArgs(c, "class", "Customer", null, 0, "EventHandler", false, "NameChanged",
                new[] { Param(c, "object", "sender"), Param(c, "EventArgs", "e") }, null, null, CodeLanguage.CSharp, null);
            Assert.Equal("Occurs when [name changed].", c.EventRules.FindMatchingRule(ev).GetSummaryTagText(ev));
        }

        [Fact]
        public void EnumInterfaceAndClassGetTheDefaultSummary()
        {
            var c = Load();
            var en = new EnumRuleArgs(c, 0, "CustomerKind", null, CodeLanguage.CSharp);
            var it = new InterfaceRuleArgs(c, 0, "ICustomerStore", null, null, CodeLanguage.CSharp);
            var cl = new ClassRuleArgs(c, 0, "PremiumCustomer", null, null, CodeLanguage.CSharp);
            Assert.Equal(Rule.EndMarkerText, c.EnumRules.FindMatchingRule(en).GetSummaryTagText(en));
            Assert.Equal(Rule.EndMarkerText, c.InterfaceRules.FindMatchingRule(it).GetSummaryTagText(it));
            Assert.Equal(Rule.EndMarkerText, c.ClassRules.FindMatchingRule(cl).GetSummaryTagText(cl));
        }

        [Fact]
        public void MemberOfDerivedClassTakesTheBaseDocumentation()
        {
            var c = Load();
            var args = Method(c, "GetCustomerName", "string", new[] { Param(c, "int", "customerId") },
                "<doc><summary>Reads the name from the store.</summary><param name=\"customerId\">The key.</param></doc>");
            var rule = c.MethodRules.FindMatchingRule(args);
            Assert.IsType<InheritedDocumentationMethodRule>(rule);
            Assert.Equal("Reads the name from the store.", rule.GetSummaryTagText(args));
            Assert.Equal("The key.", rule.GetParamTagText(args, 0));
        }

        [Fact]
        public void TypeScriptFunctionGetsItsSummary()
        {
            var c = Load();
            var args = Method(c, "loadCustomer", "void", new[] { Param(c, "number", "id", CodeLanguage.TypeScript) }, null, CodeLanguage.TypeScript);
            var rule = c.TypeScriptMethodRules.FindMatchingRule(args);
            Assert.Equal("Loads the customer.", rule.GetSummaryTagText(args));
            Assert.Equal("The ID.", rule.GetParamTagText(args, 0));
        }

        // The exception tags a member's existing comment has beyond those its code throws (the templates'
        // GetNonGeneratedExceptionTags): each keeps its own text, found by its type.
        [Fact]
        public void ExistingExceptionTagsNotThrownKeepTheirOwnText()
        {
            var c = Load();
            var thrown = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.ICollection<string>> { { "FormatException", new string[0] } };
            var args = new MethodRuleArgs(c, "class", "Customer", null, 0, "string", false, "GetCustomerName", null, new ParameterRuleArgs[0],
                "<doc><summary>Reads it.</summary><exception cref=\"ArgumentException\">Bad key.</exception><exception cref=\"FormatException\">Bad text.</exception>"
                + "<exception cref=\"IOException\">No store.</exception></doc>", null, CodeLanguage.CSharp, thrown);
            Assert.Equal("<exception cref=\"ArgumentException\">Bad key.</exception><exception cref=\"IOException\">No store.</exception>",
                new Analysis.DocCommentService().GetNonGeneratedExceptionTags(args));
        }

        // A configuration file loaded again while it is watched still tells of a later edit made outside the program
        // (FileHasChanged, before it reloads; here the reload is declined). The edit is repeated until it is told, as
        // edits within a few seconds of switching the watching on are let go.
        [Fact]
        public void AFileLoadedWhileWatchedStillTellsOfALaterEdit()
        {
            string dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "gdc" + Guid.NewGuid().ToString("N"));
            System.IO.Directory.CreateDirectory(dir);
            string path = System.IO.Path.Combine(dir, RuleConfigurationFile.RuleConfigurationFileName);
            Load().Save(path);
            var file = new RuleConfigurationFile(path);
            var told = new System.Threading.ManualResetEventSlim();
            file.FileHasChanged += (s, e) => { e.Cancel = true; told.Set(); };
            try
            {
                file.AutomaticRefreshEnabled = true;
                file.Load();
                byte[] content = System.IO.File.ReadAllBytes(path);
                var clock = System.Diagnostics.Stopwatch.StartNew();
                while (!told.IsSet && clock.Elapsed < TimeSpan.FromSeconds(30))
                {
                    System.IO.File.WriteAllBytes(path, content);
                    told.Wait(500);
                }
                Assert.True(told.IsSet);
            }
            finally
            {
                file.AutomaticRefreshEnabled = false;
                System.IO.Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void BadVersionOrBrokenTagGivesTheEngineExceptionAndKeepsTheConfiguration()
        {
            var c = Load();
            Assert.Throws<InvalidVersionException>(() => c.SetXmlText("<GhostDoc formatVersion=\"2.0\" />"));
            Assert.Throws<InvalidTagException>(() => c.SetXmlText("<GhostDoc formatVersion=\"1.9\"><OfTheWords><Bogus /></OfTheWords></GhostDoc>"));
            Assert.Throws<InvalidTagException>(() => c.SetXmlText("<Settings />"));
            Assert.Contains("name", c.OfTheWords.Cast<string>());
            Assert.Equal(9, c.MethodRules.Count);
        }

        [Fact]
        public void ImportMergesAcronymAndModifiedRuleIntoTarget()
        {
            var target = Load();
            var source = new RuleConfiguration();
            source.SetXmlText(target.GetXmlText());
            source.Acronyms.Include("CRM");
            var sourceRule = (MethodDefaultRule)source.MethodRules.FindByName("MethodDefaultRule");
            sourceRule.ReturnsTemplate = "The $(MethodName.Words.ExceptFirst).";

            var items = new ImportItemList();
            items.Add(new ImportItem("CRM", ImportItemType.Acronym, ImportItemAction.Add));
            items.Add(new ImportItem(sourceRule, ImportItemType.ModifiedSourceRule, ImportItemAction.Update));
            new ConfigurationImporter { PreserveExistingRuleOrder = true }.Import(source, target, items);

            Assert.True(target.Acronyms.IsAcronym("CRM"));
            Assert.Equal(9, target.MethodRules.Count);
            Assert.IsType<MethodDefaultRule>(target.MethodRules[8]);
            var args = Method(target, "ReadCustomerName", "string", new ParameterRuleArgs[0]);
            Assert.Equal("The customer name.", ((MethodRule)target.MethodRules[8]).GetReturnsTagText(args));

            items = new ImportItemList();
            items.Add(new ImportItem(sourceRule, ImportItemType.ModifiedSourceRule, ImportItemAction.Update));
            new ConfigurationImporter().Import(source, target, items);
            Assert.IsType<MethodDefaultRule>(target.MethodRules[8]);
        }
    }
}
