using System.CodeDom;
using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Core;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using System.Globalization;
using System.Reflection;

using TalreLio.CodeItRight.Sdk.Utils;
using System.Text;
using TalreLio.CodeItRight.Sdk.Core.Utils;

namespace TalreLio.CodeItRight.Rules.Usage
{
	[System.Serializable]
	[ModificationDate("03/13/2008")]
	[Category ("TalreLio.Usage")]
	[FxCopMapping("Microsoft.Usage", new string[] {"CA2213:DisposableFieldsShouldBeDisposed"})]
	public class DisposableFieldsShouldBeDisposed: TalreLioUsageRuleBase
	{
		#region Constants
		// rule constants
		private const string TITLE = "Disposable fields should be disposed";
		private const SeverityLevel SEVERITY = SeverityLevel.Warning;
		private const RuleScopes SCOPES = RuleScopes.Fields;
		private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Field;

		#endregion

		#region AutoCorrectionOptions
		/// <summary>
		/// Gets the attribute specific auto correction options.
		/// </summary>
		public override string[] AutoCorrectionOptions
		{
			get
			{
				return new string[]{"Call \"Dispose\" on field that is of type that implements IDisposable"};
			}
		}

		#endregion

		#region Check
		/// <summary>
		/// Checks the specified element info.
		/// </summary>
		/// <param name="element">The element info.</param>
		public override bool Check(IElementInfo element)
		{
			IFieldInfo fieldInfo = element as IFieldInfo;
			// Static fields are skipped; only instance fields of a type that is itself disposable
			// are checked.
			if ((fieldInfo != null) && (!fieldInfo.IsStatic))
			{
				ITypeMembersInfo typeMembersInfo = fieldInfo.Parent as ITypeMembersInfo;
				if ((typeMembersInfo != null) && (typeMembersInfo.IsAssignableFrom("System.IDisposable")))
				{
					IReturnTypeInfo returnType = fieldInfo.ReturnType;
					// Arrays and pointers are skipped even when their element type is disposable,
					// because the field itself has no Dispose method to call.
					if ((returnType != null) && (!returnType.IsArray) && (!returnType.IsPointer))
					{
						ITypeInfo fieldType = returnType.GetType();
						if ((fieldType != null) && (fieldType.IsAssignableFrom("System.IDisposable")))
						{
							// controls and components are disposed through their container
							if ((!fieldType.IsAssignableFrom("System.Windows.Forms.Control")) && (!fieldType.IsAssignableFrom("System.ComponentModel.Component")))
							{
								ITypeMembersInfo fieldTypeMembersInfo = fieldType as ITypeMembersInfo;
								if (fieldTypeMembersInfo != null)
								{
									IMethodInfo fieldDisposeMethod = UsageRuleUtilities.FindDisposeMethod(fieldTypeMembersInfo);
									// The field type must expose a public Dispose, otherwise the
									// inserted call would not compile.
									if ((fieldDisposeMethod != null) && (fieldDisposeMethod.IsPublic))
									{
										IMethodInfo disposeBoolMethod = UsageRuleUtilities.FindDisposeBoolMethod(typeMembersInfo);
										// A type with no Dispose(bool) method is never reported,
										// since the correction has nowhere to put the call.
										if ((disposeBoolMethod != null) && (!UsageRuleUtilities.MethodContainsFieldMethodInvocation(disposeBoolMethod, fieldInfo, "Dispose")))
										{
											return true;
										}
									}
								}
							}
						}
					}
				}
			}
			return false;
		}
		#endregion

		#region Properties

		#region ID
		/// <summary>
		/// Gets the rule ID.
		/// </summary>
		public override string ID { get { return "US00002"; } }
		#endregion
		#region AvailableTargets
		/// <summary>
		/// Gets the available targets.
		/// </summary>
		/// <value>The available targets.</value>
		public override RuleTargets AvailableTargets { get { return AVAILABLE_TARGETS; } }
		#endregion
		#region ViolationDescription
		/// <summary>
		/// Gets the violation description.
		/// </summary>
		public override string ViolationDescription
		{
			get
			{
				IFieldInfo fieldInfo = this.Element as IFieldInfo;
				if ((fieldInfo != null) && (fieldInfo.ReturnType != null))
				{
					// The casts assume the parent and field implement ICodeElementInfo.
					string parentFullyQualifiedName = fieldInfo.Parent.FullyQualifiedName;
					string name = fieldInfo.Name;
					return GetUsageRulesViolationDescription(parentFullyQualifiedName, name, fieldInfo.ReturnType.FullyQualifiedName);
				}
				return string.Empty;
			}
		}
		#endregion
		#region CorrectDescription
		/// <summary>
		/// Gets the correct description.
		/// </summary>
		public override string CorrectDescription
		{
			get
			{
				IFieldInfo fieldInfo = this.Element as IFieldInfo;
				if (fieldInfo != null)
				{
					string name = fieldInfo.Name;
					return GetUsageRulesFixDescription(name);
				}
				return string.Empty;

			}
		}
		#endregion

		#endregion

		#region Constructor
		/// <summary>
		/// Initializes a new instance of the <see cref="DisposableFieldsShouldBeDisposed"/> class.
		/// </summary>
		public DisposableFieldsShouldBeDisposed()
		{
			Title = TITLE;
			Severity = SEVERITY;
			Targets = AvailableTargets;
			Scopes = SCOPES;

		}

		#endregion

		#region Correct

		#region Correct
		/// <summary>
		/// Corrects the code block using the specified correction option index.
		/// </summary>
		/// <param name="correctionOptionIndex">Index of the correction option.</param>
		/// <returns></returns>
		public override bool Correct(int correctionOptionIndex)
		{
			base.Correct(correctionOptionIndex);

			switch (correctionOptionIndex)
			{
				// ToFieldInfo is called on Element directly, so a null Element fails here before
				// Correct_0 can report it.
				case 0: return Correct_0(this.Element.ToFieldInfo());
			}
			return false;
		}

		#region Correct_0

		/// <summary>
		/// Inserts a call to Dispose on the field into the dispose method of its type.
		/// </summary>
		/// <param name="fieldInfo">The field info.</param>
		private bool Correct_0(IFieldInfo fieldInfo)
		{

			if (fieldInfo == null)
			{
				// A null field is an internal error and is thrown as CirCorrectException instead
				// of returning false.
				throw new CirCorrectException("Internal error - The element not specified.");
			}


			ITypeMembersInfo typeMembersInfo = fieldInfo.Parent as ITypeMembersInfo;
			if (typeMembersInfo != null)
			{

				// get the dispose method to insert the call in
				IMethodInfo methodInfo = UsageRuleUtilities.FindDisposeBoolMethod(typeMembersInfo);

				if (methodInfo != null)
				{
					// create the code to be inserted
					string codeToInsert = GetCodeToInsert(methodInfo, fieldInfo);

					// if we have valid code and valid dispose method with code block
					if (codeToInsert != null && codeToInsert.Length > 0 && methodInfo.Block != null)
					{
						// get the if statement that disposes items
						IStatementInfo ifStatement = UsageRuleUtilities.GetDisposingIfBlockStatement(methodInfo);

						if (ifStatement != null)
						{
							IStatementInfo[] statements = ifStatement.GetStatements();
							if (statements != null && statements.Length > 0)
							{
								// get the last statement in the parent
								IStatementInfo lastStatement = statements[statements.Length-1];
								// The call goes after the last statement of the disposing
								// if-block, so it runs only on the explicit dispose path.
								methodInfo.InsertCodeBlockAfterStatement(codeToInsert, lastStatement);
							}
							else
							{
								// use the if block; this will fix the empty if block
								methodInfo.InsertCodeBlockAtEnd(codeToInsert, ifStatement);
							}

						}
						else
						{
							// With no disposing if-block the call is appended to the method body,
							// so it also runs during finalization.
							methodInfo.InsertCodeBlockAtEnd(codeToInsert, null);
						}
						return true;
					}
				}
			}

			return false;
		}
		#endregion

		#region helper methods
		/// <summary>
		/// Gets the code to insert.
		/// </summary>
		/// <param name="methodInfo">The method info.</param>
		/// <param name="fieldInfo">The field info.</param>
		/// <returns></returns>
		private string GetCodeToInsert(IMethodInfo methodInfo, IFieldInfo fieldInfo)
		{
			// The resource patterns are picked per language; a missing project file or project
			// yields an empty string, which makes the correction fail.
			if (methodInfo.ProjectFile != null && methodInfo.ProjectFile.Project != null)
			{
				ProjectInfoLanguage projectLanguage = methodInfo.ProjectFile.Project.Language;
                System.Resources.ResourceManager resourceManager = new System.Resources.ResourceManager
                ("TalreLio.CodeItRight.Rules.Usage.Resources.Strings", GetType().Assembly);

				if (projectLanguage.Equals(ProjectInfoLanguage.CSharp))
				{
                    // The two leading tabs indent the call inside the method body; the field name
                    // fills the pattern's placeholder.
                    return "\t\t" + string.Format(CultureInfo.InvariantCulture, resourceManager.GetString("FieldDisposeCallCSharpPattern"), fieldInfo.Name);
				}
				else if (projectLanguage.Equals(ProjectInfoLanguage.VisualBasic))
				{
                    return "\t\t" + string.Format(CultureInfo.InvariantCulture, resourceManager.GetString("FieldDisposeCallVBPattern"), fieldInfo.Name);
				}
			}
			return string.Empty;
		}
		#endregion
		#endregion
		#endregion
	}
}
