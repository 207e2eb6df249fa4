using System;
using System.Runtime.Serialization;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeObjectModel.Reflection;
using Xunit;

namespace TalreLio.Tests.Rules
{
    // The Usage rules of TalreLio.CodeItRight.Rules.Usage.dll on C# files the parser parsed.
    [Collection("ServiceManager")]
    public class UsageRulesTests
    {
        // Class Worker (line 6, its members from line 8) after the types given, in namespace Sample.
        private static string C(string types, string worker, string members)
        {
            return "using System; using System.Data.SqlClient; using System.IO; using System.Threading;\nusing System.Runtime.Serialization;\nnamespace Sample\n{\n" + types + worker + "\n    {\n" + members + "    }\n}\n";
        }

        // Members (line 4 on) of class Worker in a Visual Basic file; Vb: the body (line 5 on) of its Sub Run.
        // A method Run that opens a connection c and then runs the given statements.
        private static string Sql(string statements)
        {
            return "        public void Run() { SqlConnection c = new SqlConnection(); " + statements + " }\n";
        }

        private static string VbClass(string members)
        {
            return "Imports System\nNamespace Sample\n    Public Class Worker\n" + members + "    End Class\nEnd Namespace\n";
        }

        private static string Vb(string body)
        {
            return VbClass("        Public Sub Run(ByVal path As String)\n" + body + "        End Sub\n");
        }

        private const string Disposable = "        Implements IDisposable\n        Private handle As IntPtr\n        Public Sub Dispose() Implements IDisposable.Dispose\n        End Sub\n";

        private const string Base = "    public class Base : IDisposable\n    {\n        public virtual void Dispose() { }\n    }\n";

        private const string Plain = "    public class Worker", Serializable = "    [Serializable] public class Worker";
        private const string Ctor = "        protected Worker(SerializationInfo info, StreamingContext context)";
        private const string Data = "        public void GetObjectData(SerializationInfo info, StreamingContext context) { }\n";
        private const string Job = "    [Serializable] public class Job : ISerializable\n    {\n        public Job() { }\n        protected Job(SerializationInfo info, StreamingContext context) { }\n        public virtual void GetObjectData(SerializationInfo info, StreamingContext context) { }\n    }\n";

        // Rule, settings (the profile's; Scopes=All where the rule's own scopes hold no modifier), source, what is reported.
        private static readonly string[][] Cases =
        {
            new[] { "US00001", "", C(Job, Serializable + " : Job", Ctor + " { }\n"), "US00001 Worker 8" },
            new[] { "US00001", "", C(Job, Serializable + " : Job", Ctor + " : base(info, context) { }\n"), "" },
            new[] { "US00008", "Scopes=All", C("", Serializable, "        public event EventHandler Done;\n"), "US00008 Worker 7" },
            new[] { "US00008", "Scopes=All", C("", Serializable, "        public int Count;\n"), "" },
            new[] { "US00009", "Scopes=All", C("", Serializable + " : ISerializable", Data), "US00009 Worker 5" },
            new[] { "US00009", "Scopes=All", C("", Serializable + " : ISerializable", Ctor + " { }\n" + Data), "" },
            new[] { "US00010", "Scopes=All", C("", Serializable, "        [OnDeserialized] public void Restore(StreamingContext context) { }\n"), "US00010 Restore 7" },
            new[] { "US00010", "Scopes=All", C("", Serializable, "        [OnDeserialized] private void Restore(StreamingContext context) { }\n"), "" },
            new[] { "US00012", "Scopes=All", C("    public class Job { }\n", Serializable, "        private Job job;\n"), "US00012 job 8" },
            new[] { "US00012", "Scopes=All", C("    public class Job { }\n", Serializable, "        [NonSerialized] private Job job;\n"), "" },
            new[] { "US00013", "Scopes=All AttributeToCheck=System.SerializableAttribute MustImplement=System.Exception", C("", Plain + " : Exception", ""), "US00013 Worker 5" },
            new[] { "US00013", "Scopes=All AttributeToCheck=System.SerializableAttribute MustImplement=System.Exception", C("", Serializable + " : Exception", ""), "" },
            new[] { "US00020", "Scopes=All", C("", Plain, "        public void Run() { }\n"), "US00020 Run 7" },
            new[] { "US00020", "Scopes=All", C("", Plain, "        public void Run() { Console.WriteLine(); }\n"), "" },
            new[] { "US00028", "Scopes=All", C("", Plain, "        public new string ToString() { return null; }\n"), "US00028 ToString 7" },
            new[] { "US00028", "Scopes=All", C("", Plain, "        public override string ToString() { return null; }\n"), "" },
            new[] { "US00014", "Scopes=All", C("", Serializable, "        [OptionalField] private int count;\n"), "US00014 count 7" },
            new[] { "US00014", "Scopes=All", C("", Serializable, "        private int count;\n"), "" },
            new[] { "US00016", "Scopes=All", C("", Plain, "        public void Run() { Stop(); }\n        public void Keep() { this.Stop(); }\n        public void Stop() { }\n"), "US00016 Expression 7" },
            new[] { "US00021", "Scopes=All", C("", Plain, "        public void Run() { Console.WriteLine(); }\n        public void Keep() { Console.ReadLine(); }\n"), "US00021 Run 7" },
            new[] { "US00024", "Scopes=All", C("", Plain, Sql("c.Open(); c.Close();") + Sql("try { c.Open(); } finally { c.Close(); }").Replace("Run", "Keep")), "US00024 Run 7" },
            new[] { "US00027", "Scopes=All", C("", Plain, "        public void Run() { Thread t = new Thread(Run); t.Start(); }\n        public void Keep() { Thread t = new Thread(Run); t.Name = \"w\"; t.Start(); }\n"), "US00027 Run 7" },
            new[] { "US00029", "Scopes=All", C("", Plain, "        public void Run() { StreamReader r = new StreamReader(\"a\"); r.ReadLine(); }\n        public void Keep() { StreamReader r = new StreamReader(\"a\"); r.Close(); }\n"), "US00029 Run 7" },
            new[] { "US00022", "", C("", Plain, "        public void Run() { GC.Collect(); }\n        public void Keep(string path) { GC.KeepAlive(path); }\n"), "US00022 Run 7" },
            new[] { "US00025", "Scopes=All", C("", Plain, "        public void Run(string path) { if (path == null) { } }\n        public void Keep(string path) { if (path == null) { return; } }\n"), "US00025 Run 7" },
            new[] { "US00014", "Scopes=All", C("", Serializable, "        [OptionalField] private int count;\n        [OnDeserialized] private void Restore(StreamingContext c) { count = 1; }\n        [OnDeserializing] private void Prepare(StreamingContext c) { }\n"), "" },
            new[] { "US00004", "Scopes=All", C(Base, Plain + " : Base", "        public override void Dispose() { }\n"), "US00004 Worker 11" },
            new[] { "US00004", "Scopes=All", C(Base, Plain + " : Base", "        public override void Dispose() { base.Dispose(); }\n"), "" },
            new[] { "US00026", "Scopes=All", C("", Plain, "        public void Run(int n) { switch (n) { case 1: break; } }\n        public void Keep(int n) { switch (n) { case 1: break; default: break; } }\n"), "US00026 Run 7" },
            new[] { "US00026", "Scopes=All", Vb("            Select Case path\n                Case \"a\"\n                    path = \"b\"\n            End Select\n"), "US00026 Run 5" },
            new[] { "US00003", "", VbClass(Disposable), "US00003 Worker 3" },
            new[] { "US00003", "", VbClass(Disposable + "        Protected Overrides Sub Finalize()\n        End Sub\n"), "" },
            new[] { "US00005", "", VbClass("        Public Overrides Sub Finalize()\n            MyBase.Finalize()\n        End Sub\n"), "US00005 Finalize 4" },
            new[] { "US00005", "", VbClass("        Protected Overrides Sub Finalize()\n            MyBase.Finalize()\n        End Sub\n"), "" },
            new[] { "US00022", "", Vb("            GC.Collect()\n"), "US00022 Run 5" },
            new[] { "US00022", "", Vb("            GC.KeepAlive(path)\n"), "" },
            new[] { "US00025", "Scopes=All", Vb("            If path Is Nothing Then\n            End If\n"), "US00025 Run 5" },
            new[] { "US00025", "Scopes=All", Vb("            If path Is Nothing Then\n                Return\n            End If\n"), "" },
            new[] { "US00002", "Scopes=All", C("", Plain + " : IDisposable", "        private StreamReader reader, kept;\n        public void Dispose() { Dispose(true); }\n        protected virtual void Dispose(bool disposing) { kept.Dispose(); }\n"), "US00002 reader 7" },
            new[] { "US00011", "Scopes=All", C("", Serializable + " : ISerializable", "        private string name;\n        private string kept;\n" + Ctor + " { kept = info.GetString(\"k\"); }\n" + Data.Replace("{ }", "{ info.AddValue(\"n\", name); info.AddValue(\"k\", kept); }")), "US00011 name 7" },
            new[] { "US00019", "", C("", Plain, "        public void Run(string path, string name) { Console.WriteLine(path); }\n        public void Keep(string path) { Console.WriteLine(path); }\n"), "US00019 Run 7" },
            new[] { "US00023", "Scopes=All", C("", Plain, "        private object gate = new object(); private int n;\n        public int Count { get { lock (gate) { return n; } } set { n = value; } }\n        public int Total { get { lock (gate) { return n; } } set { lock (gate) { n = value; } } }\n"), "US00023 Count 8" },
            new[] { "US00030", "Scopes=All", C("", Plain, Sql("c.Open(); System.Collections.ArrayList l = new System.Collections.ArrayList(); l.Add(c);") + Sql("c.Open(); c.Close();").Replace("Run", "Keep")), "US00030 Run 7" },
            new[] { "US00030", "Scopes=All AssumeThirdPartyMethodsCouldStoreResourceReferences=True", C("", Plain, Sql("c.Open(); System.Collections.ArrayList l = new System.Collections.ArrayList(); l.Add(c);")), "" },
            new[] { "US00030", "Scopes=All", C("", Plain, Sql("c.Open(); StreamReader r = new StreamReader(\"a\"); r.Close();")), "US00030 Run 7" },
            new[] { "US00029", "Scopes=All", C("", Plain, "        public void Run() { StreamReader r = new StreamReader(\"a\"); StreamReader k = new StreamReader(\"b\"); k.Close(); }\n"), "US00029 Run 7" },
            new[] { "US00017", "", C("    public class Store { public void Save() { } public void Load() { } }\n", Plain + " : Store", "        public void Run() { base.Save(); }\n        public void Keep() { base.Load(); }\n        public new void Load() { }\n"), "US00017 Expression 8" },
        };

        private static RuleHarness Harness()
        {
            var harness = new RuleHarness("TalreLio.CodeItRight.Rules.Usage", true);
            harness.Reference(typeof(object), typeof(int), typeof(Exception), typeof(ISerializable), typeof(SerializableAttribute), typeof(NonSerializedAttribute), typeof(EventHandler),
                typeof(System.Runtime.Serialization.SerializationInfo), typeof(System.Runtime.Serialization.StreamingContext), typeof(System.Runtime.Serialization.OnDeserializedAttribute), typeof(System.Runtime.Serialization.OnDeserializingAttribute), typeof(Console), typeof(GC), typeof(void), typeof(IntPtr), typeof(IDisposable),
                typeof(System.Runtime.Serialization.OptionalFieldAttribute), typeof(System.Threading.Thread), typeof(System.IO.StreamReader), typeof(System.Data.SqlClient.SqlConnection), typeof(string), typeof(bool), typeof(System.Collections.ArrayList));
            return harness;
        }

        private static System.Collections.Generic.List<RuleHarness.Violation> Found(string id, string settings, string source)
        {
            using (var harness = Harness())
            {
                bool vb = source.StartsWith("Imports");
                return harness.Violations(harness.Rule(id, settings), vb ? "Sample.vb" : "Sample.cs", source, vb ? ProjectLanguage.VisualBasic : ProjectLanguage.CSharp);
            }
        }

        [Fact]
        public void EachRuleReportsItsBreakingFileAndNotItsKeepingOne()
        {
            var bad = new System.Text.StringBuilder();
            foreach (string[] c in Cases)
            {
                var found = Found(c[0], c[1], c[2]);
                string got = string.Join(", ", found);
                if (got != c[3] || found.Exists(v => string.IsNullOrWhiteSpace(v.Description))) bad.AppendLine(c[0] + " exp[" + c[3] + "] got[" + got + "] (each with its description)");
            }
            Assert.True(bad.Length == 0, bad.ToString());
            Assert.Equal("The type Sample.Worker exposes the event Done but does not implement ISerializable.", Found(Cases[2][0], Cases[2][1], Cases[2][2])[0].Description.Trim());
            // The configured base type decides: a Worker that is no Exception keeps.
            Assert.Empty(Found("US00013", "Scopes=All AttributeToCheck=System.SerializableAttribute MustImplement=System.ApplicationException", Cases[10][2]));
        }

        // US00006 and US00007 target languages (RuleTargets.VisualBasic, AllLanguages), which the engine maps to no
        // element: each is checked here on every element the walk hands on (scopes All).
        [Fact]
        public void LanguageTargetedRulesReportTheirBreakingElementOnly()
        {
            string vbFinalize = "Imports System\nNamespace Sample\n    Public Class Base\n        Protected Overrides Sub Finalize()\n            MyBase.Finalize()\n        End Sub\n    End Class\n"
                + "    Public Class Worker\n        Inherits Base\n        Protected Overrides Sub Finalize()\n        End Sub\n    End Class\nEnd Namespace\n";
            foreach (string[] c in new[] { new[] { "US00006", vbFinalize, "US00006 Finalize 10: The finalizer of Sample.Worker does not call the base class finalizer." }, new[] { "US00007", C(Job, Serializable + " : ISerializable", Ctor + " { }\n" + Data), "US00007 Worker 14: The GetObjectData method of Sample.Worker is not virtual." } })
            {
                using (var harness = Harness())
                {
                    IRule rule = harness.Rule(c[0], "Scopes=All");
                    bool vb = c[1].StartsWith("Imports");
                    IProjectFile file;
                    ICompilationUnit unit = harness.Parse(vb ? "Sample.vb" : "Sample.cs", c[1], vb ? ProjectLanguage.VisualBasic : ProjectLanguage.CSharp, out file);
                    var found = new System.Collections.Generic.List<string>();
                    foreach (IElementInfo element in RuleHarness.Elements(file, unit))
                    {
                        var fresh = (IRule)rule.Clone();
                        if (element != null && element.IsInScope(fresh.Scopes) && fresh.Check(element))
                        {
                            fresh.Element = fresh.Element ?? element;
                            found.Add(fresh.ID + " " + fresh.ItemName + " " + fresh.LineNumber + ": " + fresh.ViolationDescription.Trim());
                        }
                    }
                    Assert.True(c[2] == string.Join(", ", found), string.Join(", ", found));
                }
            }
        }
    }
}
