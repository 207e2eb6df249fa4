/*
 * Holds the state of the analysis service: the constructor looks up the parser, status bar, output
 * view and plugin services through ServiceManager, keeps the given rule service, and starts two
 * empty violation collections. The converter fields pair each code-model element kind (Com) with
 * the SDK info type (Sdk) it maps to. The members shown report the last analysis duration, decide
 * from the "ShowViolationsAs" property whether violations are shown, and create the Visual Studio
 * error list provider on first use.
 */
using System;
using Microsoft.VisualStudio.Shell;
using TalreLio.CodeItRight.RulesEngine.Services;
using TalreLio.CodeItRight.Sdk.Core.Collections;
using TalreLio.CodeItRight.Services;
using TalreLio.Core.Services;
using Com = TalreLio.CodeObjectModel.Reflection;
using Sdk = TalreLio.CodeItRight.Sdk.Core.Reflection;

namespace Analysis {
    internal sealed partial class AnalyzeService : AbstractService, Com.IAnalyzeService {
        /// <summary>
        /// Format string with one placeholder, so it needs exactly one argument.
        /// </summary>
        private const string NoParseInfoMessage = "no parsing information was found: '{0}'";
        /// <summary>
        /// Equals 5 × 1024 × 1024.
        /// </summary>
        private const long LargeSolutionSizeThreshold = 5242880L;
        /// <summary>
        /// Uses \n pairs to leave blank lines between the question and the note about changing the
        /// setting back.
        /// </summary>
        private const string LargeSolutionPrompt = "You are about to analyze a large solution which may result in a high memory use.\n\nDo you want to configure CodeIt.Right for lower memory use?\n\n(You can always change this back later in Option -> Performance).\n\n";

        private Type CachedType;
        private Type ruleType;
        private int MaxViolations;
        private bool LogUnhandledExceptions;
        private int totalLines;
        private Com.ClassListDictionary ClassCache;
        private bool SuppressExceptionHandler;
        private ErrorListProvider errorListProvider;
        private double analysisDuration;

        /// <summary>
        /// Each InfoConverter takes one code-model element type and yields the matching SDK info
        /// type, and several element kinds share one result type such as Sdk.ITypeInfo or
        /// Sdk.IMemberInfo.
        /// </summary>
        private InfoConverter<Com.ISolution, Sdk.ISolutionInfo> solutionCache;
        private InfoConverter<Com.IProject, Sdk.IProjectInfo> projectCache;
        private Producer<Sdk.IVisualStudioInfo> visualStudioCache;
        private InfoConverter<Com.INamespace, Sdk.INamespaceInfo> namespaceCache;
        private InfoConverter<Com.IModule, Sdk.ITypeInfo> moduleCache;
        private InfoConverter<Com.IClass, Sdk.ITypeInfo> classCache;
        private InfoConverter<Com.IStruct, Sdk.ITypeInfo> structCache;
        private InfoConverter<Com.IInterface, Sdk.ITypeInfo> interfaceCache;
        private InfoConverter<Com.IDelegate, Sdk.ITypeInfo> delegateCache;
        private InfoConverter<Com.IEnum, Sdk.ITypeInfo> enumCache;
        private InfoConverter<Com.IEnumMember, Sdk.IEnumMemberInfo> enumMemberCache;
        private InfoConverter<Com.IOperator, Sdk.IMemberInfo> operatorCache;
        private InfoConverter<Com.IMethod, Sdk.IMemberInfo> methodCache;
        private InfoConverter<Com.ILocalConstant, Sdk.ILocalConstantInfo> localConstantCache;
        private InfoConverter<Com.IVariable, Sdk.IVariableInfo> variableCache;
        private InfoConverter<Com.IMember, Sdk.IMemberInfo> memberCache;
        /// <summary>
        /// Unlike the single-input converters, this mapper takes two inputs, a Com.IParameter and
        /// an Sdk.IMemberInfo, to produce one Sdk.IParameterInfo.
        /// </summary>
        private BinaryMapper<Com.IParameter, Sdk.IMemberInfo, Sdk.IParameterInfo> parameterCache;
        private InfoConverter<Com.IProperty, Sdk.IMemberInfo> propertyCache;
        private InfoConverter<Com.IIndexer, Sdk.IMemberInfo> indexerCache;
        private InfoConverter<Com.IConstant, Sdk.IMemberInfo> constantCache;
        private InfoConverter<Com.IField, Sdk.IMemberInfo> fieldCache;
        private InfoConverter<Com.IEvent, Sdk.IMemberInfo> eventCache;
        private InfoConverter<Com.IExpression, Sdk.IExpressionElementInfo> expressionCache;
        private InfoConverter<Com.IStatement, Sdk.IStatementElementInfo> statementCache;
        private InfoConverter<Com.IProjectFile, Sdk.IProjectFileInfo> projectFileCache;
        private BinaryMapper<Com.IPPRegion, Sdk.IProjectFileInfo, Sdk.ICodeRegionInfo> regionCache;
        /// <summary>
        /// Both comment getters take a comment, an int and the project file, and differ only in
        /// whether they yield a plain or an XML comment info.
        /// </summary>
        private CommentInfoGetter<Com.IComment, int, Com.IProjectFile, Sdk.ICommentElementInfo> commentCache;
        private CommentInfoGetter<Com.IComment, int, Com.IProjectFile, Sdk.IXmlCommentElementInfo> xmlCommentCache;
        private InfoConverter<Com.IScriptFunction, Sdk.IJavaScriptFunctionInfo> scriptFunctionCache;
        private InfoConverter<Com.IScriptVariable, Sdk.IJavaScriptGlobalVariableInfo> globalVariableCache;
        private InfoConverter<Com.IScriptVariable, Sdk.IJavaScriptVariableInfo> scriptVariableCache;
        private InfoConverter<Com.IScriptParameter, Sdk.IJavaScriptParameterInfo> scriptParameterCache;
        private BinaryMapper<Com.ITag, Com.TagCollection, Sdk.IHtmlTagInfo> htmlTagCache;

        private IRuleService ruleService;
        private Com.IParserService parserService;
        private Com.IStatusBarService statusBarService;
        private OutputViewService outputView;
        private PluginService pluginService;
        private Com.ISolution solution;
        private Com.IDoubleProgressMonitor progressMonitor;
        private int pendingCount;
        private int ParseErrorCount;
        private int violationCount;
        private bool isAnalyzing;
        private bool reportLoaded;
        private bool isCancelled;
        /// <summary>
        /// The names violations and Violations differ only in case and refer to two separate
        /// collections, so check which one a change targets.
        /// </summary>
        private RulesCollection violations;
        private RulesCollection Violations;
        private bool ShowMemoryPrompt;

        /// <summary>
        /// Each service is cast directly to its expected type, so a registered service of another
        /// type throws InvalidCastException here.
        /// </summary>
        public AnalyzeService(IRuleService ruleService) {
            parserService = (Com.IParserService)ServiceManager.Services.GetService(typeof(Com.IParserService));
            statusBarService = (Com.IStatusBarService)ServiceManager.Services.GetService(typeof(Com.IStatusBarService));
            outputView = (OutputViewService)ServiceManager.Services.GetService(typeof(OutputViewService));
            pluginService = (PluginService)ServiceManager.Services.GetService(typeof(PluginService));
            violations = new RulesCollection();
            Violations = new RulesCollection();
            this.ruleService = ruleService;
        }

        /// <summary>
        /// Holds 0 until an analysis has stored its duration, in seconds (PerformanceTimer.GetTime).
        /// </summary>
        public double LastAnalysisDuration {
            get {
                return analysisDuration;
            }
        }

        internal bool ShouldShowViolations() {
            Com.IPropertyService propertyService = (Com.IPropertyService)ServiceManager.Services.GetService(typeof(Com.IPropertyService));
            // The value 0 is passed as the second argument and is itself one of the values that
            // shows violations.
            int showAs = propertyService.GetProperty("ShowViolationsAs", 0);
            // Only 0 and 2 return true, so a value of 1 or any other number hides violations.
            if (showAs == 0 || showAs == 2) {
                return true;
            }
            return false;
        }

        private ErrorListProvider GetErrorListProvider() {
            // The provider is created once and reused on later calls.
            if (errorListProvider == null) {
                Com.IPackageService packageService = (Com.IPackageService)ServiceManager.Services.GetService(typeof(Com.IPackageService));
                // Without a package service nothing is created and null is returned, so a later
                // call tries again.
                if (packageService != null) {
                    // The package's provider is cast to System.IServiceProvider, which is the type
                    // this constructor accepts.
                    errorListProvider = new ErrorListProvider((IServiceProvider)packageService.ServiceProvider);
                    // The provider name is set only once, right after creation, so repeated
                    // calls do not set it again.
                    errorListProvider.ProviderName = "CodeIt.Right";
                }
            }
            // May be null when no package service was found, so callers must check before using
            // it.
            return errorListProvider;
        }
    }
}
