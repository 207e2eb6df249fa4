/*
 * Resolves analysis rules for single code-model elements and walks collections and statement trees
 * so that each element gets its turn. Every element analyzer follows one path: pass a label naming
 * the element to LogUnhandledException, build an info object through a per-kind member such as
 * structCache, hand it to ResolveRules with the project file and the FxCopMappingAttribute arrays,
 * then give any non-empty rule array to AddViolations. The collection walkers drop parameters and
 * routine variables whose name starts with '*', or that exclusion attributes or regions rule out,
 * before calling those analyzers. The statement walker recurses depth-first through expressions
 * and nested statements. ValidateFile instead gets whole-file violations from pluginService.
 */
using System;

using TalreLio.Core.Services;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
namespace Analysis
{
    internal sealed partial class AnalyzeService : AbstractService, IAnalyzeService
    {
        /// <summary>
        /// Resolves rules for one struct. d and e fill the fourth and fifth ResolveRules slots and
        /// the third and sixth stay null, the same layout the interface, delegate and enum
        /// analyzers below use.
        /// </summary>
        private void AnalyzeStruct(IStruct a, IProjectFile c, FxCopMappingAttribute[] d, FxCopMappingAttribute[] e)
        {
            // The label concatenates FullyQualifiedName with no "_null" fallback, unlike the
            // operator and method analyzers, so a null name just appears as nothing in the text.
            this.LogUnhandledException("AnalyzeService -> AnalyzeStruct -> Struct: " + a.FullyQualifiedName);

            ITypeInfo typeInfo = this.structCache(a);

            IRule[] rules = this.ResolveRules(typeInfo, c, null, d, e, null);

            // A null or zero-length rule array means nothing matched, so AddViolations is reached
            // only with at least one rule.
            if ((rules != null) && (rules.Length > 0))
            {
                this.AddViolations(rules);
            }

            typeInfo = null;
        }

        /// <summary>
        /// Same pipeline as AnalyzeStruct, with interfaceCache building the type info.
        /// </summary>
        private void AnalyzeInterface(IInterface a, IProjectFile c, FxCopMappingAttribute[] d, FxCopMappingAttribute[] e)
        {
            this.LogUnhandledException("AnalyzeService -> AnalyzeInterface -> Interface: " + a.FullyQualifiedName);

            ITypeInfo typeInfo = this.interfaceCache(a);

            IRule[] rules = this.ResolveRules(typeInfo, c, null, d, e, null);

            if ((rules != null) && (rules.Length > 0))
            {
                this.AddViolations(rules);
            }

            typeInfo = null;
        }

        /// <summary>
        /// Same pipeline as AnalyzeStruct, with delegateCache building the type info.
        /// </summary>
        private void AnalyzeDelegate(IDelegate a, IProjectFile c, FxCopMappingAttribute[] d, FxCopMappingAttribute[] e)
        {
            this.LogUnhandledException("AnalyzeService -> AnalyzeDelegate -> Delegate: " + a.FullyQualifiedName);

            ITypeInfo typeInfo = this.delegateCache(a);

            IRule[] rules = this.ResolveRules(typeInfo, c, null, d, e, null);

            if ((rules != null) && (rules.Length > 0))
            {
                this.AddViolations(rules);
            }

            typeInfo = null;
        }

        /// <summary>
        /// Same pipeline as AnalyzeStruct, with enumCache building the type info.
        /// </summary>
        private void AnalyzeEnum(IEnum a, IProjectFile c, FxCopMappingAttribute[] d, FxCopMappingAttribute[] e)
        {
            this.LogUnhandledException("AnalyzeService -> AnalyzeEnum -> Enum: " + a.FullyQualifiedName);

            ITypeInfo typeInfo = this.enumCache(a);

            IRule[] rules = this.ResolveRules(typeInfo, c, null, d, e, null);

            if ((rules != null) && (rules.Length > 0))
            {
                this.AddViolations(rules);
            }

            typeInfo = null;
        }

        /// <summary>
        /// Enum members take a third attribute array h, which fills the sixth ResolveRules slot
        /// that the type-level analyzers leave null.
        /// </summary>
        private void AnalyzeEnumMember(IEnumMember a, IProjectFile c, FxCopMappingAttribute[] d, FxCopMappingAttribute[] e, FxCopMappingAttribute[] h)
        {
            this.LogUnhandledException("AnalyzeService -> AnalyzeEnumMember -> enum member: " + a.FullyQualifiedName);

            IEnumMemberInfo enumMemberInfo = this.enumMemberCache(a);

            IRule[] rules = this.ResolveRules(enumMemberInfo, c, null, d, e, h);

            if ((rules != null) && (rules.Length > 0))
            {
                this.AddViolations(rules);
            }

            enumMemberInfo = null;
        }

        private void AnalyzeOperator(IOperator a, IProjectFile c, FxCopMappingAttribute[] d, FxCopMappingAttribute[] e, FxCopMappingAttribute[] h)
        {
            // A null name is written as "_null", so the label still records that this operator was
            // reached.
            this.LogUnhandledException("AnalyzeService -> AnalyzeOperator -> operator: " + (a.FullyQualifiedName ?? "_null"));

            IMemberInfo memberInfo = this.operatorCache(a);

            IRule[] rules = this.ResolveRules(memberInfo, c, null, d, e, h);

            if ((rules != null) && (rules.Length > 0))
            {
                this.AddViolations(rules);
            }

            memberInfo = null;
        }

        /// <summary>
        /// The flag i turns on the web-method skip. Apart from that and the SQL Select skip, the
        /// method goes through the same resolve-and-add pipeline as the other member analyzers.
        /// </summary>
        private void AnalyzeMethod(IMethod a, IProjectFile c, FxCopMappingAttribute[] d, FxCopMappingAttribute[] e, FxCopMappingAttribute[] h, bool i)
        {
            // With i set, a public method that is neither constructor nor destructor and that
            // ExclusionFilter.IsWebMethod matches is skipped before any logging or rule work.
            // Non-public methods and constructors are analyzed even if they would match.
            if (i && a.IsPublic && (!a.IsConstructor && (!a.IsDestructor && ExclusionFilter.IsWebMethod(a))))
            {
                return;
            }
            // Project may be null, so the language check is guarded. Without a project the SQL
            // skip never applies.
            if (c.Project != null)
            {
                if (c.Project.Language == ProjectLanguage.Sql)
                {
                    // In SQL projects a method named Select is ignored. The comparison is ordinal
                    // and case-insensitive, so "SELECT" and "select" are both skipped.
                    if (string.Compare(a.Name, "Select", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        return;
                    }
                }
            }

            this.LogUnhandledException("AnalyzeService -> AnalyzeMethod -> method: " + (a.FullyQualifiedName ?? "_null"));

            IMemberInfo memberInfo = this.methodCache(a);

            IRule[] rules = this.ResolveRules(memberInfo, c, null, d, e, h);

            if ((rules != null) && (rules.Length > 0))
            {
                this.AddViolations(rules);
            }

            memberInfo = null;
        }

        /// <summary>
        /// Script functions carry no FxCop attribute arrays, so every ResolveRules slot after the
        /// project file is null.
        /// </summary>
        private void AnalyzeJavaScriptFunction(IScriptFunction a, IProjectFile c)
        {
            this.LogUnhandledException("AnalyzeService -> AnalyzeJavaScriptFunction -> function: " + a.Name);

            IJavaScriptFunctionInfo javaScriptFunctionInfo = this.scriptFunctionCache(a);

            IRule[] rules = this.ResolveRules(javaScriptFunctionInfo, c, null, null, null, null);

            if ((rules != null) && (rules.Length > 0))
            {
                this.AddViolations(rules);
            }

            javaScriptFunctionInfo = null;
        }

        /// <summary>
        /// Local constants put d in the fourth slot and e in the sixth, leaving the fifth null.
        /// This differs from the type analyzers; AnalyzeVariable uses the same layout.
        /// </summary>
        private void AnalyzeLocalConstant(ILocalConstant a, IProjectFile c, FxCopMappingAttribute[] d, FxCopMappingAttribute[] e)
        {
            this.LogUnhandledException("AnalyzeService -> AnalyzeLocalConstant -> local constant: " + (a.FullyQualifiedName ?? "_null"));

            ILocalConstantInfo localConstantInfo = this.localConstantCache(a);

            IRule[] rules = this.ResolveRules(localConstantInfo, c, null, d, null, e);

            if ((rules != null) && (rules.Length > 0))
            {
                this.AddViolations(rules);
            }

            localConstantInfo = null;
        }

        /// <summary>
        /// Passes -1 for both integer arguments of the three-argument overload.
        /// </summary>
        private void ValidateFile(IProjectFile a)
        {
            this.ValidateFile(a, -1, -1);
        }

        private void ValidateFile(IProjectFile a, int c, int d)
        {
            // Rules come from pluginService.Validate rather than ResolveRules. The explicit cast
            // throws if Validate returns a non-null object that is not an IRule array.
            IRule[] rules = (IRule[]) this.pluginService.Validate(a, c, d);

            // A null or empty result adds no violations.
            if (rules != null)
            {
                if (rules.Length > 0)
                {
                    this.AddViolations(rules);
                }
            }
        }

        private void AnalyzeVariable(IVariable a, IProjectFile c, FxCopMappingAttribute[] d, FxCopMappingAttribute[] e)
        {
            this.LogUnhandledException("AnalyzeService -> AnalyzeVariable -> variable: " + (a.FullyQualifiedName ?? "_null"));

            IVariableInfo variableInfo = this.variableCache(a);

            IRule[] rules = this.ResolveRules(variableInfo, c, null, d, null, e);

            if ((rules != null) && (rules.Length > 0))
            {
                this.AddViolations(rules);
            }

            variableInfo = null;
        }

        /// <summary>
        /// Script variables, like script functions, resolve rules with every attribute slot null.
        /// </summary>
        private void AnalyzeScriptVariable(IScriptVariable a, IProjectFile c)
        {
            this.LogUnhandledException("AnalyzeService -> AnalyzeScriptVariable -> variable: " + a.Name);

            IJavaScriptVariableInfo javaScriptVariableInfo = this.scriptVariableCache(a);

            IRule[] rules = this.ResolveRules(javaScriptVariableInfo, c, null, null, null, null);

            if ((rules != null) && (rules.Length > 0))
            {
                this.AddViolations(rules);
            }

            javaScriptVariableInfo = null;
        }

        /// <summary>
        /// Walks the parameters of a only when it implements IParameters; any other member produces
        /// nothing. c goes to HasExcludedAttribute and d to IsInExcludedRegion, while e, h and i
        /// pass straight through to AnalyzeParameter.
        /// </summary>
        private void AnalyzeParameters(IMember a, string[] c, PPRegionCollection d, FxCopMappingAttribute[] e, FxCopMappingAttribute[] h, FxCopMappingAttribute[] i)
        {
            IProjectFile projectFile = a.ProjectFile;

            IParameters member = a as IParameters;
            if (member != null)
            {
                ParameterCollection parameters = member.Parameters;

                // Count is read once, so the loop relies on the collection not changing while its
                // parameters are analyzed.
                int count = parameters.Count;

                for (int k = 0; k < count; k++)
                {
                    IParameter packagePage = parameters[k];

                    // A parameter whose full name starts with '*' is skipped. Null or empty names
                    // fall through to the exclusion checks, so "*x" is skipped but "" is still
                    // analyzed.
                    if (packagePage.FullyQualifiedName != null)
                    {
                        if (packagePage.FullyQualifiedName.Length > 0)
                        {
                            if (packagePage.FullyQualifiedName[0] == '*')
                            {
                                continue;
                            }
                        }
                    }
                    // Both the attribute check and the region check must pass. The region check
                    // reads projectFile.FullName, so a must have a non-null ProjectFile.
                    if (!ExclusionFilter.HasExcludedAttribute(packagePage, c))
                    {
                        if (!ExclusionFilter.IsInExcludedRegion(packagePage, projectFile.FullName, d))
                        {
                            this.AnalyzeParameter(packagePage, projectFile, e, h, i);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Every script parameter is analyzed, with none of the name or exclusion filtering that
        /// AnalyzeParameters applies.
        /// </summary>
        private void AnalyzeScriptParameters(IScriptFunction a, IProjectFile c)
        {
            ScriptParameterCollection localConsts = a.Parameters;

            int count = localConsts.Count;

            for (int i = 0; i < count; i++)
            {
                IScriptParameter localConst = localConsts[i];
                this.AnalyzeJavaScriptFunctionParameter(localConst, c);
            }
        }

        /// <summary>
        /// Handles the locals of members implementing IRoutine. Variables are filtered, constants
        /// are not, and members that are not routines produce nothing.
        /// </summary>
        private void AnalyzeRoutine(IMember a, PPRegionCollection c, FxCopMappingAttribute[] d, FxCopMappingAttribute[] e)
        {
            IProjectFile projectFile = a.ProjectFile;

            IRoutine routine = a as IRoutine;

            if (routine != null)
            {
                VariableCollection variables = routine.Variables;

                int count = variables.Count;

                for (int k = 0; k < count; k++)
                {
                    IVariable variable = variables[k];

                    // A variable with a null Region is skipped outright, before the '*' and
                    // excluded-region checks.
                    if (variable.Region != null)
                    {
                        if (variable.FullyQualifiedName != null)
                        {
                            if (variable.FullyQualifiedName.Length > 0)
                            {
                                if (variable.FullyQualifiedName[0] == '*')
                                {
                                    continue;
                                }
                            }
                        }
                        // c is the region list for IsInExcludedRegion, while d and e go on to
                        // AnalyzeVariable.
                        if (!ExclusionFilter.IsInExcludedRegion(variable, projectFile.FullName, c))
                        {
                            this.AnalyzeVariable(variable, projectFile, d, e);
                        }
                    }
                }

                // Constants go straight to AnalyzeLocalConstant, with no Region, '*' or
                // excluded-region filtering.
                LocalConstantCollection localConsts = routine.Constants;

                int count2 = localConsts.Count;

                for (int i = 0; i < count2; i++)
                {
                    ILocalConstant localConst = localConsts[i];
                    this.AnalyzeLocalConstant(localConst, projectFile, d, e);
                }
            }
        }

        /// <summary>
        /// Script variables are analyzed one by one with no filtering.
        /// </summary>
        private void AnalyzeScriptVariables(IScriptFunction a, IProjectFile c)
        {
            ScriptVariableCollection variables = a.Variables;

            int count = variables.Count;

            for (int i = 0; i < count; i++)
            {
                IScriptVariable variable = variables[i];
                this.AnalyzeScriptVariable(variable, c);
            }
        }

        /// <summary>
        /// A null collection is a no-op. Each element, null or not, is passed on, and
        /// AnalyzeStatement ignores nulls.
        /// </summary>
        private void AnalyzeStatements(StatementCollection a, FxCopMappingAttribute[] c, FxCopMappingAttribute[] d)
        {
            if (a != null)
            {
                int count = a.Count;

                for (int i = 0; i < count; i++)
                {
                    this.AnalyzeStatement(a[i], c, d);
                }
            }
        }

        /// <summary>
        /// Depth-first walk of one statement. Its own rules come first, then its expressions, then
        /// the first variable's initializer for SQL variable declarations, then nested statements
        /// through AnalyzeStatements, which calls back here.
        /// </summary>
        private void AnalyzeStatement(IStatement a, FxCopMappingAttribute[] c, FxCopMappingAttribute[] d)
        {
            if (a != null)
            {
                IMember member = a.Member;

                IBlockContent statements = a;

                // A statement with no owning member still has its expressions and children walked;
                // only its own rule resolution is skipped, because the project file comes from the
                // member.
                if (member != null)
                {
                    // The label uses the region's StartLine, or -1 when the statement has no
                    // region.
                    this.LogUnhandledException("AnalyzeService -> AnalyzeStatement -> statement, type:" + a.StatementType.ToString() + ", line: " + (a.Region != null  ? a.Region.StartLine.ToString() : "-1"));

                    IStatementElementInfo statementElementInfo = this.statementCache(a);
                    // Statements put c in the fourth ResolveRules slot and d in the sixth, leaving
                    // the third and fifth null.
                    IRule[] rules = this.ResolveRules(statementElementInfo, member.ProjectFile, null, c, null, d);
                    IStatementElementInfo statementElementInfo2 = this.statementCache(null);

                    if ((rules != null) && (rules.Length > 0))
                    {
                        this.AddViolations(rules);
                    }
                    else
                    {
                        statementElementInfo = null;
                    }
                }
                ExpressionCollection expressions = a.Expressions;
                if (expressions != null)
                {
                    if (expressions.Count > 0)
                    {
                        // Each expression is walked by AnalyzeExpressions with the same two
                        // attribute arrays.
                        this.AnalyzeExpressions(a.Expressions, c, d);
                    }
                }
                // For variable declarations the statement is also viewed as an IRoutine, to reach
                // its Variables.
                if (a.StatementType == StatementType.VariableDeclaration)
                {
                    IRoutine routine = a;
                    VariableCollection variables = routine.Variables;
                    if (variables != null)
                    {
                        if (variables.Count > 0)
                        {
                            // Only index 0 is examined: if a declaration holds two variables, the
                            // second one's initializer is not visited by this branch.
                            IVariable variable = variables[0];
                            if (variable != null)
                            {
                                IInitExpression initExpression = variable as IInitExpression;
                                if (initExpression != null)
                                {
                                    IExpression expression = initExpression.InitExpression;
                                    if (expression != null)
                                    {
                                        // The initializer is analyzed only when the member exists
                                        // and its Unit language is SQL. For other languages this
                                        // branch does nothing.
                                        if (member != null && member.Unit != null)
                                        {
                                            if (member.Unit.Language == ProjectLanguage.Sql)
                                            {
                                                this.AnalyzeExpression(expression, c, d);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Nested statements come from the IBlockContent view of the same statement, so the
                // recursion depth grows with the nesting depth of the code.
                StatementCollection statements2 = statements.Statements;
                if (statements2 != null)
                {
                    if (statements2.Count > 0)
                    {
                        this.AnalyzeStatements(statements.Statements, c, d);
                    }
                }
            }
        }

        /// <summary>
        /// A null collection does nothing. Otherwise each expression goes to AnalyzeExpression in
        /// order, with the attribute arrays unchanged.
        /// </summary>
        private void AnalyzeExpressions(ExpressionCollection a, FxCopMappingAttribute[] c, FxCopMappingAttribute[] d)
        {
            if (a != null)
            {
                int count = a.Count;

                for (int i = 0; i < count; i++)
                {
                    this.AnalyzeExpression(a[i], c, d);
                }
            }
        }
    }
}
