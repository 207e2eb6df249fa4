/*
 * Writes the help topic names for a type or member into a caller-supplied StringBuilder, sending
 * every entry through one TopicWriter. WriteDocumentation writes the element's own topic and reads
 * the active help configuration's inherited-member flags. It then picks one of three
 * CreateXmlDocForType overloads: one for a code-model ITypeDeclaration, one for an EnvDTE class,
 * struct or interface, and one for a data member that ApiTopicWriter resolves to a symbol through
 * reflection. Each overload writes an AllMembers topic, then a category topic the first time a
 * member of that category is seen, then an Overload topic for names shared by several members. The
 * callerCache dictionary decides which declared members take part.
 */
namespace DocumentationMaintenance
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Text;

	using TalreLio.CodeObjectModel.Reflection;
	using TalreLio.Core.Utils;
	using TalreLio.Spelling.Services;
	using TalreLio.Core.Services;

	internal sealed class MemberDocumentWriter
	{
		#region Fields

		/// <summary>
		/// Method kind numbers compared with the integer read through
		/// MethodSymbolAccessor.MethodKindProperty in the symbol-based overload; only these four
		/// kinds change how a method symbol is keyed or categorized.
		/// </summary>
		private const int ConstructorMethodKind = 1;
		private const int ConversionMethodKind = 2;
		private const int DestructorMethodKind = 4;
		private const int UserDefinedOperatorMethodKind = 9;

		/// <summary>
		/// Every topic line in this class is written through this one writer into the caller's
		/// StringBuilder.
		/// </summary>
		private readonly TopicWriter topicWriter;

		#endregion

		public MemberDocumentWriter()
		{
			topicWriter = new TopicWriter();
		}

		#region Methods

		public void WriteDocumentation(IDictionary<object, StringBuilder> callerCache,
			string topicName, object element, StringBuilder xml, ApiTopicWriter.MemberSource memberSource)
		{
			// The element's own topic comes first, before any member topics the overloads append.
			topicWriter.WriteTopic(topicName, xml);

			// Both flags stay true when the solution property service or its help configurations
			// are unavailable, so inherited members are listed by default.
			bool includeInherited = true;
			bool includeReferences = true;

			var service = (SolutionPropertyService)ServiceManager.Services.GetService(typeof(SolutionPropertyService));
			if (service != null) {
				if (service.HelpConfigurations != null) {
					// Both flags come from the configuration indexed by ActiveConfiguration, and
					// each scope can be switched on its own.
					includeInherited = service.HelpConfigurations._helpConfigurations[
						service.HelpConfigurations.ActiveConfiguration].IncludeScopes.Inherited;
					includeReferences = service.HelpConfigurations._helpConfigurations[
						service.HelpConfigurations.ActiveConfiguration].IncludeScopes.InheritedFromReferences;
				}
			}

			// Order of dispatch matters: a code-model type declaration is tried first, then EnvDTE
			// types, and only then the symbol route; the first two return, so no element is
			// written twice.
			var itd = element as ITypeDeclaration;
			if (itd != null) {
				CreateXmlDocForType(callerCache, itd, xml, topicName,
					includeInherited, includeReferences);
				return;
			}

			if (element is EnvDTE.CodeClass || element is EnvDTE.CodeStruct || element is EnvDTE.CodeInterface) {
				// Members and FullName are read by reflection, so the same call serves the class,
				// struct and interface cases alike.
				var members = ReflectionUtility.GetProperty("Members", element) as EnvDTE.CodeElements;
				string fullName = ReflectionUtility.GetProperty("FullName", element) as string;
				CreateXmlDocForType(callerCache, members, xml,
					fullName, topicName, includeInherited, includeReferences);
				return;
			}

			// Elements that match none of the type cases reach here; nothing more is written if
			// ApiTopicWriter is unavailable or IsDataMember rejects the element.
			var support = (ApiTopicWriter)ServiceManager.Services.GetService(typeof(ApiTopicWriter));
			if (support != null) {
				if (support.IsDataMember(element)) {
					// A semantic model supplied by the caller's MemberSource is preferred;
					// otherwise ApiTopicWriter resolves one from the element.
					object semModel = memberSource != null ?
						memberSource.SemanticModel :
						support.ResolveMember(element);
					// GetDeclaredSymbol is invoked as a static method with the model, the element
					// and a null third argument; a null result ends the call with no further
					// output.
					object symbol = ModelExtensionsReflection.GetGetDeclaredSymbol().Invoke(null,
						new object[] { semModel, element, null });
					if (symbol != null) {
						var params1 = NamespaceOrTypeReflection.GetMembersMethod().Invoke(symbol, null) as IEnumerable;
						if (params1 != null) {
							var items = new List<object>();
							// The members are copied into a list by hand, disposing the enumerator
							// afterwards as foreach would, so the overload can index them and read
							// their count.
							IEnumerator itor = params1.GetEnumerator();
							try {
								while (itor.MoveNext()) {
									object item = itor.Current;
									items.Add(item);
								}
							}
							finally {
								var disposable = itor as IDisposable;
								if (disposable != null) {
									disposable.Dispose();
								}
							}

							// The symbol's full name becomes the prefix of every Overload topic
							// written for this type.
							string itdMethodName = support.BuildFullName(symbol);

							CreateXmlDocForType(callerCache, element, symbol, items, xml,
								itdMethodName, topicName, includeInherited, includeReferences);
						}
					}
				}
			}
		}

		/// <summary>
		/// Creates the XML doc for a type.
		/// </summary>
		/// <param name="callerCache">The caller cache.</param>
		/// <param name="itd">The type declaration.</param>
		/// <param name="xml">The XML.</param>
		private void CreateXmlDocForType(IDictionary<object, StringBuilder> callerCache,
			ITypeDeclaration itd, StringBuilder xml, string topicName,
			bool includeInherited, bool includeReferences)
		{
			// Members are gathered only when the declaration's parent is a class interface with
			// non-null InnerMembers; otherwise nothing beyond the caller's topic is written.
			var ici = itd.Parent as IClassInterface;

			if (ici != null) {
				var memberIc = ici.InnerMembers;
				if (memberIc != null) {
					// Maps a name key to every member sharing it; after both scans, any key
					// holding more than one member is a candidate for an Overload topic.
					var declaredMemberNames = new Dictionary<string, MemberCollection>();

					#region get inherited members

					MemberCollection inheritedMembers = null;

					if (includeInherited || includeReferences) {
						// Case sensitivity defaults to true and is taken from the owning project
						// when the declaration has one.
						bool caseSensitive = true;
						if (itd.ProjectFile != null) {
							if (itd.ProjectFile.Project != null) {
								caseSensitive = itd.ProjectFile.Project.CaseSensitive;
							}
						}
						((IParserService)ServiceManager.Services.GetService(typeof(IParserService))).
							UpdateClassInterfaceBaseTypesAndMembers(ici, caseSensitive, false);
						// The parser service refreshes the class interface's base types and
						// members just before this call, so the refresh must stay ahead of
						// GetInheritedMembers.
						inheritedMembers = ici.GetInheritedMembers(includeInherited, includeReferences);
					}

					#endregion

					// AllMembers is written when either declared or inherited members exist, even
					// if none of them is in callerCache.
					if ((ici.InnerMembers != null && ici.InnerMembers.Count > 0) ||
						(inheritedMembers != null && inheritedMembers.Count > 0)) {
						// Each topic goes on its own line indented by two spaces; the category and
						// overload topics below use the same layout.
						xml.Append(Environment.NewLine);
						xml.Append("  ");
						topicWriter.WriteTopic("AllMembers." + topicName, xml);
					}

					// Each flag lets its category topic be written at most once, when the first
					// matching member is met; because of the else-if chain, one member sets at
					// most one flag per pass.
					bool foundMethod = false;
					bool foundOperator = false;
					bool foundProperty = false;
					bool foundEvent = false;
					bool foundField = false;

					int count = memberIc.Count;
					for (int i = 0; i < count; i++) {
						var member = memberIc[i];
						// Only declared members present in callerCache are grouped or categorized;
						// the rest are skipped.
						if (callerCache.ContainsKey(member)) {
							// Operators are keyed by OperatorName rather than name, so every
							// overload of one operator falls under a single key.
							string nameKey = member.Name;
							if (member is IOperator) {
								nameKey = ((IOperator)member).OperatorName;
							}
							if (!declaredMemberNames.ContainsKey(nameKey)) {
								declaredMemberNames.Add(nameKey, new MemberCollection());
								declaredMemberNames[nameKey].Add(member);
							}
							else {
								declaredMemberNames[nameKey].Add(member);
							}

							if (foundOperator == false && member is IOperator) {
								foundOperator = true;
								xml.Append(Environment.NewLine);
								xml.Append("  ");
								topicWriter.WriteTopic("Operators." + topicName, xml);
							}
							else if (!foundMethod && member is IMethod && !((IMethod)member).IsConstructor && !((IMethod)member).IsDestructor) {
								foundMethod = true;
								xml.Append(Environment.NewLine);
								xml.Append("  ");
								topicWriter.WriteTopic("Methods." + topicName, xml);
							}
							else if (!foundProperty && member is IPropertyBase) {
								foundProperty = true;
								xml.Append(Environment.NewLine);
								xml.Append("  ");
								topicWriter.WriteTopic("Properties." + topicName, xml);
							}
							else if (foundEvent == false && member is IEvent) {
								foundEvent = true;
								xml.Append(Environment.NewLine);
								xml.Append("  ");
								topicWriter.WriteTopic("Events." + topicName, xml);
							}
							else if (!foundField && (member is IField || member is IConstant)) {
								foundField = true;
								xml.Append(Environment.NewLine);
								xml.Append("  ");
								topicWriter.WriteTopic("Fields." + topicName, xml);
							}
						}

						// Once all five categories are found the scan stops, so members after that
						// point are not added to declaredMemberNames and take no part in the
						// Overload topics below.
						if (foundOperator && foundMethod &&
							foundProperty && foundEvent && foundField) {
							break;
						}
					}

					// Inherited members are scanned only while some category is still missing, and
					// unlike the declared scan they are not filtered by callerCache.
					if ((includeInherited || includeReferences) && inheritedMembers != null) {
						if (!foundOperator || !foundMethod ||
							!foundProperty || !foundEvent || !foundField) {
							count = inheritedMembers.Count;
							for (int i = 0; i < count; i++) {
								var member = inheritedMembers[i];
								string nameKey = member.Name;
								if (member is IOperator) {
									nameKey = ((IOperator)member).OperatorName;
								}
								if (!declaredMemberNames.ContainsKey(nameKey)) {
									declaredMemberNames.Add(nameKey, new MemberCollection());
									declaredMemberNames[nameKey].Add(member);
								}
								else {
									declaredMemberNames[nameKey].Add(member);
								}

								if (!foundOperator && member is IOperator) {
									foundOperator = true;
									xml.Append(Environment.NewLine);
									xml.Append("  ");
									topicWriter.WriteTopic("Operators." + topicName, xml);
								}
								else if (!foundMethod && member is IMethod && !((IMethod)member).IsConstructor && !((IMethod)member).IsDestructor) {
									foundMethod = true;
									xml.Append(Environment.NewLine);
									xml.Append("  ");
									topicWriter.WriteTopic("Methods." + topicName, xml);
								}
								else if (!foundProperty && member is IPropertyBase) {
									foundProperty = true;
									xml.Append(Environment.NewLine);
									xml.Append("  ");
									topicWriter.WriteTopic("Properties." + topicName, xml);
								}
								else if (!foundEvent && member is IEvent) {
									foundEvent = true;
									xml.Append(Environment.NewLine);
									xml.Append("  ");
									topicWriter.WriteTopic("Events." + topicName, xml);
								}
								else if (!foundField && (member is IField || member is IConstant)) {
									foundField = true;
									xml.Append(Environment.NewLine);
									xml.Append("  ");
									topicWriter.WriteTopic("Fields." + topicName, xml);
								}

								if (foundOperator && foundMethod &&
									foundProperty && foundEvent && foundField) {
									break;
								}
							}
						}
					}

					// Fully qualified names of the inherited members, which ExactlyInMembers uses
					// to choose the form of an Overload topic.
					var methodsOnly = GetDeclaredMemberMethodsOnly(inheritedMembers);

					foreach (string fullyQualifiedMemberName in declaredMemberNames.Keys) {
						var overloads = declaredMemberNames[fullyQualifiedMemberName];
						if (overloads.Count > 1) {
							// Overload topics are written here only when none of the grouped
							// members has ici as its parent.
							if (!IsOverloadedHere(ici, overloads)) {
								xml.Append(Environment.NewLine);
								xml.Append("  ");
								// Since IsOverloadedHere found no member in this scope,
								// ExactlyInMembers here depends only on whether the key is among
								// the inherited fully qualified names; if so the key stands alone,
								// otherwise it is prefixed with the type's fully qualified name.
								if (ExactlyInMembers(ici, methodsOnly, overloads, fullyQualifiedMemberName)) {
									var name = fullyQualifiedMemberName;
									// A generic arity suffix is cut at the first backtick, e.g.
									// "Convert`2" becomes "Convert"; a backtick at position 0 is
									// left in place.
									int index = fullyQualifiedMemberName.IndexOf('`');
									if (index > 0) {
										name = fullyQualifiedMemberName.Substring(0, index);
									}
									topicWriter.WriteTopic("Overload:" + name, xml);
								}
								else {
									var name = fullyQualifiedMemberName;
									int index = fullyQualifiedMemberName.IndexOf('`');
									if (index > 0) {
										name = fullyQualifiedMemberName.Substring(0, index);
									}
									topicWriter.WriteTopic("Overload:" + ici.FullyQualifiedName + "." +
										name, xml);
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// EnvDTE variant: it works only from the given member collection and fullName, with no
		/// inherited-member scan, and prefixes every Overload topic with fullName.
		/// </summary>
		private void CreateXmlDocForType(IDictionary<object, StringBuilder> callerCache,
			EnvDTE.CodeElements memberIc, StringBuilder xml, string fullName, string topicName,
			bool includeInherited, bool includeReferences)
		{
			if (memberIc != null) {
				var declaredMemberNames = new Dictionary<string, Collection<EnvDTE.CodeElement>>();

				// Here AllMembers depends only on the collection being non-empty.
				if (memberIc.Count > 0) {
					xml.Append(Environment.NewLine);
					xml.Append("  ");
					topicWriter.WriteTopic("AllMembers." + topicName, xml);
				}

				bool foundMethod = false;
				bool foundOperator = false;
				bool foundProperty = false;
				bool foundEvent = false;
				bool foundField = false;

				int count = memberIc.Count;
				// EnvDTE collections are indexed from 1, so the loop runs from 1 to Count
				// inclusive.
				for (int i = 1; i <= count; i++) {
					var member = memberIc.Item(i);
					if (callerCache.ContainsKey(member)) {
						string nameKey = member.Name;
						// Every member for which IsOrdinaryFunction holds shares the single key
						// "#ctor", so two or more of them yield one Overload topic; they are also
						// kept out of the Methods category below.
						if (CodeDomHelper.IsOrdinaryFunction(member)) {
							nameKey = "#ctor";
						}
						if (!declaredMemberNames.ContainsKey(nameKey)) {
							declaredMemberNames.Add(nameKey, new Collection<EnvDTE.CodeElement>());
							declaredMemberNames[nameKey].Add(member);
						}
						else {
							declaredMemberNames[nameKey].Add(member);
						}

						// Members passing IsSealedFunction count as operators, and members passing
						// IsOverrideFunction are kept out of Methods.
						if (!foundOperator && CodeDomHelper.IsSealedFunction(member)) {
							foundOperator = true;
							xml.Append(Environment.NewLine);
							xml.Append("  ");
							topicWriter.WriteTopic("Operators." + topicName, xml);
						}
						else if (!foundMethod && member is EnvDTE.CodeFunction &&
							!CodeDomHelper.IsOrdinaryFunction(member) &&
							!CodeDomHelper.IsOverrideFunction(member)) {
							foundMethod = true;
							xml.Append(Environment.NewLine);
							xml.Append("  ");
							topicWriter.WriteTopic("Methods." + topicName, xml);
						}
						else if (!foundProperty && member is EnvDTE.CodeProperty) {
							foundProperty = true;
							xml.Append(Environment.NewLine);
							xml.Append("  ");
							topicWriter.WriteTopic("Properties." + topicName, xml);
						}
						else if (!foundEvent && member is EnvDTE80.CodeEvent) {
							foundEvent = true;
							xml.Append(Environment.NewLine);
							xml.Append("  ");
							topicWriter.WriteTopic("Events." + topicName, xml);
						}
						else if (!foundField && member is EnvDTE.CodeVariable) {
							foundField = true;
							xml.Append(Environment.NewLine);
							xml.Append("  ");
							topicWriter.WriteTopic("Fields." + topicName, xml);
						}
					}

					// As in the code-model overload, stopping here also ends the grouping for
					// later members.
					if (foundOperator && foundMethod &&
						foundProperty && foundEvent && foundField) {
						break;
					}
				}

				foreach (string fullyQualifiedMemberName in declaredMemberNames.Keys) {
					var overloads = declaredMemberNames[fullyQualifiedMemberName];
					// There is no scope check in this variant: any key with two or more members
					// gets an Overload topic.
					if (overloads.Count > 1) {
						xml.Append(Environment.NewLine);
						xml.Append("  ");
						var name = fullyQualifiedMemberName;
						int index = fullyQualifiedMemberName.IndexOf('`');
						if (index > 0) {
							name = fullyQualifiedMemberName.Substring(0, index);
						}
						topicWriter.WriteTopic("Overload:" + fullName +
							"." + name, xml);
					}
				}
			}
		}

		/// <summary>
		/// Symbol variant: members and inherited members are plain objects read through reflection
		/// accessors, and a declared member takes part only when it matches a property-like entry
		/// of the element that callerCache holds.
		/// </summary>
		private void CreateXmlDocForType(IDictionary<object, StringBuilder> callerCache,
			object element, object symbol, List<object> memberIc, StringBuilder xml,
			string fullName, string topicName,
			bool includeInherited, bool includeReferences)
		{
			if (memberIc != null) {
				var declaredMemberNames = new Dictionary<string, List<object>>();

				var support = (ApiTopicWriter)ServiceManager.Services.GetService(typeof(ApiTopicWriter));

				List<object> inheritedMembers = null;

				if (includeInherited || includeReferences) {
					// CollectUniqueMembers supplies the inherited members according to the two
					// flags; with both false this stays null and the inherited scan is skipped.
					inheritedMembers = support.CollectUniqueMembers(symbol, includeInherited, includeReferences);
				}

				if ((memberIc != null && memberIc.Count > 0) ||
					(inheritedMembers != null && inheritedMembers.Count > 0)) {
					xml.Append(Environment.NewLine);
					xml.Append("  ");
					topicWriter.WriteTopic("AllMembers." + topicName, xml);
				}

				bool foundMethod = false;
				bool foundOperator = false;
				bool foundProperty = false;
				bool foundEvent = false;
				bool foundField = false;

				// Used as a set: only the keys matter, and every value is null.
				var declaredSymbols = new Dictionary<object, object>();

				// Property-like entries are kept when their enclosing type is the element itself
				// and callerCache holds them; the value ResolveValue gives for each is what the
				// declared scan below matches against.
				foreach (object item in support.FlattenMembers(element)) {
					if (support.IsPropertyLike(item)) {
						if (support.FindEnclosingType(item) == element) {
							if (callerCache.ContainsKey(item)) {
								declaredSymbols[support.ResolveValue(item)] = null;
							}
						}
					}
				}

				int count = memberIc.Count;
				for (int i = 0; i < count; i++) {
					var item = memberIc[i];
					Type type = item.GetType();

					// Only members found in declaredSymbols, under the dictionary's default
					// equality, are grouped or categorized.
					if (declaredSymbols.ContainsKey(item)) {
						// The key is the metadata name cut at its first backtick, e.g. "Map`1"
						// gives "Map".
						string nameKey = (string)SymbolReflection.MetadataNameProperty().GetValue(item, null);
						if (nameKey.IndexOf('`') > 0) {
							nameKey = nameKey.Substring(0, nameKey.IndexOf('`'));
						}
						// Constructors share the key "#ctor", while conversion and user-defined
						// operators take back their full metadata name, undoing the backtick cut.
						if (MethodSymbolAccessor.MethodSymbolType().IsAssignableFrom(type)) {
							int methodKind = (int)MethodSymbolAccessor.MethodKindProperty().GetValue(item, null);
							if (methodKind == ConstructorMethodKind) {
								nameKey = "#ctor";
							}
							else if (methodKind == ConversionMethodKind ||
								methodKind == UserDefinedOperatorMethodKind) {

								nameKey = (string)SymbolReflection.MetadataNameProperty().GetValue(item, null);
							}
						}
						if (!declaredMemberNames.ContainsKey(nameKey)) {
							declaredMemberNames.Add(nameKey, new List<object>());
							declaredMemberNames[nameKey].Add(item);
						}
						else {
							declaredMemberNames[nameKey].Add(item);
						}

						// The method kind is read again here to set the category flags; a method
						// symbol of any other kind counts as an ordinary method.
						bool isMethodSymbol = false;
						bool isOperator = false;
						bool isConstructor = false;
						bool isDestructor = false;
						if (MethodSymbolAccessor.MethodSymbolType().IsAssignableFrom(type)) {
							isMethodSymbol = true;
							int kind = (int)MethodSymbolAccessor.MethodKindProperty().GetValue(item, null);
							if (kind == ConstructorMethodKind) {
								isConstructor = true;
							}
							else if (kind == ConversionMethodKind) {
								isOperator = true;
							}
							else if (kind == DestructorMethodKind) {
								isDestructor = true;
							}
							else if (kind == UserDefinedOperatorMethodKind) {
								isOperator = true;
							}
						}

						if (!foundOperator && isOperator) {
							foundOperator = true;
							xml.Append(Environment.NewLine);
							xml.Append("  ");
							topicWriter.WriteTopic("Operators." + topicName, xml);
						}
						else if (!foundMethod && isMethodSymbol && !isConstructor && !isDestructor) {
							foundMethod = true;
							xml.Append(Environment.NewLine);
							xml.Append("  ");
							topicWriter.WriteTopic("Methods." + topicName, xml);
						}
						else if (!foundProperty && PropertySymbolAccessor.PropertySymbolType().IsAssignableFrom(type)) {
							foundProperty = true;
							xml.Append(Environment.NewLine);
							xml.Append("  ");
							topicWriter.WriteTopic("Properties." + topicName, xml);
						}
						else if (!foundEvent && EventSymbolAccessor.EventSymbolType().IsAssignableFrom(type)) {
							foundEvent = true;
							xml.Append(Environment.NewLine);
							xml.Append("  ");
							topicWriter.WriteTopic("Events." + topicName, xml);
						}
						else if (!foundField && FieldSymbolAccessor.FieldSymbolType().IsAssignableFrom(type)) {
							foundField = true;
							xml.Append(Environment.NewLine);
							xml.Append("  ");
							topicWriter.WriteTopic("Fields." + topicName, xml);
						}
					}

					if (foundOperator && foundMethod &&
						foundProperty && foundEvent && foundField) {
						break;
					}
				}

				if ((includeInherited || includeReferences) && inheritedMembers != null) {
					if (!foundOperator || !foundMethod ||
						!foundProperty || !foundEvent || !foundField) {
						count = inheritedMembers.Count;
						for (int i = 0; i < count; i++) {
							var item = inheritedMembers[i];
							Type type = item.GetType();

							// Inherited members are keyed the same way, except that constructors
							// keep their metadata name rather than "#ctor".
							string nameKey = (string)SymbolReflection.MetadataNameProperty().GetValue(item, null);
							if (nameKey.IndexOf('`') > 0) {
								nameKey = nameKey.Substring(0, nameKey.IndexOf('`'));
							}
							if (MethodSymbolAccessor.MethodSymbolType().IsAssignableFrom(type)) {
								int methodKind = (int)MethodSymbolAccessor.MethodKindProperty().GetValue(item, null);
								if (methodKind == ConversionMethodKind ||
									methodKind == UserDefinedOperatorMethodKind) {

									nameKey = (string)SymbolReflection.MetadataNameProperty().GetValue(item, null);
								}
							}
							if (!declaredMemberNames.ContainsKey(nameKey)) {
								declaredMemberNames.Add(nameKey, new List<object>());
								declaredMemberNames[nameKey].Add(item);
							}
							else {
								declaredMemberNames[nameKey].Add(item);
							}

							bool isMethodSymbol = false;
							bool isOperator = false;
							bool isConstructor = false;
							bool isDestructor = false;
							if (MethodSymbolAccessor.MethodSymbolType().IsAssignableFrom(type)) {
								isMethodSymbol = true;
								int kind = (int)MethodSymbolAccessor.MethodKindProperty().GetValue(item, null);
								if (kind == ConstructorMethodKind) {
									isConstructor = true;
								}
								else if (kind == ConversionMethodKind) {
									isOperator = true;
								}
								else if (kind == DestructorMethodKind) {
									isDestructor = true;
								}
								else if (kind == UserDefinedOperatorMethodKind) {
									isOperator = true;
								}
							}

							if (!foundOperator && isOperator) {
								foundOperator = true;
								xml.Append(Environment.NewLine);
								xml.Append("  ");
								topicWriter.WriteTopic("Operators." + topicName, xml);
							}
							else if (!foundMethod && isMethodSymbol && !isConstructor && !isDestructor) {
								foundMethod = true;
								xml.Append(Environment.NewLine);
								xml.Append("  ");
								topicWriter.WriteTopic("Methods." + topicName, xml);
							}
							else if (!foundProperty && PropertySymbolAccessor.PropertySymbolType().IsAssignableFrom(type)) {
								foundProperty = true;
								xml.Append(Environment.NewLine);
								xml.Append("  ");
								topicWriter.WriteTopic("Properties." + topicName, xml);
							}
							else if (!foundEvent && EventSymbolAccessor.EventSymbolType().IsAssignableFrom(type)) {
								foundEvent = true;
								xml.Append(Environment.NewLine);
								xml.Append("  ");
								topicWriter.WriteTopic("Events." + topicName, xml);
							}
							else if (!foundField && FieldSymbolAccessor.FieldSymbolType().IsAssignableFrom(type)) {
								foundField = true;
								xml.Append(Environment.NewLine);
								xml.Append("  ");
								topicWriter.WriteTopic("Fields." + topicName, xml);
							}

							if (foundOperator && foundMethod &&
								foundProperty && foundEvent && foundField) {
								break;
							}
						}
					}
				}

				foreach (string fullyQualifiedMemberName in declaredMemberNames.Keys) {
					var overloadsList = declaredMemberNames[fullyQualifiedMemberName];
					if (overloadsList.Count > 1) {
						// Here the same-type check is delegated to
						// ApiTopicWriter.SelectIfBearsEqualResponsibilities, which takes the symbol rather than a
						// class interface.
						if (!support.SelectIfBearsEqualResponsibilities(symbol, overloadsList)) {
							// An Overload topic is written only when
							// SelectIfBearsEqualResponsibilities returns false for the group; the
							// backtick cut matters again here for operator keys that kept their
							// full metadata name.
							xml.Append(Environment.NewLine);
							xml.Append("  ");
							var name = fullyQualifiedMemberName;
							int index = fullyQualifiedMemberName.IndexOf('`');
							if (index > 0) {
								name = fullyQualifiedMemberName.Substring(0, index);
							}
							topicWriter.WriteTopic("Overload:" + fullName +
								"." + name, xml);
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns true only when the key is one of the collected fully qualified names and no
		/// member of the group has ici as its parent.
		/// </summary>
		private bool ExactlyInMembers(TalreLio.CodeObjectModel.Reflection.IClassInterface ici,
			Dictionary<string, string> methodsOnly, MemberCollection overloads, string fullyOualifiedMemberName)
        {
            if (methodsOnly.ContainsKey(fullyOualifiedMemberName))
            {
                if (!MemberCollectionContainsAtLeastOneInThisScope(ici, overloads))
                {
                    return true;
                }
            }

            return false;
        }

		/// <summary>
		/// True when no member of the group is declared directly in ici; an empty group also yields
		/// true.
		/// </summary>
		private bool IsOverloadedHere(TalreLio.CodeObjectModel.Reflection.IClassInterface ici, MemberCollection overloads)
        {
            int count = overloads.Count;
            for (int i = 0; i < count; i++)
            {
                if (overloads[i].Parent == ici)
                {
                    return false;
                }
            }

            return true;
        }

		/// <summary>
		/// Exact negation of IsOverloadedHere for the same arguments; an empty group yields false.
		/// </summary>
		private bool MemberCollectionContainsAtLeastOneInThisScope(TalreLio.CodeObjectModel.Reflection.IClassInterface ici, MemberCollection overloads)
        {
            int count = overloads.Count;
            for (int i = 0; i < count; i++)
            {
                if (overloads[i].Parent == ici)
                {
                    return true;
                }
            }

            return false;
        }

		/// <summary>
		/// Builds a set of the members' fully qualified names, stored as both key and value, with
		/// duplicates kept once; a null or empty collection yields a fresh empty dictionary rather
		/// than null, so callers can always call ContainsKey.
		/// </summary>
		private Dictionary<string, string> GetDeclaredMemberMethodsOnly(TalreLio.CodeObjectModel.Reflection.MemberCollection declaredMembers)
		{
			if (declaredMembers != null) {
				if (declaredMembers.Count > 0) {
					var methodsOnly = new Dictionary<string, string>(declaredMembers.Count);
					int count = declaredMembers.Count;
					for (int i = 0; i < count; i++) {
						var member = declaredMembers[i];
						if (!methodsOnly.ContainsKey(member.FullyQualifiedName)) {
							methodsOnly.Add(((IClassContent)member).FullyQualifiedName,
								((IClassContent)member).FullyQualifiedName);
						}
					}

					return methodsOnly;
				}
			}

			return new Dictionary<string, string>();
		}

        /// <summary>
        /// Same set built from symbols through ApiTopicWriter.BuildFullName; symbols whose name is
        /// null or empty are skipped.
        /// </summary>
        private Dictionary<string, string> GetDeclaredMemberMethodsOnly(List<object> declaredMembers)
        {
            if (declaredMembers != null) {
                if (declaredMembers.Count > 0) {
					var support = (ApiTopicWriter)ServiceManager.Services.GetService(typeof(ApiTopicWriter));
					// The capacity is the member count, an upper bound since duplicates and
					// unnamed symbols are dropped.
					var methodsOnly = new Dictionary<string, string>(declaredMembers.Count);
                    int count = declaredMembers.Count;
                    for (int i = 0; i < count; i++)
                    {
                        var item = declaredMembers[i];
						string methodName = support.BuildFullName(item);
						if (!string.IsNullOrEmpty(methodName)) {
							if (!methodsOnly.ContainsKey(methodName)) {
								methodsOnly.Add(methodName, methodName);
							}
						}
                    }

                    return methodsOnly;
                }
            }

            return new Dictionary<string, string>();
        }

        #endregion
    }
}
