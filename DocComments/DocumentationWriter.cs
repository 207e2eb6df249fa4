/*
 * Builds a "See also" section into a StringBuilder by passing topic names to a TopicWriter2.
 * WriteMembers first writes a topic for lang, then picks a path by the element's kind.
 * Parser-model type declarations go to the ITypeDeclaration overload. EnvDTE classes, structs and
 * interfaces go to the CodeElements overload, with their Members and FullName read by reflection.
 * Both overloads scan the members found as keys in references, write an AllMembers topic and one
 * topic per member category the first time that category is met, group members by name, and end
 * with an Overload topic for each name shared by two or more grouped members.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using EnvDTE;
using EnvDTE80;
using TalreLio.CodeObjectModel;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;

namespace DocComments
{
	/// <summary>
	/// Implements writer for 'See also' sections
	/// </summary>
	internal sealed class DocumentationWriter
	{
		/// <summary>
		/// Every method writes through this one instance, always together with the caller's result
		/// builder, so all topics land in that builder in the order the calls are made.
		/// </summary>
		private readonly TopicWriter2 topicWriter;

		/// <summary>
		/// Initializes a new instance of the <see cref="DocumentationWriter"/> class.
		/// </summary>
		public DocumentationWriter()
		{
			topicWriter = new TopicWriter2();
		}

		/// <summary>
		/// Writes the see also section.
		/// </summary>
		/// <param name="references">The references.</param>
		/// <param name="lang">The lang.</param>
		/// <param name="element">The element.</param>
		/// <param name="result">The result.</param>
		public void WriteMembers(
			IDictionary<object, System.Text.StringBuilder> references,
			string lang, object element, System.Text.StringBuilder result)
		{
			// This first topic gets no leading newline or indentation; every later topic is
			// preceded by TextUtility.NewLineIndentation and two spaces. An element of any other
			// kind gets only this topic.
			topicWriter.WriteTopic(lang, result);

			if (element is ITypeDeclaration)
			{
				// Both flags are false here, so the parser service is not consulted and only the
				// containing type's own inner members are scanned. lang is passed on as the path,
				// so category topics read e.g. "Methods." + lang.
				WriteClassInterfaceSeeAlso(references,
					(ITypeDeclaration)element, result, lang, false, false);
			}
			else if (element is CodeClass || element is CodeStruct ||
				element is CodeInterface)
			{
				// The as casts turn a result of another type into null, and a null member list
				// makes the callee return before writing anything.
				WriteClassInterfaceSeeAlso(references,
					ReflectionUtility.GetProperty("Members", element) as CodeElements,
					result, ReflectionUtility.GetProperty("FullName", element) as string, lang,
					false, false);
			}
		}

		/// <summary>
		/// Works on the type that contains class_ (its Parent taken as an IClassInterface), not on
		/// class_ itself. If that parent is not an IClassInterface or has no inner member
		/// collection, nothing is written.
		/// </summary>
		private void WriteClassInterfaceSeeAlso(
			IDictionary<object, System.Text.StringBuilder> references,
			ITypeDeclaration class_, System.Text.StringBuilder result,
			string path, bool inheritedMembers, bool hideUnderlines)
		{
			IClassInterface parent1 = class_.Parent as IClassInterface;
			if (parent1 != null)
			{
				MemberCollection innerMembers = parent1.InnerMembers;
				if (innerMembers != null)
				{
					Dictionary<string, MemberCollection> memberDictionary =
						new Dictionary<string, MemberCollection>();
					MemberCollection inheritedMembers2 = null;

					// Inherited members are gathered only when a flag is set. The parser service
					// first refreshes the parent's base types and members before
					// GetInheritedMembers is called, using the project's case sensitivity, which
					// defaults to true when no project file or project is known.
					if (inheritedMembers || hideUnderlines)
					{
						bool caseSensitive = true;
						if (class_.ProjectFile != null)
						{
							if (class_.ProjectFile.Project != null)
							{
								caseSensitive = class_.ProjectFile.Project.CaseSensitive;
							}
						}

						IParserService service = (IParserService)ServiceManager.Services.
							GetService(typeof(IParserService));
						service.UpdateClassInterfaceBaseTypesAndMembers(
							parent1, caseSensitive, false);
						
						inheritedMembers2 = parent1.GetInheritedMembers(inheritedMembers, hideUnderlines);
					}

					// AllMembers is written when the type has any inner or inherited member, even
					// if none of them is a key in references.
					if ((parent1.InnerMembers != null && parent1.InnerMembers.Count > 0) ||
						(inheritedMembers2 != null && inheritedMembers2.Count > 0))
					{
						result.Append(TextUtility.NewLineIndentation);
						result.Append("  ");
						topicWriter.WriteTopic("AllMembers." + path, result);
					}						

					// Each flag records that its category topic is already written, so each of the
					// five topics appears at most once per call, in the order their categories are
					// first met.
					bool methodFound = false;
					bool operatorFound = false;
					bool propertyFound = false;
					bool eventFound = false;
					bool fieldFound = false;
                    for (int i = 0, count = innerMembers.Count; i < count; i++)
					{						
                        IMember member = innerMembers[i];

						if (references.ContainsKey(member))
						{
							string memberFullyQualifiedName =
								member.FullyQualifiedName;
							// Operators are grouped by OperatorName instead of their fully
							// qualified name, so all overloads of one operator share a key.
							if (member is IOperator)
							{
								memberFullyQualifiedName =
									((IOperator)member).OperatorName;
							}

							if (!memberDictionary.ContainsKey(memberFullyQualifiedName))
							{
								memberDictionary.Add(memberFullyQualifiedName, new MemberCollection());
								memberDictionary[memberFullyQualifiedName].Add(member);
							}
							else
							{
								memberDictionary[memberFullyQualifiedName].Add(member);
							}

							// Checked in order: operators, then methods other than constructors
							// and destructors, then IPropertyBase, events, and fields together
							// with constants. A member takes at most one branch, and one whose
							// category is already found writes nothing.
							if (!operatorFound && member is IOperator)
							{
								operatorFound = true;
								result.Append(TextUtility.NewLineIndentation);
								result.Append("  ");
								topicWriter.WriteTopic("Operators." + path, result);
							}
							else if (!methodFound && member is IMethod &&
								!((IMethod)member).IsConstructor &&
								!((IMethod)member).IsDestructor)
							{
								methodFound = true;
								result.Append(TextUtility.NewLineIndentation);
								result.Append("  ");
								topicWriter.WriteTopic("Methods." + path, result);
							}
							else if (!propertyFound && member is IPropertyBase)
							{
								propertyFound = true;
								result.Append(TextUtility.NewLineIndentation);
								result.Append("  ");
								topicWriter.WriteTopic("Properties." + path, result);
							}
							else if (!eventFound && member is IEvent)
							{
								eventFound = true;
								result.Append(TextUtility.NewLineIndentation);
								result.Append("  ");
								topicWriter.WriteTopic("Events." + path, result);
							}
							else if (!fieldFound && (member is IField ||
								member is IConstant))
							{
								fieldFound = true;
								result.Append(TextUtility.NewLineIndentation);
								result.Append("  ");
								topicWriter.WriteTopic("Fields." + path, result);
							}
						}

						// Once all five category topics exist the scan stops, so later inner
						// members are not added to memberDictionary.
						if (methodFound && operatorFound && propertyFound &&
							eventFound && fieldFound)
						{
							break;
						}
					}

					if (inheritedMembers || hideUnderlines)
					{
						if (inheritedMembers2 != null)
						{
							// Runs only while some category is still missing. Inherited members
							// are keyed by their simple Name, not by FullyQualifiedName, so an
							// inherited "Foo" forms a group apart from an inner "N.C.Foo".
							if (!methodFound || !operatorFound || !propertyFound ||
								!eventFound || !fieldFound)
							{
								int count = inheritedMembers2.Count;
								for (int i = 0; i < count; i++)
								{
									IMember member = inheritedMembers2[i];
								
									string memberName = member.Name;
									if (member is IOperator)
									{
										memberName = ((IOperator)member).OperatorName;
									}

									if (!memberDictionary.ContainsKey(memberName))
									{
										memberDictionary.Add(memberName, new MemberCollection());
										memberDictionary[memberName].Add(member);
									}
									else
									{
										memberDictionary[memberName].Add(member);
									}

									if (!operatorFound && member is IOperator)
									{
										operatorFound = true;
										result.Append(TextUtility.NewLineIndentation);
										result.Append("  ");
										topicWriter.WriteTopic("Operators." + path, result);
									}
									else if (!methodFound && member is IMethod &&
										!((IMethod)member).IsConstructor &&
										!((IMethod)member).IsDestructor)
									{
										methodFound = true;
										result.Append(TextUtility.NewLineIndentation);
										result.Append("  ");
										topicWriter.WriteTopic("Methods." + path, result);
									}
									else if (!propertyFound && member is IPropertyBase)
									{
										propertyFound = true;
										result.Append(TextUtility.NewLineIndentation);
										result.Append("  ");
										topicWriter.WriteTopic("Properties." + path, result);
									}
									else if (!eventFound && member is IEvent)
									{
										eventFound = true;
										result.Append(TextUtility.NewLineIndentation);
										result.Append("  ");
										topicWriter.WriteTopic("Events." + path, result);
									}
									else if (!fieldFound && (member is IField ||
										member is IConstant))
									{
										fieldFound = true;
										result.Append(TextUtility.NewLineIndentation);
										result.Append("  ");
										topicWriter.WriteTopic("Fields." + path, result);
									}

									if (methodFound && operatorFound && propertyFound &&
										eventFound && fieldFound)
									{
										break;
									}
								}
							}
						}
					}

					// Holds the fully qualified names of the inherited members. It is empty when
					// inheritedMembers2 is null, which is the case whenever both flags are false.
					Dictionary<string, string> leftNames = GetLeftNameOnlyMembers(inheritedMembers2);

					foreach (string memberName in memberDictionary.Keys)
					{
						MemberCollection members = memberDictionary[memberName];
						// A group counts as overloads only if it has two or more members and at
						// least one of them has parent1 as its Parent, so a group made only of
						// inherited members writes nothing.
						if (members.Count > 1)
						{
							if (!ContainsNoMemberFromClass(parent1, members))
							{
								result.Append(TextUtility.NewLineIndentation);
								result.Append("  ");

								// The generic arity suffix is cut for the link, so "N.C.Foo`1"
								// becomes "N.C.Foo"; a backtick in the type's name is kept. A name
								// with no backtick, or one starting with it, is kept whole.
								int arityIndex = memberName.IndexOf('`', memberName.LastIndexOf('.') + 1);
								string overloadName = arityIndex <= 0
									? memberName
									: memberName.Substring(0, arityIndex);

								//If the member name is unique...
								if (IsMemberNameUnique(
                                    parent1, leftNames, members, memberName))
								{
									// The name already starts with parent1's qualified name, so it
									// is used as is: "N.C.Foo`1" gives "Overload:N.C.Foo".
									topicWriter.WriteTopic("Overload:" + overloadName, result);
								}
								else
								{
									// Here parent1's name is prefixed; with parent "N.C", the
									// inherited key "Bar" gives "Overload:N.C.Bar".
									topicWriter.WriteTopic("Overload:" + parent1.FullyQualifiedName +
										"." + overloadName, result);
								}
							}
						}
					}
				}
			}
		}

	   	/// <summary>
	   	/// Returns true only when memberName is a fully qualified name within parent that is not
	   	/// inherited, and a member of the group is declared by parent.
	   	/// </summary>
	   	private bool IsMemberNameUnique(IClassInterface parent,
            Dictionary<string, string> leftNameMembers,
            MemberCollection members, string memberName)
		{
			// The trailing "." keeps a parent "N.C" from matching a name such as "N.CX.Foo". The
			// comparison is ordinal and therefore case-sensitive.
			if (!leftNameMembers.ContainsKey(memberName) &&
				memberName.StartsWith(parent.FullyQualifiedName + ".", StringComparison.Ordinal))
			{
				if (ContainsMemberFromClass(parent, members))
				{
					return true;
				}
			}
			return false;
		}

		private bool ContainsNoMemberFromClass(
			IClassInterface parent, MemberCollection members)
		{
			// Returns true for an empty collection; members are tested against parent with ==.
			for (int i = 0, count = members.Count; i < count; i++)
			{
				if (members[i].Parent == parent)
				{
					return false;
				}
			}

			return true;
		}

		private bool ContainsMemberFromClass(
			IClassInterface parent, MemberCollection members)
		{
			// Stops at the first member whose Parent is parent, and returns false for an empty
			// collection.
			for (int i = 0, count = members.Count; i < count; i++)
			{
				if (members[i].Parent == parent)
				{
					return true;
				}
			}

			return false;
		}

		private void WriteClassInterfaceSeeAlso(
			IDictionary<object, System.Text.StringBuilder> references,
			CodeElements members, System.Text.StringBuilder result,
			string className, string path, bool inheritedMembers,
			bool hideUnderlines)
		{
			if (members == null)
			{
				return;
			}

			#region Get all code members

			Dictionary<string, Collection<CodeElement>> allMembers =
				new Dictionary<string, Collection<CodeElement>>();

			int memberCount = members.Count;

			// AllMembers is written whenever the collection is non-empty, whether or not any
			// member is referenced.
			if (members.Count > 0)
			{
				result.Append(TextUtility.NewLineIndentation);
				result.Append("  ");
				topicWriter.WriteTopic("AllMembers." + path, result);
			}

			bool methodFound = false;
			bool operatorFound = false;
			bool propertyFound = false;
			bool eventFound = false;
			bool fieldFound = false;
			// CodeElements.Item is indexed from 1 here, so i runs from 1 through memberCount
			// inclusive.
			for (int i = 1; i <= memberCount; i++)
			{
				CodeElement member = members.Item(i);

				if (references.ContainsKey(member))
				{
                    string memberName = member.Name;
                    // Every member that CodeModelHelper.IsOrdinaryFunction accepts is filed under
                    // the single key "#ctor", so two or more of them form one overload group. The
                    // same test keeps them out of the Methods topic below.
                    if (CodeModelHelper.IsOrdinaryFunction(member))
                    {
                        memberName = "#ctor";
                    }

					if (!allMembers.ContainsKey(memberName))
					{
						allMembers.Add(memberName, new Collection<CodeElement>());
						allMembers[memberName].Add(member);
					}
					else
					{
						allMembers[memberName].Add(member);
					}

					// Conversion methods give the Operators topic. Methods takes any other
					// CodeFunction that is neither an ordinary function nor an operator method,
					// and CodeVariable stands for fields.
					if (!operatorFound && CodeModelHelper.IsConversionMethod(member))
					{
						operatorFound = true;
						result.Append(TextUtility.NewLineIndentation);
						result.Append("  ");
						topicWriter.WriteTopic("Operators." + path, result);
					}
					else if (!methodFound && (member is CodeFunction) && 
						!CodeModelHelper.IsOrdinaryFunction(member) &&
						!CodeModelHelper.IsOperatorMethod(member))
					{
						methodFound = true;
						result.Append(TextUtility.NewLineIndentation);
						result.Append("  ");
						topicWriter.WriteTopic("Methods." + path, result);
					}
					else if (!propertyFound && (member is CodeProperty))
					{
						propertyFound = true;
						result.Append(TextUtility.NewLineIndentation);
						result.Append("  ");
						topicWriter.WriteTopic("Properties." + path, result);
					}
					else if (!eventFound && (member is CodeEvent))
					{
						eventFound = true;
						result.Append(TextUtility.NewLineIndentation);
						result.Append("  ");
						topicWriter.WriteTopic("Events." + path, result);
					}
					else if (!fieldFound && (member is CodeVariable))
					{
						fieldFound = true;
						result.Append(TextUtility.NewLineIndentation);
						result.Append("  ");
						topicWriter.WriteTopic("Fields." + path, result);
					}
				}

				// As in the parser-model overload, the scan stops once all five topics are
				// written, leaving later members ungrouped.
				if (methodFound && operatorFound && propertyFound && eventFound &&
					fieldFound)
				{
					break;
				}
			}

			#endregion

			#region Write extended see also section with overloads

			foreach (string memberName in allMembers.Keys)
			{
				Collection<CodeElement> cee = allMembers[memberName];
				if (cee.Count > 1)
				{
					result.Append(TextUtility.NewLineIndentation);
					result.Append("  ");

					// The cut is at the first backtick anywhere in the name, and the link always
					// carries className, with no check of which type declares the members. With
					// className "N.C", the key "Foo`1" gives "Overload:N.C.Foo".
					string overloadName = memberName.IndexOf('`') <= 0
						? memberName
						: memberName.Substring(0, memberName.IndexOf('`'));

					topicWriter.WriteTopic("Overload:" + className + "." + overloadName, result);
				}
			}

			#endregion
		}

		/// <summary>
		/// Gets the left name only.
		/// </summary>
		/// <param name="members">The members.</param>
		/// <returns></returns>
		private Dictionary<string, string> GetLeftNameOnlyMembers(MemberCollection members)
		{
			// Each member's FullyQualifiedName maps to itself, so the dictionary serves as a set
			// for ContainsKey lookups. Duplicates are skipped, and null or empty input yields a
			// fresh empty dictionary.
			if (members != null)
			{
				if (members.Count > 0)
				{
					Dictionary<string, string> result =
						new Dictionary<string, string>(members.Count);
					for (int i = 0, count = members.Count; i < count; i++)
					{
                        IMember member = members[i];

                        if (!result.ContainsKey(member.FullyQualifiedName))
                        {
                            result.Add(member.FullyQualifiedName, member.FullyQualifiedName);
                        }
					}
					return result;
				}
			}

			return new Dictionary<string, string>();
		}
	}
}
