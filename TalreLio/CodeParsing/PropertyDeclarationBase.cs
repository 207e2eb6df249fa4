/*
 * Models a parsed property declaration: accessor regions, accessor blocks and modifiers, plus
 * parameter, constant and variable collections that are created on first read. Identifiers gathers
 * names from all of these parts. Two comparisons order properties. CompareToInterfaceMember
 * matches a member against an interface property by name suffix, return type and accessors.
 * CompareToProperty gives a full ordering and backs IComparable. Cleanup and Deserialize act
 * together only when the parser optimises for memory: Cleanup drops blocks, variables and
 * constants, and Deserialize reanalyses SerializedRegion to fill them again.
 */
using System;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core;
using TalreLio.Core.Services;

namespace CodeParsing
{
	internal abstract class PropertyDeclarationBase : ReflectionMemberBase, IPropertyBase
	{
		protected IRegion					GetterRegionValue;
		protected IRegion					SetterRegionValue;
		
		protected IBlock					GetBlockValue;
		protected IBlock					SetBlockValue;

		protected MemberModifiers			GetModifiersValue;
		protected MemberModifiers			SetModifiersValue;
	
		/// <summary>
		/// Backing field for Selected; nothing else in this class reads it.
		/// </summary>
		protected bool						SelectedFlag;
		/// <summary>
		/// Stays null until ImplementsIdentifiers is first read, so Identifiers must check it for
		/// null.
		/// </summary>
		private IdentifierCollection		m_implementsIdentifiers;

		private ParameterCollection			m_parameters;
		private LocalConstantCollection		m_constants;
		private VariableCollection			m_variables;
		/// <summary>
		/// Region that Deserialize hands to AnalyzeRegion; while it is null, Deserialize does
		/// nothing.
		/// </summary>
		protected IRegion					SerializedRegion;

		protected PropertyDeclarationBase()
		{}
        /// <summary>
        /// Builds a new collection on every read, so adding to the result never changes the
        /// property. It reads the backing fields directly, so it does not create the lazily made
        /// collections and skips any part that is still null.
        /// </summary>
        public override IdentifierCollection Identifiers
        {
            get
            {
                // start with the declared identifier
                IdentifierCollection identifierCollection = new IdentifierCollection();
                identifierCollection.Add(DeclarationIdentifierStore);

                // return type
                if (this.ReturnTypeStore != null)
                    identifierCollection.AddRange(ReturnTypeStore.GetAllIdentifiers());

                // implements identifiers
                if (m_implementsIdentifiers != null)
                    identifierCollection.AddRange(m_implementsIdentifiers);

                // run through the blocks
                if (GetBlockValue != null)
                    identifierCollection.AddRange(GetBlockIdentifiers(this.GetBlockValue));

                if (SetBlockValue != null)
                    identifierCollection.AddRange(GetBlockIdentifiers(this.SetBlockValue));

                // parameters
                if (this.m_parameters != null)
                    identifierCollection.AddRange(GetParameterIdentifiers(this.m_parameters));

                // variables
                if (this.m_variables != null)
                    identifierCollection.AddRange(GetVariableIdentifiers(this.m_variables));

                //local constants
                if (this.m_constants != null)
                    identifierCollection.AddRange(GetLocalConstantIdentifiers(this.m_constants));

                return identifierCollection;
            }
        }

		#region IPropertyBase Members
		public MemberModifiers GetModifiers
		{
			get { return GetModifiersValue; }
			set { GetModifiersValue = value; }
		}

		public MemberModifiers SetModifiers
		{
			get { return SetModifiersValue; }
			set { SetModifiersValue = value; }
		}

		/// <summary>
		/// Created on first read, so the getter never returns null and callers can add to the
		/// result without checking.
		/// </summary>
		public IdentifierCollection ImplementsIdentifiers
		{
			get
			{
				if (m_implementsIdentifiers == null)
					m_implementsIdentifiers = new IdentifierCollection();

				return m_implementsIdentifiers;
			}
		}

		public bool Selected
		{
			get { return SelectedFlag; }
			set { SelectedFlag = value; }
		}

		public virtual IBlock GetBlock
		{
			get { return GetBlockValue; }
			set { GetBlockValue = value; }
		}

		public virtual IBlock SetBlock
		{
			get { return SetBlockValue; }
			set { SetBlockValue = value; }
		}

		public IRegion GetterRegion
		{
			get { return GetterRegionValue; }
			set { GetterRegionValue = value; }
		}

		public IRegion SetterRegion
		{
			get { return SetterRegionValue; }
			set { SetterRegionValue = value; }
		}

		/// <summary>
		/// For a non-abstract property, a getter exists exactly when GetterRegion was set during
		/// parsing.
		/// </summary>
		public virtual bool CanGet
		{
			get 
			{
				// Abstract properties have no accessor regions, so the ReadOnly and WriteOnly flags
				// decide which accessors they have.
				if (!IsAbstract)
					return GetterRegion != null;
				else
					return !(MemberModifiers.WriteOnly == (modifiers & MemberModifiers.WriteOnly));
			}
		}

		/// <summary>
		/// Abstract properties use IsReadonly here, where CanGet tests the WriteOnly bit of the
		/// modifiers.
		/// </summary>
		public virtual bool CanSet
		{
			get
			{
				if (!IsAbstract)
					return SetterRegion != null;
				else
					return !IsReadonly;
			}
		}

		/// <summary>
		/// Created on first read; assigning null makes the next read return a new empty collection.
		/// Constants and Variables behave the same way.
		/// </summary>
		public virtual ParameterCollection Parameters
		{
			get
			{
				if (m_parameters == null)
					m_parameters = new ParameterCollection();

				return m_parameters;
			}
			set { m_parameters = value; }
		}

		public virtual LocalConstantCollection Constants
		{
			get
			{		
				if (this.m_constants == null)
					this.m_constants = new LocalConstantCollection();

				return this.m_constants;
			}
			set { this.m_constants = value; }
		}
		
		public virtual VariableCollection Variables
		{
			get
			{		
				if (this.m_variables == null)
					this.m_variables = new VariableCollection();

				return this.m_variables;
			}
			set { this.m_variables = value; }
		}
		#endregion
		#region ISelectAdapter Members
		public IExpression SearchForExpression(ExpressionEnumeratorDelegate expressionEnumerator)
		{
			throw new NotImplementedException();
		}

		#endregion

		/// <summary>
		/// Returns 0 when the two properties match. When this name has a dot after its first
		/// character, fully qualified names are compared. If either name is longer and ends with
		/// the other, the result is 0 at once and the return-type and accessor checks are skipped.
		/// For example, "IFoo.Bar" against "Ns.Impl.IFoo.Bar" returns 0. Otherwise the length
		/// difference decides, and a string comparison is used only when the lengths are equal. A
		/// null argument gives -1.
		/// </summary>
		public int CompareToInterfaceMember(IPropertyBase property)
		{
			if (property != null)
			{
				int number;
                if (this.FullyQualifiedName.IndexOf('.') > 0)
                {
                    // first try with fully qualified name
                    int firstLength = this.FullyQualifiedName.Length;
                    int secondLength = property.FullyQualifiedName.Length;
                    // Case sensitivity comes from this project, or from the other property's
                    // project if this one has none, and defaults to insensitive.
                    bool caseSensitive = false;
                    if (this.ProjectFile.Project != null)
                        caseSensitive = this.ProjectFile.Project.CaseSensitive;
                    else if (property.ProjectFile.Project != null)
                        caseSensitive = property.ProjectFile.Project.CaseSensitive;

                    if (caseSensitive)
                    {
                        if (secondLength > firstLength)
                        {
                            if (property.FullyQualifiedName.EndsWith(this.FullyQualifiedName))
                                return 0;
                        }
                        if (firstLength > secondLength)
                        {
                            if (this.FullyQualifiedName.EndsWith(property.FullyQualifiedName))
                                return 0;
                        }
                    }
                    else
                    {
                        if (secondLength > firstLength )
                        {
                            if (property.FullyQualifiedName.EndsWith(this.FullyQualifiedName, StringComparison.CurrentCultureIgnoreCase))
                                return 0;
                        }
                        if (firstLength > secondLength)
                        {
                            if (this.FullyQualifiedName.EndsWith(property.FullyQualifiedName, StringComparison.CurrentCultureIgnoreCase))
                                return 0;
                        }
                    }
                    number = firstLength - secondLength;
                    if (number == 0)
                        number = string.Compare(this.FullyQualifiedName, property.FullyQualifiedName, (caseSensitive ? StringComparison.CurrentCulture : StringComparison.CurrentCultureIgnoreCase));

                    if (number != 0)
                        return number;
                }
                else
                {

                    // Without a qualifying dot, only the short names are compared, with the same
                    // length-then-text rule.
                    bool caseSensitive = false;
                    if (this.ProjectFile.Project != null)
                        caseSensitive = this.ProjectFile.Project.CaseSensitive;
                    else if (property.ProjectFile.Project != null)
                        caseSensitive = property.ProjectFile.Project.CaseSensitive;

                    string firstString = this.Name;
                    string secondString = property.Name;

                    number = firstString.Length - secondString.Length;
                    if (number == 0)
                        number = string.Compare(
                                 firstString,
                                 secondString,
                                (caseSensitive ? StringComparison.CurrentCulture : StringComparison.CurrentCultureIgnoreCase)
                                 );

                    if (number != 0)
                        return number;

                }

				// Reached only when the names compared equal, so number is 0 here unless the
				// return types differ.
				if (this.ReturnType != null)
				{
					if ((number = this.ReturnType.CompareTo(property, property.ReturnType, this.ProjectFile.Project != null && this.ProjectFile.Project.CaseSensitive)) != 0)
						return number;
				}

				// interface properties can't be abstract, virtual or extern
				if (this.IsAbstract || this.IsVirtual || this.IsExtern || property.IsAbstract || property.IsVirtual || property.IsExtern)
					return number;

				// Only this side's missing accessors are checked. If this property can get or set
				// while the other cannot, the result is still 0.
				if (!this.CanGet)
					if (property.CanGet)
						return -1;

				if (!this.CanSet)
					if (property.CanSet)
						return -1;

				return 0;
			}
			return -1;
		}
		
	
		/// <summary>
		/// Orders by decorations, then fully qualified name, then return type, then setter
		/// presence, then getter presence. For each accessor, the property that has it sorts after
		/// the one that lacks it. For example, with equal names and types, a property with a setter
		/// compared to one without returns 1. A null argument gives -1.
		/// </summary>
		public virtual int CompareToProperty(IPropertyBase a)
		{
			if (a != null)
			{
				int number;
				if ((number = base.CompareDecorations(a)) != 0)
					return number;

				bool caseSensitive = false;
				if (this.ProjectFile.Project != null)
					caseSensitive = this.ProjectFile.Project.CaseSensitive;
				else if (a.ProjectFile.Project != null)
					caseSensitive = a.ProjectFile.Project.CaseSensitive;

				number = string.Compare (
					this.FullyQualifiedName, 
					a.FullyQualifiedName, 
					(caseSensitive ? StringComparison.CurrentCulture: StringComparison.CurrentCultureIgnoreCase)
					);
				if (number != 0)
					return number;

				if (this.ReturnType != null)
				{
					if ((number = this.ReturnType.CompareTo(a, a.ReturnType, this.ProjectFile.Project.CaseSensitive)) != 0)
						return number;
				}

				// The setter is checked before the getter, so a setter difference decides even
				// when the getters also differ.
				if (this.SetterRegion != null)
				{
					if (a.SetterRegion == null)
						return 1;
				}
				if (this.SetterRegion == null)
				{
					if (a.SetterRegion != null)
						return -1;
				}
				
				if (this.GetterRegion != null)
				{
					if (a.GetterRegion == null)
						return 1;
				}
				if (this.GetterRegion == null)
				{
					if (a.GetterRegion != null)
						return -1;
				}

				return 0;
			}
			return -1;
		}

		public override void Cleanup()
		{
			IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
			// Parsed detail is freed only when the parser is set to optimise for memory (Deserialize
			// parses it again); under any other setting it stays in memory.
			if (parserService.Optimization != OptimizeFor.Memory) 
				return;
			
			// The base cleanup runs before this class frees its own parts.
			base.Cleanup();
			
			// Each block is cleaned up before its field is nulled, so Deserialize has to rebuild
			// the blocks.
			if (this.GetBlockValue != null)
			{
				this.GetBlockValue.Cleanup();
				this.GetBlockValue = null;
			}

			if (this.SetBlockValue != null)
			{
				this.SetBlockValue.Cleanup();
				this.SetBlockValue = null;
			}
			
			if (this.m_variables != null)
			{
				this.m_variables.Cleanup();
				this.m_variables = null;
			}

			if (this.m_constants != null)
			{
				this.m_constants.Cleanup();
				this.m_constants = null;
			}

			// Parameters get only a partial cleanup and the collection is kept, unlike variables
			// and constants, which are nulled and come back empty from their getters until the
			// property is reanalysed.
			if (this.m_parameters != null)
				this.m_parameters.PartialCleanup();
		}

		public override void Deserialize()
		{
			IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
			// Must match the check in Cleanup, or a property would be rebuilt over detail it never
			// freed.
			if (parserService.Optimization != OptimizeFor.Memory) 
				return;

            // Both the compilation unit and the saved region are needed. Cleanup runs first, so
            // the current blocks, variables and constants are dropped before base.Deserialize and
            // AnalyzeRegion run.
            if (this.CompilationUnitStore != null && SerializedRegion != null)
			{
				Cleanup();
				base.Deserialize();
				AnalyzeRegion(SerializedRegion);
			}
		}

		public override void Serialize()
		{
		}
		#region IComparable Members
		/// <summary>
		/// A non-property argument becomes null through the as cast, so CompareToProperty returns
		/// -1 for it.
		/// </summary>
		int IComparable.CompareTo(object a)
		{
			return CompareToProperty(a as IPropertyBase);
		}
		#endregion
	}
}
