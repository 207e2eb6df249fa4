using System.Collections.Generic;

namespace TalreLio.Spelling.Parsers
{
    /// <summary>
    /// Chains the filters in the given order behind a source stream: each filter reads the one
    /// before it, and the words come out of the last.
    /// </summary>
    public sealed class PipelineWordStream : IWordStream
    {
        private readonly IWordStream _last;

        public PipelineWordStream(IWordStream source, params FilteringWordStream[] filters)
        {
            _last = source;
            if (filters != null)
            {
                foreach (FilteringWordStream filter in filters)
                {
                    filter.Source = _last;
                    _last = filter;
                }
            }
        }

        public IEnumerable<Word> Words
        {
            get { return _last.Words; }
        }
    }
}
