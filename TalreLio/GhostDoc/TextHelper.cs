using TalreLio.LorvoLor;
using System;
using System.IO;
using System.Text;
using System.Xml;

namespace TalreLio.GhostDoc {
	/// <summary>
	/// Static helpers that clean summary text before it is reused. The private constructor keeps
	/// the class from being instantiated.
	/// </summary>
	public sealed class TextHelper {
		const string _WhenImplementedText1 = "When implemented by a class,";
		const string _WhenImplementedText2 = "When implemented by a derived class,";

		TextHelper() {// Disallow instantiation
		}// TextHelper()

		/// <summary>
		/// Strips one leading "When implemented by a class," or "When implemented by a derived
		/// class," prefix and upper-cases the next character. Whitespace-only or empty input comes
		/// back unchanged, and so does text without either prefix.
		/// </summary>
		public static string RemoveWhenImplementedText(string originalText) {
			//
			// remove 'When implemented...' from existing summary text
			//

			// find first non-whitespace character
			int iFirstNonSpace = 0;
			while (iFirstNonSpace < originalText.Length && char.IsWhiteSpace(originalText[iFirstNonSpace])) {
				++iFirstNonSpace;
			}
			// Text that is all whitespace has nothing to strip, so it comes back as given.
			if (iFirstNonSpace >= originalText.Length) {
				return originalText;
			}

			// remove leading 'When implemented...'
			if (originalText.Substring(iFirstNonSpace).StartsWith(_WhenImplementedText1)) {
				// The shorter prefix is tested first. "When implemented by a derived class," does
				// not start with "When implemented by a class,", so the two tests never shadow
				// each other.
				iFirstNonSpace += _WhenImplementedText1.Length;
			} else if (originalText.Substring(iFirstNonSpace).StartsWith(_WhenImplementedText2)) {
				iFirstNonSpace += _WhenImplementedText2.Length;
			} else {
				return originalText;
			}

			// remove trailing whitespace
			while (iFirstNonSpace < originalText.Length && char.IsWhiteSpace(originalText[iFirstNonSpace])) {
				// Skips the blanks after the prefix, so "When implemented by a class, gets x"
				// becomes "Gets x".
				++iFirstNonSpace;
			}

			// uppercase next character
			return char.ToUpper(originalText[iFirstNonSpace]) + originalText.Substring(iFirstNonSpace + 1);
		}// string RemoveWhenImplementedText(string)

		/// <summary>
		/// Trims indentation from multi-line text by reformatting it as XML. A single line is just
		/// trimmed. Text with no non-empty line returns an empty string.
		/// </summary>
		public static string RemoveExcessWhitespace(string text) {
			//
			// trim whitespace from front of each line
			//
			string[] lines = text.Split(new char[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
			string trimmedLines = string.Empty;

			// remove whitespace based on indention of language elements if any
			if (lines != null && lines.Length > 1) {

				// trim whitespace from language elements
				trimmedLines = IndentXml(text.Trim());

				// trim whitespace from desired lines
				//	lines passed in via side-effect method must be marked with indention characters in order 
				//	to mark them for whitespace adjust
				if (trimmedLines != null && trimmedLines.Length > 0) {
					lines = trimmedLines.Split(new char[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
					for (int i = 0; i < lines.Length; i++) {
						// Each reformatted line gets this marker prefix so later processing can
						// find the lines whose whitespace should be adjusted. Later code depends
						// on the exact string, so it must not change.
						lines[i] = "{D255958A-8513-4226-94B9-080D98F904A1}" + lines[i];
					}
					trimmedLines = string.Join(Environment.NewLine, lines);
				}

			} else if (lines != null && lines.Length == 1) {// if there is only a single line, remove whitespace
				trimmedLines = lines[0].Trim();
			}

			return trimmedLines;
		}// string RemoveExcessWhitespace(string)

		/// <summary>
		/// Re-indents the text as the content of a wrapping &lt;doc&gt; element. Text that does not
		/// parse as XML comes back with its lines trimmed but not re-indented.
		/// </summary>
		static string IndentXml(string text) {
			// place surrounding </doc> tags so that the whitespace
			//	removal will work for inline code elements, etc. (e.g. <see cref="" />), then remove the tags

			if (text != null && text.Trim().Length > 0) {
				string[] lines = text.Split(new string[] { Environment.NewLine, "\n", "\r" }
					, StringSplitOptions.RemoveEmptyEntries);
				if (lines != null && lines.Length > 1) {
					for (int i = 0; i < lines.Length; i++) {
						// Trimming each line first lets the XML writer apply its own indentation
						// instead of keeping the old one.
						lines[i] = lines[i].Trim();
					}
					text = string.Join(Environment.NewLine, lines);
				}
				using (MemoryStream stream = new MemoryStream()) {
					XmlWriterSettings settings = new XmlWriterSettings();
					settings.Indent = true;
					settings.OmitXmlDeclaration = true;
					settings.NewLineOnAttributes = false;
					settings.Encoding = Encoding.Unicode;
					// Auto conformance allows writing a fragment of mixed text and elements rather
					// than a single-rooted document.
					settings.ConformanceLevel = ConformanceLevel.Auto;
					using (XmlWriter writer = XmlWriter.Create(stream, settings)) {
						XmlDocument document = new XmlDocument();
						try {
							// The wrapper element gives inline elements such as <see cref="" /> a
							// common parent, so the whole fragment parses. Only its content is
							// written out, so the wrapper never appears in the result.
							document.LoadXml("<doc>" + Environment.NewLine + text + Environment.NewLine + "</doc>");
							document.FirstChild.WriteContentTo(writer);
						} catch (XmlException) {
							//leave existing un-trimmed content
							return text;
						}

					}
					// The writer has been disposed and flushed by this point, so rewinding lets
					// the reader see the complete output.
					stream.Position = 0;
					using (StreamReader reader = new StreamReader(stream)) {
						return reader.ReadToEnd();
					}
				}
			}

			return text;
		}// string IndentXml(string)

		/// <summary>
		/// Text longer than 64 characters, or text that already holds a line break, gets a newline
		/// on each side so it sits on its own lines inside the tag.
		/// </summary>
		public static string SurroundWithLinefeedsForLongTexts(string text) {
			return (text.Length > 64 || text.IndexOfAny(_LinefeedCharacters) != -1)
				? Environment.NewLine + text + Environment.NewLine : text;
		}// string SurroundWithLinefeedsForLongTexts(string)

		static char[] _LinefeedCharacters = new char[] { '\r', '\n' };

	}// class TextHelper
}
