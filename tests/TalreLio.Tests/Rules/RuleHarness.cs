using System;
using System.IO;
using System.Linq;
using System.Text;
using Moq;
using TalreLio.CodeItRight.RulesEngine.Services;
using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core;
using TalreLio.Core.Services;

namespace TalreLio.Tests.Rules
{
    // As the analysis joins them: RuleService loads the built rule assembly from the Rules folder,
    // ParserService parses the source file, and the rule checks the parsed elements.
    internal sealed class RuleHarness : IDisposable
    {
        private readonly RuleService rules = new RuleService();

        // The info wrappers find their code element again through the parser service.
        public readonly Mock<IProjectService> Projects = new Mock<IProjectService>();

        // The parsed file's project settings (project.GetProperty), as the project file gives them.
        public readonly System.Collections.Generic.Dictionary<string, object> ProjectProperties = new System.Collections.Generic.Dictionary<string, object>();

        public readonly Mock<IParserService> Parser = new Mock<IParserService> { DefaultValue = DefaultValue.Mock };

        private readonly Parser.Services.ParserService parser;

        private readonly string sources = Path.Combine(Path.GetTempPath(), "rules-" + Guid.NewGuid().ToString("N"));

        // The open solution's project Sample, which the parsed files belong to (the parser finds their types through it).
        public readonly Mock<IProject> Project = new Mock<IProject> { DefaultValue = DefaultValue.Mock };

        // The solution's projects by name (Sample and those AddProject adds).
        private readonly System.Collections.Generic.Dictionary<string, Mock<IProject>> solution = new System.Collections.Generic.Dictionary<string, Mock<IProject>>();

        public RuleHarness(string ruleAssembly) : this(ruleAssembly, false)
        {
        }

        // parse: the real ParserService stands in the services, so Violations parses source files.
        public RuleHarness(string ruleAssembly, bool parse)
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!System.IO.File.Exists(Path.Combine(dir, "out", "TalreLio.dll")))
            {
                dir = Path.GetDirectoryName(dir);
            }
            // RuleService also scans the IDE folder (InstallDir, which a stale run may have left behind).
            using (Microsoft.Win32.RegistryKey vs = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\VisualStudio\8.0"))
            {
                vs.SetValue("InstallDir", AppDomain.CurrentDomain.BaseDirectory);
            }
            string folder = Path.Combine(FileUtilityService.InstalledAppPath, "Rules");
            Directory.CreateDirectory(folder);
            System.IO.File.Copy(Path.Combine(dir, "out", ruleAssembly + ".dll"), Path.Combine(folder, ruleAssembly + ".dll"), true);
            // The services start empty, as the program starts them (no service or cached lookup left from another test).
            ServiceManager.Services.UnloadAllServices();
            ServiceManager.Services.AddService(new Mock<IHandledExceptionService>().As<IService>().Object);
            var projects = Projects;
            projects.SetupGet(p => p.AspNetSupportedExtensions).Returns(new System.Collections.Hashtable());
            projects.SetupGet(p => p.JavascriptSupportedExtensions).Returns(new System.Collections.Hashtable());
            ServiceManager.Services.AddService(projects.As<IService>().Object);
            projects.Setup(p => p.CreateProjectFile()).Returns(() => new Mock<IProjectFile>().Object);
            AddProject(Project, "Sample");
            projects.SetupGet(p => p.CurrentOpenSolution).Returns(Mock.Of<ISolution>(s => s.GetProjectByProjectName("Sample") == Project.Object && s.GetProjectByProjectFileName(Project.Object.FileName) == Project.Object));
            projects.Setup(p => p.GetProjectByName("Sample")).Returns(Project.Object);
            parser = parse ? new Parser.Services.ParserService() : null;
            ServiceManager.Services.AddService(parse ? parser : Parser.As<IService>().Object);
            ServiceManager.Services.InitializeServices();
            rules.InitializeService();
        }

        public void Dispose()
        {
            ServiceManager.Services.UnloadAllServices();
            if (Directory.Exists(sources))
            {
                Directory.Delete(sources, true);
            }
        }

        public IRule Rule(string id)
        {
            return rules.FindRuleByRuleID(id);
        }

        // A reported rule: its id, the element's name and line, as the violation grid shows them.
        public sealed class Violation
        {
            public string Rule, Element, Description;
            public int Line;

            // The rule instance that reported it, whose corrections the grid offers.
            public IRule Found;

            public override string ToString()
            {
                return Rule + " " + Element + " " + Line;
            }
        }

        // The source parsed as a file of a project, each element wrapped as the analysis wraps it
        // (AnalyzeService's walk), and the rule checked on the elements its targets and scopes cover.
        // Scopes as the engine tests them (IElementInfo.IsInScope); a rule from Rule(id) takes the profile's
        // settings (Scopes, [ConfigurableProperty]) before it goes to the other overload.
        public System.Collections.Generic.List<Violation> Violations(string id, string name, string source, ProjectLanguage language = ProjectLanguage.CSharp)
        {
            return Violations(Rule(id), name, source, language);
        }

        public System.Collections.Generic.List<Violation> Violations(IRule rule, string name, string source, ProjectLanguage language = ProjectLanguage.CSharp)
        {
            var found = new System.Collections.Generic.List<Violation>();
            IProjectFile file;
            ICompilationUnit unit = Parse(name, source, language, out file);
            foreach (IElementInfo info in Elements(file, unit))
            {
                // Each element meets the configured rule afresh, as RuleService.Validate restores its copy after a hit.
                var fresh = (IRule)rule.Clone();
                if (info != null && fresh.GetTypeTargets().Any(t => t.IsInstanceOfType(info)) && info.IsInScope(fresh.Scopes) && fresh.Check(info))
                {
                    if (fresh.Element == null)
                    {
                        fresh.Element = info;
                    }
                    int line;
                    int.TryParse(fresh.LineNumber, out line);
                    found.Add(new Violation { Rule = fresh.ID, Element = fresh.ItemName, Line = line, Description = fresh.ViolationDescription, Found = fresh });
                }
            }
            return found;
        }

        // Another project of the solution (its own assembly attributes), which Sample references; Parse a file into it.
        public Mock<IProject> AddProject(string name)
        {
            var references = new ProjectReferenceDictionary();
            references.Add(name, Mock.Of<IProjectReference>(r => r.Name == name));
            Project.SetupGet(p => p.ReferencedProjects).Returns(references);
            return AddProject(new Mock<IProject> { DefaultValue = DefaultValue.Mock }, name);
        }

        private Mock<IProject> AddProject(Mock<IProject> project, string name)
        {
            project.SetupGet(p => p.Name).Returns(name);
            project.SetupGet(p => p.RootNamespace).Returns(string.Empty);
            project.SetupGet(p => p.FileName).Returns(Path.Combine(Path.GetTempPath(), name, name + ".csproj"));
            solution[name] = project;
            return project;
        }

        public ICompilationUnit Parse(string name, string source, ProjectLanguage language, out IProjectFile parsed, Mock<IProject> into = null)
        {
            var project = into ?? Project;
            project.SetupGet(p => p.Language).Returns(language);
            project.Setup(p => p.GetProperty(It.IsAny<string>())).Returns<string>(k => ProjectProperties.ContainsKey(k) ? ProjectProperties[k] : null);
            var file = new Mock<IProjectFile> { DefaultValue = DefaultValue.Mock };
            file.SetupAllProperties();
            // Comments and headers read their text from the file on disk.
            file.SetupProperty(f => f.FullName, Path.Combine(sources, name));
            Directory.CreateDirectory(sources);
            System.IO.File.WriteAllText(file.Object.FullName, source);
            file.SetupGet(f => f.Key).Returns(project.Object.Name + "::" + file.Object.FullName);
            file.SetupGet(f => f.Name).Returns(name);
            file.SetupGet(f => f.Lines).Returns(source.Split('\n').Length);
            file.SetupProperty(f => f.Project, project.Object);
            // The info wrappers find their elements again through the open solution's project.
            // Each project by its own name and file name; any other name finds the parsed file's project.
            Func<string, IProject> byName = n => n != null && solution.ContainsKey(n) ? solution[n].Object : project.Object;
            var open = new Mock<ISolution> { DefaultValue = DefaultValue.Mock };
            open.Setup(s => s.GetProjectByProjectName(It.IsAny<string>())).Returns(byName);
            open.Setup(s => s.GetProjectByProjectFileName(It.IsAny<string>())).Returns<string>(f => solution.Values.Select(p => p.Object).FirstOrDefault(p => p.FileName == f) ?? project.Object);
            Projects.SetupGet(p => p.CurrentOpenSolution).Returns(open.Object);
            Projects.Setup(p => p.GetProjectByName(It.IsAny<string>())).Returns(byName);
            file.Setup(f => f.GetText()).Returns(source);
            file.Setup(f => f.GetText(It.IsAny<StringBuilder>())).Callback<StringBuilder>(sb => { sb.Length = 0; sb.Append(source); });
            Languages languages = name.EndsWith(".aspx") ? Languages.CSharp | Languages.AspNet : Languages.All;
            parsed = file.Object;
            Projects.Setup(p => p.GetProjectFileByFileName(It.IsAny<string>(), file.Object.FullName)).Returns(file.Object);
            ICompilationUnit unit = parser.ParseFile(parsed, languages).CompilationUnit;
            // The project gathers its files' assembly attributes (AbstractBaseProject.AssemblyAttributes).
            project.SetupGet(p => p.AssemblyAttributes).Returns(new System.Collections.Hashtable { { parsed.FullName, unit.AssemblyAttributes } });
            return unit;
        }

        internal static System.Collections.Generic.IEnumerable<IElementInfo> Elements(IProjectFile file, ICompilationUnit unit)
        {
            yield return CodeElementInfoFactory.GetProjectInfo(file.Project);
            IProjectFileInfo fileInfo = CodeElementInfoFactory.GetProjectFileInfo(file);
            yield return fileInfo;
            for (int i = 0; unit.PPRegions != null && i < unit.PPRegions.Count; i++)
            {
                yield return CodeElementInfoFactory.GetCodeRegionInfo(unit.PPRegions[i], fileInfo);
            }
            for (int i = 0; unit.MiscComments != null && i < unit.MiscComments.Count; i++)
            {
                yield return CodeElementInfoFactory.GetCommentElementInfo(unit.MiscComments[i], i, file);
            }
            for (int i = 0; unit.XmlComments != null && i < unit.XmlComments.Count; i++)
            {
                yield return CodeElementInfoFactory.GetXmlCommentElementInfo(unit.XmlComments[i], i, file);
            }
            for (int i = 0; i < unit.TypesTable.Count; i++)
            {
                yield return CodeElementInfoFactory.GetTypeInfo(unit.TypesTable[i]);
            }
            MemberCollection members = unit.TypeMembersTable.Count > 0 ? unit.TypeMembersTable[0] : new MemberCollection();
            for (int i = 0; i < members.Count; i++)
            {
                foreach (IElementInfo info in MemberElements(members[i]))
                {
                    yield return info;
                }
            }
            for (int i = 0; file.Tags != null && i < file.Tags.Count; i++)
            {
                yield return CodeElementInfoFactory.GetHtmlTagInfo(file.Tags[i], file.Tags);
            }
        }

        // The member, its initializer or bodies, parameters, locals (AnalyzeMember, AnalyzeParameters, AnalyzeRoutine).
        private static System.Collections.Generic.IEnumerable<IElementInfo> MemberElements(IMember member)
        {
            IMemberInfo info = CodeElementInfoFactory.GetMemberInfo(member);
            yield return info;
            var parts = new System.Collections.Generic.List<object> { (member as IInitExpression)?.InitExpression };
            parts.AddRange(new object[] { (member as IMethod)?.Block, (member as IPropertyBase)?.GetBlock, (member as IPropertyBase)?.SetBlock, (member as IEvent)?.AddBlock, (member as IEvent)?.RemoveBlock });
            for (int i = 0; member.AnonymousMethods != null && i < member.AnonymousMethods.Count; i++)
            {
                parts.Add(member.AnonymousMethods[i].Block);
            }
            ParameterCollection parameters = member is IParameters ? ((IParameters)member).Parameters : new ParameterCollection();
            for (int i = 0; i < parameters.Count; i++)
            {
                yield return CodeElementInfoFactory.GetParameterInfo(parameters[i], info);
            }
            IRoutine routine = member as IRoutine;
            for (int i = 0; routine != null && i < routine.Variables.Count; i++)
            {
                if (routine.Variables[i].Region != null)
                {
                    yield return CodeElementInfoFactory.GetVariableInfo(routine.Variables[i]);
                }
            }
            for (int i = 0; routine != null && i < routine.Constants.Count; i++)
            {
                yield return CodeElementInfoFactory.GetLocalConstantInfo(routine.Constants[i]);
            }
            foreach (object part in parts)
            {
                foreach (IElementInfo inner in part is IExpression ? ExpressionElements((IExpression)part) : part is IBlockContent ? StatementElements(((IBlockContent)part).Statements) : new IElementInfo[0])
                {
                    yield return inner;
                }
            }
        }

        // AnalyzeStatement: the statement (when it has a member), its expressions, its inner statements.
        private static System.Collections.Generic.IEnumerable<IElementInfo> StatementElements(StatementCollection statements)
        {
            for (int i = 0; statements != null && i < statements.Count; i++)
            {
                IStatement statement = statements[i];
                if (statement.Member != null)
                {
                    yield return CodeElementInfoFactory.GetStatementElementInfo(statement);
                }
                for (int j = 0; statement.Expressions != null && j < statement.Expressions.Count; j++)
                {
                    foreach (IElementInfo info in ExpressionElements(statement.Expressions[j]))
                    {
                        yield return info;
                    }
                }
                foreach (IElementInfo info in StatementElements(((IBlockContent)statement).Statements))
                {
                    yield return info;
                }
            }
        }

        // AnalyzeExpression: only the expression kinds the walk lists are checked; inner expressions are walked.
        private static readonly ExpressionType[] CheckedExpressions = global::Analysis.AnalyzeService.CheckedExpressionTypes;

        private static System.Collections.Generic.IEnumerable<IElementInfo> ExpressionElements(IExpression expression)
        {
            if (expression == null)
            {
                yield break;
            }
            if (CheckedExpressions.Contains(expression.ExpressionType))
            {
                yield return CodeElementInfoFactory.GetExpressionElementInfo(expression);
            }
            for (int i = 0; expression.InnerExpressions != null && i < expression.InnerExpressions.Count; i++)
            {
                foreach (IElementInfo info in ExpressionElements(expression.InnerExpressions[i]))
                {
                    yield return info;
                }
            }
        }

        // The framework types the project references, as ReferenceService hands each loaded class (its members
        // and base types reflected, IParserService.CreateSystemClass) to the parser.
        public void Reference(params Type[] types)
        {
            foreach (Type type in types)
            {
                parser.AddSystemClassToParsings(parser.CreateSystemClass(type, parser.SystemClasses));
            }
        }

        // One row of a rule table: a fresh harness (no types left from another row) parses the file and
        // runs the configured rule on it.
        public static System.Collections.Generic.List<Violation> Run(string ruleAssembly, string id, string settings, string name, string source)
        {
            using (var harness = new RuleHarness(ruleAssembly, true))
            {
                return harness.Violations(harness.Rule(id, settings), name, source, name.EndsWith(".vb") ? ProjectLanguage.VisualBasic : ProjectLanguage.CSharp);
            }
        }

        // The rule as a profile configures it: "Name=Value" pairs set its properties ([ConfigurableProperty],
        // Scopes); "project:Name=Value" pairs set the parsed file's project settings.
        public IRule Rule(string id, string settings)
        {
            IRule rule = Rule(id);
            foreach (string pair in settings.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string name = pair.Substring(0, pair.IndexOf('=')), value = pair.Substring(pair.IndexOf('=') + 1);
                int number;
                bool flag;
                if (name.StartsWith("project:"))
                {
                    ProjectProperties[name.Substring(8)] = int.TryParse(value, out number) ? number : bool.TryParse(value, out flag) ? (object)flag : value;
                    continue;
                }
                var property = rule.GetType().GetProperty(name);
                property.SetValue(rule, property.PropertyType.IsEnum ? Enum.Parse(property.PropertyType, value) : Convert.ChangeType(value, property.PropertyType), null);
            }
            return rule;
        }

        // The parser (ParserService.ParseFile) is not in the build yet: the elements are made as it
        // makes them, a member of a type of a C# file of the project, with its modifiers and line.
        public static IProjectFile File(string name)
        {
            var project = new Mock<IProject> { DefaultValue = DefaultValue.Mock };
            project.SetupGet(p => p.Name).Returns("Sample");
            project.SetupGet(p => p.Language).Returns(ProjectLanguage.CSharp);
            var file = new Mock<IProjectFile> { DefaultValue = DefaultValue.Mock };
            file.SetupGet(f => f.FullName).Returns(Path.Combine(Path.GetTempPath(), name));
            file.SetupGet(f => f.Name).Returns(name);
            file.SetupGet(f => f.Project).Returns(project.Object);
            return file.Object;
        }

        public static Mock<T> Element<T>(string ns, string name, MemberModifiers modifiers) where T : class, IClassContent, IDecoration
        {
            var element = new Mock<T> { DefaultValue = DefaultValue.Mock };
            element.SetupGet(m => m.Name).Returns(name);
            element.SetupGet(m => m.FullyQualifiedName).Returns(ns + "." + name);
            element.SetupGet(m => m.Modifiers).Returns(modifiers);
            return element;
        }

        public static Mock<T> Type<T>(string ns, string name) where T : class, IClassBase
        {
            var type = Element<T>(ns, name, MemberModifiers.Public);
            type.SetupGet(t => t.Namespace).Returns(Mock.Of<INamespace>(n => n.FullyQualifiedName == ns && n.Projects == new ProjectDictionary()));
            var declarations = new TypeDeclarationListDictionary();
            declarations.Add(Mock.Of<ITypeDeclaration>(d => d.ProjectFile == File(name + ".cs")));
            type.SetupGet(t => t.TypeDeclarations).Returns(declarations);
            return type;
        }

        // A return type as written (not resolved to a type); the parser's return types clone
        // themselves for the info wrappers.
        public static IReturnType ReturnType(string fullName)
        {
            var type = new Mock<IReturnType>();
            type.SetupGet(t => t.FullyQualifiedName).Returns(fullName);
            type.SetupGet(t => t.Name).Returns(fullName.Substring(fullName.LastIndexOf('.') + 1));
            type.As<ICloneable>().Setup(c => c.Clone()).Returns(() => type.Object);
            return type.Object;
        }

        // The parser service finds the member again in its declaring type.
        public void Declare(Mock<IClass> type, IMember member)
        {
            var members = new MemberCollection();
            members.Add(member);
            type.Setup(t => t.SearchMembers(member.Name)).Returns(members);
            Parser.Setup(p => p.GetClass(It.IsAny<string>(), type.Object.FullyQualifiedName, It.IsAny<bool>())).Returns(type.Object);
        }

        public static Mock<T> Member<T>(IType parent, string name, MemberModifiers modifiers, int line) where T : class, IMember
        {
            var member = Element<T>(parent.FullyQualifiedName, name, modifiers);
            member.SetupGet(m => m.ProjectFile).Returns(File(parent.Name + ".cs"));
            member.SetupGet(m => m.Parent).Returns(parent);
            IRegion region = Mock.Of<IRegion>(r => r.StartLine == line && r.EndLine == line);
            member.SetupGet(m => m.Region).Returns(region);
            member.SetupGet(m => m.DeclarationRegion).Returns(region);
            member.SetupGet(m => m.ImplementInterfaceMembers).Returns(new MemberCollection());
            member.SetupGet(m => m.DeclarationIdentifier).Returns(Mock.Of<IIdentifier>(i => i.Name == name && i.Region == region));
            return member;
        }
    }
}
