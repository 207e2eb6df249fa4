using TalreLio.GhostDoc;
using System;
using System.Collections.Specialized;
using System.Xml;

namespace TalreLio.LorvoLor
{
	/// <summary>
	/// A class containing all abbreviations supported by LorvoLor.
	/// </summary>
	public class Abbreviations
	{
		/// <summary>
		/// Removes all abbreviations from abbreviations.
		/// </summary>
		public void Clear()
		{
			// Empties the shared store, so a collection returned earlier by GetIncluded sees the
			// change too.
			m_colIncludedAbbreviations.Clear();
		}

		/// <summary>
		/// Copies the abbreviations to the specified collection.
		/// </summary>
		/// <param name="abbreviations">The collection to which the abbreviations are copied.</param>
		public void CopyTo(Abbreviations abbreviations)
		{
			// Names already present in the target are kept, because Include never overwrites an
			// existing entry.
			foreach ( string strName in m_colIncludedAbbreviations.AllKeys )
			{
				abbreviations.Include(strName, m_colIncludedAbbreviations[strName]);
			}
		}

		/// <summary>
		/// Includes the abbreviation.
		/// </summary>
		/// <param name="name">The name of the abbreviation you want to include. This must be what the developer usually writes.</param>
		/// <param name="value">The value of the abbreviation you want to include.</param>
		public void Include(string name, string value)
		{
			// Lookup is by the name exactly as given; a name already present keeps its first
			// value, so duplicates are ignored rather than replaced.
			if ( m_colIncludedAbbreviations[name] == null )
			{
				m_colIncludedAbbreviations.Add(name, value);
			}
		}
		
		/// <summary>
		/// Includes the specified abbreviations.
		/// </summary>
		/// <param name="abbreviations">The abbreviations you want to include.</param>
		public void Include(string[][] abbreviations)
		{
			if ( abbreviations != null )
			{
				foreach ( string[] abbreviation in abbreviations )
				{
					// Each inner array must hold at least two items, name then value; a shorter
					// one throws IndexOutOfRangeException.
					this.Include(abbreviation[ 0 ], abbreviation[ 1 ]);
				}
			}
		}

		/// <summary>
		/// Removes or excludes the specified abbreviation.
		/// </summary>
		/// <param name="name">The abbreviation you want to remove.</param>
		public void Remove(string name)
		{
			m_colIncludedAbbreviations.Remove(name);
		}

		/// <summary>
		/// Verifies whether the specified abbreviation is known.
		/// </summary>
		/// <param name="possibleAbbreviation"></param>
		/// <returns>Returns <see langword="true"/> if <paramref name="possibleAbbreviation"/> is known to be an abbreviation, otherwise <see langword="false"/>.</returns>
		public bool IsAbbreviation(string possibleAbbreviation)
		{
			// Throws on null. Only the known-name check uses the upper-cased form, so a name
			// stored in lower or mixed case is not found here.
			string strUppercaseAbbreviation
				= possibleAbbreviation.ToUpper(System.Globalization.CultureInfo.InvariantCulture);

			// if it is a known abbreviation
			if ( m_colIncludedAbbreviations[ strUppercaseAbbreviation ] != null )
			{
				return true;
			}

			// if an unknown abbreviation has more than 2 letters and has no vowels
			// we assume it is an abbreviation missing in the abbreviation set.
			if ( possibleAbbreviation.Length <= 2 )
			{
				return false;
			}
			
			// The vowel check runs on the original text, so its result depends on the casing of
			// the characters in Characters.EnglishVowels; for example "XML" passes only if no
			// listed vowel appears in it.
			if ( possibleAbbreviation.IndexOfAny( Characters.EnglishVowels ) != -1 )
			{
				return false;
			}

			// Guess for an unlisted name: longer than two characters and no vowel, for example
			// "CTX".
			return true;
		}

		/// <summary>
		/// Returns the value of the specified, well-known abbreviation.
		/// </summary>
		/// <param name="abbreviation">The well-known abbreviation whose value you want to obtain.</param>
		/// <returns>The value of the abbreviation.</returns>
		public string this[string abbreviation]
		{
			get
			{
				// Guessed abbreviations pass this check but have no stored entry, so the lookup
				// below returns null for them.
				if ( !IsAbbreviation(abbreviation) )
				{
					return null;
				}
				
				// Unlike IsAbbreviation, this lookup uses the name as given, not the upper-cased
				// form.
				return m_colIncludedAbbreviations[ abbreviation ];
			}
		}
		
		/// <summary>
		/// Reads the abbreviations from the XML reader.
		/// </summary>
		/// <param name="xmlReader">The reader from which to read.</param>
		public void Read(XmlReader xmlReader)
		{
			m_colIncludedAbbreviations.Read(xmlReader);
		}

		/// <summary>
		/// Writes the abbreviations to the XML writer.
		/// </summary>
		/// <param name="xmlWriter">The writer to which to write.</param>
		public void Write(XmlWriter xmlWriter)
		{
			m_colIncludedAbbreviations.Write(xmlWriter);
		}

		/// <summary>
		/// Returns the included abbreviations.
		/// </summary>
		/// <returns>The included abbreviations.</returns>
		public NameValueCollection GetIncluded()
		{
			// Hands out the live collection, not a copy, so callers can change its contents.
			return m_colIncludedAbbreviations;
		}

		private StorableNameValueCollection m_colIncludedAbbreviations;

		/// <summary>
		/// Deserializes an instance from the XML reader.
		/// </summary>
		/// <param name="xmlReader">The XML reader from which to retrieve the information.</param>
		public Abbreviations(XmlReader xmlReader)
		{
			// The two names given here are used as the element names when reading and writing XML;
			// changing them breaks XML written before.
			m_colIncludedAbbreviations = new StorableNameValueCollection("Abbreviations", "Abbreviation");
			Read(xmlReader);
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Abbreviations"/> class.
		/// </summary>
		public Abbreviations()
		{
			m_colIncludedAbbreviations = new StorableNameValueCollection("Abbreviations", "Abbreviation");
		}

		/// <summary>
		/// Reads the abbreviations from the XML string.
		/// </summary>
		/// <param name="xml">The XML string you want to deserialize.</param>
		public void ReadFromString(string xml)
		{
			// Null or empty input leaves the current contents untouched.
			if ( xml != null && xml.Length > 0 )
			{
				using ( System.IO.MemoryStream stream =
					new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(xml)) )
				{
					using ( System.IO.StreamReader streamReader = new System.IO.StreamReader(stream) )
					{
						using (XmlTextReader xmlReader = new XmlTextReader(streamReader))
						{
							// Resolving no external resources keeps reading from fetching DTDs or
							// entities.
							xmlReader.XmlResolver = null;
							Read(xmlReader);
						}
					}
				}
			}
		}

		/// <summary>
		/// Serializes the object to an XML string.
		/// </summary>
		/// <returns>The serialized object.</returns>
		public override string ToString()
		{
			using ( System.IO.MemoryStream stream = new System.IO.MemoryStream() )
			{
				using ( System.IO.StreamWriter streamWriter = new System.IO.StreamWriter(stream) )
				{
					using ( XmlTextWriter xmlWriter = new XmlTextWriter(streamWriter) )
					{
						Write(xmlWriter);
					}
				}

				// The writer is disposed by now, so every byte has been flushed into the stream
				// before it is copied.
				byte[] buffer = stream.ToArray();
				if ( buffer != null && buffer.Length > 0 )
				{
					// StreamWriter writes UTF-8 by default, with a byte-order mark that GetString
					// keeps at the front of the result.
					return System.Text.Encoding.UTF8.GetString(buffer);
				}
			}
			
			return string.Empty;
		}
	}
}
