using System;
using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing
{
	/// <summary>
	/// Base class for any token
	/// </summary>
	internal abstract class TokenBase
		: IToken
	{
		public abstract bool Equals(IToken t);
		public abstract bool IsLiteral();
		public abstract LiteralType GetLiteralType();

		protected TokenBase()
		{
		}

		/// <summary>
		/// Gets token region
		/// </summary>
		public IRegion Region
		{
			get
			{
				// Returns a clone, so callers can change the result without moving the token's own
				// region.
				return tokenRegion.Clone();
			}
		}

		/// <summary>
		/// Gets token type
		/// </summary>
		public int Type
		{
			get
			{
				return tokenType;
			}
		}

		/// <summary>
		/// Gets token value
		/// </summary>
		public object Value
		{
			get
			{
				return tokenValue;
			}
		}

		/// <summary>
		/// Gets the source text of the token when asked for the original and it is known, else its printed form
		/// </summary>
		public string GetStringRepresentation(bool original)
		{
			if (original && originalText != null)
				return originalText;
			return ToString();
		}

		/// <summary>
		/// Gets and sets original value
		/// </summary>
		public string OriginalValue
		{
			get
			{
				return originalText;
			}
			set
			{
				originalText = value;
			}
		}

		/// <summary>
		/// Gets and sets literal token
		/// </summary>
		public IToken LiteralToken
		{
			get
			{
				return literalToken;
			}
			set
			{
				literalToken = value;
			}
		}

		/// <summary>
		/// Sets end of passed region
		/// </summary>
		public void UpdateEndOfRegion(IRegion region)
		{
			if (null != region)
			{
				// Copies only the end fields; the start of the passed region is left as it was.
				region.EndColumn = tokenRegion.EndColumn;
				region.EndLine = tokenRegion.EndLine;
				region.EndOffset = tokenRegion.EndOffset;
			}
		}

		/// <summary>
		/// Updates end of token region
		/// </summary>
		public void UpdateEndOfTokenRegion(IRegion region)
		{
			if (null != region)
			{
				// Changes the token's own region. Later Region reads return clones of the updated
				// end.
				tokenRegion.EndColumn = region.EndColumn;
				tokenRegion.EndLine = region.EndLine;
				tokenRegion.EndOffset = region.EndOffset;
			}
		}

		protected int tokenType;
		protected object tokenValue;
		protected IRegion tokenRegion;
		protected string originalText;
		private IToken literalToken;
	}
}
