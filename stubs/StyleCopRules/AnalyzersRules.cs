// Stand-in for StyleCop.CSharp.Rules, the add-in holding StyleCop's C# rules (its package is made for the old
// .NET Framework and no registry serves it in a usable form). One add-in of the C# parser hands each document's text
// to the served Roslyn analyzers of StyleCop.Analyzers and reports each of their diagnostics whose rule
// AnalyzersRules.xml declares as a violation with the same check id, on the innermost element holding its line. The
// rule's context gets the analyzer's message and the text it flags (SA1003's names its symbol in double quotes).
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.Diagnostics;
using Microsoft.CodeAnalysis.Text;

namespace StyleCop.CSharp
{
    [SourceAnalyzer(typeof(CsParser))]
    public class AnalyzersRules : SourceAnalyzer
    {
        private static Dictionary<string, string> _ruleNames;

        private static ImmutableArray<DiagnosticAnalyzer> _analyzers;

        // StyleCop keeps the SA ids to its own signed rules assembly; this add-in stands in for that assembly.
        protected override void ImportInitializationXml(XmlDocument document, bool topmostType, bool isKnownAssembly)
        {
            base.ImportInitializationXml(document, topmostType, true);
        }

        public override void AnalyzeDocument(CodeDocument document)
        {
            var root = ((CsDocument)document).RootElement;
            if (root == null)
            {
                return;
            }

            string text;
            using (TextReader reader = document.SourceCode.Read())
            {
                text = reader.ReadToEnd();
            }

            foreach (Diagnostic diagnostic in Diagnostics(text, document.SourceCode.Path))
            {
                string name;
                if (!RuleNames.TryGetValue(diagnostic.Id, out name) || !diagnostic.Location.IsInSource)
                {
                    continue;
                }

                TextSpan span = diagnostic.Location.SourceSpan;
                FileLinePositionSpan lines = diagnostic.Location.GetLineSpan();
                var location = new CodeLocation(span.Start, Math.Max(span.Start, span.End - 1), lines.StartLinePosition.Character,
                    Math.Max(0, lines.EndLinePosition.Character - 1), lines.StartLinePosition.Line + 1, lines.EndLinePosition.Line + 1);
                AddViolation(Innermost(root, location.LineNumber), location, name, diagnostic.GetMessage(), text.Substring(span.Start, span.Length));
            }
        }

        private static Dictionary<string, string> RuleNames
        {
            get
            {
                if (_ruleNames == null)
                {
                    var xml = new XmlDocument();
                    using (Stream stream = typeof(AnalyzersRules).Assembly.GetManifestResourceStream("StyleCop.CSharp.AnalyzersRules.xml"))
                    {
                        xml.Load(stream);
                    }

                    _ruleNames = xml.SelectNodes("//Rule").Cast<XmlElement>().ToDictionary(r => r.GetAttribute("CheckId"), r => r.GetAttribute("Name"));
                }

                return _ruleNames;
            }
        }

        private static IEnumerable<Diagnostic> Diagnostics(string text, string path)
        {
            if (_analyzers.IsDefault)
            {
                // StyleCop.Analyzers lies beside this add-in, in StyleCop's folder.
                Assembly rules = Assembly.LoadFrom(Path.Combine(Path.GetDirectoryName(typeof(AnalyzersRules).Assembly.Location), "StyleCop.Analyzers.dll"));
                _analyzers = rules.GetTypes()
                    .Where(t => !t.IsAbstract && typeof(DiagnosticAnalyzer).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null)
                    .Select(t => (DiagnosticAnalyzer)Activator.CreateInstance(t)).ToImmutableArray();
            }

            SyntaxTree tree = CSharpSyntaxTree.ParseText(SourceText.From(text, Encoding.UTF8), new CSharpParseOptions(documentationMode: DocumentationMode.Diagnose), path);
            var options = new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary)
                .WithSpecificDiagnosticOptions(RuleNames.Keys.ToDictionary(id => id, id => ReportDiagnostic.Warn));
            Compilation compilation = CSharpCompilation.Create("Document", new[] { tree }, new[] { MetadataReference.CreateFromFile(typeof(object).Assembly.Location) }, options);
            return compilation.WithAnalyzers(_analyzers).GetAnalyzerDiagnosticsAsync().Result.OrderBy(d => d.Location.SourceSpan.Start);
        }

        private static CsElement Innermost(CsElement element, int line)
        {
            foreach (CsElement child in element.ChildElements)
            {
                if (child.Location.LineNumber <= line && line <= child.Location.EndPoint.LineNumber)
                {
                    return Innermost(child, line);
                }
            }

            return element;
        }
    }
}
