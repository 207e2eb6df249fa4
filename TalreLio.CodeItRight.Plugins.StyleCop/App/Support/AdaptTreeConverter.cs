/*
 * Converts nodes from the TalreLio code object model into Code It Right rules, with one converter
 * class for each kind of node. Each converter is built around a single ViolationEventArgsAdapter.
 * Its Convert method wraps the node in a matching info object and passes that object, the adapter
 * and a fixed RuleTargets value to RuleFactory.CreateRule. Only CommentRule has extra per-call
 * settings, IsXml and Index, which Convert reads, so callers set them first. CommentRule and
 * RegionRule also give the adapter's ProjectFile to the info object they build.
 */
using System;

using TalreLio.CodeItRight.Plugins.StyleCop.Adapters;
using TalreLio.CodeItRight.Sdk.Reflection;
using Sdk = TalreLio.CodeItRight.Sdk;

namespace App.Support
{
    /// <summary>
    /// One instance can convert many comments if IsXml and Index are updated between calls, because
    /// Convert reads both each time it runs.
    /// </summary>
    internal sealed class CommentRule :
        IConverter<TalreLio.CodeObjectModel.Reflection.IComment, Sdk.Core.Rules.IRule>
    {
        public CommentRule(ViolationEventArgsAdapter eventArgs)
        {
            // The adapter is stored without a null check. Convert reads its ProjectFile, so a null
            // adapter fails only when a comment is converted.
            ViolationEventArgs = eventArgs;
        }

        protected ViolationEventArgsAdapter ViolationEventArgs
        {
            get;
            // The private setter fixes the adapter at construction, so every rule made by this
            // instance uses the same adapter.
            private set;
        }

        /// <summary>
        /// Unlike the adapter, this can change after construction. It stays false unless a caller
        /// sets it.
        /// </summary>
        internal bool IsXml
        {
            get;
            set;
        }

        /// <summary>
        /// This is handed unchanged to CommentInfo. It defaults to 0, so a caller that never sets
        /// it gets index 0 for every comment.
        /// </summary>
        internal int Index
        {
            get;
            set;
        }

        public Sdk.Core.Rules.IRule Convert(
            TalreLio.CodeObjectModel.Reflection.IComment ccmComment)
        {
            // Index is an int, so its value at the moment of this call goes into the info object.
            // Changing Index later does not alter rules already created.
            Sdk.Core.Reflection.ICommentInfo commentInfo =
                new CommentInfo(ccmComment, Index, ViolationEventArgs.ProjectFile);

            // Example: with IsXml true the rule target is RuleTargets.XmlComment; with the default
            // false it is RuleTargets.Comment.
            return RuleFactory.CreateRule(ViolationEventArgs, commentInfo,
                IsXml ? Sdk.Core.Rules.RuleTargets.XmlComment : Sdk.Core.Rules.RuleTargets.Comment);
        }
    }

    /// <summary>
    /// Unlike CommentRule and RegionRule, this converter builds its info object from the node alone
    /// and uses the adapter only when creating the rule.
    /// </summary>
    internal sealed class ProjectFileRule :
        IConverter<TalreLio.CodeObjectModel.Reflection.IProjectFile, Sdk.Core.Rules.IRule>
    {
        public ProjectFileRule(ViolationEventArgsAdapter eventArgs)
        {
            ViolationEventArgs = eventArgs;
        }

        protected ViolationEventArgsAdapter ViolationEventArgs
        {
            get;
            private set;
        }

        public Sdk.Core.Rules.IRule Convert(
            TalreLio.CodeObjectModel.Reflection.IProjectFile ccmProjectFile)
        {
            Sdk.Core.Reflection.IProjectFileInfo projectFileInfo =
                new ProjectFileInfo(ccmProjectFile);

            return RuleFactory.CreateRule(ViolationEventArgs, projectFileInfo, Sdk.Core.Rules.RuleTargets.ProjectFiles);
        }
    }

    /// <summary>
    /// A region node becomes a rule whose target is RuleTargets.PreprocessorDirective.
    /// </summary>
    internal sealed class RegionRule :
        IConverter<TalreLio.CodeObjectModel.Reflection.IRegion, Sdk.Core.Rules.IRule>
    {
        public RegionRule(ViolationEventArgsAdapter eventArgs)
        {
            ViolationEventArgs = eventArgs;
        }

        protected ViolationEventArgsAdapter ViolationEventArgs
        {
            get;
            private set;
        }

        public Sdk.Core.Rules.IRule Convert(
            TalreLio.CodeObjectModel.Reflection.IRegion ccmRegion)
        {
            // Only line information is built for a region. It combines the node with the adapter's
            // ProjectFile, just as CommentInfo does.
            Sdk.Core.Reflection.ILineInfo lineInfo =
                new LineInfo(ccmRegion, ViolationEventArgs.ProjectFile);

            return RuleFactory.CreateRule(ViolationEventArgs, lineInfo, Sdk.Core.Rules.RuleTargets.PreprocessorDirective);
        }
    }

    /// <summary>
    /// This is the one converter that does not build its info object with new.
    /// </summary>
    internal sealed class ExpressionRule :
        IConverter<TalreLio.CodeObjectModel.Reflection.IExpression, Sdk.Core.Rules.IRule>
    {
        public ExpressionRule(ViolationEventArgsAdapter eventArgs)
        {
            ViolationEventArgs = eventArgs;
        }

        protected ViolationEventArgsAdapter ViolationEventArgs
        {
            get;
            private set;
        }

        public Sdk.Core.Rules.IRule Convert(
            TalreLio.CodeObjectModel.Reflection.IExpression ccmExpression)
        {
            // ExpressionInfoFactory.Convert picks the concrete IExpressionInfo, so this class
            // depends on that factory's handling of each expression kind.
            Sdk.Core.Reflection.IExpressionInfo expressionInfo =
                ExpressionInfoFactory.Convert(ccmExpression);

            return RuleFactory.CreateRule(ViolationEventArgs, expressionInfo, Sdk.Core.Rules.RuleTargets.Expression);
        }
    }

    /// <summary>
    /// Like VariableRule, ParameterRule and NamespaceDeclarationRule below, this converter builds
    /// its info object from the node alone and uses the adapter only for RuleFactory.CreateRule.
    /// </summary>
    internal sealed class LocalConstantRule :
        IConverter<TalreLio.CodeObjectModel.Reflection.ILocalConstant, Sdk.Core.Rules.IRule>
    {
        public LocalConstantRule(ViolationEventArgsAdapter eventArgs)
        {
            ViolationEventArgs = eventArgs;
        }

        protected ViolationEventArgsAdapter ViolationEventArgs
        {
            get;
            private set;
        }

        public Sdk.Core.Rules.IRule Convert(
            TalreLio.CodeObjectModel.Reflection.ILocalConstant ccmLocalConstant)
        {
            Sdk.Core.Reflection.ILocalConstantInfo localConstantInfo =
                new LocalConstantInfo(ccmLocalConstant);

            return RuleFactory.CreateRule(ViolationEventArgs, localConstantInfo, Sdk.Core.Rules.RuleTargets.LocalConstant);
        }
    }

    /// <summary>
    /// Each Convert call creates a new VariableInfo, so converting the same variable twice gives
    /// two separate info objects.
    /// </summary>
    internal sealed class VariableRule :
        IConverter<TalreLio.CodeObjectModel.Reflection.IVariable, Sdk.Core.Rules.IRule>
    {
        public VariableRule(ViolationEventArgsAdapter eventArgs)
        {
            ViolationEventArgs = eventArgs;
        }

        protected ViolationEventArgsAdapter ViolationEventArgs
        {
            get;
            private set;
        }

        public Sdk.Core.Rules.IRule Convert(
            TalreLio.CodeObjectModel.Reflection.IVariable ccmVariable)
        {
            Sdk.Core.Reflection.IVariableInfo variableInfo =
                new VariableInfo(ccmVariable);

            return RuleFactory.CreateRule(ViolationEventArgs, variableInfo, Sdk.Core.Rules.RuleTargets.Variable);
        }
    }

    internal sealed class ParameterRule :
        IConverter<TalreLio.CodeObjectModel.Reflection.IParameter, Sdk.Core.Rules.IRule>
    {
        public ParameterRule(ViolationEventArgsAdapter eventArgs)
        {
            ViolationEventArgs = eventArgs;
        }

        protected ViolationEventArgsAdapter ViolationEventArgs
        {
            get;
            private set;
        }

        public Sdk.Core.Rules.IRule Convert(
            TalreLio.CodeObjectModel.Reflection.IParameter ccmParameter)
        {
            Sdk.Core.Reflection.IParameterInfo parameterInfo =
                new ParameterInfo(ccmParameter);

            return RuleFactory.CreateRule(ViolationEventArgs, parameterInfo, Sdk.Core.Rules.RuleTargets.Parameter);
        }
    }

    /// <summary>
    /// The whole namespace declaration node is wrapped, and the rule target is
    /// RuleTargets.Namespace.
    /// </summary>
    internal sealed class NamespaceDeclarationRule :
        IConverter<TalreLio.CodeObjectModel.Reflection.INamespaceDeclaration, Sdk.Core.Rules.IRule>
    {
        public NamespaceDeclarationRule(ViolationEventArgsAdapter eventArgs)
        {
            ViolationEventArgs = eventArgs;
        }

        protected ViolationEventArgsAdapter ViolationEventArgs
        {
            get;
            private set;
        }

        public Sdk.Core.Rules.IRule Convert(
            TalreLio.CodeObjectModel.Reflection.INamespaceDeclaration ccmNamespaceDeclaration)
        {
            Sdk.Core.Reflection.INamespaceDeclarationInfo namespaceDeclarationInfo =
                new NamespaceDeclarationInfo(ccmNamespaceDeclaration);

            return RuleFactory.CreateRule(ViolationEventArgs, namespaceDeclarationInfo, Sdk.Core.Rules.RuleTargets.Namespace);
        }
    }

    internal sealed class EnumRule :
        IConverter<TalreLio.CodeObjectModel.Reflection.IEnum, Sdk.Core.Rules.IRule>
    {
        public EnumRule(ViolationEventArgsAdapter eventArgs)
        {
            ViolationEventArgs = eventArgs;
        }

        protected ViolationEventArgsAdapter ViolationEventArgs
        {
            get;
            private set;
        }

        public Sdk.Core.Rules.IRule Convert(
            TalreLio.CodeObjectModel.Reflection.IEnum ccmEnum)
        {
            // The enum is exposed through the general ITypeInfo interface, with EnumInfo as the
            // concrete object. The rule target passed is RuleTargets.Enumeration.
            Sdk.Core.Reflection.ITypeInfo typeInfo =
                new EnumInfo(ccmEnum);

            return RuleFactory.CreateRule(ViolationEventArgs, typeInfo, Sdk.Core.Rules.RuleTargets.Enumeration);
        }
    }

    /// <summary>
    /// Contains methods used to convert a statement object tree from 
    /// StyleCop to Code It Right.
    /// </summary>
    internal sealed class StatementRule :
        IConverter<TalreLio.CodeObjectModel.Reflection.IStatement, Sdk.Core.Rules.IRule>
    {
        /// <summary>
        /// The adapter is kept for Convert. StatementInfo is built from the statement alone, so the
        /// adapter only reaches RuleFactory.CreateRule.
        /// </summary>
        public StatementRule(ViolationEventArgsAdapter eventArgs)
        {
            ViolationEventArgs = eventArgs;
        }

        protected ViolationEventArgsAdapter ViolationEventArgs
        {
            get;
            private set;
        }

        /// <summary>
        /// Converts a statement into a Code It Right rule.
        /// </summary>
        /// <param name="ccmStatement">The statement to convert.</param>
        /// <returns>The rule created for the statement.</returns>
        public Sdk.Core.Rules.IRule Convert(
            TalreLio.CodeObjectModel.Reflection.IStatement ccmStatement)
        {
            Sdk.Core.Reflection.IStatementInfo statementInfo =
                new StatementInfo(ccmStatement);

            return RuleFactory.CreateRule(ViolationEventArgs, statementInfo, Sdk.Core.Rules.RuleTargets.Statement);
        }
    }
}
