using TalreLio.LorvoLor;
using System;
using System.ComponentModel;
using System.Drawing.Design;

using TalreLio.CodeObjectModel.TypeScript;

namespace TalreLio.GhostDoc.Rules
{
	/// <summary>
	/// Matches a TypeScript function with.
	/// </summary>
	[Rule(DisplayText = "Custom match of TypeScript method signature")]
	[Description("Matches a TypeScript method with")]
	[MultipleInstances]
	public class CustomMatchTypeScriptMethodRule : TypeScriptMethodRule
	{
		#region Fields
		
		/// <summary>
		/// The DefaultValue attributes on the matching properties name _MatchConditionAny, so these
		/// fresh instances stand for the "&lt;any&gt;" setting shown in the editor.
		/// </summary>
		private MatchCondition m_objReturnTypeCondition = new MatchCondition();
		private MatchCondition m_objMethodNameCondition = new MatchCondition();
		
		/// <summary>
		/// Only the first five parameters can be constrained; parameters at index 5 and beyond are
		/// never checked by DoMatch and get no custom template.
		/// </summary>
		private ParameterCondition m_objParameterConditions0 = new ParameterCondition();
		private ParameterCondition m_objParameterConditions1 = new ParameterCondition();
		private ParameterCondition m_objParameterConditions2 = new ParameterCondition();
		private ParameterCondition m_objParameterConditions3 = new ParameterCondition();
		private ParameterCondition m_objParameterConditions4 = new ParameterCondition();
		
		private const string _MatchConditionAny = "<any>";
		
		private const string _SummaryTemplate = "";
		private const string _ReturnsTemplate = "";
		private const string _ParameterTemplate0 = "";
		private const string _ParameterTemplate1 = "";
		private const string _ParameterTemplate2 = "";
		private const string _ParameterTemplate3 = "";
		private const string _ParameterTemplate4 = "";
		private const string _InheritdocTemplate = "";
		private const string _AuthorTemplate = "";
		private const string _RemarksTemplate = "";
		
		private string m_strSummaryTemplate = "";
		
		private string m_strReturnsTemplate = "";
		
		private string m_strParameterTemplate0 = "";
		private string m_strParameterTemplate1 = "";
		private string m_strParameterTemplate2 = "";
		private string m_strParameterTemplate3 = "";
		private string m_strParameterTemplate4 = "";

		private string m_strInheritdocTemplate = "";
		
		private string m_strAuthorTemplate = "";
		private string m_strRemarksTemplate = "";
	
		#endregion
		
		#region Constructors

		/// <summary>
		/// Default constructor with no parameters for serialization.
		/// </summary>
		public CustomMatchTypeScriptMethodRule()
		{
		}
		
		/// <summary>
		/// Creates an instance of the <see cref="CustomMatchTypeScriptMethodRule"/>
		/// with the specified rule ID.
		/// </summary>
		/// <param name="id">The ID of the rule.</param>
		public CustomMatchTypeScriptMethodRule(Guid id)
		{
			// The rule allows multiple instances, so each instance carries its own ID.
			ID = id;
		}
		
		#endregion

        #region Template retrieval

        /// <summary>
        /// Maps a parameter index to its template. Any index outside 0 to 4 yields an empty string,
        /// which makes OnGetParamTagText fall back to the base text.
        /// </summary>
        private string GetParameterTemplate(int index)
        {
            switch (index)
            {
                case 0:
                    return m_strParameterTemplate0;
                case 1:
                    return m_strParameterTemplate1;
                case 2:
                    return m_strParameterTemplate2;
                case 3:
                    return m_strParameterTemplate3;
                case 4:
                    return m_strParameterTemplate4;
                default:
                    return string.Empty;
            }
        }

        #endregion
        
		#region Methods
		
		/// <summary>
		/// Checks whether the rule matches the specified arguments.
		/// </summary>
		/// <param name="args">The arguments to check.</param>
		/// <returns>True if the rule matches the specified arguments; 
		/// false otherwise.</returns>
		protected override bool DoMatch(MethodRuleArgs args)
		{
			// Conditions are checked in order and the first one that fails rejects the method; the
			// return type is tested before the name.
			if (!TypeName.IsMatch(args.ReturnTypeName , ReturnTypeCondition))
			{
				return false;
			}
			if (!MethodName.IsMatch(args.MethodName, MethodNameCondition))
			{
				return false;
			}
			// A parameter condition applies only when the method has a parameter at that index. A
			// two-parameter method is tested against conditions 0 and 1 only, and a method with no
			// parameters is decided by return type and name alone.
			if (args.Parameters.Count > 0 &&
				!m_objParameterConditions0.Match(args.Parameters[0]))
			{
				return false;
			}
			if (args.Parameters.Count > 1 &&
				!m_objParameterConditions1.Match(args.Parameters[1]))
			{
				return false;
			}
			if (args.Parameters.Count > 2 &&
				!m_objParameterConditions2.Match(args.Parameters[2]))
			{
				return false;
			}
			if (args.Parameters.Count > 3 &&
				!m_objParameterConditions3.Match(args.Parameters[3]))
			{
				return false;
			}
			if (args.Parameters.Count > 4 &&
				!m_objParameterConditions4.Match(args.Parameters[4]))
			{
				return false;
			}
			return true;
		}
		
		/// <summary>
		/// Gets the text for the summary tag.
		/// </summary>
		/// <param name="args">The arguments to process.</param>
		/// <returns>The text for the summary tag.</returns>
		protected override string DoGetSummaryTagText(MethodRuleArgs args)
		{
			return GetText(this, args, SummaryTemplate);
		}
		
		/// <summary>
		/// Gets the text for the return tag.
		/// </summary>
		/// <param name="args">The arguments to process.</param>
		/// <returns>The text for the return tag.</returns>
		protected override string OnGetReturnsTagText(MethodRuleArgs args)
		{
			return GetText(this, args, ReturnsTemplate);
		}
		
		/// <summary>
		/// Gets the text for the inheritdoc tag.
		/// </summary>
		/// <param name="args">The arguments to process.</param>
		/// <returns>The text for the inheritdoc tag.</returns>
		protected override string DoGetInheritdocTagText(MethodRuleArgs args)
		{
			// Per the setting's description, a template of one space renders the tag; the empty
			// default leaves it out.
			return GetText(this, args, InheritdocTemplate);
		}
		
		/// <summary>
		/// Gets the text for the author tag.
		/// </summary>
		/// <param name="args">The arguments to process.</param>
		/// <returns>The text for the author tag.</returns>
		protected override string DoGetAuthorTagText(MemberRuleArgs args)
		{
			return Rule.GetText(this, args, AuthorTemplate);
		}
		
		/// <summary>
		/// Gets the text for the remarks tag.
		/// </summary>
		/// <param name="args">The arguments to process.</param>
		/// <returns>The text for the remarks tag.</returns>
		protected override string DoGetRemarksTagText(MemberRuleArgs args)
		{
			return GetText(this, args, RemarksTemplate);
		}

		/// <summary>
		/// Gets the text for the param tag at the specified index.
		/// </summary>
		/// <param name="args">The arguments to process.</param>
		/// <param name="index">The index of the parameter.</param>
		/// <returns>The text for the param tag.</returns>
		protected override string OnGetParamTagText(MethodRuleArgs args, int index)
		{
			// The template is expanded first, so a template that expands to empty text also falls
			// back to the base implementation, not only an unset one.
			string template = GetText(this, args, GetParameterTemplate(index));
			if (template.Length > 0)
			{
				return template;
			}
			else
			{
				// Used for unset templates and for parameters past index 4.
				return base.OnGetParamTagText(args, index);
			}
		}

		#endregion
		
		#region Properties
		
		#region Setting rendering

		/// <summary>
		/// Gets or sets the template for the <c>summary</c> tag.
		/// </summary>
		[Setting(DisplayText = "<summary>")]
		[Description("The template for the <summary> tag.")]
		[DefaultValue("")]
		[Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(UITypeEditor))]
        [Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
		public string SummaryTemplate
		{
			get { return m_strSummaryTemplate; }
			set	{ m_strSummaryTemplate = value; }
		}
		
		/// <summary>
		/// Gets or sets the template for the <c>return</c> tag.
		/// </summary>
		[Setting(DisplayText = "<returns>")]
		[Description("The template for the <returns> tag.")]
		[DefaultValue("")]
		[Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(UITypeEditor))]
        [Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
		public string ReturnsTemplate
		{
			get { return m_strReturnsTemplate; }
			set	{ m_strReturnsTemplate = value; }
		}

		/// <summary>
		/// Gets or sets the template for the <c>inheritdoc</c> tag.
		/// </summary>
		[Setting(DisplayText = "<inheritdoc />")]
		[Description("The template for the <inheritdoc /> tag. Enter one space " + 
      			"to render the tag.")]
		[DefaultValue("")]
		[Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(UITypeEditor))]
        [Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
		public string InheritdocTemplate
		{
			get { return m_strInheritdocTemplate; }
			set	{ m_strInheritdocTemplate = value; }
		}

		/// <summary>
		/// Gets or sets the template for the <c>author</c> tag.
		/// </summary>
		[Setting(DisplayText = "<author>")]
		[Description("The template for the <author> tag.")]
		[DefaultValue("")]
		[Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(UITypeEditor))]
        [Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
		public string AuthorTemplate
		{
			get { return m_strAuthorTemplate; }
			set	{ m_strAuthorTemplate = value; }
		}

		/// <summary>
		/// Gets or sets the template for the <c>remarks</c> tag.
		/// </summary>
		[Setting(DisplayText = "<remarks>")]
		[Description("The template for the <remarks> tag.")]
		[DefaultValue("")]
		[Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(UITypeEditor))]
        [Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
		public string RemarksTemplate
		{
			get { return m_strRemarksTemplate; }
			set	{ m_strRemarksTemplate = value; }
		} 
		
		/// <summary>
		/// Gets or sets the template for the <tt>param</tt> tag at array index 0.
		/// </summary>
		[Setting(DisplayText = "<param> [0]")]
		[Description("The template for the <returns> tag at index 0.")]
		[DefaultValue("")]
		[Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(UITypeEditor))]
        [Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
		public string ParameterTemplate0
		{
			get { return m_strParameterTemplate0; }
			set	{ m_strParameterTemplate0 = value; }
		} 
		
		/// <summary>
		/// Gets or sets the template for the <tt>param</tt> tag at array index 1.
		/// </summary>
		[Setting(DisplayText = "<param> [1]")]
		[Description("The template for the <returns> tag at index 1.")]
		[DefaultValue("")]
		[Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(UITypeEditor))]
        [Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
		public string ParameterTemplate1
		{
			get { return m_strParameterTemplate1; }
			set	{ m_strParameterTemplate1 = value; }
		} 

		/// <summary>
		/// Gets or sets the template for the <tt>param</tt> tag at array index 2.
		/// </summary>
		[Setting(DisplayText = "<param> [2]")]
		[Description("The template for the <returns> tag at index 2.")]
		[DefaultValue("")]
		[Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(UITypeEditor))]
        [Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
		public string ParameterTemplate2
		{
			get { return m_strParameterTemplate2; }
			set	{ m_strParameterTemplate2 = value; }
		} 

		/// <summary>
		/// Gets or sets the template for the <tt>param</tt> tag at array index 3.
		/// </summary>
		[Setting(DisplayText = "<param> [3]")]
		[Description("The template for the <returns> tag at index 3.")]
		[DefaultValue("")]
		[Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(UITypeEditor))]
        [Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
		public string ParameterTemplate3
		{
			get { return m_strParameterTemplate3; }
			set	{ m_strParameterTemplate3 = value; }
		} 

		/// <summary>
		/// Gets or sets the template for the <tt>param</tt> tag at array index 4.
		/// </summary>
		[Setting(DisplayText = "<param> [4]")]
		[Description("The template for the <returns> tag at index 4.")]
		[DefaultValue("")]
		[Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(UITypeEditor))]
        [Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
		public string ParameterTemplate4
		{
			get { return m_strParameterTemplate4; }
			set	{ m_strParameterTemplate4 = value; }
		} 

		#endregion

		#region Match conditions

		/// <summary>
		/// Gets or sets the TypeScript method's return type condition.
		/// </summary>
		[Setting(DisplayText = "return type {0}.", IsTrigger = true, Index = 0)]
		[Description("The condition for the return type.")]
		[Editor("TalreLio.GhostDoc.Gui.Editors.TypeConditionEditor", typeof(UITypeEditor))]
		[DefaultValue(_MatchConditionAny)]
		public MatchCondition ReturnTypeCondition
		{
			get 
			{ 
				return m_objReturnTypeCondition; 
			}
			set 
			{ 
				// The setter stores a new MatchCondition built from the value rather than the
				// passed object itself.
				m_objReturnTypeCondition = new MatchCondition(value);
			}
		}

		/// <summary>
		/// Gets or sets the TypeScript method's method name condition.
		/// </summary>
		[Setting(DisplayText = "method name {0}.", IsTrigger = true, Index = 1)]
		[Description("The condition for the method name.")]
		[Editor("TalreLio.GhostDoc.Gui.Editors.MethodNameConditionEditor", typeof(UITypeEditor))]
		[DefaultValue(_MatchConditionAny)]
		public MatchCondition MethodNameCondition
		{
			get 
			{ 
				return m_objMethodNameCondition;
			}
			set 
			{
				// Same rule as the return type condition: a new instance is built from the value.
				m_objMethodNameCondition = new MatchCondition(value);
			}
		}

		/// <summary>
		/// Gets or sets the TypeScript method's first parameter condition.
		/// </summary>
		[Setting(DisplayText = "parameter 0: {0}.", IsTrigger = true, Index = 2)]
		[Description("The condition for the parameter 0.")]
		[Editor("TalreLio.GhostDoc.Gui.Editors.ParameterConditionEditor", typeof(UITypeEditor))]
		[DefaultValue(_MatchConditionAny)]
		public ParameterCondition ParameterCondition0
		{
			get 
			{ 
				return m_objParameterConditions0; 
			}
			set 
			{
				// Each parameter condition setter stores a new ParameterCondition built from the
				// value, not the caller's object.
				m_objParameterConditions0 = new ParameterCondition(value);
			}
		}
		
		/// <summary>
		/// Gets or sets the TypeScript method's second parameter condition.
		/// </summary>
		[Setting(DisplayText = "parameter 1: {0}.", IsTrigger = true, Index = 3)]
		[Description("The condition for the parameter 1.")]
		[Editor("TalreLio.GhostDoc.Gui.Editors.ParameterConditionEditor", typeof(UITypeEditor))]
		[DefaultValue(_MatchConditionAny)]
		public ParameterCondition ParameterCondition1
		{
			get 
			{ 
				return m_objParameterConditions1; 
			}
			set 
			{
				m_objParameterConditions1 = new ParameterCondition(value);
			}
		}
		
		/// <summary>
		/// Gets or sets the TypeScript method's third parameter condition.
		/// </summary>
		[Setting(DisplayText = "parameter 2: {0}.", IsTrigger = true, Index = 4)]
		[Description("The condition for the parameter 2.")]
		[Editor("TalreLio.GhostDoc.Gui.Editors.ParameterConditionEditor", typeof(UITypeEditor))]
		[DefaultValue(_MatchConditionAny)]
		public ParameterCondition ParameterCondition2
		{
			get 
			{ 
				return m_objParameterConditions2; 
			}
			set 
			{
				m_objParameterConditions2 = new ParameterCondition(value);
			}
		}
		
		/// <summary>
		/// Gets or sets the TypeScript method's fourth parameter condition.
		/// </summary>
		[Setting(DisplayText = "parameter 3: {0}.", IsTrigger = true, Index = 5)]
		[Description("The condition for the parameter 3.")]
		[Editor("TalreLio.GhostDoc.Gui.Editors.ParameterConditionEditor", typeof(UITypeEditor))]
		[DefaultValue(_MatchConditionAny)]
		public ParameterCondition ParameterCondition3
		{
			get 
			{ 
				return m_objParameterConditions3; 
			}
			set 
			{
				m_objParameterConditions3 = new ParameterCondition(value);
			}
		}
		
		/// <summary>
		/// Gets or sets the TypeScript method's fifth parameter condition.
		/// </summary>
		[Setting(DisplayText = "parameter 4: {0}.", IsTrigger = true, Index = 6)]
		[Description("The condition for the parameter 4.")]
		[Editor("TalreLio.GhostDoc.Gui.Editors.ParameterConditionEditor", typeof(UITypeEditor))]
		[DefaultValue(_MatchConditionAny)]
		public ParameterCondition ParameterCondition4
		{
			get 
			{ 
				return m_objParameterConditions4; 
			}
			set 
			{
				m_objParameterConditions4 = new ParameterCondition(value);
			}
		}

		#endregion

		#endregion
	}
}
