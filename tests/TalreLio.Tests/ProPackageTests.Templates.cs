using System;
using System.IO;
using System.Linq;
using TalreLio.GhostDoc;
using Xunit;

namespace TalreLio.Tests
{
    public partial class ProPackageTests
    {
        // Every default template TalreLio.dll ships compiles in the package's T4 host (a template that fails writes nothing,
        // silently): Check fails with the template's compiler errors, here on an empty code element.
        [Fact]
        public void EveryShippedDefaultTemplateCompilesInTheTemplateHost()
        {
            Load(7);
            object checker = Call(null, "SpellChecker", "GetInstance");
            var initialize = pro.GetType("TalreLio.GhostDoc.T4.Context", true).GetMethod("Initialize");
            string[] names = typeof(Rule).Assembly.GetManifestResourceNames().Where(n => n.StartsWith("TalreLio.GhostDoc.T4.") && n.EndsWith(".tt")).ToArray();
            Assert.Equal(24, names.Length);
            foreach (string name in names)
            {
                initialize.Invoke(null, new object[] { null, null, CodeLanguage.CSharp });
                Call(checker, null, "Check", new StreamReader(typeof(Rule).Assembly.GetManifestResourceStream(name)).ReadToEnd());
            }
        }

        // A TypeScript property with a getter and a setter: its rules are told of both accessors, so a template that writes the
        // property's access text writes "Gets or sets".
        [Fact]
        public void TypeScriptPropertyWithGetterAndSetterIsDocumentedAsGetsOrSets()
        {
            Load(7);
            var file = (RuleConfigurationFile)package.GetType().GetProperty("RuleConfigurationFile").GetValue(package);
            foreach (Rule rule in file.Configuration.TypeScriptPropertyRules)
            {
                rule.T4Template = "<#@ template language=\"C#\" #>\n/**\n * <#= Context.ExecMacro(\"$(PropertyAccessText)\") #> the count.\n */";
            }
            var property = new Moq.Mock<TalreLio.CodeObjectModel.Reflection.ITypeScriptProperty>();
            property.SetupGet(p => p.Name).Returns("count");
            property.SetupGet(p => p.Parent).Returns(new Moq.Mock<TalreLio.CodeObjectModel.Reflection.ITypeScriptClass>().Object);
            property.SetupGet(p => p.CanGet).Returns(true);
            property.SetupGet(p => p.CanSet).Returns(true);
            object context = Activator.CreateInstance(pro.GetType("DocumentationMaintenance.ProjectFileContext", true), All, null, new object[] { null }, null);
            object documenter = Activator.CreateInstance(pro.GetType("DocumentationMaintenance.TypeScriptPropertyDocumenter", true), All, null, new object[] { context, property.Object, false, false }, null);
            Assert.Contains("Gets or sets the count.", (string)Call(documenter, null, "GetSummaryTemplate"));
        }
    }
}
