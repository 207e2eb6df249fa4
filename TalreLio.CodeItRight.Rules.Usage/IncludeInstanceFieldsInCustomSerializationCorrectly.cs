using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Text;

using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Utils;
using TalreLio.CodeItRight.Sdk.Utils;

using CorCompilationUnit = TalreLio.CodeObjectModel.Reflection.ICompilationUnit;
using CorProjectFile = TalreLio.CodeObjectModel.Reflection.IProjectFile;
using CorType = TalreLio.CodeObjectModel.Reflection.IType;

namespace TalreLio.CodeItRight.Rules.Usage {
	[Serializable]
	[CategoryAttribute("TalreLio.Usage")]
	[ModificationDateAttribute("03/13/2008")]
	[FxCopMappingAttribute("Microsoft.Usage", new String[] { "CA2240:ImplementISerializableCorrectly" })]
	public class IncludeInstanceFieldsInCustomSerializationCorrectly : TalreLioUsageRuleBase {
		private const String TITLE = "Include instance fields in the serialization/deserialization process.";
		private const SeverityLevel SEVERITY = SeverityLevel.Medium;
		private const RuleScopes SCOPES = RuleScopes.BeforeSave | RuleScopes.Save | RuleScopes.OnRequest;
		private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Field;

		// Records which half of the custom serialization pair is missing the field. Check sets it,
		// and the text and correction members read it.
		private enum CorrectOptions {
			AddToSerializationProcess = 0,
			AddToDeserializationProcess
		}

		private CorrectOptions _options;

		#region Constructors
		/// <summary>
		/// Constructor
		/// </summary>
		public IncludeInstanceFieldsInCustomSerializationCorrectly() {
			Title = TITLE;
			Severity = SEVERITY;
			Targets = AvailableTargets;
			Scopes = SCOPES;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets the identifier.
		/// </summary>
		/// <value>The identifier.</value>
		public override String ID {
			get {
				return "US00011";
			}
		}

		/// <summary>
		/// Gets the available targets.
		/// </summary>
		/// <value>The available targets.</value>
		public override RuleTargets AvailableTargets {
			get {
				return AVAILABLE_TARGETS;
			}
		}

		/// <summary>
		/// Gets the auto correction options.
		/// </summary>
		/// <value>The auto correction options.</value>
		public override String[] AutoCorrectionOptions {
			get {
				if (Element != null) {
					IFieldInfo fi = Element.ToFieldInfo();
					if (fi != null) {
						switch (_options) {
							case CorrectOptions.AddToSerializationProcess:
								return new String[] { 
										"Add \"" + fi.Name + "\" field to the serialization process",
										"Add \"System.NonSerializedAttribute\" attribute to field" };
							case CorrectOptions.AddToDeserializationProcess:
								return new String[] { 
										"Add \"" + fi.Name + "\" field to the deserialization process",
										"Add \"System.NonSerializedAttribute\" attribute to field" };
						}
					}
				}
				// When no Check has matched, or the element is not a field, no correction options
				// are offered.
				return new String[0];
			}
		}

		/// <summary>
		/// Gets the violation description.
		/// </summary>
		/// <value>The violation description.</value>
		public override String ViolationDescription {
			get {
				if (Element != null) {
					IFieldInfo fi = Element.ToFieldInfo();
					if (fi != null) {
						switch (_options) {
							case CorrectOptions.AddToSerializationProcess:
								return GetUsageRulesViolationDescription(0, new Object[] { 
										fi.Parent.FullyQualifiedName, 
										fi.Name });
							case CorrectOptions.AddToDeserializationProcess:
								return GetUsageRulesViolationDescription(1, new Object[] { 
										fi.Parent.FullyQualifiedName, 
										fi.Name });
						}
					}
				}
				return String.Empty;
			}
		}

		/// <summary>
		/// Gets the correct description.
		/// </summary>
		/// <value>The correct description.</value>
		public override String CorrectDescription {
			get {
				if (Element != null) {
					IFieldInfo fi = Element.ToFieldInfo();
					if (fi != null) {
						ITypeMembersInfo type = fi.Parent as ITypeMembersInfo;
						if (type != null) {
							switch (_options) {
								case CorrectOptions.AddToSerializationProcess:
									IMethodInfo method = UsageRuleUtilities.FindGetObjectDataMethod(type);
									if (method != null) {
										// The first parameter of GetObjectData is taken as the
										// name of the serialization info variable, so the method
										// must have at least one parameter here.
										IParameterInfo pi = method.GetParameters()[0];
										return GetUsageRulesFixDescription(0, new Object[] { 
												pi.Name, 
												fi.Name });
									}
									break;
								case CorrectOptions.AddToDeserializationProcess:
									IMethodInfo ctor = UsageRuleUtilities.GetDeserializationConstructor(type);
									if (ctor != null && ctor.ProjectFile != null && ctor.ProjectFile.Project != null) {
										ProjectInfoLanguage language = ctor.ProjectFile.Project.Language;
										// The first parameter of the constructor is taken as the
										// name of the serialization info variable in the generated
										// text.
										IParameterInfo pi = ctor.GetParameters()[0];
										String sName = fi.Name;
										String sType = fi.ReturnType.GetDisplayName(fi);
										// For C# and VB the fix description uses a different
										// resource index and a different argument order. Any other
										// language gets an empty description.
										if (language.Equals(ProjectInfoLanguage.CSharp)) {
											return GetUsageRulesFixDescription(1, new Object[] { 
													sName,
													sType,
													pi.Name });
										} else if (language.Equals(ProjectInfoLanguage.VisualBasic)) {
											return GetUsageRulesFixDescription(2, new Object[] { 
													sName,
													pi.Name,
													sType });
										}
									}
									break;
							}
						}
					}
				}
				return String.Empty;
			}
		}
		#endregion

		#region Methods
		/// <summary>
		/// Checks the specified element with this rule and returns the result.
		/// </summary>
		/// <param name="element">The element.</param>
		/// <returns>true - if this object matches the rule; otherwise false.</returns>
		public override Boolean Check(IElementInfo element) {
			if (element != null) {
				IFieldInfo fi = element.ToFieldInfo();
				if (fi != null) {
					// The flag is passed on as the ignoreCase argument of HasAttribute.
					Boolean ignoreCase = fi.CaseSensitive;

					// look for possible errors in the the class that this fields belongs to.
					ITypeMembersInfo type = fi.Parent as ITypeMembersInfo;
					if (type != null && type.IsAssignableFrom("System.Runtime.Serialization.ISerializable")) {
						// fields that are declared as static or transient ("NonSerialized") are always excluded
						if (fi.IsStatic || fi.HasAttribute("System.NonSerializedAttribute", ignoreCase)) {
							return false;
						}

						// the ICodeElementInfo should always return an ITypeInfo, but in the 
						//		past this wasn't always true.
						if (fi.ReturnType != null) {
							ITypeInfo ti = fi.ReturnType.GetType();
							if (ti != null) {
								if (!ti.HasAttribute("System.SerializableAttribute", ignoreCase)) {
									return false;
								}
							}
						}

						IMethodInfo miGetObjectData = UsageRuleUtilities.FindGetObjectDataMethod(type);
						IMethodInfo miSpecialConstructor = UsageRuleUtilities.GetDeserializationConstructor(type);

						// only relevant when these methods exist!
						if (miGetObjectData != null && miSpecialConstructor != null) {
							// is the field being serialized?  (GetObjectData is being called)
							if (!UsageRuleUtilities.IsFieldSeialized(fi, miGetObjectData)) {
								// Check runs first, and its result is stored in _options, which
								// the description properties and Correct read. Those members only
								// match the field if they run after Check on that same field,
								// because the rule instance keeps state between calls.
								_options = CorrectOptions.AddToSerializationProcess;
								return true;
							} else {
								// is the field being un-serialized?  (the deserialization constructor is being called)
								//		since the field is being serialized, make sure it is also being un-serialized
								if (!RuleUtilities.IsMethodContainsFieldAssignmentExpression(miSpecialConstructor, fi)) {
									_options = CorrectOptions.AddToDeserializationProcess;
									return true;
								}
							}
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Corrects this rule with the first AutoCorrectionOptions
		/// </summary>
		private Boolean Correct_0(IFieldInfo fieldInfo) {
			if (fieldInfo == null) {
				throw new CirCorrectException("Internal error - The element not specified.");
			}

			ITypeMembersInfo miFieldOwner = fieldInfo.Parent as ITypeMembersInfo;
			if (miFieldOwner != null) {
				if (_options == CorrectOptions.AddToSerializationProcess) {
					IMethodInfo miGetObjectData = UsageRuleUtilities.FindGetObjectDataMethod(miFieldOwner);
					if (miGetObjectData != null) {
						String codeToInsert = GetCodeToInsertInGetObjectDataMethod(fieldInfo, miGetObjectData);
						if (codeToInsert != null && codeToInsert.Length > 0) {
							// The new statement goes at the end of the method body, after any code
							// already there.
							miGetObjectData.InsertCodeBlockAtEnd(codeToInsert);

							// The changed method becomes the displayed element, so the inserted
							// code is shown after the correction.
							SetDisplayedElement(miGetObjectData);
							return true;
						}
					}
				} else if (_options == CorrectOptions.AddToDeserializationProcess) {
					// this should always return a value because of the rules logic
					//		unless the class doesn't actually have a deserialization constructor
					// this method may also return an empty string if unable to determine a proper
					//		code block
					IMethodInfo deserializationConstructor = UsageRuleUtilities
						.GetDeserializationConstructor(miFieldOwner);
					if (deserializationConstructor != null) {
						String codeToInsert = GetCodeToInsertInDeserializationConstructor(fieldInfo,
							deserializationConstructor);
						if (codeToInsert != null && codeToInsert.Length > 0) {
							// make sure that the "using" statement is being inserted
							AddUsing(fieldInfo);

							// add the code in the correct spot
							deserializationConstructor.InsertCodeBlockAtEnd(codeToInsert);

							// Ensures that the correct element in the property grid is selected
							//		by CodeItRight.
							SetDisplayedElement(deserializationConstructor);
						}
					}
					// This returns true even when no constructor or code block was found and
					// nothing was inserted. The serialization branch returns false in that case.
					return true;
				}
			}
			return false;
		}

		private static Boolean Correct_1(IFieldInfo fieldInfo) {
			if (fieldInfo == null) {
				throw new CirCorrectException("Internal error - The element not specified.");
			}

			// case sensitive?
			bool ignoreCase = fieldInfo.CaseSensitive;
			// Marking a field that already carries NonSerializedAttribute raises an error instead
			// of adding the attribute a second time.
			if (fieldInfo.HasAttribute("System.NonSerializedAttribute", ignoreCase)) {
				throw new CirCorrectException(String.Format("The field \"{0}\" already marked with NotSerialized attribute.",
					fieldInfo.Name));
			}

			fieldInfo.AddAttribute("System.NonSerializedAttribute", null);
			return true;
		}

		/// <summary>
		/// Corrects the specified element with this rule.
		/// </summary>
		/// <param name="correctionOptionIndex">Index of the correction option.</param>
		/// <returns>
		/// 	<c>true</c> if the correction is successful; otherwise, <c>false</c>.
		/// </returns>
		public override Boolean Correct(Int32 correctionOptionIndex) {
			// The base class runs first. An index outside 0 and 1 changes nothing and returns
			// false.
			base.Correct(correctionOptionIndex);

			switch (correctionOptionIndex) {
				case 0:
					// Option 0 means "add to serialization" or "add to deserialization", depending
					// on the _options value set by the last Check.
					return Correct_0(Element.ToFieldInfo());
				case 1:
					return Correct_1(Element.ToFieldInfo());
				default:
					return false;
			}
		}

		/// <summary>
		/// Adds the using.
		/// </summary>
		private static void AddUsing(IFieldInfo fieldInfo) {
			// Nothing is inserted when the field's type or its namespace can't be resolved.
			CorType ctype = fieldInfo.GetTypeFromMemberReturnType();
			if (ctype != null && ctype.Namespace != null) {
				SaveCommandUtilities.InsertUsings(
					ctype.Namespace.FullyQualifiedName, 
					fieldInfo.Parent,
					fieldInfo.ProjectFile);
			}
		}
		#endregion

		#region Static client methods
		/// <summary>
		/// Gets the code to insert into the GetObjectData method.  For CSharp based projects, the method
		///		should be public; for VB, it should be protected.  These conventions are by the recommended visibility
		///		of the GetObjectData method.  The output is based on loaded string resources.
		/// </summary>
		/// <param name="fieldInfo">The field to add serialization code for.</param>
		/// <param name="getObjectDataMethod">The GetObjectData method.</param>
		/// <returns>If the method can not be determined - returns the empty string.</returns>
		internal static String GetCodeToInsertInGetObjectDataMethod(IFieldInfo fieldInfo,
			IMethodInfo getObjectDataMethod) {

			// need to have access to the project in order to determine the current language
			if (fieldInfo != null && fieldInfo.ProjectFile != null && fieldInfo.ProjectFile.Project != null) {
				ResourceManager rm = new ResourceManager("TalreLio.CodeItRight.Rules.Usage.Resources.Strings", Assembly.GetExecutingAssembly());

				ProjectInfoLanguage language = fieldInfo.ProjectFile.Project.Language;
				IParameterInfo[] piParams = getObjectDataMethod.GetParameters();
				// The null check does not guard against an empty array, so piParams[0] still
				// expects at least one parameter.
				if (piParams != null) {
					String sFieldName = fieldInfo.Name;
					if (language.Equals(ProjectInfoLanguage.CSharp)) {
						// The field name is passed twice because the pattern may use it in two
						// places, for example as the entry key and as the value.
						return String.Format(CultureInfo.InvariantCulture,
							rm.GetString("SerializeFieldInGetObjectDataMethodCSharpPattern"), 
							piParams[0].Name, 
							sFieldName,
							sFieldName);
					} else if (language.Equals(ProjectInfoLanguage.VisualBasic)) {
						return String.Format(CultureInfo.InvariantCulture,
							rm.GetString("SerializeFieldInGetObjectDataMethodVBPattern"), 
							piParams[0].Name, 
							sFieldName,
							sFieldName);
					}

				}
			}
			return String.Empty;
		}

		/// <summary>
		/// Gets the code to insert into the deserialization constructor method.  For VB, 
		///		the method should be "protected" and "sub new".  For C#, the method should be "protected".
		///		These conventions were based of the recommended visibility of the deserialization constructor.
		///		The output is based on loaded string resources.
		/// </summary>
		/// <param name="fieldInfo">field to add the deserialization code for</param>
		/// <param name="deserializationConstructor">The deserialization constructor.</param>
		internal static String GetCodeToInsertInDeserializationConstructor(IFieldInfo fieldInfo,
			IMethodInfo deserializationConstructor) {

			// need to have access to the project in order to determine the current language
			if (fieldInfo != null && fieldInfo.ProjectFile != null && fieldInfo.ProjectFile.Project != null) {
				// loads string resources
				ResourceManager rm = new ResourceManager("TalreLio.CodeItRight.Rules.Usage.Resources.Strings", Assembly.GetExecutingAssembly());

				ProjectInfoLanguage language = fieldInfo.ProjectFile.Project.Language;
				IParameterInfo[] piParams = deserializationConstructor.GetParameters();
				String sName = fieldInfo.Name;
				// The display name comes from the declared type. The next step may shorten it to
				// match how the type is written in this compilation unit.
				String sType = fieldInfo.ReturnType.GetDisplayName(fieldInfo);

				// name collision - there should probably be a method that does this using IType.FullyQualifiedName
				// 		for proper matching.  Currently, just compares the standard object model types.
				CorProjectFile projectFile = CodeElementFactory.GetProjectFile(fieldInfo.ProjectFile);
				if (projectFile != null) {
					CorCompilationUnit cu = ParserServiceProxy.GetCompilationUnitFromProjectFile(projectFile);
					if (cu != null) {
						// The shortened name is used only when the project file and its
						// compilation unit can both be resolved. Otherwise the full display name
						// is kept.
						sType = cu.GetPartTypeName(sType);
					}
				}

				// The C# and VB patterns take the name, type and parameter in a different order.
				// The argument order must follow each resource string.
				if (language.Equals(ProjectInfoLanguage.CSharp)) {
					return String.Format(CultureInfo.InvariantCulture,
						rm.GetString("DeserializeFieldInDeserializationConstructorCSharpPattern"),
						sName,
						sType,
						piParams[0].Name,
						sName,
						sType);
				} else if (language.Equals(ProjectInfoLanguage.VisualBasic)) {
					return String.Format(CultureInfo.InvariantCulture,
						rm.GetString("DeserializeFieldInDeserializationConstructorVBPattern"),
						sName,
						piParams[0].Name,
						sName,
						sType,
						sType);
				}
			}
			// An empty result tells Correct_0 that no code could be built for this language or
			// project.
			return String.Empty;
		}

		#endregion
	}
}
