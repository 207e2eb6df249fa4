/*
 * Represents one parameter of a script function and is fully built by its three-argument
 * constructor from a ScopeContext. The name comes from Source, the full Region and a name-only
 * declaration region come from Context, and the identifier is built from both. The parameterless
 * constructor leaves every field null. Comparing through IComparable always throws.
 */
namespace CodeParsing
{
    using TalreLio.CodeObjectModel.Reflection;
    using System;
    
    internal sealed class ParameterDeclaration2 : IScriptParameter, IScope, IComparable
    {
        private IScript script;
        private string name;
        private IScriptFunction parentFunction;
        private IRegion region;

        public ParameterDeclaration2()
        {
        }

        public ParameterDeclaration2(IScript script, IScriptFunction parentFunction, ScopeContext parameterNode)
        {
            this.script = script;
            this.parentFunction = parentFunction;
            // Starting from an empty string keeps Name non-null when Source is absent.
            this.name = string.Empty;
            if (parameterNode.Source != null)
            {
                this.name = parameterNode.Source.Name;
            }
            if (parameterNode.Context != null)
            {
                this.Region = new SimpleRegion(parameterNode.Context.StartX(), parameterNode.Context.StartY() + 1, parameterNode.Context.Padding(), parameterNode.Context.EndX(), parameterNode.Context.EndY() + 1, parameterNode.Context.Size());
            }
            IRegion declarationRegion = null;
            if (parameterNode.Context != null)
            {
                this.Region = new SimpleRegion(parameterNode.Context.StartX(), parameterNode.Context.StartY() + 1, parameterNode.Context.Padding(), parameterNode.Context.EndX(), parameterNode.Context.EndY() + 1, parameterNode.Context.Size());
                // The declaration region covers only the name: with StartY 7, Padding 30 and name
                // "count", it runs from 8 and 30 to 13 and 35. StartX is used for both ends.
                declarationRegion = new SimpleRegion(parameterNode.Context.StartX(), parameterNode.Context.StartY() + 1, parameterNode.Context.Padding(), parameterNode.Context.StartX(), parameterNode.Context.StartY() + this.name.Length + 1, parameterNode.Context.Padding() + this.name.Length);
            }
            // When Context is absent the identifier gets a null region.
            this.DeclarationIdentifier = new MemoryIdentifier(this.name, declarationRegion, this, IdentifierType.Function);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public IScript GetProjectFileScript()
        {
            // Returns the script passed to the constructor, or null after the parameterless
            // constructor.
            return this.script;
        }

        public IRegion Region
        {
            get
            {
                return this.region;
            }
            set
            {
                this.region = value;
            }
        }

        public string Name
        {
            get
            {
                return this.name;
            }
        }

        public IIdentifier DeclarationIdentifier { get; set; }

        public IScriptFunction ParentFunction
        {
            get
            {
                return this.parentFunction;
            }
        }

        int IComparable.CompareTo(object obj)
        {
            // Any sort or comparison that reaches this method throws NotSupportedException.
            throw new NotSupportedException();
        }
    }
}
