/*
 * Buffers tokens pulled from an analyzer so a parser can take them one at a time and peek further
 * ahead. Reading stops for good once the analyzer returns null or a token equal to the `current`
 * token given at construction; the `isLimit` flag records this. `GetNext` removes the front of the
 * buffer and keeps at least one token behind it when it can. `Lookup` indexes the buffer and reads
 * more tokens on demand.
 */
using System;

using TalreLio.CodeObjectModel.Reflection;

namespace Parsing
{
    internal sealed class TokenLookahead : ITokenList
    {
        #region Constructors and destructor

        /// <summary>
        /// Seeds the buffer with `nextToken`, so `Lookup(-1)` returns it before any `GetNext`. If
        /// the seed already equals `current`, no further token is ever read.
        /// </summary>
        public TokenLookahead(IAnalyzer analyzer, IToken current, IToken nextToken)
        {
            this.current = current;
            this.analyzer = analyzer;
            this.tokens = new TokenCollection();
            this.nextToken = nextToken;
            tokens.Add(nextToken);

            if (nextToken.Equals(current))
            {
                isLimit = true;
            }
        }

        public TokenLookahead(IAnalyzer analyzer, IToken current)
        {
            this.current = current;
            this.analyzer = analyzer;
            this.tokens = new TokenCollection();

            nextToken = null;
            IToken nextResult = null;

            // Every exception from the first read except OutOfMemoryException is swallowed.
            // `nextResult` then stays null, which marks the limit and leaves the buffer empty.
            try
            {
                nextResult = analyzer.Next();
            }
            catch (OutOfMemoryException)
            {
                throw;
            }
            catch
            {
            }

            nextToken = nextResult;

            if (nextResult == null || nextResult.Equals(current))
            {
                isLimit = true;
            }

            if (nextResult != null)
            {
                tokens.Add(nextResult);
            }
        }

        #endregion

        #region ITokenList Members

        public void Clear()
        {
            analyzer = null;
            current = null;

            if (nextToken != null)
            {
                nextToken = null;
            }

            tokens.Clear();
        }

        /// <summary>
        /// Replaces the buffer with this single token; `isLimit` is left as it is, so a limit
        /// already reached still blocks further reads.
        /// </summary>
        public void SetStartToken(IToken token)
        {
            nextToken = token;
            tokens.Clear();
            tokens.Add(token);
        }

        public void SetPrevToken(IToken token)
        {
        }

        public void SetLastToken(IToken token)
        {
        }

        public IToken GetNext()
        {
            int count = tokens.Count;

            if (count < 1)
            {
                return null;
            }

            // With only one token left, one more is read before removing it, so a lookahead stays
            // buffered after the call.
            if (count < 2)
            {
                ReadToCurrent();
            }

            // The returned token is kept in `nextToken`, which is what `Lookup(-1)` hands back
            // afterwards.
            nextToken = tokens[0];
            tokens.RemoveAt(0);

            return nextToken;
        }

        public IToken Lookup(int which)
        {
            if (-1 == which)
            {
                return nextToken;
            }

            int count = tokens.Count;

            // Reads until index `which` exists. With one buffered token and `which` 3, the loop
            // runs for i = 0 and 1 (count becomes 3), and the final read makes count 4, so
            // `tokens[3]` is returned. If a read fails, the final read also fails and null is
            // returned.
            if (count - 1 < which)
            {
                for (int i = count - 1; i < which - 1; i++)
                {
                    if (!ReadToCurrent())
                    {
                        break;
                    }
                }

                // last read
                return ReadToCurrent() ? tokens[tokens.Count - 1] : null;
            }

            return tokens[which];
        }

        #endregion

        #region Methods: Private

        /// <summary>
        /// Returns true when a token was added, even if that token sets the limit, so the limit
        /// token itself can still be returned by `Lookup`.
        /// </summary>
        private bool ReadToCurrent()
        {
            if (isLimit)
            {
                return false;
            }

            IToken token = analyzer.Next();

            if (token == null)
            {
                isLimit = true;
                return false;
            }

            tokens.Add(token);

            if (token.Equals(current))
            {
                isLimit = true;
            }

            return true;
        }

        #endregion

        #region Fields

        private IAnalyzer analyzer;
        private IToken current;
        private TokenCollection tokens;
        private IToken nextToken;
        private bool isLimit;

        #endregion
    }
}
