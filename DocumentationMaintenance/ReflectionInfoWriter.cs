/*
 * Builds XML "api" fragments that describe code elements for help generation and appends each one
 * to a caller-supplied StringBuilder. Input can come from the product's own code model
 * (INamespace, INamespaceDeclaration, ITypeDeclaration, IMember) or from Visual Studio's EnvDTE
 * code model (CodeNamespace, CodeClass2, CodeFunction and the rest). The public methods read the
 * naming method and inheritance scopes from the active help configuration, then dispatch on the
 * object's runtime type. For types, the main topic is followed by per-category member-list
 * fragments and overload-group fragments. The types dictionary acts as a filter: only members that
 * are keys in it are listed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using System.Xml;
using EnvDTE;
using EnvDTE80;
using TalreLio.GhostDoc;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Spelling.Services;

namespace DocumentationMaintenance
{
    /// <summary>
    /// A manager for working with a solution's reflection information.
    /// </summary>
    internal sealed class ReflectionInfoWriter
    {
        /// <summary>
        /// Shared settings for every XmlWriter created here. Each fragment gets its own short-lived
        /// writer over the same StringBuilder, so these settings control how all fragments look and
        /// join together.
        /// </summary>
        readonly XmlWriterSettings _settings;

        /// <summary>
        /// Creates an instance of the ReflectionInfoWriter class.
        /// </summary>
        public ReflectionInfoWriter()
        {
            _settings = new XmlWriterSettings();

            // Many writers append to one buffer, so each one must skip the XML declaration.
            // Otherwise the concatenated output would contain several declarations between the
            // fragments.
            _settings.OmitXmlDeclaration = true;
            _settings.Indent = true;
            // Keeps attributes on the element's own line while Indent still breaks child elements
            // onto separate lines.
            _settings.NewLineOnAttributes = false;
        }

        /// <summary>
        /// Writes the reflection information for the namespaces of an assembly.
        /// </summary>
        /// <param name="types">The list of child objects and their parents.</param>
        /// <param name="assemblyFile">The assembly file.</param>
        /// <param name="namespaces">The namespaces in the assembly.</param>
        /// <param name="project">The project that defines the assembly.</param>
        /// <param name="result">The buffer to write the information to.</param>
        /// <param name="language">The language of the assembly.</param>
        public void WriteNamespaceReflectionInfo(IDictionary<object, StringBuilder> types,
			string assemblyFile, Collection<CodeNamespace> namespaces,
			IProject project, StringBuilder result, CodeLanguage language)
        {
            // Stays the default when the property service or its help configurations are not
            // available.
            HelpFileNamingMethod naming = HelpFileNamingMethod.MemberName;
            SolutionPropertyService service = (SolutionPropertyService)
                ServiceManager.Services.GetService(typeof(SolutionPropertyService));

            // Both the service and its HelpConfigurations can be null. In either case the default
            // naming method is used and nothing further is read.
            if (service != null)
            {
                if (service.HelpConfigurations != null)
                {
                    // The configuration is looked up by the ActiveConfiguration key, so only the
                    // currently active help configuration affects the output.
                    naming = service.HelpConfigurations._helpConfigurations[
                        service.HelpConfigurations.ActiveConfiguration].NamingMethod;
                }
            }

            // The writer appends straight into the caller's buffer, after any text already in it.
            XmlWriter writer = XmlWriter.Create(result, _settings);

            try
            {
                // Every fragment produced by this class is wrapped in a single "api" element, so
                // each writer produces exactly one root.
                writer.WriteStartElement("api");

                HelpTopicWriter.WriteNamespaceTopic(naming, assemblyFile, namespaces,
					writer, CodeLanguage.CSharp);

                writer.WriteEndElement();
            }
            finally
            {
                if (writer != null)
                {
                    // Closing flushes the writer's buffered output into result. Text appended to
                    // result after this point lands after the fragment, not inside it.
                    writer.Close();
                }
            }
        }

        /// <summary>
        /// Writes all the reflection information for an object.
        /// </summary>
        /// <param name="values">The other code objects.</param>
        /// <param name="types">The list of child objects and their parents.</param>
        /// <param name="obj">The object to get the information for.</param>
        /// <param name="assemblyFile">The assembly file.</param>
        /// <param name="project">The project where the object is defined.</param>
        /// <param name="result">The information for the object.</param>
        /// <param name="language">The language of the types.</param>
        /// <param name="others">Other code objects.</param>
        public void WriteObjectReflectionInfo(
			Hashtable values, IDictionary<object, StringBuilder> types,
			object obj, string assemblyFile, IProject project, StringBuilder result,
			CodeLanguage language, ApiTopicWriter.MemberSource others)
        {
            // Defaults used when no help configuration is available: member-name naming, and both
            // inherited scopes switched on.
            HelpFileNamingMethod naming = HelpFileNamingMethod.MemberName;
            bool inherited = true;
            bool references = true;
            SolutionPropertyService service = (SolutionPropertyService)
                ServiceManager.Services.GetService(typeof(SolutionPropertyService));

            if (service != null)
            {
                if (service.HelpConfigurations != null)
                {
                    // Inherited and InheritedFromReferences from the active configuration's
                    // IncludeScopes are passed on as the inherited and references flags. They
                    // decide which inherited members appear in the member lists.
                    inherited = service.HelpConfigurations._helpConfigurations[
                        service.HelpConfigurations.ActiveConfiguration].IncludeScopes.Inherited;

                    references = service.HelpConfigurations._helpConfigurations[
                        service.HelpConfigurations.ActiveConfiguration].IncludeScopes.InheritedFromReferences;

                    naming = service.HelpConfigurations._helpConfigurations[
                        service.HelpConfigurations.ActiveConfiguration].NamingMethod;
                }
            }

            ServiceManager.Services.GetService(typeof(ApiTopicWriter));

            // The main topic for obj is written first. Member lists and overload groups are
            // appended after this writer is closed.
            XmlWriter writer = XmlWriter.Create(result, _settings);

            try
            {
                // Only the first matching branch runs. The product's model interfaces are tested
                // before the EnvDTE types, so an object implementing both is written through its
                // own WriteReflectionInfo. If obj matches no branch, the writer is closed without
                // having written anything.
                if (obj is INamespace)
                {
                    writer.WriteStartElement("api");
                    ((INamespace)obj).WriteReflectionInfo(naming, writer);
                    writer.WriteEndElement();
                }
                else if (obj is INamespaceDeclaration)
                {
                    writer.WriteStartElement("api");
                    ((INamespaceDeclaration)obj).WriteReflectionInfo(naming, writer);
                    writer.WriteEndElement();
                }
                else if (obj is ITypeDeclaration)
                {
                    writer.WriteStartElement("api");
                    ((ITypeDeclaration)obj).WriteReflectionInfo(naming, writer, inherited);
                    writer.WriteEndElement();
                }
                else if (obj is IMember)
                {
                    writer.WriteStartElement("api");
                    ((IMember)obj).WriteReflectionInfo(values, naming, writer);
                    writer.WriteEndElement();
                }
                else if (obj is CodeNamespace)
                {
                    writer.WriteStartElement("api");
                    HelpTopicWriter.WriteNamespaceTopic(naming, (CodeNamespace)obj, writer, language);
                    writer.WriteEndElement();
                }
                else if (obj is CodeClass2)
                {
                    writer.WriteStartElement("api");
                    HelpTopicWriter.WriteClassTopic(naming, (CodeClass2)obj, writer, project, language);
                    writer.WriteEndElement();
                }
                else if (obj is CodeFunction)
                {
                    writer.WriteStartElement("api");
                    HelpTopicWriter.WriteMethodTopic(values, naming, (CodeFunction)obj, writer, project, language);
                    writer.WriteEndElement();
                }
                else if (obj is CodeProperty2)
                {
                    writer.WriteStartElement("api");
                    HelpTopicWriter.WritePropertyTopic(naming, (CodeProperty2)obj, writer, project, language);
                    writer.WriteEndElement();
                }
                else if (obj is CodeVariable)
                {
                    writer.WriteStartElement("api");
                    HelpTopicWriter.WriteFieldTopic(naming, (CodeVariable)obj, writer, project, language);
                    writer.WriteEndElement();
                }
                else if (obj is CodeInterface2)
                {
                    writer.WriteStartElement("api");
                    HelpTopicWriter.WriteInterfaceTopic(naming, (CodeInterface2)obj, writer, project, language);
                    writer.WriteEndElement();
                }
                else if (obj is CodeStruct2)
                {
                    writer.WriteStartElement("api");
                    HelpTopicWriter.WriteStructTopic(naming, (CodeStruct2)obj, writer, project, language);
                    writer.WriteEndElement();
                }
                else if (obj is CodeDelegate2)
                {
                    writer.WriteStartElement("api");
                    HelpTopicWriter.WriteDelegateTopic(naming, (CodeDelegate2)obj, writer, project, language);
                    writer.WriteEndElement();
                }
                else if (obj is CodeEnum)
                {
                    writer.WriteStartElement("api");
                    HelpTopicWriter.WriteEnumTopic(naming, (CodeEnum)obj, writer, project, language);
                    writer.WriteEndElement();
                }
            }
            finally
            {
                if (writer != null)
                {
                    writer.Close();
                }
            }

            // This runs after the writer above has been closed, so the member-list and overload
            // fragments follow the main topic in result. Delegates, enums, namespaces and members
            // get only their main topic.
            if (obj is ITypeDeclaration)
            {
                GetReflectionInformationFromType(naming, types, obj,
                    result, inherited, references);
            }
            else if (obj is CodeClass2)
            {
                // The kind string passed on is the element's reflection name from HelpTopicWriter,
                // computed with the caller's language.
                GetReflectionInformationFromTypeElement(values, naming, types, obj,
                    HelpTopicWriter.GetReflectionName((CodeClass2)obj, language), project,
                    result);
            }
            else if (obj is CodeInterface2)
            {
                GetReflectionInformationFromTypeElement(values, naming, types, obj,
                    HelpTopicWriter.GetReflectionName((CodeInterface2)obj, language), project,
                    result);
            }
            else if (obj is CodeStruct2)
            {
                GetReflectionInformationFromTypeElement(values, naming, types, obj,
                    HelpTopicWriter.GetReflectionName((CodeStruct2)obj, language), project,
                    result);
            }
        }

        /// <summary>
        /// For a product-model type declaration, writes one member-list fragment per category and
        /// one fragment per overload group. Both are built from the members declared on the parent
        /// class or interface, plus inherited members when the scopes allow.
        /// </summary>
        void GetReflectionInformationFromType(
			HelpFileNamingMethod naming, IDictionary<object, StringBuilder> types,
			object obj, StringBuilder result, bool inherited, bool references)
        {
            if (obj is ITypeDeclaration)
            {
                // The members are read from the declaration's Parent, cast to IClassInterface. If
                // the parent is not an IClassInterface, or it has no InnerMembers, nothing is
                // written.
                IClassInterface parentObj = ((ITypeDeclaration)obj).Parent as IClassInterface;

                if (parentObj != null)
                {
                    MemberCollection memberCollection = parentObj.InnerMembers;

                    if (memberCollection != null)
                    {
                        // Maps a grouping name to every member that shares it. This covers
                        // declared and inherited members together, so any key holding more than
                        // one member becomes an overload fragment.
                        Dictionary<string, MemberCollection> overloads = new Dictionary<string, MemberCollection>();
                        MemberCollection allMembers = new MemberCollection();
                        MemberCollection allMethods = new MemberCollection();
                        MemberCollection allOperators = new MemberCollection();
                        MemberCollection allProperties = new MemberCollection();
                        MemberCollection allEvents = new MemberCollection();
                        MemberCollection allFields = new MemberCollection();
                        MemberCollection containingMembers = new MemberCollection();
                        MemberCollection containingMethods = new MemberCollection();
                        MemberCollection containingOperators = new MemberCollection();
                        MemberCollection containingProperties = new MemberCollection();
                        MemberCollection containingEvents = new MemberCollection();
                        MemberCollection containingFields = new MemberCollection();

                        int memberCollectionCount = memberCollection.Count;

                        for (int i = 0; i < memberCollectionCount; i++)
                        {
                            IMember member = memberCollection[i];

                            // Declared members that are not keys in types are skipped entirely.
                            // They join no list and no overload group.
                            if (types.ContainsKey(member))
                            {
                                allMembers.Add(member);

                                string name = member.FullyQualifiedName;

                                // Looks for the generic-arity backtick only after the last dot.
                                // For "Ns.Type.Method`1", the search starts after "Type.", finds
                                // the backtick, and the key becomes "Ns.Type.Method". With no dot,
                                // LastIndexOf gives -1 and the search starts at 0.
                                int arityIndex = name.IndexOf('`', name.LastIndexOf('.') + 1);
                                if (arityIndex > 0)
                                {
                                    name = name.Substring(0, arityIndex);
                                }

                                // Operators are grouped by OperatorName, which replaces the
                                // trimmed qualified name.
                                if (member is IOperator)
                                {
                                    name = ((IOperator)member).OperatorName;
                                }

                                if (!overloads.ContainsKey(name))
                                {
                                    overloads[name] = new MemberCollection();
                                    overloads[name].Add(member);
                                }
                                else
                                {
                                    overloads[name].Add(member);
                                }

                                // IOperator is tested first, so a member that also matches a later
                                // test is filed only under operators. Constructors and destructors
                                // are kept out of the methods list. Unless they match a later
                                // test, they appear only in allMembers.
                                if (member is IOperator)
                                {
                                    allOperators.Add(member);
                                }
                                else if (member is IMethod &&
                                    !((IMethod)member).IsConstructor &&
                                    !((IMethod)member).IsDestructor)
                                {
                                    allMethods.Add(member);
                                }
                                else if (member is IPropertyBase)
                                {
                                    allProperties.Add(member);
                                }
                                else if (member is IEvent)
                                {
                                    allEvents.Add(member);
                                }
                                else if (member is IField || member is IConstant)
                                {
                                    allFields.Add(member);
                                }
                            }
                        }

                        // GetInheritedMembers is called only when at least one scope is on.
                        // Inherited members are not filtered through types.
                        if (inherited || references)
                        {
                            MemberCollection containing = parentObj.GetInheritedMembers(
								inherited, references);
							int containingCount = containing.Count;

							for (int i = 0; i < containingCount; i++)
							{
								IMember member = containing[i];

								containingMembers.Add(member);

								// Inherited members are keyed by their simple Name, with any
								// backtick suffix removed. Declared members are keyed by their
								// qualified name, so the two groups share a key only when the
								// strings match exactly.
								string name = member.Name;

								if (name.IndexOf('`') > 0)
								{
									name = name.Substring(0, name.IndexOf('`'));
								}

								if (member is IOperator)
								{
									name = ((IOperator)member).OperatorName;
								}

								if (!overloads.ContainsKey(name))
								{
									overloads[name] = new MemberCollection();
									overloads[name].Add(member);
								}
								else
								{
									overloads[name].Add(member);
								}

								if (member is IOperator)
								{
									containingOperators.Add(member);
								}
								else if (member is IMethod &&
									!((IMethod)member).IsConstructor &&
									!((IMethod)member).IsDestructor)
								{
									containingMethods.Add(member);
								}
								else if (member is IPropertyBase)
								{
									containingProperties.Add(member);
								}
								else if (member is IEvent)
								{
									containingEvents.Add(member);
								}
								else if (member is IField || member is IConstant)
								{
									containingFields.Add(member);
								}
							}
						}

						// Six fragments in a fixed order: all members, methods, operators,
						// properties, events, fields. Each one is written only if its declared or
						// inherited list is non-empty.
						GetReflectionInformationWriteMembers(naming, result,
							"AllMembers.", "members", parentObj, allMembers,
							containingMembers, inherited);
						GetReflectionInformationWriteMembers(naming, result,
							"Methods.", "Methods", parentObj, allMethods,
							containingMethods, inherited);
						GetReflectionInformationWriteMembers(naming, result,
							"Operators.", "Operators", parentObj, allOperators,
							containingOperators, inherited);
						GetReflectionInformationWriteMembers(naming, result,
							"Properties.", "Properties", parentObj, allProperties,
							containingProperties, inherited);
						GetReflectionInformationWriteMembers(naming, result,
							"Events.", "Events", parentObj, allEvents,
							containingEvents, inherited);
						GetReflectionInformationWriteMembers(naming, result,
							"Fields.", "Fields", parentObj, allFields,
							containingFields, inherited);

						// Groups with a single member are skipped; only real overload sets get a
						// fragment.
						foreach (string key in overloads.Keys)
						{
							MemberCollection overload = overloads[key];

							if (overload.Count > 1)
							{
								// A group is written only when NoMemberBelongsToParent returns
								// false. That means at least one member in the group has parentObj
								// as its Parent.
								if (!NoMemberBelongsToParent(parentObj, overload))
								{
									// A new writer for each group lets every group become its own
									// "api" root. The writer is closed before the next group
									// appends to result.
									XmlWriter writer = XmlWriter.Create(result, _settings);

									try
									{
										// The newline goes straight into result before the writer
										// emits anything, so each fragment starts on a fresh line
										// after the previous one.
										StringBuilder intermediate = result.Append(
											Environment.NewLine);

										writer.WriteStartElement("api");
										parentObj.WriteOverloadMembersReflectionInfo(
											naming, writer, overload);
										writer.WriteEndElement();
									}
									finally
									{
										if (writer != null)
										{
											writer.Close();
										}
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// The EnvDTE counterpart of GetReflectionInformationFromType. It lists the members of a
		/// CodeClass2, CodeInterface2 or CodeStruct2, writes the six category fragments, then
		/// writes every overload group larger than one. The kind string is passed through to
		/// HelpTopicWriter.
		/// </summary>
		void GetReflectionInformationFromTypeElement(
			Hashtable values, HelpFileNamingMethod naming,
			IDictionary<object, StringBuilder> types, object element,
			string kind, IProject project, StringBuilder result)
		{
			// Members is read by reflection, so one path serves classes, interfaces and structs.
			// If the value is not a CodeElements, the as-cast gives null and nothing is written.
			CodeElements elements = ReflectionUtility.GetProperty(
				"Members", element) as CodeElements;

			if (elements != null)
			{
				Dictionary<string, Collection<CodeElement>> overloads =
					new Dictionary<string, Collection<CodeElement>>();
				Collection<CodeElement> allMembers = new Collection<CodeElement>();
				Collection<CodeElement> allMethods = new Collection<CodeElement>();
				Collection<CodeElement> allOperators = new Collection<CodeElement>();
				Collection<CodeElement> allProperties = new Collection<CodeElement>();
				Collection<CodeElement> allEvents = new Collection<CodeElement>();
				Collection<CodeElement> allFields = new Collection<CodeElement>();

				int count = elements.Count;

				// EnvDTE collections are indexed from 1, so the loop runs from 1 to Count
				// inclusive.
				for (int i = 1; i <= count; i++)
				{
					CodeElement member = elements.Item(i);

					// Nested classes, interfaces, structs, delegates and enums are skipped. They
					// are not listed as members of this type.
					if (!(member is CodeClass) &&
						!(member is CodeInterface) &&
						!(member is CodeStruct) &&
						!(member is CodeDelegate) &&
						!(member is CodeEnum))
					{
						// Only elements that are keys in types are listed or grouped.
						if (types.ContainsKey(member))
						{
							allMembers.Add(member);

							string name = member.Name;

							// Every element for which IsOrdinaryFunction is true shares the one
							// key "#ctor", whatever its Name. All such elements therefore form a
							// single group, and they are also kept out of the methods list below.
							if (CodeDomHelper.IsOrdinaryFunction(member))
							{
								name = "#ctor";
							}

							if (!overloads.ContainsKey(name))
							{
								overloads[name] = new Collection<CodeElement>();
								overloads[name].Add(member);
							}
							else
							{
								overloads[name].Add(member);
							}

							// IsSealedFunction is tested first, so matching elements go to
							// operators only. Functions go to methods only when neither
							// IsOrdinaryFunction nor IsOverrideFunction holds for them.
							if (CodeDomHelper.IsSealedFunction(member))
							{
								allOperators.Add(member);
							}
							else if (member is CodeFunction &&
								!CodeDomHelper.IsOrdinaryFunction(member) &&
								!CodeDomHelper.IsOverrideFunction(member))
							{
								allMethods.Add(member);
							}
							else if (member is CodeProperty)
							{
								allProperties.Add(member);
							}
							else if (member is CodeEvent)
							{
								allEvents.Add(member);
							}
							else if (member is CodeVariable)
							{
								allFields.Add(member);
							}
						}
					}
				}

				// Each call writes nothing when its collection is empty, so types without a given
				// category produce no fragment for it.
				GetReflectionInformationWriteMembers(naming, result,
					"AllMembers.", "members", element, kind, allMembers, project,
					CodeLanguage.CSharp);
				GetReflectionInformationWriteMembers(naming, result,
					"Methods.", "Methods", element, kind, allMethods, project,
					CodeLanguage.CSharp);
				GetReflectionInformationWriteMembers(naming, result,
					"Operators.", "Operators", element, kind, allOperators, project,
					CodeLanguage.CSharp);
				GetReflectionInformationWriteMembers(naming, result,
					"Properties.", "Properties", element, kind, allProperties, project,
					CodeLanguage.CSharp);
				GetReflectionInformationWriteMembers(naming, result,
					"Events.", "Events", element, kind, allEvents, project,
					CodeLanguage.CSharp);
				GetReflectionInformationWriteMembers(naming, result,
					"Fields.", "Fields", element, kind, allFields, project,
					CodeLanguage.CSharp);

				// Unlike the product-model path, there is no ownership check here. Every group
				// with more than one element is written, together with the values table.
				foreach (string key in overloads.Keys)
				{
					Collection<CodeElement> overload = overloads[key];

					if (overload.Count > 1)
					{
						XmlWriter writer = XmlWriter.Create(result, _settings);

						try
						{
							StringBuilder intermediate = result.Append(
								Environment.NewLine);

							writer.WriteStartElement("api");
							HelpTopicWriter.WriteOverloadTopic(naming, writer,
								element, overload, project, CodeLanguage.CSharp,
								values);
							writer.WriteEndElement();
						}
						finally
						{
							if (writer != null)
							{
								writer.Close();
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Writes one member-list fragment through the class or interface's own
		/// WriteMembersReflectionInfo. prependName and propertyName are passed through unchanged.
		/// </summary>
		void GetReflectionInformationWriteMembers(
			HelpFileNamingMethod naming, StringBuilder result, string prependName,
			string propertyName, IClassInterface classInterface,
			MemberCollection members, MemberCollection containingMembers,
			bool inherited)
		{
			// A fragment is written when either list has entries, so a type whose members are all
			// inherited still gets one. containingMembers may be null, and then only members
			// counts.
			if (members.Count > 0 ||
				(containingMembers != null && containingMembers.Count > 0))
			{
				XmlWriter writer = XmlWriter.Create(result, _settings);

				try
				{
					StringBuilder intermediate = result.Append(
						Environment.NewLine);

					writer.WriteStartElement("api");
					classInterface.WriteMembersReflectionInfo(naming,
						writer, prependName, propertyName, members,
						containingMembers, inherited);
					writer.WriteEndElement();
				}
				finally
				{
					if (writer != null)
					{
						writer.Close();
					}
				}
			}
		}

		/// <summary>
		/// EnvDTE version: writes one member-list fragment through
		/// HelpTopicWriter.WriteTypeReflectionInfo, and only when members is non-empty.
		/// </summary>
		void GetReflectionInformationWriteMembers(
			HelpFileNamingMethod naming, StringBuilder result, string prependName,
			string propertyName, object element, string kind,
			Collection<CodeElement> members, IProject project,
			CodeLanguage language)
		{
			if (members.Count > 0)
			{
				XmlWriter writer = XmlWriter.Create(result, _settings);

				try
				{
					StringBuilder intermediate = result.Append(
						Environment.NewLine);

					writer.WriteStartElement("api");
					HelpTopicWriter.WriteTypeReflectionInfo(naming, writer, prependName,
						propertyName, element, kind, members, project, language);
					writer.WriteEndElement();
				}
				finally
				{
					if (writer != null)
					{
						writer.Close();
					}
				}
			}
		}

		/// <summary>
		/// Returns true when no member's Parent is the given parent, false as soon as one is. With
		/// an empty collection the loop does not run, and the result is true.
		/// </summary>
		bool NoMemberBelongsToParent(IClassInterface parent, MemberCollection members)
		{
			for (int i = 0, count = members.Count; i < count; i++)
			{
				// Because Parent and parent are both typed as interfaces here, == compares
				// references, so only the same object counts as a match.
				if (members[i].Parent == parent)
				{
					return false;
				}
			}

			return true;
		}
	}
}
