using TalreLio.LorvoLor;
using System;
using System.Collections;
using System.Xml;
using TalreLio.GhostDoc.Import;

namespace TalreLio.GhostDoc {
	/// <summary>
	/// Provides a collection for <see cref="Rule">rules</see>.
	/// </summary>
	public abstract class RuleCollection : System.Collections.CollectionBase,
		 ICollection {
		#region Constructors
		/// <summary>
		/// Creates a new <b>GhostDocRuleCollection</b> object.
		/// </summary>
		protected RuleCollection(RuleConfiguration configuration, string rootTagName) {
			this.m_objConfiguration = configuration;
			this.m_strRootTagName = rootTagName;
		}
		#endregion

		#region Members
		private readonly string m_strRootTagName;

		/// <summary>
		/// The configuration to which this collection belongs to.
		/// </summary>
		private RuleConfiguration m_objConfiguration;

		/// <summary>
		/// Gets the configuration of this collection.
		/// </summary>
		public RuleConfiguration Configuration {
			get {
				return this.m_objConfiguration;
			}
		}

		/// <summary>
		/// Adds a new <b>GhostDocRule</b> to the collection.
		/// </summary>
		public void Add(Rule rule) {
			// Each rule is tied to this collection's configuration when added; Insert and the
			// indexer setter do not do this.
			rule.Configuration = this.m_objConfiguration;
			InnerList.Add(rule);
		}

		/// <summary>
		/// Gets a <b>GhostDocRule</b> at the specified index of the collection.
		/// </summary>
		public Rule this[int index] {
			get {
				return (Rule)InnerList[index];
			}
			set {
				InnerList[index] = value;
			}
		}

		/// <summary>
		/// Returns a rule with a given id, or null if not in the list.
		/// </summary>
		public Rule this[Guid id] {
			get {
				foreach (Rule rule in InnerList) {
					if (rule.ID.Equals(id)) {
						return rule;
					}
				}
				return null;
			}
		}

		/// <summary>
		/// Returns whether a specified rule type is contained in this collection.
		/// </summary>
		public bool Contains(Rule rule) {
			// Membership and lookups compare IDs only, so two rules with the same ID count as the
			// same rule.
			foreach (Rule cur in this) {
				if (cur.ID.Equals(rule.ID)) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns a rule with specific rule name, or null if not in the list.
		/// </summary>
		public Rule FindByName(string ruleName) {
			foreach (Rule cur in this) {
				// The length check is a quick rejection before the case-insensitive comparison.
				if (cur.Name != null
					 && ruleName != null
					 && cur.Name.Length == ruleName.Length
					 && String.Compare(cur.Name, ruleName, true) == 0) {
					return cur;
				}
			}
			return null;
		}

		/// <summary>
		/// Inserts a <b>GhostDocRule</b> to the collection at the specified index.
		/// </summary>
		public void Insert(int index, Rule rule) {
			InnerList.Insert(index, rule);
		}

		/// <summary>
		/// Removes a GhostDocRuleType from the collection.
		/// </summary>
		public void Remove(Rule rule) {
			for (int i = 0; i < Count; i++) {
				if (this[i].ID.Equals(rule.ID)) {
					Remove(i);
					return;
				}
			}
		}

		/// <summary>
		/// Removes a <b>GhostDocRule</b> from the collection at the specified index.
		/// </summary>
		public void Remove(int index) {
			InnerList.RemoveAt(index);
		}

		/// <summary>
		/// Gets the index of a specified GhostDocRule type in the collection.
		/// </summary>
		/// <returns><b>-1</b> if not found in the collection</returns>
		public int IndexOf(Rule rule) {
			for (int i = 0; i < Count; i++) {
				if (this[i].ID.Equals(rule.ID)) {
					return i;
				}
			}
			return -1;
		}

		void ICollection.CopyTo(Array array, int index) {
			InnerList.CopyTo(array, index);
		}

		/// <summary>
		/// Sorts the list of rules by their package priorities.
		/// </summary>
		public void Sort(PriorityInfoCollection priorityInfos) {
			InnerList.Sort(priorityInfos);
		}
		#endregion

		#region Write
		/// <summary>
		/// Writes the collection into an XML stream.
		/// </summary>
		/// <param name="xmlWriter">The XML writer.</param>
		public void Write(XmlWriter xmlWriter) {
			// An empty collection writes nothing at all, not even the root element; Read treats an
			// empty root as empty as well.
			if (InnerList.Count == 0) {
				return;
			}

			xmlWriter.WriteStartElement(this.m_strRootTagName);

			foreach (Rule rule in InnerList) {
				rule.Write(xmlWriter);
			}

			xmlWriter.WriteEndElement();
		}
		#endregion

		#region Read
		/// <summary>
		/// Reads a GhostDocRuleCollection from an XML stream.
		/// </summary>
		public void Read(XmlReader xmlReader) {
			if (xmlReader.IsEmptyElement) {
				xmlReader.Read();
				return;
			}

			if (!xmlReader.IsStartElement(this.m_strRootTagName)) {
				throw new InvalidTagException(this.m_strRootTagName, xmlReader.Name);
			}

			bool bReadContents = xmlReader.Read();

			while (bReadContents) {
				switch (xmlReader.Name) {
					// Rules that cannot be created are left out without error, because
					// CreateInstance then returns null after skipping the element; other failures
					// are wrapped and thrown.
					case "Rule": {
							try {
								Rule rule = Rule.CreateInstance(xmlReader);

								if (rule != null) {
									this.Add(rule);
								}
							} catch (InvalidAttributeValueException exc) {
								throw new Exception("TODO", exc);
							} catch (Exception exc) {
								throw new ApplicationException("Error creating rule instance.", exc);
							}
							break;
						}
					case var tagName when tagName == this.m_strRootTagName: {
							// end of this GhostDocRuleCollection?
							bReadContents = false;
							xmlReader.ReadEndElement();
							break;
						}
					default: {
							bReadContents &= xmlReader.Read();
							break;
						}
				}
			}
		}
		#endregion

	}
}
