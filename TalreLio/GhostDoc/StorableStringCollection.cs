/*
 * Extends StringCollection so its strings can be saved to and loaded from XML under configurable
 * root and item tag names. Write emits each string as the text of one item element, and Read
 * appends strings from that layout. ToString and ReadFromString wrap the same two methods for
 * in-memory string round trips.
 */
using TalreLio.LorvoLor;
using System.Collections.Specialized;
using System.IO;
using System.Text;
using System.Xml;

namespace TalreLio.GhostDoc {
	public class StorableStringCollection : StringCollection {
		readonly string m_strRootTagName;
		readonly string m_strItemTagName;

		public void Write(XmlWriter xmlWriter) {
			xmlWriter.WriteStartElement(m_strRootTagName);
			foreach (string text in this) {
				xmlWriter.WriteElementString(m_strItemTagName, text);
			}
			xmlWriter.WriteEndElement();
		}// void Write(XmlWriter)
		/// <summary>
		/// Expects the reader on the root element. An empty element of any name is consumed and
		/// nothing is added.
		/// </summary>
		public void Read(XmlReader xmlReader) {
			if (xmlReader.IsEmptyElement) {
				xmlReader.Read();
				return;
			}
			if (!xmlReader.IsStartElement(m_strRootTagName)) {
				throw new InvalidTagException(m_strRootTagName, xmlReader.Name);
			}
			string value;
			bool keepReading = xmlReader.Read();
			while (keepReading) {
				if (xmlReader.Name == m_strItemTagName) {
					// ReadElementString reads the item's text and moves past its end tag, so no
					// separate Read call is needed here.
					value = xmlReader.ReadElementString(m_strItemTagName);
					Add(value);
				} else if (xmlReader.Name == m_strRootTagName) {
					keepReading = false;
					xmlReader.ReadEndElement();
				} else {
					// Non-element nodes such as whitespace are skipped; an unexpected element
					// raises InvalidTagException.
					if (xmlReader.NodeType == XmlNodeType.Element) {
						throw new InvalidTagException(xmlReader.Name);
					}
					keepReading &= xmlReader.Read();
				}
			}
		}// void Read(XmlReader)

		/// <summary>
		/// Appends to the target after its existing strings; the target is not cleared.
		/// </summary>
		public void CopyTo(StorableStringCollection collection) {
			foreach (string text in this) {
				collection.Add(text);
			}
		}// void CopyTo(StorableStringCollection)

		public StorableStringCollection(string rootTagName, string itemTagName) {
			m_strRootTagName = rootTagName;
			m_strItemTagName = itemTagName;
		}// ctr

		/// <summary>
		/// Null or empty input is ignored. Otherwise the string is UTF-8 encoded and read with
		/// external resource resolution disabled.
		/// </summary>
		public void ReadFromString(string xml) {
			if (xml != null && xml.Length > 0) {
				using (MemoryStream memory = new MemoryStream(Encoding.UTF8.GetBytes(xml))) {
					using (StreamReader streamReader = new StreamReader(memory)) {
						using (XmlTextReader xmlTextReader = new XmlTextReader(streamReader)) {
							xmlTextReader.XmlResolver = null;
							this.Read(xmlTextReader);
							return;
						}
					}
				}
			}
		}// void ReadFromString(string)

		/// <summary>
		/// Disposing the writers flushes the output before the buffer is copied. An empty buffer
		/// yields an empty string.
		/// </summary>
		public override string ToString() {
			using (MemoryStream memory = new MemoryStream()) {
				using (StreamWriter streamWriter = new StreamWriter(memory)) {
					using (XmlTextWriter xmlTextWriter = new XmlTextWriter(streamWriter)) {
						this.Write(xmlTextWriter);
					}
				}
				byte[] buffer = memory.ToArray();
				if (buffer != null && buffer.Length > 0) {
					return Encoding.UTF8.GetString(buffer);
				}
			}
			return string.Empty;
		}// string ToString()
	}// class StorableStringCollection
}// namespace
