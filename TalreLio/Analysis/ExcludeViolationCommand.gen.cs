/*
 * Excludes the rules selected in the violation view. CommandStatus hides the command outside
 * solution scope, enables it only when at least one rule is selected, and switches the menu text
 * between singular and plural. ProcessMessage may first ask for confirmation and, when the
 * RequireExcludeComments property is set, a note. It then attaches an exclusion note to each
 * selected rule and passes the collection to the service's AddRules. Memory exceptions propagate,
 * and any other error is sent to the handled-exception service.
 */
#region Using directives

using System;
using System.Windows.Forms;

using Microsoft.VisualStudio.OLE.Interop;
using TalreLio.Core.Services;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Collections;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeItRight.Gui;

#endregion

namespace Analysis
{
	/// <summary>
	/// Excludes the selected violations from the active list.
	/// </summary>
	internal sealed class ExcludeViolationCommand : GridRuleHandlerBase
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public ExcludeViolationCommand()
		{
			// Assigns the inherited windowHandleValue field; this class sets it only here.
			windowHandleValue = 8745u;
		}

		/// <summary>
		/// Gets the command status in the IDE.
		/// </summary>
		public override OLECMDF CommandStatus()
		{
			{
				ViolationViewGridService violationViewGridService = (ViolationViewGridService)ServiceManager.Services.GetService(typeof(ViolationViewGridService));

				if (violationViewGridService != null)
				{
					// Outside solution scope the result is 0, so the command is neither supported
					// nor enabled.
					if (!violationViewGridService.IsSolutionScope())
					{
						return 0;
					}

					RulesCollection rules = violationViewGridService.SelectedRules();
					if (rules != null)
					{
						if (rules.Count > 0)
						{
							// For example, one selected rule gives "Exclude Violation" and three
							// give "Exclude Selected Violations"; the ampersand marks x as the
							// access key.
							if (rules.Count == 1)
							{
								NativeMethods.SetCommandText(objectHandleValue, "E&xclude Violation");
							}
							else
							{
								NativeMethods.SetCommandText(objectHandleValue, "E&xclude Selected Violations");
							}
							return OLECMDF.OLECMDF_ENABLED | OLECMDF.OLECMDF_SUPPORTED;
						}
					}
					// A null or empty selection leaves the command visible but disabled.
					return OLECMDF.OLECMDF_SUPPORTED;
				}
				return 0;
			}
		}

		/// <summary>
		/// Perform menu action.
		/// </summary>
		/// <param name="ignored1"></param>
		/// <param name="ignored2"></param>
		public override void ProcessMessage(IntPtr ignored1, IntPtr ignored2)
		{
			AddExcludeNoteForm noteForm = null;

			try
			{
				ViolationViewGridService violationViewGridService = (ViolationViewGridService)ServiceManager.Services.GetService(typeof(ViolationViewGridService));

				if (violationViewGridService != null)
				{
					if (violationViewGridService.SolutionView() != null)
					{
						// Without a data source on the solution view there is no active list to
						// exclude from, so the action does nothing.
						if (violationViewGridService.SolutionView().DataSource != null)
						{
							RulesCollection rules = violationViewGridService.SelectedRules();
							if (rules != null)
							{
								IPropertyService propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));

								// The confirmation appears unless the property has been stored as
								// false, since it defaults to true.
								if (propertyService.GetProperty("ShowExcludeViolationWarning", true))
								{
									DialogResult result = MessageBoxHelper.ShowCustomMessageBox("Are you sure you want to exclude selected violation from the active list?", MessageBoxIcon.Question, 42, out bool showAgain);
									// "False" is saved as soon as show-again is unticked, even if
									// the user then answers No.
									if (!showAgain)
									{
										propertyService.SetProperty("ShowExcludeViolationWarning", false.ToString());
									}
									if (result != DialogResult.Yes)
									{
										return;
									}
								}

								// When notes are required, cancelling the note dialog returns
								// before AddRules, so nothing is excluded.
								if (propertyService.GetProperty("RequireExcludeComments", false))
								{
									noteForm = new AddExcludeNoteForm();
									if (noteForm.ShowDialog(ApplicationWrapper()) == DialogResult.OK)
									{
										string noteText = noteForm.NoteText;

										// One Note instance is created and the same object is
										// assigned to every selected rule.
										Note note = new Note(noteText);
										int rulesCount = rules.Count;
										for (int i = 0; i < rulesCount; i++)
										{
											IRule r = rules[i];
											r.ExclusionNote = note;
										}
									}
									else
									{
										return;
									}
								}
								else
								{
									// Without required notes, each rule still gets one shared Note
									// with empty text.
									Note note = new Note(string.Empty);
									int rulesCount = rules.Count;
									for (int i = 0; i < rulesCount; i++)
									{
										IRule r = rules[i];
										r.ExclusionNote = note;
									}
								}

								// Rules reach AddRules only after every rule has its note set.
								violationViewGridService.AddRules(rules);
							}
						}
					}
				}
			}
			catch (InsufficientMemoryException)
			{
				// Memory exceptions are rethrown unchanged, while any other exception is reported
				// and swallowed.
				throw;
			}
			catch (OutOfMemoryException)
			{
				throw;
			}
			catch (Exception ex)
			{
				IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				handledExceptionService.HandledExceptionHandler(ex);
			}
			finally
			{
				// noteForm stays null unless notes were required, and this finally also runs on
				// the early returns.
				noteForm?.Dispose();
			}
		}
	}
}
