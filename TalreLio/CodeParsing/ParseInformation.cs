using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing
{
	/// <summary>
	/// Contains information about compilation units.
	/// </summary>
	internal sealed class ParseInformation : IParseInformation
	{
		/// <summary>
		/// Holds the checksum the unit was parsed from; CheckHash compares against it to decide
		/// whether the stored unit still matches the source.
		/// </summary>
		private long m_CheckSum;
		private ICompilationUnit m_CompilationUnit;
        private Languages m_Language;

		public ParseInformation(ICompilationUnit pCompilationUnit, Languages pLanguage, long checkSum)
		{
			this.m_CompilationUnit = pCompilationUnit;
			this.m_Language   = pLanguage;
			this.m_CheckSum         = checkSum;
		}

        public ICompilationUnit CompilationUnit
		{
			get
			{
				return this.m_CompilationUnit;
			}
		}

		/// <summary>
		/// Drops only the unit reference; checksum and language are kept, so CheckHash still
		/// answers after clearing.
		/// </summary>
		public void Clear()
		{
			this.m_CompilationUnit = null;
		}

		/// <summary>
		/// A different hash always fails; with the same hash the languages must match, or the
		/// requested language must be a subset of the stored flags.
		/// </summary>
		public bool CheckHash(long hash, Languages languages)
		{
			bool checkHash = this.m_CheckSum == hash;

            //BEG:FIX CodeItRight does not highlight COM members if code language is VBNET.
            if (checkHash) // if its not same hash - no need to check next
            {
                // We need to check , because previous (checkHash) code does not check
                // if m_Language and language are same
                if (this.m_Language != languages)
                {
                    // e.g. 'VisualBasic | CSharp' in this string m_Language is 'VisualBasic'
                         if ((this.m_Language & languages) == languages)
                         {
                             // With stored flags VisualBasic | CSharp and a request for
                             // VisualBasic, the AND gives VisualBasic, which equals the request,
                             // so the entry is still valid.
                             return true;
                         }
                    return false;             
                }
            }
            //END:FIX CodeItRight does not highlight COM members if code language is VBNET.
            return checkHash;


		}
	}
}
