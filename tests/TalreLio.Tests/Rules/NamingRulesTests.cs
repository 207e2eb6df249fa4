using System;
using Xunit;

namespace TalreLio.Tests.Rules
{
    // The Naming rules of TalreLio.CodeItRight.Rules.Naming.dll on C# files the parser parsed.
    [Collection("ServiceManager")]
    public class NamingRulesTests
    {
        // Types (line 3 on) in namespace Sample; members (line 5 on) of class Reader.
        private static string N(string types) { return "namespace Sample\n{\n" + types + "}\n"; }
        private static string C(string members) { return N("    public class Reader\n    {\n" + members + "    }\n"); }
        private const string Shapes = "    public class Shape { }\n    public class Circle : Shape { }\n";

        // Rule, settings (the profile's; Scopes=All where the rule's own scopes hold no modifier,
        // Targets where its raw targets cover more than it checks), source, what is reported.
        private static readonly string[][] Cases =
        {
            new[] { "NA00001", "Acronym=LongName", N("    public class XMLReader { }\n"), "NA00001 XMLReader 3" },
            new[] { "NA00001", "Acronym=LongName", N("    public class XmlReader { }\n"), "" },
            new[] { "NA00002", "SuffixToCheck=Ex", N("    public class ReaderEx { }\n"), "NA00002 ReaderEx 3" },
            new[] { "NA00002", "SuffixToCheck=Ex", N("    public class Reader { }\n"), "" },
            new[] { "NA00003", "", C("        public void Read(int intValue) { }\n"), "NA00003 intValue 5" },
            new[] { "NA00003", "", C("        public void Read(int count) { }\n"), "" },
            new[] { "NA00004", "Scopes=All", N("    public enum Color { ColorRed, Blue }\n"), "NA00004 ColorRed 3" },
            new[] { "NA00005", "Scopes=All NameToAvoid=Reserved", N("    public enum ReservedColor { Red }\n"), "NA00005 ReservedColor 3" },
            new[] { "NA00005", "Scopes=All NameToAvoid=Reserved", N("    public enum Color { Red }\n"), "" },
            new[] { "NA00005", "Scopes=All", N("    public enum Color { Red }\n"), "" },
            new[] { "NA00006", "IdentifierCase=Pascal", N("    public class reader { }\n"), "NA00006 reader 3" },
            new[] { "NA00006", "IdentifierCase=Pascal", N("    public class Reader { }\n"), "" },
            new[] { "NA00007", "Scopes=All", C("        public int count;\n        public int Count;\n"), "NA00007 Count 6" },
            new[] { "NA00007", "Scopes=All", C("        public int count;\n        public int size;\n"), "" },
            new[] { "NA00008", "Scopes=All ForbiddenChar=_", N("    public class Order_Line { }\n    public class OrderLine { }\n"), "NA00008 Order_Line 3" },
            new[] { "NA00009", "Scopes=All", C("        public void Select() { }\n        public void Choose() { }\n"), "NA00009 Select 5" },
            new[] { "NA00010", "", N("    public class Reader { public virtual void Read(int count) { } }\n    public class FileReader : Reader\n    {\n        public override void Read(int size) { }\n    }\n"), "NA00010 size 6" },
            new[] { "NA00010", "", N("    public class Reader { public virtual void Read(int count) { } }\n    public class FileReader : Reader\n    {\n        public override void Read(int count) { }\n    }\n"), "" },
            new[] { "NA00011", "", C("        public void Count(int count) { }\n"), "NA00011 count 5" },
            new[] { "NA00011", "", C("        public void Count(int size) { }\n"), "" },
            new[] { "NA00012", "", C("        public int Size { get { return 0; } }\n        public int GetSize() { return 0; }\n"), "NA00012 Size 5" },
            new[] { "NA00012", "", C("        public int Size { get { return 0; } }\n        public int GetLength() { return 0; }\n"), "" },
            new[] { "NA00013", "Scopes=All", N("    public class Collections { }\n"), "NA00013 Collections 3" },
            new[] { "NA00013", "Scopes=All", N("    public class Reader { }\n"), "" },
            new[] { "NA00014", "Scopes=All SuffixToCheck=Exception MustImplement=System.Exception", N("    public class ReadFailure : System.Exception { }\n"), "NA00014 ReadFailure 3" },
            new[] { "NA00014", "Scopes=All SuffixToCheck=Exception MustImplement=System.Exception", N("    public class ReadFailedException : System.Exception { }\n"), "" },
            new[] { "NA00015", "Scopes=All", N("    public class Readers : System.Collections.CollectionBase { }\n"), "NA00015 Readers 3" },
            new[] { "NA00015", "Scopes=All", N("    public class ReaderCollection : System.Collections.CollectionBase { }\n"), "" },
            new[] { "NA00016", "Scopes=All PrefixUsage=Avoid PrefixToCheck=m_ NextCharCapitalizationStyle=Lower", C("        private int m_count;\n"), "NA00016 m_count 5" },
            new[] { "NA00016", "Scopes=All PrefixUsage=Avoid PrefixToCheck=m_ NextCharCapitalizationStyle=Lower", C("        private int count;\n"), "" },
            new[] { "NA00017", "SuffixUsage=Avoid SuffixToCheck=Impl", C("        public void ReadImpl() { }\n"), "NA00017 ReadImpl 5" },
            new[] { "NA00017", "SuffixUsage=Avoid SuffixToCheck=Impl", C("        public void Read() { }\n"), "" },
            // A rule whose targets name local variables checks a method's ordinary local variables too.
            new[] { "NA00017", "SuffixUsage=Avoid SuffixToCheck=Impl", C("        public void Read() { int countImpl = 0; }\n"), "NA00017 countImpl 5" },
            new[] { "NA00018", "CheckFlagEnum=true", N("    [System.Flags]\n    public enum Color { Red = 1 }\n"), "NA00018 Color 4" },
            new[] { "NA00018", "CheckFlagEnum=true", N("    [System.Flags]\n    public enum Colors { Red = 1 }\n"), "" },
            new[] { "NA00019", "PrefixToCheck=str PrefixToReplace=s", C("        public string strName;\n"), "NA00019 strName 5" },
            new[] { "NA00019", "PrefixToCheck=str PrefixToReplace=s", C("        public string name;\n"), "" },
            new[] { "NA00019", "PrefixToCheck=str PrefixToReplace=s", C("        public string s;\n"), "" },
            new[] { "NA00020", "SuffixToCheck=Impl SuffixToReplace=Core", N("    public class ReaderImpl { }\n"), "NA00020 ReaderImpl 3" },
            new[] { "NA00020", "SuffixToCheck=Impl SuffixToReplace=Core", N("    public class Reader { }\n"), "" },
            new[] { "NA00020", "SuffixToCheck=Impl SuffixToReplace=Core", N("    public class Row { }\n"), "" },
            new[] { "NA00021", "PrefixToCheck=b TypeName=System.Boolean", C("        public System.Boolean open;\n"), "NA00021 open 5" },
            new[] { "NA00021", "PrefixToCheck=b TypeName=System.Boolean", C("        public System.Boolean bOpen;\n"), "" },
            new[] { "NA00022", "Scopes=All PrefixToCheck=b TypeName=System.Boolean", C("        public System.Boolean bOpen;\n"), "NA00022 bOpen 5" },
            new[] { "NA00022", "Scopes=All PrefixToCheck=b TypeName=System.Boolean", C("        public System.Boolean open;\n"), "" },
            new[] { "NA00023", "PrefixToCheck=sh MustImplement=Sample.Shape", N(Shapes + "    public class Reader { public Circle area; }\n"), "NA00023 area 5" },
            new[] { "NA00023", "PrefixToCheck=sh MustImplement=Sample.Shape", N(Shapes + "    public class Reader { public Circle shArea; }\n"), "" },
            new[] { "NA00024", "Scopes=All PrefixToCheck=sh MustImplement=Sample.Shape", N(Shapes + "    public class Reader { public Circle shArea; }\n"), "NA00024 shArea 5" },
            new[] { "NA00024", "Scopes=All PrefixToCheck=sh MustImplement=Sample.Shape", N(Shapes + "    public class Reader { public Circle area; }\n"), "" },
            new[] { "NA00025", "", C("        #region read values\n        #endregion\n        #region Write\n        #endregion\n"), "NA00025 Code Region 5" },
            new[] { "NA00026", "Targets=Field", C("        private int Count;\n"), "NA00026 Count 5" },
            new[] { "NA00026", "Targets=Field", C("        private int count;\n"), "" },
        };

        private static System.Collections.Generic.List<RuleHarness.Violation> Found(string id, string settings, string source)
        {
            using (var harness = new RuleHarness("TalreLio.CodeItRight.Rules.Naming", true))
            {
                // A C# project tells names apart by case (NA00007 finds count and Count again each by its own name).
                harness.Project.SetupGet(p => p.CaseSensitive).Returns(true);
                harness.Reference(typeof(object), typeof(bool), typeof(FlagsAttribute), typeof(Exception), typeof(System.Collections.ICollection), typeof(System.Collections.IList), typeof(System.Collections.IEnumerable), typeof(System.Collections.CollectionBase));
                return harness.Violations(harness.Rule(id, settings), "Sample.cs", source);
            }
        }

        [Fact]
        public void EachRuleReportsItsBreakingFileAndNotItsKeepingOne()
        {
            foreach (string[] c in Cases)
            {
                Assert.Equal(c[0] + " " + c[1] + ": " + c[3], c[0] + " " + c[1] + ": " + string.Join(", ", Found(c[0], c[1], c[2])));
            }
            Assert.Equal("The name XMLReader has the long (with three or more letters) acronym XML, which is not pascal cased.", Found(Cases[0][0], Cases[0][1], Cases[0][2])[0].Description.Trim());
            // The configured prefix decides: strName keeps once the prefix to check is "m_".
            Assert.Empty(Found("NA00019", "PrefixToCheck=m_ PrefixToReplace=x", C("        public string strName;\n")));
            // An exception list written with a space after each comma excludes every acronym it names.
            using (var harness = new RuleHarness("TalreLio.CodeItRight.Rules.Naming", true))
            {
                var rule = harness.Rule(Cases[0][0], Cases[0][1]);
                rule.GetType().GetProperty("ExceptionList").SetValue(rule, "IO, XML", null);
                Assert.Empty(harness.Violations(rule, "Sample.cs", Cases[0][2]));
            }
            // A name that must use a suffix is offered the name with the suffix added.
            Assert.Equal("Rename Reload to ReloadImpl.", Found("NA00017", "SuffixUsage=Use SuffixToCheck=Impl", C("        public void Reload() { }\n"))[0].Found.CorrectDescription.Trim());
        }
    }
}
