using TalreLio.LorvoLor;
using System.Collections.Generic;
using System.Xml;

namespace TalreLio.GhostDoc
{
	/// <summary>
	/// The text options of the configuration, stored as an "Options" element with one child element per option.
	/// </summary>
	public partial class Options
	{
		private const string DefaultTrueAsText = "<c>true</c>";
		private const string DefaultFalseAsText = "<c>false</c>";
		private const string DefaultNullAsText = "<c>null</c>";

		public string TrueAsText { get; set; } = DefaultTrueAsText;

		public string FalseAsText { get; set; } = DefaultFalseAsText;

		public string NullAsText { get; set; } = DefaultNullAsText;

		public string InitialCommentCustomText { get; set; } = string.Empty;

		public string Ellipse { get; set; } = string.Empty;

		public string DocumentCodeViewable { get; set; } = string.Empty;

		public bool SingleLine { get; set; }

		public void Clear()
		{
			new Options().CopyTo(this);
		}

		public void CopyTo(Options options)
		{
			options.TrueAsText = TrueAsText;
			options.FalseAsText = FalseAsText;
			options.NullAsText = NullAsText;
			options.InitialCommentCustomText = InitialCommentCustomText;
			options.Ellipse = Ellipse;
			options.DocumentCodeViewable = DocumentCodeViewable;
			options.SingleLine = SingleLine;
		}

		public void Write(XmlWriter xmlWriter)
		{
			xmlWriter.WriteStartElement("Options");
			xmlWriter.WriteElementString("TrueAsText", TrueAsText);
			xmlWriter.WriteElementString("FalseAsText", FalseAsText);
			xmlWriter.WriteElementString("NullAsText", NullAsText);
			xmlWriter.WriteElementString("InitialCommentCustomText", InitialCommentCustomText);
			xmlWriter.WriteElementString("Ellipse", Ellipse);
			xmlWriter.WriteElementString("DocumentCodeViewable", DocumentCodeViewable);
			xmlWriter.WriteElementString("SingleLine", XmlConvert.ToString(SingleLine));
			xmlWriter.WriteEndElement();
		}

		public void Read(XmlReader xmlReader)
		{
			if (xmlReader.IsEmptyElement)
			{
				xmlReader.Read();
				return;
			}
			if (!xmlReader.IsStartElement("Options"))
			{
				throw new InvalidTagException("Options", xmlReader.Name);
			}
			bool keepReading = xmlReader.Read();
			while (keepReading)
			{
				if (xmlReader.Name == "Options")
				{
					keepReading = false;
					xmlReader.ReadEndElement();
				}
				else if (xmlReader.NodeType == XmlNodeType.Element)
				{
					string name = xmlReader.Name;
					string text = xmlReader.ReadElementString();
					switch (name)
					{
						case "TrueAsText": TrueAsText = text; break;
						case "FalseAsText": FalseAsText = text; break;
						case "NullAsText": NullAsText = text; break;
						case "InitialCommentCustomText": InitialCommentCustomText = text; break;
						case "Ellipse": Ellipse = text; break;
						case "DocumentCodeViewable": DocumentCodeViewable = text; break;
						case "SingleLine": SingleLine = XmlConvert.ToBoolean(text); break;
						default: throw new InvalidTagException(name);
					}
				}
				else
				{
					keepReading &= xmlReader.Read();
				}
			}
		}
	}
}
