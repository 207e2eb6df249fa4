/*
 * Flags a non-static class that is not yet assignable to IDisposable but holds a field whose type
 * is disposable and has a non-abstract Dispose method, and can rewrite the class so it disposes
 * such fields. Check finds the first qualifying field, remembers its name and displays it, then
 * picks the automatic path when that type's Dispose is public and the manual path otherwise. The
 * chosen path, kept in _options, steers CanCorrect, AutoCorrectionOptions and CorrectDescription.
 * Correct(0) fills in the IDisposable members and a disposed field, then adds one dispose call for
 * each field whose type has a public, non-abstract Dispose.
 */
using System;
using System.Text;
using System.Resources;
using System.Reflection;
using System.Globalization;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Rules.Design.Utils;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Utils;

namespace TalreLio.CodeItRight.Rules.Design
{
	[FxCopMappingAttribute("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable")]
	[Category("TalreLio.Design") ]
	[ModificationDate("03/28/2011")]
	[Serializable]
	public class TypesThatOwnDisposableFieldsShouldBeDisposable : TalreLioDesignRuleBase
	{
		#region Constants

		const String TITLE = "Types that own disposable fields should be disposable";

		const SeverityLevel SEVERITY = SeverityLevel.Warning;
		const RuleScopes SCOPES = RuleScopes.Scope_SourceCode;
		const RuleTargets AVAILABLE_TARGETS = RuleTargets.Class;

		#endregion


		#region Use

		enum CorrectOptions
		{
			ImplementAutoCorrect,
			ImplementManualCorrect
		}


		/// <summary>
		/// Check sets this only when it reports a violation, so a later false result keeps the
		/// previous value.
		/// </summary>
		CorrectOptions _options;
		/// <summary>
		/// Field name found by HasDisposabeFields and used by ViolationDescription and the manual
		/// CorrectDescription; being NonSerialized, it is null after deserialization until Check
		/// runs again.
		/// </summary>
		[NonSerialized]
		string _fieldName;

		#endregion



		#region Properties

		public override bool CanCorrect
		{
			get
			{
				return _canCorrect;
			}
			// While a violation is loaded on the manual path, assignments are ignored so the rule
			// stays non-correctable; otherwise the value is stored.
			set
			{
				if(Element != null && _options == CorrectOptions.ImplementManualCorrect)
					return;

				_canCorrect = value;
			}
		}
		
		public override String[] AutoCorrectionOptions
		{
			get
			{
				if (Element != null)
				{
					// Element must be a type
					ITypeMembersInfo typeInfo = Element as ITypeMembersInfo;

					if (typeInfo != null)
					{
						switch (_options)
						{
							case CorrectOptions.ImplementAutoCorrect:
								return new String[] {
															"Implement the Dispose-Finalize pattern"
														};

							// Reading the options on the manual path also clears _canCorrect, so
							// the displayed text cannot be applied as a correction.
							case CorrectOptions.ImplementManualCorrect:
								_canCorrect = false;
								return new String[] { "see description..." };
						}
					}
				}
				return new String[] { };
			}
		}

		#endregion


		#region Check

		public override Boolean Check(IElementInfo element)
		{
			ITypeMembersInfo typeInfo = element as ITypeMembersInfo;

			// Anything static or already assignable to IDisposable returns false without touching
			// _options or _fieldName.
			if (typeInfo != null && !typeInfo.IsStatic && !typeInfo.IsAssignableFrom("System.IDisposable"))
			{
				ITypeMembersInfo fieldTypeInfo;

				if (HasDisposabeFields(typeInfo, out fieldTypeInfo))
				{
					IMethodInfo baseDisposeMethodInfo = FindBaseTypeDisposeMethod(fieldTypeInfo);

					// HasDisposabeFields only requires a non-abstract Dispose, so a field type
					// whose Dispose is non-public still reports a violation, but on the manual
					// path with _canCorrect cleared.
					if (baseDisposeMethodInfo != null && baseDisposeMethodInfo.IsPublic && !baseDisposeMethodInfo.IsAbstract)
						_options = CorrectOptions.ImplementAutoCorrect;
					else
					{
						_options = CorrectOptions.ImplementManualCorrect;
						_canCorrect = false;
					}

					return true;
				}
			}
			return false;
		}

		#endregion


		#region Correct

		/// <summary>
		/// Steps run in a fixed order (interface, Dispose() body, Dispose(Boolean), disposed field,
		/// field dispose calls) because later steps look up the Dispose(Boolean) method that an
		/// earlier step may have just inserted.
		/// </summary>
		static bool Correct_0(ITypeMembersInfo typeInfo)
		{
			// Check Type
			if (typeInfo == null)
				throw new CirCorrectException("Internal error - Type is not specified.");

			// Find or implement 'IDisposable' interface
			typeInfo.ImplementInterface("System.IDisposable");


			// Obtain project language to generate language specific code
			ProjectInfoLanguage language = typeInfo.Project.Language;

			
			// Find or implement 'Dispose()' method
			String representativeCode = String.Empty;
			// When Dispose() is not found, methodInfo stays null and is still passed as the anchor
			// to InsertMember below.
			IMethodInfo methodInfo = typeInfo.FindDisposeMethod();

			if (methodInfo != null)
			{
				representativeCode = TypeShouldBeDisposableHelper.GetDisposeMethodCodeToInsert(language);
				methodInfo.InsertCodeBlockAtEnd(representativeCode);
			}

			
			// Find or implement 'Dispose(Boolean)' method
			if (typeInfo.FindDisposeBoolMethod() == null)
			{
				Boolean isSealed = typeInfo.IsSealed;

				representativeCode = TypeShouldBeDisposableHelper.GetDisposeBoolMethodCodeToInsert(typeInfo, language, isSealed);

				if(representativeCode != null && representativeCode.Length > 0)
				{
					IProjectFileInfo[] projectFiles = typeInfo.GetProjectFiles();

					if(projectFiles != null && projectFiles.Length > 0)
						typeInfo.InsertMember(methodInfo, projectFiles[0], representativeCode);
				}
			}


			// Find or implement 'disposed' bool field
			IMemberInfo[] members = typeInfo.SearchMember("disposed");

			// A single match that is not a field counts as no match, so the field is still
			// declared; a result with two or more members counts as existing.
			if(members != null && members.Length == 1 && !(members[0] is IFieldInfo))
				members = null;

			if (members == null || members.Length == 0)
			{
				// Re-fetched so the field declaration is anchored on Dispose(Boolean), including
				// one inserted just above.
				methodInfo = typeInfo.FindDisposeBoolMethod();

				representativeCode = TypeShouldBeDisposableHelper.GetDisposedFieldDeclarationCodeToInsert(typeInfo, language);

				if (representativeCode != null && representativeCode.Length > 0)
				{
					IProjectFileInfo[] projectFiles = typeInfo.GetProjectFiles();

					if(projectFiles != null && projectFiles.Length > 0)
						typeInfo.InsertMember(methodInfo, projectFiles[0], representativeCode);
				}
			}

			
			// Insert code to 'Dispose(Boolean)' method.
			// Dispose all disposable fields
			methodInfo = typeInfo.FindDisposeBoolMethod();

			// Empty when no field type has a public, non-abstract Dispose or the language is
			// neither C# nor VB.NET; then nothing is inserted and the method returns false.
			representativeCode = GetDisposabeFieldsDisposeCallCodeToInsert(typeInfo, language);

			if (representativeCode != null && representativeCode.Length > 0 && methodInfo.Block != null)
			{
				// Calls go after the last statement of the disposing if block, at the end of that
				// block when it is empty, or at the end of the method when no such block is found.
				IStatementInfo disposingIfStatement = methodInfo.GetDisposingIfBlockStatement();

				if (disposingIfStatement != null)
				{
					IStatementInfo[] ifStatements = disposingIfStatement.GetStatements();

					if (ifStatements != null && ifStatements.Length > 0)
					{
						IStatementInfo lastIfStatement = ifStatements[ifStatements.Length - 1];
						methodInfo.InsertCodeBlockAfterStatement(representativeCode, lastIfStatement);
					}
					else
						methodInfo.InsertCodeBlockAtEnd(representativeCode, disposingIfStatement);
				}
				else
					methodInfo.InsertCodeBlockAtEnd(representativeCode);

				// True only when dispose calls were inserted; earlier edits stay in place when
				// false is returned.
				return true;
			}

			return false;
		}

		#endregion


		#region Constructor

		public TypesThatOwnDisposableFieldsShouldBeDisposable()
		{
			Title = TITLE;
			Severity = SEVERITY;
			Targets = AvailableTargets;
			Scopes = SCOPES;
		}

		#endregion


		#region IRule Members

		public override String ID
		{
			get { return "DE00012"; }
		}

		public override RuleTargets AvailableTargets
		{
			get
			{
				return AVAILABLE_TARGETS;
			}
		}

		public override String ViolationDescription
		{
			get
			{
				if (Element != null)
				{
					ITypeMembersInfo typeInfo = Element as ITypeMembersInfo;

					if (typeInfo != null)
						return GetDesignRulesViolationDescription(new Object[] { typeInfo.FullyQualifiedName, _fieldName });
				}
				return String.Empty;
			}
		}

		/// <summary>
		/// Message 0 takes only the type name; message 1, for the manual path, takes the field name
		/// first and then the type name.
		/// </summary>
		public override String CorrectDescription
		{
			get
			{
				if (Element != null)
				{
					ITypeMembersInfo typeInfo = Element as ITypeMembersInfo;

					if (typeInfo != null)
					{
						switch (_options)
						{
							case CorrectOptions.ImplementAutoCorrect:
								return GetDesignRulesFixDescription(0, typeInfo.FullyQualifiedName);

							case CorrectOptions.ImplementManualCorrect:
								return GetDesignRulesFixDescription(1, _fieldName, typeInfo.FullyQualifiedName);
						}
					}
				}

				return String.Empty;
			}
		}

	
		#endregion

		#region Correct

		public override Boolean Correct(Int32 correctionOptionIndex)
		{
			base.Correct(correctionOptionIndex);

			switch (correctionOptionIndex)
			{
				case 0:
					return Correct_0(Element as ITypeMembersInfo);
			}

			return false;
		}

		#endregion

		#region Helpers

		/// <summary>
		/// Stops at the first field, in member order, whose type is assignable to IDisposable and
		/// has a non-abstract Dispose; on that hit it also records _fieldName and makes the field
		/// the displayed element. Fields without type information are skipped, and fieldType stays
		/// null when nothing qualifies.
		/// </summary>
		private Boolean HasDisposabeFields(ITypeMembersInfo typeInfo, out ITypeMembersInfo fieldType)
		{
			fieldType = null;
			IMemberInfo[] members = typeInfo.GetMembers();

			if (members != null)
			{
				for (Int32 i = 0, cnt = members.Length; i < cnt; i++)
				{
					IFieldInfo fieldInfo = members[i] as IFieldInfo;

					if (fieldInfo != null)
					{
						IReturnTypeInfo returnType = fieldInfo.ReturnType;

						if (returnType != null)
						{
							ITypeMembersInfo returnTypeInfo = returnType.GetType() as ITypeMembersInfo;

							if (returnTypeInfo != null && returnTypeInfo.IsAssignableFrom("System.IDisposable"))
							{
								IMethodInfo methodinfo = FindBaseTypeDisposeMethod(returnTypeInfo);

								if (methodinfo != null)
								{
									fieldType = returnTypeInfo;
									_fieldName = fieldInfo.Name;
									SetDisplayedElement(fieldInfo);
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
		/// Returns the first member named Dispose that is a method, passes IsDisposeMethod and is
		/// not abstract; visibility is left to callers.
		/// </summary>
		private static IMethodInfo FindBaseTypeDisposeMethod(ITypeMembersInfo typeInfo)
		{
			if (typeInfo != null)
			{
				IMemberInfo[] members = typeInfo.SearchMember("Dispose", true);

				if (members != null && members.Length > 0)
				{
					for (Int32 i = 0, cnt = members.Length; i < cnt; i++)
					{
						IMethodInfo methodInfo = members[i] as IMethodInfo;

						if (methodInfo != null && methodInfo.IsDisposeMethod() && !methodInfo.IsAbstract)
							return methodInfo;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Uses the same field test as HasDisposabeFields plus a public Dispose, but over every
		/// field rather than the first. Each hit adds the language's resource pattern, formatted
		/// with the field name, plus a newline; fields a and b give two lines joined by one newline
		/// once the trailing one is cut.
		/// </summary>
		private static String GetDisposabeFieldsDisposeCallCodeToInsert(ITypeMembersInfo typeInfo, ProjectInfoLanguage language)
		{
			StringBuilder codebuilder = new StringBuilder();
			ResourceManager resourceManager = new ResourceManager("TalreLio.CodeItRight.Rules.Design.Resources.Strings", Assembly.GetExecutingAssembly());

			IMemberInfo[] members = typeInfo.GetMembers();
			
			if (members != null)
			{
				for (Int32 i = 0, cnt = members.Length; i < cnt; i++)
				{
					IFieldInfo fieldInfo = members[i] as IFieldInfo;

					if (fieldInfo != null)
					{
						IReturnTypeInfo returnType = fieldInfo.ReturnType;

						if (returnType != null)
						{
							ITypeMembersInfo returnTypeInfo = returnType.GetType() as ITypeMembersInfo;

							if (returnTypeInfo != null && returnTypeInfo.IsAssignableFrom("System.IDisposable"))
							{
								IMethodInfo methodinfo = FindBaseTypeDisposeMethod(returnTypeInfo);

								if (methodinfo != null && methodinfo.IsPublic && !methodinfo.IsAbstract)
								{
									if (language.Equals(ProjectInfoLanguage.CSharp))
										codebuilder.Append(String.Format(
												CultureInfo.InvariantCulture,
												resourceManager.GetString("FieldDisposeCallCSharpPattern"),
												fieldInfo.Name) + Environment.NewLine);

									else if (language.Equals(ProjectInfoLanguage.VBNet))
										codebuilder.Append(String.Format(
												CultureInfo.InvariantCulture,
												resourceManager.GetString("FieldDisposeCallVBPattern"),
												fieldInfo.Name) + Environment.NewLine);
								}
							}
						}
					}
				}
			}

			// remove last line feed
			String retString = codebuilder.ToString();

			// Removes exactly one trailing Environment.NewLine, the one added after the last
			// field.
			if (retString.Length > 0 && retString.EndsWith(Environment.NewLine))
				retString = retString.Substring(0, retString.Length - Environment.NewLine.Length);

			return retString;
		}

		#endregion
	}
}
