/*
 * Turns the StyleCop violations reported for one project file into a RulesCollection by finding
 * the code-model element each violation sits on and asking the dispatcher for a converter that
 * makes a rule from that element. Convert parses the file, and GetAllScopes flattens its
 * namespaces, type declarations, members, locals, parameters, nested statements and comments into
 * lists, most of them sorted by declaration range. MatchElement then binary-searches those lists
 * according to the kind of StyleCop element the violation names, falling back to the project file
 * itself. AppendViolationRule dispatches on the matched element's interface to pick the converter.
 * The two comment-index dictionaries and fakeScope are instance state shared by these steps within
 * one Convert call, so overlapping calls on one instance would mix their entries.
 */
#region Using Directives

using System;
using System.Collections.Generic;

using TalreLio.CodeItRight.Sdk.Core.Collections;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Plugins.StyleCop.Adapters;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;

#endregion

namespace App.Support
{
    /// <summary>
    /// Maps StyleCop violations of a source file to rules bound to the code elements they were reported on.
    /// </summary>
    internal sealed class ViolationRuleMapper : IConverter<List<ViolationEventArgsAdapter>, RulesCollection>
    {
        #region Static Fields

        private static readonly string[] spacingRulesIds;
        private static readonly string[] layoutRulesIds;
        private static readonly string[] orderingRulesIds;
        private static readonly string[] documentationRulesIds;
        /// <summary>
        /// Rule ids whose violations Convert drops before any matching is done; IsUnusedRule looks
        /// only at the keys, so the dictionary works as a set.
        /// </summary>
        private static readonly Dictionary<string, string> unusedRulesId;

        #endregion Static Fields

        #region Fields

        /// <summary>
        /// The file whose compilation unit is scanned. Type declarations from other files are
        /// filtered out by comparing against it, and it is the element returned when a violation
        /// cannot be tied to anything finer.
        /// </summary>
        private readonly IProjectFile projectFile;

        /// <summary>
        /// Resolves, for each violation, a converter from the matched element's type to an IRule;
        /// every rule added to the results comes from one of these converters.
        /// </summary>
        private readonly DispatcherBase ruleRunner;

        private readonly Type[] codeElements;

        private readonly bool isUnitTestsMode;

        /// <summary>
        /// Maps each miscellaneous comment to its position in the compilation unit's MiscComments
        /// list. GetAllScopes fills it and AppendViolationRule reads it to set CommentRule.Index;
        /// Dictionary.Add throws if the same comment key is added twice, which is why Convert
        /// clears it around each run.
        /// </summary>
        private readonly Dictionary<IComment, int> miscCommentsIndices = new Dictionary<IComment, int>();
        /// <summary>
        /// Same as the map above but for XmlComments positions; a hit here also marks the comment
        /// rule as XML.
        /// </summary>
        private readonly Dictionary<IComment, int> xmlCommentsIndices = new Dictionary<IComment, int>();

        /// <summary>
        /// Minimal IScope that carries only a region, so a violation's ElementRegion can be
        /// searched for with the same comparers that order real scopes.
        /// </summary>
        private sealed class RegionHolder : IScope
        {
            private IRegion region;

            public IRegion Region
            {
                get { return region; }
                set { region = value; }
            }
        }

        /// <summary>
        /// One reused holder; MatchElement overwrites its Region right before each search that uses
        /// it, so a value left from an earlier violation is never read.
        /// </summary>
        private readonly RegionHolder fakeScope = new RegionHolder();

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Keeps the project file and dispatcher; nothing is parsed here, the compilation unit is
        /// fetched afresh on every Convert call.
        /// </summary>
        public ViolationRuleMapper(IProjectFile projectFile, DispatcherBase ruleRunner)
        {
            this.projectFile = projectFile;

            this.codeElements = new Type[]
                            {
                                typeof(IConstant),
                                typeof(IEvent),
                                typeof(IField),
                                typeof(IMethod),
                                typeof(IPropertyBase),
                                typeof(IParameter),
                                typeof(IVariable),
                                typeof(ILocalConstant),
                                typeof(IStatement),
                                typeof(IComment)
                            };
            this.ruleRunner = ruleRunner;
            this.isUnitTestsMode = ApplicationContext.Instance.IsUnitTesting;
        }

        /// <summary>
        /// Runs once per process before the first use of the class, filling the rule-id tables
        /// shared by all instances.
        /// </summary>
        static ViolationRuleMapper()
        {
            spacingRulesIds = new string[] { "SA1000", "SA1001", "SA1002", "SA1003", "SA1004", "SA1005", "SA1006", "SA1007", "SA1008", "SA1009", "SA1010", "SA1011", "SA1012", "SA1013", "SA1014", "SA1015", "SA1016", "SA1017", "SA1018", "SA1019", "SA1020", "SA1021", "SA1022", "SA1023", "SA1024", "SA1025", "SA1026", "SA1027" };
            layoutRulesIds = new string[] { "SA1500", "SA1501", "SA1502", "SA1503", "SA1504", "SA1505", "SA1506", "SA1507", "SA1508", "SA1509", "SA1510", "SA1511", "SA1512", "SA1513", "SA1514", "SA1515", "SA1516", "SA1517", "SA1518" };
            orderingRulesIds = new string[] { "SA1208", "SA1209", "SA1210", "SA1211" };
            documentationRulesIds = new string[] { "SA1604", "SA1605", "SA1606", "SA1607", "SA1608", "SA1609", "SA1610", "SA1611", "SA1612", "SA1613", "SA1614", "SA1615", "SA1616", "SA1617", "SA1618", "SA1619", "SA1620", "SA1621", "SA1622", "SA1623", "SA1624", "SA1625", "SA1626", "SA1627", "SA1628", "SA1629", "SA1631", "SA1634", "SA1635", "SA1636", "SA1637", "SA1638", "SA1639", "SA1640", "SA1641", "SA1642", "SA1643", "SA1644", "SA1648" };
            unusedRulesId = new Dictionary<string, string>() { { "SA1600", string.Empty }, { "SA1601", string.Empty }, { "SA1602", string.Empty }, { "SA1603", string.Empty }, { "SA1633", string.Empty }, { "SA1650", string.Empty }, { "SA1401", string.Empty }, { "SA1402", string.Empty }, { "SA1300", string.Empty }, { "SA1301", string.Empty }, { "SA1302", string.Empty }, { "SA1303", string.Empty }, { "SA1304", string.Empty }, { "SA1306", string.Empty }, { "SA1307", string.Empty }, { "SA1308", string.Empty }, { "SA1309", string.Empty }, { "SA1310", string.Empty }, { "SA1311", string.Empty }, { "SA1100", string.Empty }, { "SA1101", string.Empty }, { "SA1107", string.Empty }, { "SA1126", string.Empty } };
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Passes -1 for both bounds, which leaves limitScope false in the other overload, so every
        /// violation with a region and a used rule id is mapped.
        /// </summary>
        public RulesCollection Convert(List<ViolationEventArgsAdapter> violations)
        {
            return Convert(violations, -1, -1);
        }

        public RulesCollection Convert(List<ViolationEventArgsAdapter> violations, int startLine, int endLine)
        {
            // Capacity is only a hint sized to the input; the collection may end up smaller
            // because unused rules, region-less violations and unmatched elements add nothing.
            RulesCollection results = new RulesCollection(violations == null ? 0 : violations.Count);

            // The compilation unit may come back null; GetAllScopes then returns empty lists,
            // every binary search misses, and matched violations fall back to the project file.
            IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
            ICompilationUnit compilationUnit = parserService.GetCompilationUnitFromProjectFile(projectFile);

            // Filtering applies only when both bounds are non-negative and ordered.
            bool limitScope = (startLine >= 0 && endLine >= 0 && (startLine <= endLine));

            if (violations != null)
            {
                // Cleared before scanning because GetAllScopes adds with Dictionary.Add, which
                // would throw on comments still held from a run that stopped part way.
                miscCommentsIndices.Clear();
                xmlCommentsIndices.Clear();

                int count = violations.Count;
                if (count > 0)
                {
                    List<IScope> namespacesScopes;
                    List<IScope> typesScopes;
                    List<IScope> membersScopes;
                    List<IScope> allCommentsScopes;
                    // The scope lists are built once per call and reused for every violation, so
                    // the cost of walking the compilation unit does not grow with the number of
                    // violations.
                    List<IScope> allScopes = GetAllScopes(compilationUnit, out namespacesScopes, out typesScopes, out membersScopes, out allCommentsScopes);

                    // Two comparers are used: the region comparer matches on declaration regions,
                    // the body comparer on enclosing bodies; both are created once and passed to
                    // every search.
                    ScopeRegions.DeclarationRegionComparer regionComparer = new ScopeRegions.DeclarationRegionComparer();
                    ScopeRegions.ScopeBodyComparer bodyComparer = new ScopeRegions.ScopeBodyComparer();

                    for (int i = 0; i < count; ++i)
                    {
                        ViolationEventArgsAdapter violation = violations[i];

                        // Unused rule ids are rejected first, before their region is even looked
                        // at.
                        if (IsUnusedRule(violation.RuleId))
                        {
                            continue;
                        }
                        // A violation without a region cannot be placed or bounded, so it is
                        // skipped; the range checks below rely on Region being non-null.
                        if (violation.Region == null)
                        {
                            continue;
                        }

                        // Start and end lines are checked separately so a violation that starts
                        // inside the range but runs past endLine is still dropped.
                        if (limitScope)
                        {
                            int vls = violation.Region.StartLine;
                            if (vls < startLine)
                            {
                                continue;
                            }

                            int vle = violation.Region.EndLine;
                            if (vle > endLine)
                            {
                                continue;
                            }
                        }

                        // The result may be a scope from one of the lists, the project file as a
                        // fallback, or null when the element kind is not recognised.
                        object obj = MatchElement(violation, allCommentsScopes, allScopes, membersScopes, typesScopes, namespacesScopes, regionComparer, bodyComparer);

                        // The violation is stamped with this mapper's file before it is passed to
                        // ResolveRule inside AppendViolationRule.
                        violation.ProjectFile = this.projectFile;

                        // A null element matches none of the type tests in AppendViolationRule, so
                        // such a violation adds nothing to the results.
                        AppendViolationRule(violation, obj, this.projectFile, results);
                    }
                }

                // Cleared again so the maps do not keep this compilation unit's comments alive
                // after the call returns.
                miscCommentsIndices.Clear();
                xmlCommentsIndices.Clear();
            }

            return results;
        }

        /// <summary>
        /// Walks the compilation unit once and returns every searchable scope in one list, while
        /// filling the narrower namespace, type, member and comment lists through out parameters.
        /// Comments are also recorded in the two index maps as a side effect.
        /// </summary>
        private List<IScope> GetAllScopes(ICompilationUnit compilationUnit,
            out List<IScope> namespacesScopes, out List<IScope> typesScopes, out List<IScope> membersScopes, out List<IScope> allCommentsScopes)
        {
            // Capacities are only starting sizes; the lists grow as needed.
            namespacesScopes = new List<IScope>(2);
            typesScopes = new List<IScope>(10);
            membersScopes = new List<IScope>(1000);
            allCommentsScopes = new List<IScope>(500);

            // Collects namespaces, type declarations, members with their locals, parameters and
            // statements, and all comments, so a violation on any of them can be found by region.
            List<IScope> result = new List<IScope>(10000);

            if (compilationUnit != null)
            {
                if (compilationUnit.NamespaceDeclarations != null)
                {
                    int namespaceDecls = compilationUnit.NamespaceDeclarations.Count;
                    for (int i = 0; i < namespaceDecls; ++i)
                    {
                        var namespaceDecl = compilationUnit.NamespaceDeclarations[i];
                        // Only namespaces with a region go to namespacesScopes, because body
                        // searches compare regions; result instead takes those that have at least
                        // one declaration identifier.
                        if (namespaceDecl.Region != null)
                        {
                            namespacesScopes.Add(namespaceDecl);
                        }
                        if (namespaceDecl != null && namespaceDecl.DeclarationIdentifiers != null && namespaceDecl.DeclarationIdentifiers.Count > 0)
                        {
                            result.Add(compilationUnit.NamespaceDeclarations[i]);
                        }
                    }
                }

                if (compilationUnit.TypesTable != null)
                {
                    int typeDecls = compilationUnit.TypesTable.Count;
                    for (int i = 0; i < typeDecls; ++i)
                    {
                        IClassBase type = compilationUnit.TypesTable[i];
                        // Type parameters appear in the types table but have no declarations to
                        // locate, so they are skipped.
                        if (type is ITypeParameter)
                        {
                            continue;
                        }

                        var typeDeclarations = type.TypeDeclarations;
                        if (typeDeclarations != null)
                        {
                            int count = typeDeclarations.Count;
                            for (int j = 0; j < count; ++j)
                            {
                                var typeDecl = typeDeclarations[j];
                                // A type can be declared in several files; only the declarations
                                // from this file are kept, so matches always point into the
                                // scanned file.
                                if (typeDecl.ProjectFile == this.projectFile)
                                {
                                    typesScopes.Add(typeDecl);
                                    result.Add(typeDecl);
                                }
                            }
                        }
                    }
                }

                if (compilationUnit.TypeMembersTable != null)
                {
                    int typeMemberListDecls = compilationUnit.TypeMembersTable.Count;
                    for (int classIndex = 0; classIndex < typeMemberListDecls; ++classIndex)
                    {
                        MemberCollection typeMembersList = compilationUnit.TypeMembersTable[classIndex];
                        if (typeMembersList != null)
                        {
                            int typeMembersListCount = typeMembersList.Count;
                            for (int memberIndex = 0; memberIndex < typeMembersListCount; ++memberIndex)
                            {
                                IMember typeMember = typeMembersList[memberIndex];

                                // Every member goes to membersScopes, whether or not it contains
                                // locals, parameters or statements.
                                membersScopes.Add(typeMember);

                                IRoutine typeMemberRoutine = typeMember as IRoutine;
                                if (typeMemberRoutine != null)
                                {
                                    LocalConstantCollection constants = typeMemberRoutine.Constants;
                                    if (constants != null)
                                    {
                                        int constantsCount = constants.Count;
                                        for (int cl = 0; cl < constantsCount; ++cl)
                                        {
                                            ILocalConstant c = constants[cl];
                                            // A local is added only if it has both an identifier
                                            // and a region, since a scope without a region cannot
                                            // be placed in the sorted order. Its initialiser is
                                            // added as its own entry so a violation on the
                                            // initialiser can match the expression itself.
                                            if (c.DeclarationIdentifier != null &&
                                                c.Region != null)
                                            {
                                                if (c.InitExpression != null)
                                                {
                                                    result.Add(c.InitExpression);
                                                }
                                                result.Add(c);
                                            }
                                        }
                                    }

                                    VariableCollection variables = typeMemberRoutine.Variables;
                                    if (variables != null)
                                    {
                                        int variablesCount = variables.Count;
                                        for (int vl = 0; vl < variablesCount; ++vl)
                                        {
                                            IVariable c = variables[vl];
                                            // Same rule as for local constants: identifier and
                                            // region are both required, and a present initialiser
                                            // becomes a separate entry.
                                            if (c.DeclarationIdentifier != null &&
                                                c.Region != null)
                                            {
                                                if (c.InitExpression != null)
                                                {
                                                    result.Add(c.InitExpression);
                                                }
                                                result.Add(c);
                                            }
                                        }
                                    }
                                }

                                // Any member exposing a parameter list contributes each parameter,
                                // so a violation on one parameter can resolve to it rather than to
                                // the whole member.
                                IParameters parametersHolder = typeMember as IParameters;
                                if (parametersHolder != null)
                                {
                                    if (parametersHolder.Parameters != null)
                                    {
                                        int paramCount = parametersHolder.Parameters.Count;
                                        for (int pl = 0; pl < paramCount; ++pl)
                                        {
                                            IParameter parameter = parametersHolder.Parameters[pl];
                                            result.Add(parameter);
                                        }
                                    }
                                }

                                // GetStatements flattens nested blocks, so every statement at any
                                // depth becomes its own searchable entry.
                                StatementCollection statements = GetStatements(typeMember);
                                if (statements != null)
                                {
                                    int statementsCount = statements.Count;
                                    for (int sl = 0; sl < statementsCount; ++sl)
                                    {
                                        IStatement statement = statements[sl];
                                        result.Add(statement);
                                    }
                                }

                                // The member is added after its own contents; insertion order does
                                // not matter because result is sorted before it is returned.
                                result.Add(typeMember);
                            }
                        }
                    }
                }

                // Comments go both into result and into allCommentsScopes, and their list position
                // is recorded so a comment rule can be rebuilt from its index later.
                if (compilationUnit.MiscComments != null)
                {
                    int miscCommentsCount = compilationUnit.MiscComments.Count;
                    for (int cl = 0; cl < miscCommentsCount; ++cl)
                    {
                        IComment comment = compilationUnit.MiscComments[cl];
                        result.Add(comment);
                        allCommentsScopes.Add(comment);
                        miscCommentsIndices.Add(comment, cl);
                    }
                }

                // XML comments get their own index map, since their positions count within
                // XmlComments, not within MiscComments.
                if (compilationUnit.XmlComments != null)
                {
                    int xmlCommentsCount = compilationUnit.XmlComments.Count;
                    for (int cl = 0; cl < xmlCommentsCount; ++cl)
                    {
                        IComment comment = compilationUnit.XmlComments[cl];
                        result.Add(comment);
                        allCommentsScopes.Add(comment);
                        xmlCommentsIndices.Add(comment, cl);
                    }
                }
            }

            // result, typesScopes, membersScopes and allCommentsScopes are sorted by declaration
            // range because MatchElement binary-searches them; namespacesScopes is left in the
            // compilation unit's order.
            result.Sort(new ScopeRegions.DeclarationRangeComparer());

            typesScopes.Sort(new ScopeRegions.DeclarationRangeComparer());

            membersScopes.Sort(new ScopeRegions.DeclarationRangeComparer());

            allCommentsScopes.Sort(new ScopeRegions.DeclarationRangeComparer());

            return result;
        }

        /// <summary>
        /// Returns a new collection every time, never null. Method bodies return early; properties
        /// add getter then setter statements; events add adder then remover statements. Fields,
        /// constants and methods without a block yield an empty collection.
        /// </summary>
        private StatementCollection GetStatements(IMember member)
        {
            StatementCollection result = new StatementCollection(1000);

            IMethod method = member as IMethod;
            if (method != null && method.Block != null)
            {
                FillStatements(result, method.Block.Statements);
                return result;
            }

            IPropertyBase prop = member as IPropertyBase;
            if (prop != null)
            {
                if (prop.GetBlock != null)
                {
                    FillStatements(result, prop.GetBlock.Statements);
                }
                if (prop.SetBlock != null)
                {
                    FillStatements(result, prop.SetBlock.Statements);
                }
            }
            else
            {
                IEvent evt = member as IEvent;
                if (evt != null)
                {
                    if (evt.AddBlock != null)
                    {
                        FillStatements(result, evt.AddBlock.Statements);
                    }
                    if (evt.RemoveBlock != null)
                    {
                        FillStatements(result, evt.RemoveBlock.Statements);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Depth-first, parent before children: for a body "if (x) { a; b; } c;" the order is if,
        /// a, b, c. Recursion depth equals the statement nesting depth.
        /// </summary>
        private void FillStatements(StatementCollection result, StatementCollection statements)
        {
            if (statements != null)
            {
                int count = statements.Count;
                for (int i = 0; i < count; ++i)
                {
                    IStatement statement = statements[i];
                    result.Add(statement);
                    if (statement.Statements != null)
                    {
                        FillStatements(result, statement.Statements);
                    }
                }
            }
        }

        /// <summary>
        /// The order of tests decides which converter applies to an element that implements several
        /// interfaces: namespace, type, type declaration, member, then parameter, variable, local
        /// constant, comment, statement, expression, region and project file. An element matching
        /// none of them, including null, adds no rule.
        /// </summary>
        private void AppendViolationRule(ViolationEventArgsAdapter violation, object element, IProjectFile projectFile, RulesCollection results)
        {
            INamespaceDeclaration namespaceDecl = element as INamespaceDeclaration;
            // A namespace declaration with no project file is not handled here and goes through
            // the remaining type tests.
            if (namespaceDecl != null && namespaceDecl.ProjectFile != null)
            {
                // Namespace violations are turned into rules on the namespace's project file, not
                // on the namespace declaration.
                IConverter<IProjectFile, IRule> namespaceNameScope = ruleRunner.ResolveRule<IProjectFile, IRule>(violation);
                results.Add(namespaceNameScope.Convert(namespaceDecl.ProjectFile));
            }
            else if (element is IType)
            {
                AppendViolationRuleTypeElements(violation, element, projectFile, results);
            }
            else if (element is ITypeDeclaration)
            {
                // A type declaration is replaced by its Parent, so the rule is bound to the type
                // rather than to one of its declarations.
                AppendViolationRuleTypeElements(violation, ((ITypeDeclaration)element).Parent, projectFile, results);
            }
            else if (element is IMember)
            {
                AppendViolationRuleMemberElements(violation, element, projectFile, results);
            }
            else
            {
                IParameter parameter = element as IParameter;

                if (parameter != null)
                {
                    IConverter<IParameter, IRule> parameterScope = ruleRunner.ResolveRule<IParameter, IRule>(violation);
                    results.Add(parameterScope.Convert(parameter));
                }
                else
                {
                    IVariable variable = element as IVariable;

                    if (variable != null)
                    {
                        IConverter<IVariable, IRule> variableScope = ruleRunner.ResolveRule<IVariable, IRule>(violation);
                        results.Add(variableScope.Convert(variable));
                    }
                    else
                    {
                        ILocalConstant localConstant = element as ILocalConstant;

                        if (localConstant != null)
                        {
                            IConverter<ILocalConstant, IRule> localConstantScope = ruleRunner.ResolveRule<ILocalConstant, IRule>(violation);
                            results.Add(localConstantScope.Convert(localConstant));
                        }
                        else
                        {
                            IComment comment = element as IComment;

                            if (comment != null)
                            {
                                // The resolved converter is cast to CommentRule, so a resolver
                                // that returns any other converter for comments makes this throw
                                // InvalidCastException. Index and IsXml are set on the wrapper
                                // before Convert so the rule records which list the comment came
                                // from and where in it.
                                CommentRule ruleWrapper = (CommentRule)ruleRunner.ResolveRule<IComment, IRule>(violation);

                                // A comment found in neither index map adds no rule.
                                if (miscCommentsIndices.ContainsKey(comment))
                                {
                                    ruleWrapper.Index = miscCommentsIndices[comment];
                                    results.Add(ruleWrapper.Convert(comment));
                                }
                                else if (xmlCommentsIndices.ContainsKey(comment))
                                {
                                    ruleWrapper.IsXml = true;
                                    ruleWrapper.Index = xmlCommentsIndices[comment];
                                    results.Add(ruleWrapper.Convert(comment));
                                }
                            }
                            else
                            {
                                IStatement statement = element as IStatement;

                                if (statement != null)
                                {
                                    IConverter<IStatement, IRule> statementScope = ruleRunner.ResolveRule<IStatement, IRule>(violation);
                                    results.Add(statementScope.Convert(statement));
                                }
                                else
                                {
                                    IExpression expression = element as IExpression;

                                    if (expression != null)
                                    {
                                        IConverter<IExpression, IRule> expressionScope = ruleRunner.ResolveRule<IExpression, IRule>(violation);
                                        results.Add(expressionScope.Convert(expression));
                                    }
                                    else
                                    {
                                        IRegion region = element as IRegion;

                                        if (region != null)
                                        {
                                            IConverter<IRegion, IRule> regionScope = ruleRunner.ResolveRule<IRegion, IRule>(violation);
                                            results.Add(regionScope.Convert(region));
                                        }
                                        else
                                        {
                                            IProjectFile pFile = element as IProjectFile;
                                            if (pFile != null)
                                            {
                                                IConverter<IProjectFile, IRule> pFileScope = ruleRunner.ResolveRule<IProjectFile, IRule>(violation);
                                                results.Add(pFileScope.Convert(pFile));
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles interfaces, delegates and enums, in that order; any other type element adds
        /// nothing.
        /// </summary>
        private void AppendViolationRuleTypeElements(ViolationEventArgsAdapter violation, object element, IProjectFile projectFile, RulesCollection results)
        {
            IClassInterface interfaceType = element as IClassInterface;

            if (interfaceType != null)
            {
                IConverter<IClassInterface, IRule> interfaceScope = ruleRunner.ResolveRule<IClassInterface, IRule>(violation);
                results.Add(interfaceScope.Convert(interfaceType));
            }
            else
            {
                IDelegate delegateType = element as IDelegate;

                if (delegateType != null)
                {
                    IConverter<IDelegate, IRule> delegateScope = ruleRunner.ResolveRule<IDelegate, IRule>(violation);
                    results.Add(delegateScope.Convert(delegateType));
                }
                else
                {
                    IEnum enumType = element as IEnum;

                    if (enumType != null)
                    {
                        IConverter<IEnum, IRule> enumScope = ruleRunner.ResolveRule<IEnum, IRule>(violation);
                        results.Add(enumScope.Convert(enumType));
                    }
                }
            }
        }

        /// <summary>
        /// Tries method, property, field, constant and event in that order and stops at the first
        /// match; a member of any other kind adds no rule.
        /// </summary>
        private void AppendViolationRuleMemberElements(ViolationEventArgsAdapter violation, object element, IProjectFile projectFile, RulesCollection results)
        {
            IMethod metod = element as IMethod;

            if (metod != null)
            {
                IConverter<IMethod, IRule> methodScope = ruleRunner.ResolveRule<IMethod, IRule>(violation);
                results.Add(methodScope.Convert(metod));
            }
            else
            {
                IPropertyBase property = element as IPropertyBase;

                if (property != null)
                {
                    IConverter<IPropertyBase, IRule> propertyScope = ruleRunner.ResolveRule<IPropertyBase, IRule>(violation);
                    results.Add(propertyScope.Convert(property));
                }
                else
                {
                    IField field = element as IField;

                    if (field != null)
                    {
                        IConverter<IField, IRule> fieldScope = ruleRunner.ResolveRule<IField, IRule>(violation);
                        results.Add(fieldScope.Convert(field));
                    }
                    else
                    {
                        IConstant constant = element as IConstant;
                        if (constant != null)
                        {
                            IConverter<IConstant, IRule> constantScope = ruleRunner.ResolveRule<IConstant, IRule>(violation);
                            results.Add(constantScope.Convert(constant));
                        }
                        else
                        {
                            IEvent evt = element as IEvent;
                            if (evt != null)
                            {
                                IConverter<IEvent, IRule> eventScope = ruleRunner.ResolveRule<IEvent, IRule>(violation);
                                results.Add(eventScope.Convert(evt));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finds the code element a violation belongs to, choosing the lists to search from the
        /// StyleCop element type. A BinarySearch result of zero or more is a hit; a negative one
        /// means no element compared equal. Searches first use the violation itself as the key and
        /// then its ElementRegion through fakeScope. When every search misses, the project file is
        /// returned, and most branches also log that they could not match.
        /// </summary>
        private object MatchElement(ViolationEventArgsAdapter violation,
            List<IScope> allCommentsScopes, List<IScope> allScopes, List<IScope> membersScopes, List<IScope> typesScopes, List<IScope> namespacesScopes,
            ScopeRegions.DeclarationRegionComparer regionComparer, ScopeRegions.ScopeBodyComparer bodyComparer)
        {
            if (violation != null)
            {
                Type violationElementType = violation.ElementType;
                // Namespace violations are matched on body regions only, against the unsorted
                // namespacesScopes list.
                if (StyleCopViolationProvider.StyleCopTypeLoader.GetInstance().IsNamespaceDeclaration(violationElementType))
                {
                    int index = namespacesScopes.BinarySearch(violation, bodyComparer);
                    if (index >= 0)
                    {
                        return namespacesScopes[index];
                    }

                    fakeScope.Region = violation.ElementRegion;
                    index = namespacesScopes.BinarySearch(fakeScope, bodyComparer);
                    if (index >= 0)
                    {
                        return namespacesScopes[index];
                    }

                    // Logged, but the violation is still mapped, to a project-file rule.
                    UnhandledExceptionManager.LogHandler(String.Format("Cannot match namespace in \"{0}\"", projectFile.FullName));

                    return projectFile;
                }
                else if (StyleCopViolationProvider.StyleCopTypeLoader.GetInstance().IsTypeDeclaration(violationElementType))
                {
                    int index = allCommentsScopes.BinarySearch(violation, regionComparer);
                    if (index >= 0)
                    {
                        return allCommentsScopes[index];
                    }

                    index = allScopes.BinarySearch(violation, regionComparer);
                    if (index >= 0)
                    {
                        return allScopes[index];
                    }

                    index = typesScopes.BinarySearch(violation, bodyComparer);
                    if (index >= 0)
                    {
                        return typesScopes[index];
                    }

                    fakeScope.Region = violation.ElementRegion;
                    index = typesScopes.BinarySearch(fakeScope, bodyComparer);
                    if (index >= 0)
                    {
                        return typesScopes[index];
                    }

                    UnhandledExceptionManager.LogHandler(String.Format("Cannot match type in \"{0}\"", projectFile.FullName));

                    return projectFile;
                }
                else if (StyleCopViolationProvider.StyleCopTypeLoader.GetInstance().IsMemberDeclaration(violationElementType))
                {
                    int index = allCommentsScopes.BinarySearch(violation, regionComparer);
                    if (index >= 0)
                    {
                        return allCommentsScopes[index];
                    }

                    index = membersScopes.BinarySearch(violation, bodyComparer);
                    if (index >= 0)
                    {
                        return membersScopes[index];
                    }

                    fakeScope.Region = violation.ElementRegion;
                    index = membersScopes.BinarySearch(fakeScope, bodyComparer);
                    if (index >= 0)
                    {
                        return membersScopes[index];
                    }

                    UnhandledExceptionManager.LogHandler(String.Format("Cannot match member in \"{0}\"", projectFile.FullName));

                    return projectFile;
                }
                else if (StyleCopViolationProvider.StyleCopTypeLoader.GetInstance().IsUsingDirective(violationElementType))
                {
                    return projectFile;
                }
                else if (StyleCopViolationProvider.StyleCopTypeLoader.GetInstance().IsExternAliasDirective(violationElementType))
                {
                    int index = membersScopes.BinarySearch(violation, bodyComparer);
                    if (index >= 0)
                    {
                        return membersScopes[index];
                    }

                    fakeScope.Region = violation.ElementRegion;
                    index = membersScopes.BinarySearch(fakeScope, bodyComparer);
                    if (index >= 0)
                    {
                        return membersScopes[index];
                    }

                    return projectFile;
                }
                else if (StyleCopViolationProvider.StyleCopTypeLoader.GetInstance().IsAssemblyAttribute(violationElementType))
                {
                    return projectFile;
                }
                else if (StyleCopViolationProvider.StyleCopTypeLoader.GetInstance().IsEmptyElement(violationElementType))
                {
                    return projectFile;
                }
                else if (StyleCopViolationProvider.StyleCopTypeLoader.GetInstance().IsDocumentRoot(violationElementType))
                {
                    return projectFile;
                }

                // Only an unrecognised element kind reaches this point; it is logged and the
                // method returns null, so Convert adds no rule for it.
                UnhandledExceptionManager.LogHandler(String.Format("Cannot match code element in \"{0}\"", projectFile.FullName));
            }

            // Also the result for a null violation.
            return null;
        }

        /// <summary>
        /// Dictionary.ContainsKey throws ArgumentNullException for a null key, so a violation with
        /// a null rule id fails here instead of being skipped.
        /// </summary>
        private bool IsUnusedRule(string rule)
        {
            return unusedRulesId.ContainsKey(rule);
        }

        #endregion Methods
    }
}
