namespace TalreLio.CodeObjectModel.Reflection
{
	/// <summary>
	/// Integer codes for markup tag kinds; EOF and Unknown sit after the real tag kinds.
	/// </summary>
	public sealed class TagType {    
		/// <summary>
		/// The &lt;!DOCTYPE ...&gt; tag
		/// </summary>
		public const int DocTypeTag = 0;
    
		/// <summary>
		/// The &lt;... &gt; tag
		/// </summary>
		public const int OpenTag = 1;
    
		/// <summary>
		/// The &lt;/... &gt; tag
		/// </summary>
		public const int CloseTag = 2;
    
		/// <summary>
		/// The standard text that is not inside any tag
		/// </summary>
		public const int GeneralText = 3;
    
		/// <summary>
		/// The &lt;% @ ... %&gt; tag
		/// </summary>
		public const int DirectiveTag = 4;
    
		/// <summary>
		/// The &lt;% ... %&gt; tag
		/// </summary>
		public const int CodeTag = 5;
    
		/// <summary>
		/// The &lt;!--- ---&gt; tag
		/// </summary>
		public const int HtmlCommentTag = 6;
    
		/// <summary>
		/// The &lt;%--- ---%&gt; tag
		/// </summary>
		public const int ServerCommentTag = 7;
    
		/// <summary>
		/// The &lt;%# ... %&gt; tag
		/// </summary>
		public const int DataBindingTag = 8;
    
		/// <summary>
		/// The &lt;script runat="server"&gt; ... code ... &lt;/script&gt; block
		/// </summary>
		public const int ServerSourceText = 9;
    
		/// <summary>
		/// The &lt;script runat="server"&gt; ... &lt;/script&gt; tag
		/// </summary>
		public const int ServerScriptTag = 10;
    
		/// <summary>
		/// The &lt;% = ... %&gt; tag (the same as &lt;%= ... %&gt;)
		/// </summary>
		public const int CodeExpression = 11;
    
		/// <summary>
		/// The &lt;asp: ... &gt; tags
		/// </summary>
		public const int ControlTag = 12;
    
		/// <summary>
		/// Composite tag that describes the &lt;% ... %&gt; tag
		/// </summary>
		public const int CodeTagOpen = 13;
    
		/// <summary>
		/// Composite tag that describes the &lt;% ... %&gt; tag
		/// </summary>
		public const int CodeTagClose = 14;
    
		/// <summary>
		/// The &lt;%= ... %&gt; tag
		/// </summary>
		public const int AspNetExpression = 15;
    
		/// <summary>
		/// Opening of an XML CDATA section, kept separate from the complete CdataTag.
		/// </summary>
		public const int XmlCdataOpenTag = 16;
    
		public const int EOF = 17;
    
		/// <summary>
		/// An empty tag is a tag with no name and no code part
		/// (that is "&lt;% ... %&gt;" - it has no name and no code part)
		/// </summary>
		public const int EmptyTag = 18;
    
		public const int CdataTag = 19;
    
		public const int Unknown = 20;

		/// <summary>
		/// The names the XAML rules give a self-closing (&lt;... /&gt;) and a closing tag.
		/// </summary>
		public const int Open_Close = EmptyTag;

		public const int Close = CloseTag;
	}
}
