using System;

using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing
{
	#region ExpressionNode3

	internal sealed partial class ExpressionNode3 : ExpressionBase
	{
		#region MayBeLambdaParameters

		/// <summary>
		/// Returns true if [LOOK AHEAD METHOD]
		/// the coming tokens form a parameter list followed by the lambda operator.
		/// </summary>
		/// <param name="firstToken">The first token.</param>
		/// <param name="secondToken">The token after the first one.</param>
		/// <returns></returns>
		private bool MayBeLambdaParameters(IToken firstToken, IToken secondToken)
		{
			// Cheap early exit: a first token of type 2 goes straight to the trial parse, type 1
			// needs a suitable second token, and anything else is rejected.
			if (firstToken.Type != 2)
			{
				if (firstToken.Type != 1)
				{
					return false;
				}

				if (secondToken.Type != 1 &&
					!secondToken.Equals(Token2.Punctuation6) &&
					!secondToken.Equals(Token2.Punctuation4) &&
					!secondToken.Equals(Token2.Operator2) &&
					!secondToken.Equals(Token2.Operator13) &&
					!secondToken.Equals(Token2.Operator11))
				{
					return false;
				}
			}

			// Remember where the lookahead starts, so the finally block can rewind to this token
			// whatever the outcome.
			IToken currentToken = CompilationUnit.NextToken;
			CompilationUnit.SetStartToken(currentToken);

			// The trial parse may throw on input that is not a lambda, so UI logging is switched
			// off while it runs and restored in finally.
			bool isLogToUI = TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.IsLogToUI;
			TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.IsLogToUI = false;
			try
			{
				CompilationUnit.Step(Token2.Punctuation2);

				// Each pass takes an optional Punctuation7 separator, an optional Keyword57 or
				// Keyword58, a type and then a type-1 token.
				while (CompilationUnit.NextToken.Equals(Token2.Punctuation7) ||
					CompilationUnit.NextToken.Type == 2 ||
					CompilationUnit.NextToken.Type == 1)
				{
					if (CompilationUnit.NextToken.Equals(Token2.Punctuation7))
					{
						CompilationUnit.Step(Token2.Punctuation7);
					}

					if (CompilationUnit.NextToken.Equals(Token2.Keyword57) ||
						CompilationUnit.NextToken.Equals(Token2.Keyword58))
					{
						CompilationUnit.Step();
					}

					ReturnTypeParser typeParser = new ReturnTypeParser();
					// A failed type parse ends the loop; the tail check below alone decides the
					// result.
					if (!typeParser.TryParseType(CompilationUnit))
					{
						break;
					}

					// A type not followed by a type-1 token ends the loop without consuming
					// further.
					if (CompilationUnit.NextToken.Type != 1)
					{
						break;
					}

					CompilationUnit.Step(1);
				}

				// True only when the list is closed by Punctuation3 followed directly by
				// Operator10 and Operator12.
				if (CompilationUnit.NextToken.Equals(Token2.Punctuation3) &&
					CompilationUnit.LookUpToken(1).Equals(Token2.Operator10) &&
					CompilationUnit.LookUpToken(2).Equals(Token2.Operator12))
				{
					return true;
				}
			}
			catch (Exception)
			{
			}
			finally
			{
				// Rewinding here makes the method look ahead only: on true, false or exception,
				// the caller sees no tokens consumed.
				CompilationUnit.SetStartToken(currentToken);

				TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.IsLogToUI = isLogToUI;
			}

			return false;
		}
		#endregion
		
	}
	#endregion

	#region ClassCore

	/// <summary>
	/// Abstract implementation of the IDecoration interface.
	/// </summary>
	internal abstract class ClassCore : IDecoration, IComparable
	{
		protected MemberModifiers modifiers;
		protected AttributeSectionCollection attributeSections;

		protected ClassCore()
		{
		}



		/// <summary>
		/// The modifiers of this member
		/// </summary>
		public virtual MemberModifiers Modifiers 
		{
			get
			{
				return modifiers;
			}
			set
			{
				modifiers = value;
			}
		}
		/// <summary>
		/// The attributes of this member
		/// </summary>
		public virtual AttributeSectionCollection Attributes 
		{
			get
			{
				// Created on first read, so Attributes never returns null; reading it, even from a
				// comparison, allocates an empty collection.
				if (attributeSections == null)
				{
					attributeSections = new AttributeSectionCollection();
				}
				return attributeSections;
			}
		}

		#region Is Memberfunctions

		/// <summary>
		/// Returns true if the MemberModifier is set to Abstract.
		/// </summary>
		/// <value></value>
		public bool IsAbstract {
			get {
				return (modifiers & MemberModifiers.Abstract) == MemberModifiers.Abstract;
			}
		}
		/// <summary>
		/// Returns true if the MemberModifier is set to Sealed.
		/// </summary>
		/// <value></value>
		public bool IsSealed {
			get {
				return (modifiers & MemberModifiers.Sealed) == MemberModifiers.Sealed;
			}
		}
		/// <summary>
		/// Returns true if the MemberModifier is set to static.
		/// </summary>
		/// <value></value>
		public bool IsStatic {
			get {
				return (modifiers & MemberModifiers.Static) == MemberModifiers.Static;
			}
		}
		/// <summary>
		/// Returns true if the MemberModifier is set to Virtual.
		/// </summary>
		/// <value></value>
		public bool IsVirtual {
			get {
				return (modifiers & MemberModifiers.Virtual) == MemberModifiers.Virtual;
			}
		}
		/// <summary>
		/// Returns true if the MemberModifier is set to Public.
		/// </summary>
		/// <value></value>
		public bool IsPublic {
			get {
				return (modifiers & MemberModifiers.Public) == MemberModifiers.Public;
			}
		}
		/// <summary>
		/// Returns true if the MemberModifier is set to Protected.
		/// </summary>
		/// <value></value>
		public bool IsProtected {
			get {
				return (modifiers & MemberModifiers.Protected) == MemberModifiers.Protected;
			}
		}
		/// <summary>
		/// Returns true if the MemberModifier is set to Private.
		/// </summary>
		/// <value></value>
		public bool IsPrivate {
			get {
				return (modifiers & MemberModifiers.Private) == MemberModifiers.Private;
			}
		}
		/// <summary>
		/// Returns true if the MemberModifier is set to Internal.
		/// </summary>
		/// <value></value>
		public bool IsInternal {
			get {
				return (modifiers & MemberModifiers.Internal) == MemberModifiers.Internal;
			}
		}

		/// <summary>
		/// Returns true if the MemberModifier is set to Protected | Internal.
		/// </summary>
		public bool IsProtectedInternal
		{
			get 
			{
				return (modifiers & MemberModifiers.ProtectedInternal) == MemberModifiers.ProtectedInternal;
			}
		}
		/// <summary>
		/// Returns true if the MemberModifier is set to literal.
		/// </summary>
		/// <value></value>
		public bool IsLiteral {
			get {
				return (modifiers & MemberModifiers.Literal) == MemberModifiers.Literal;
			}
		}
		/// <summary>
		/// Returns true if the MemberModifier is set to Readonly.
		/// </summary>
		public bool IsReadonly {
			get {
				return (modifiers & MemberModifiers.ReadOnly) == MemberModifiers.ReadOnly;
			}
		}
		
		/// <summary>
		/// Returns true if the MemberModifier is set to Const.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public bool IsSpecialName()
		{
			return (modifiers & MemberModifiers.Const) == MemberModifiers.Const;
		}
		/// <summary>
		/// Returns true if the MemberModifier is set to Override.
		/// </summary>
		public bool IsOverride {
			get {
				return (modifiers & MemberModifiers.Override) == MemberModifiers.Override;
			}
		}

		/// <summary>
		/// Returns true if the MemberModifier is set to Overloads.
		/// </summary>
		public bool IsOverloads
		{
			get 
			{
				return (modifiers & MemberModifiers.Overloads) == MemberModifiers.Overloads;
			}
		}
		/// <summary>
		/// Returns true if the MemberModifier is set to New.
		/// </summary>
		public bool IsNew {
			get {
				return (modifiers & MemberModifiers.New) == MemberModifiers.New;
			}
		}
		/// <summary>
		/// Returns true if the MemberModifier is set to Extern.
		/// </summary>
		public bool IsExtern {
			get {
				return (modifiers & MemberModifiers.Extern) == MemberModifiers.Extern;
			}
		}
		/// <summary>
		/// Returns true if the MemberModifier is set to Partial.
		/// </summary>
		public bool IsPartial {
			get {
				return (modifiers & MemberModifiers.Partial) == MemberModifiers.Partial;
			}
		}
		/// <summary>
		/// Returns true if the MemberModifier is set to Extension.
		/// </summary>
		public bool IsExtension {
			get {
				return (modifiers & MemberModifiers.Extension) == MemberModifiers.Extension;
			}
		}
		#endregion

		#region Comparison members

		/// <summary>
		/// Compares this object with an specific decoration object.
		/// </summary>
		/// <param name="obj">The decoration that is compared with this.</param>
		/// <returns></returns>
		public virtual int CompareDecorations(IDecoration obj)
		{
			if (obj != null)
			{
				int modifiersComparison;
				// if they are equal then compare their attributes
				if ((modifiersComparison = (int)Modifiers - (int)obj.Modifiers) == 0)
				{
					return SequenceComparer.Compare(Attributes, obj.Attributes);
				}
				return modifiersComparison;
			}
			// A null decoration always compares as -1, so this object sorts before it.
			return -1;
		}
		#endregion

		internal static string GetAccessText(MemberModifiers modifiers)
		{
			// Public wins over every other access bit present.
			if ((modifiers & MemberModifiers.Public) == MemberModifiers.Public) 
			{
				return "public";
			}
			// Checked before Internal and Protected, so a value carrying the combined flags yields
			// "family or assembly" rather than "assembly" or "family".
			if ((modifiers & MemberModifiers.ProtectedInternal) == MemberModifiers.ProtectedInternal) 
			{
				return "family or assembly";
			}
			if ((modifiers & MemberModifiers.Internal) == MemberModifiers.Internal)
			{
				return "assembly";
			}
			if ((modifiers & MemberModifiers.Protected) == MemberModifiers.Protected)
			{
				return "family";
			}
			if ((modifiers & MemberModifiers.Private) == MemberModifiers.Private)
			{
				return "private";
			}
			// No access bit set gives an empty string, not null.
			return string.Empty;
		}

		protected internal string QualifyWithGlobalAlias(string text)
		{
			IParserService parserService = (IParserService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IParserService));
			IPropertyService propertyService = (IPropertyService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IPropertyService));
			
			// Both services are fetched before this check, so a null text still needs them to be
			// available.
			if (text == null)
			{
				return string.Empty;
			}

			// Every occurrence of the global namespace text is replaced, with the alias defaulting
			// to "global" when the property is unset.
			return text.Replace(
				parserService.GlobalNamespace, 
				propertyService.GetProperty("GlobalNamespaceAlias", "global"));
		}
		#region IComparable interface implementation

		int IComparable.CompareTo(object obj)
		{
			// Any object that is not an IDecoration becomes null here and so compares as -1.
			return this.CompareDecorations(obj as IDecoration);
		}

		#endregion
	}
	#endregion
}
