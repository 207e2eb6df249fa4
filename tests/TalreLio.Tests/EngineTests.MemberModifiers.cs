using System.Linq;
using Analysis;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using Xunit;

namespace TalreLio.Tests
{
    public partial class EngineTests
    {
        // MemberModifiers' numbers as the reference cache stores them and the VB parser sets them
        // ((MemberModifiers)2048, 8388608 and 130).
        [Fact]
        public void ModifiersReadBackWithTheirStoredMeaning()
        {
            ISolution solution = OpenWithCache("namespace Cs\n{\n    public class Plain\n    {\n    }\n}\n",
                "Imports System.Runtime.CompilerServices\n\nNamespace Vb\n    Public Enum Color\n        Red\n    End Enum\n\n    Public Module Native\n"
                + "        Public Declare Function GetTickCount Lib \"kernel32\" () As Integer\n\n        <Extension()>\n        Public Function Twice(ByVal value As String) As String\n            Return value & value\n        End Function\n    End Module\nEnd Namespace\n");
            AnalyzeService analysis = (AnalyzeService)ServiceManager.Services.GetService(typeof(AnalyzeService));
            analysis.RunAnalysis(solution, true, new AnalyzeService.AnalysisOptions(null, null, null, null, 0, false, false, false, null, false, null)).Cast<IRule>().ToList();
            var parser = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));

            // A framework class read back from the reference cache.
            IClassInterface text = parser.SystemClasses["System.String", true];
            Assert.Equal(ClassType.Class, text.ClassType);
            Assert.True(text.IsPublic && text.IsSealed);
            Assert.False(text.IsProtected || text.IsInternal || text.IsAbstract);

            IClassInterface native = parser.GetClass("Vb", "Vb.Native", false);
            IMethod declare = Enumerable.Range(0, native.Methods.Count).Select(i => native.Methods[i]).Single(m => m.Name == "GetTickCount");
            Assert.Equal(MemberModifiers.Declare, declare.Modifiers & MemberModifiers.Declare);
            Assert.False(declare.IsNew || declare.IsOverloads);
            IMethod twice = Enumerable.Range(0, native.Methods.Count).Select(i => native.Methods[i]).Single(m => m.Name == "Twice");
            Assert.True(twice.IsExtension && native.IsExtension);
            Assert.False(twice.IsNew || twice.IsOverloads);

            // An enum member: public and static (an enum type is kept with its file's types).
            IProjectFile code = solution.GetProjectByProjectName("Vb").ProjectFiles.GetArray().Single(f => f.FullName.EndsWith("Code.vb"));
            ClassBaseCollection types = parser.GetCompilationUnitFromProjectFile(code, Languages.VisualBasic).TypesTable;
            IEnum color = Enumerable.Range(0, types.Count).Select(i => types[i]).OfType<IEnum>().Single();
            Assert.Equal(MemberModifiers.Public | MemberModifiers.Static, color.Members[0].Modifiers);
        }

        // Attributes on an event's add and remove accessors are taken into the event's attributes once each.
        [Fact]
        public void EventAccessorAttributesAreTakenOnce()
        {
            ISolution solution = OpenWithCache("namespace Cs\n{\n    public class Source\n    {\n"
                + "        public event System.EventHandler Changed { [System.Diagnostics.DebuggerHidden] add { } remove { } }\n"
                + "        [System.Obsolete] public event System.EventHandler Moved { [System.Diagnostics.DebuggerHidden] add { } [System.Diagnostics.DebuggerStepThrough] remove { } }\n    }\n}\n",
                "Namespace Vb\n    Public Class Plain\n    End Class\nEnd Namespace\n");
            ((AnalyzeService)ServiceManager.Services.GetService(typeof(AnalyzeService))).RunAnalysis(solution, true, new AnalyzeService.AnalysisOptions());
            IClassInterface source = ((IParserService)ServiceManager.Services.GetService(typeof(IParserService))).GetClass("Cs", "Cs.Source", false);
            IEvent[] events = Enumerable.Range(0, source.Events.Count).Select(i => source.Events[i]).ToArray();

            Assert.Equal(1, events.Single(e => e.Name == "Changed").Attributes.Count);
            Assert.Equal(3, events.Single(e => e.Name == "Moved").Attributes.Count);
        }

        // Methods of one name and parameter count whose parameter types differ have different signatures.
        [Fact]
        public void OverloadsWithOtherParameterTypesHaveOtherSignatures()
        {
            ISolution solution = OpenWithCache("namespace Cs\n{\n    public class Source\n    {\n        public void Take(int value) { }\n\n        public void Take(string value) { }\n    }\n\n"
                + "    public class Derived : Source\n    {\n        public new void Take(int value) { }\n    }\n}\n",
                "Namespace Vb\n    Public Class Plain\n    End Class\nEnd Namespace\n");
            ((AnalyzeService)ServiceManager.Services.GetService(typeof(AnalyzeService))).RunAnalysis(solution, true, new AnalyzeService.AnalysisOptions());
            var parser = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
            IClassInterface source = parser.GetClass("Cs", "Cs.Source", false);
            IMethod derived = parser.GetClass("Cs", "Cs.Derived", false).Methods[0];

            Assert.False(source.Methods[0].CompareSignature(source.Methods[1]));
            Assert.True(derived.CompareSignature(source.Methods[0]));
            Assert.False(derived.CompareSignature(source.Methods[1]));
        }

        // An abstract indexer with get and set can be read.
        [Fact]
        public void AnAbstractReadWriteIndexerCanBeRead()
        {
            ISolution solution = OpenWithCache("namespace Cs\n{\n    public abstract class Source\n    {\n        public abstract int this[int index] { get; set; }\n    }\n}\n",
                "Namespace Vb\n    Public Class Plain\n    End Class\nEnd Namespace\n");
            ((AnalyzeService)ServiceManager.Services.GetService(typeof(AnalyzeService))).RunAnalysis(solution, true, new AnalyzeService.AnalysisOptions());
            IIndexer indexer = ((IParserService)ServiceManager.Services.GetService(typeof(IParserService))).GetClass("Cs", "Cs.Source", false).Indexers[0];

            Assert.True(indexer.IsAbstract);
            Assert.True(indexer.CanGet && indexer.CanSet);
        }
    }
}
