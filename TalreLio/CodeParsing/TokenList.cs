using System;
using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing
{
	/// <summary>
	/// Token collection based class.
	/// The token sequence obtained from the analyzer is stored in collection.
	/// </summary>
	internal sealed class TokenList : ITokenList
	{
		IAnalyzer _analyzer;
		IToken _currentToken;
		TokenCollection _tokens;
		IToken _startToken;
		bool _endOfAnalyzer;

		/// <summary>
		/// The start token is buffered first; if it is already the current token, the analyzer is
		/// never read.
		/// </summary>
		public TokenList(IAnalyzer analyzer, IToken currentToken, IToken startToken)
		{			
			_currentToken = currentToken;
			_analyzer = analyzer;

			_tokens = new TokenCollection();
			_startToken = startToken;

			_tokens.Add(startToken);

			if (startToken.Equals(currentToken))
			{
				_endOfAnalyzer = true;
			}
		}

		/// <summary>
		/// Reads one token eagerly as the start; any exception other than OutOfMemoryException is
		/// swallowed and treated as end of input.
		/// </summary>
		public TokenList(IAnalyzer analyzer, IToken currentToken)
		{
			_currentToken = currentToken;
			_analyzer = analyzer;

			_tokens = new TokenCollection();
			_startToken = null;

			IToken tok = null;
			
			try
			{
				tok = _analyzer.Next();
			}
			catch (OutOfMemoryException)
			{
				throw;
			}
			catch
			{
			}

			_startToken = tok;
			// Reaching the current token marks the end, so the analyzer is never read past it.
			if (tok == null || tok.Equals(currentToken))
			{
				_endOfAnalyzer = true;
			}
			
			if (tok != null)
			{
				_tokens.Add(tok);
			}
		}
		
		#region ITokenList Members

		public void Clear()
		{
			_analyzer = null;
			_currentToken = null;
			_startToken = null;
			_tokens.Clear();
		}

		public void SetStartToken(IToken token)
		{
			_startToken = token;
			_tokens.Clear();
			_tokens.Add(token);
		}

		public void SetPrevToken(IToken token)
		{
		}

		public void SetLastToken(IToken token)
		{
		}

		/// <summary>
		/// Returns and removes the front token, keeping at least one token ahead buffered when
		/// possible; returns null once the buffer is empty.
		/// </summary>
		public IToken GetNext()
		{	
			int count = _tokens.Count;

			if (count < 1)
			{
				return null;
			}

			if (count < 2)
			{
				ReadNext();
			}
			
			_startToken = _tokens[0];
			_tokens.RemoveAt(0);
			return _startToken;
		}

		public IToken Lookup(int which)
		{
			// -1 returns the token most recently handed out by GetNext, or the start token before
			// any call.
			if (-1 == which)
			{
				return _startToken;
			}

			int count = _tokens.Count;

			// Reads ahead until index which exists, e.g. count 2 and which 4 reads three tokens;
			// null if the analyzer ends first.
			if (count - 1 < which)
			{
				for (int i = count - 1; i < which - 1; i++)
				{
					ReadNext();
				}
				if (ReadNext())
				{
					return _tokens[_tokens.Count - 1];
				}
				return null;
			}
			return _tokens[which];
		}

		#endregion
		#region Helper methods

		/// <summary>
		/// Request the next token from the analyzer.
		/// </summary>
		/// <returns>Returns true when a token was read; false when the analyzer is exhausted.</returns>
		private bool ReadNext()
		{
			if (_endOfAnalyzer)
			{
				return false;
			}

			// A null token is treated as end of input, as in the constructor.
			IToken tok = _analyzer.Next();
			if (tok == null)
			{
				_endOfAnalyzer = true;
				return false;
			}
			_tokens.Add(tok);
			if (tok.Equals(_currentToken))
			{
				_endOfAnalyzer = true;
			}
			return true;
		}

		#endregion
	}
}
