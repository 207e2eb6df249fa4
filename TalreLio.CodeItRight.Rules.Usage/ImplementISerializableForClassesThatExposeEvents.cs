/*
 * Reports a class marked with System.SerializableAttribute that is not assignable to ISerializable
 * yet has a non-private event, and offers one automatic correction. Check stores the event it
 * finds in a field that ViolationDescription reads later, so that description depends on Check
 * having run on the same instance. Correct sends index 0 to Correct_0, which adds a
 * deserialization constructor, fills it with per-field code, implements the interface, then fills
 * GetObjectData the same way.
 */
using System;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Utils;

namespace TalreLio.CodeItRight.Rules.Usage {

	[Serializable]
	[Category("TalreLio.Usage")]
[ModificationDate("06/25/2008")]
	public class ImplementISerializableForClassesThatExposeEvents : TalreLioUsageRuleBase {

		#region Fields

			private const string TITLE = "Implement ISerializable for serializable classes that expose events";
			private const SeverityLevel SEVERITY = SeverityLevel.Warning;
			private const RuleScopes SCOPES = RuleScopes.TypeInfo | RuleScopes.InterfaceInfo | RuleScopes.StructInfo | RuleScopes.ExceptionInfo;
			private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Class;
			/// <summary>
			/// Written only when Check reaches the event scan, which first resets it to null; a
			/// check that fails earlier leaves the previous value in place.
			/// </summary>
			private IEventInfo _exposedEventInfo;

		#endregion Fields

		#region Properties

			public override string[] AutoCorrectionOptions {
				get {
					// With no element attached the array is empty, so no correction index is
					// offered.
					if (Element != null) {
						return new string[] {"Implement the \"System.Runtime.Serialization.ISerializable\" interface"};
					}
					else {
						return new string [0];
					}
				}
			}
			
		#endregion Properties

		#region Methods

			public override bool Check(IElementInfo element) {
				ITypeMembersInfo typeInfo = element as ITypeMembersInfo;
				if (typeInfo != null) {
					bool caseSensitive = typeInfo.CaseSensitive;
					
					// The attribute lookup uses the type's own case sensitivity rather than a
					// fixed one.
					if (RuleUtilities.HasAttribute(typeInfo, "System.SerializableAttribute",
						caseSensitive)) {
						// Types already assignable to ISerializable pass, so a corrected type
						// stops reporting.
						if (typeInfo.IsAssignableFrom("System.Runtime.Serialization.ISerializable") == false) {
							if (IsExposeEvents(typeInfo, out _exposedEventInfo)) {
								// The reported location becomes the event itself, not the
								// enclosing class.
								SetDisplayedElement(_exposedEventInfo);
								return true;
							}
						}
					}
				}
				return false;
			}

			#region Correction Options
				private static bool Correct_0(ICodeElementInfo member) {
					if (member != null) {
						ITypeMembersInfo typeInfo = member as ITypeMembersInfo;
						if (typeInfo != null) {
							// The constructor goes into the first project file only; with no files
							// this step is skipped, but fields and the interface are still
							// handled.
							IProjectFileInfo[] projectFiles = typeInfo.GetProjectFiles();
							if (projectFiles != null && projectFiles.Length > 0) {
								IProjectFileInfo projectFileInfo = projectFiles[0];
								// The default constructor is ensured before the deserialization
								// constructor text is built and added.
								ImplementSerializationConstructor.AddDefaultConstructorOnDemand(typeInfo, projectFileInfo);
								string text = ImplementSerializationConstructor.PrepareDeserializationConstructorText(typeInfo, projectFileInfo, false);
								SaveCommandUtilities.InsertUsings("System.Runtime.Serialization", typeInfo, projectFileInfo);
								typeInfo.AddMember(projectFileInfo, text);
							}

							IFieldInfo[] fieldInfos = UsageRuleUtilities.GetSerializableFields(typeInfo);
							if (fieldInfos != null) {
								// Looked up after AddMember, so it finds the constructor just
								// inserted.
								IMethodInfo methodInfo = UsageRuleUtilities.GetDeserializationConstructor(typeInfo);
								for (int i = 0, count = fieldInfos.Length; i < count; i++) {
									IFieldInfo fieldInfo = fieldInfos[i];
									string text = IncludeInstanceFieldsInCustomSerializationCorrectly.GetCodeToInsertInDeserializationConstructor(fieldInfo, methodInfo);
									// For VB.NET only, the first block gets a leading newline and
									// the last a trailing one; with a single field (count 1, i 0)
									// both apply to that one block.
									if (fieldInfo.ProjectFile != null && fieldInfo.ProjectFile.Project != null && fieldInfo.ProjectFile.Project.Language.Equals(ProjectInfoLanguage.VBNet)) {
										if (i == 0) {
											text = Environment.NewLine + text;
										}
										if (i == count - 1) {
											text += Environment.NewLine;
										}
									}
									methodInfo.InsertCodeBlockAtEnd(text, null);
								}
							}

							// Done before the GetObjectData lookup below, which expects the method
							// to exist once the interface is implemented.
							typeInfo.ImplementInterface("System.Runtime.Serialization.ISerializable");

							if (fieldInfos != null) {
								IMethodInfo getObjectDataMethodInfo = UsageRuleUtilities.FindGetObjectDataMethod(typeInfo);
								if (getObjectDataMethodInfo != null) {
									for (int i = 0, count = fieldInfos.Length; i < count; i++) {
										IFieldInfo fieldInfo = fieldInfos[i];
										string text = IncludeInstanceFieldsInCustomSerializationCorrectly.GetCodeToInsertInGetObjectDataMethod(fieldInfo, getObjectDataMethodInfo);
										if (fieldInfo.ProjectFile != null && fieldInfo.ProjectFile.Project != null && fieldInfo.ProjectFile.Project.Language.Equals(ProjectInfoLanguage.VBNet)) {
											if (i == 0) {
												text = Environment.NewLine + text;
											}
											if (i == count - 1) {
												text += Environment.NewLine;
											}
										}
										getObjectDataMethodInfo.InsertCodeBlockAtEnd(text, null);
									}
								}
							}
						}
					}
					// Returns true even when the element was null or not a type and nothing was
					// changed.
					return true;
				}
				
			#endregion Correction Options
			#region Constructors

				public ImplementISerializableForClassesThatExposeEvents() {
					this.Title = TITLE;
					this.Severity = SEVERITY;
					// Uses the overridable AvailableTargets property rather than the constant, so
					// a subclass override takes effect.
					this.Targets = AvailableTargets;
					this.Scopes = SCOPES;
				}
			
			#endregion Constructors
			#region Overridden Properties

				public override string ID {
					get {
						return "US00008";
					}
				}

				public override RuleTargets AvailableTargets {
					get {
						return AVAILABLE_TARGETS;
					}
				}

				public override string ViolationDescription {
					get {
						if (Element != null) {
							ITypeMembersInfo info = Element as ITypeMembersInfo;
							if (info != null && _exposedEventInfo != null) {
								// Both the type name and the event name fill the template; without
								// an event from Check the description is empty.
								return GetUsageRulesViolationDescription(new object[] { info.FullyQualifiedName, _exposedEventInfo.Name });
							}
						}
						return string.Empty;
					}
				}

				public override string CorrectDescription {
					get {
						if (Element != null) {
							ITypeMembersInfo info = Element as ITypeMembersInfo;
							if (info != null) {
								return GetUsageRulesFixDescription(new object[] { info.FullyQualifiedName });
							}
						}
						return string.Empty;
					}
				}
			
			#endregion Overridden Properties
			#region Overridden Methods

				public override bool Correct(int correctionOptionIndex) {
					// The base call runs first; every index other than 0 falls through to false.
					base.Correct(correctionOptionIndex);
					switch (correctionOptionIndex) {
						case 0: return Correct_0(Element.ToCodeElementInfo());
					}
					return false;
				}
			
			#endregion Overridden Methods
		#endregion Methods

		#region Utils

			/// <summary>
			/// Returns the first event in member order whose IsPrivate is false, so protected or
			/// internal events count as exposed too.
			/// </summary>
			private static bool IsExposeEvents(ITypeMembersInfo typeInfo, out IEventInfo exposedEventInfo) {
				exposedEventInfo = null;
				IMemberInfo [] memberInfos = typeInfo.GetMembers();
				if (memberInfos != null) {
					for (int i = 0, length = memberInfos.Length; i < length; ++i) {
						IEventInfo eventInfo = memberInfos[i] as IEventInfo;
						if (eventInfo != null) {
							if (eventInfo.IsPrivate == false) {
								exposedEventInfo = eventInfo;
								return true;
							}
						}
					}
				}
				return false;
			}
		#endregion Utils
	}
}
