using Microsoft.VisualStudio.OLE.Interop;
using TalreLio;
using TalreLio.Core.Services;
using TalreLio.CodeItRight.Sdk.Core.Collections;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Gui;
using System;
using System.Windows.Forms;
using TalreLio.CodeObjectModel.Reflection;

namespace Singletons
{

	/// <summary>
	/// Excludes a selected rule from the active tab
	/// </summary>
	internal sealed class ExcludeViolationCommand : CommandStatusHandler
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <c>ExcludeViolationCommand</c> class
		/// </summary>
		public ExcludeViolationCommand()
		{
			// Menu command id this handler answers to; it has to match the id the menu reports for
			// this command.
			CommandId = 8745;
		}

		#endregion

		#region CommandHandler overloads

		/// <summary>
		/// Gets the status of this command
		/// </summary>
		public override OLECMDF GetStatus()
		{
			// A missing service yields 0, so the command is neither supported nor shown.
			CodeReviewService service = (CodeReviewService)ServiceManager.Services.GetService(typeof(CodeReviewService));
			if (service != null)
			{
				// While the list cannot hold violations, the command is hidden rather than just
				// disabled.
				if (service.ViolationListCanContainViolations == false)
				{
					return 0;
				}
				RulesCollection allViolations = service.AllViolations;
				if (allViolations != null)
				{
					if (allViolations.Count > 0)
					{
						// The menu text follows the count, singular for exactly one and plural
						// otherwise, and is set on every status query.
						if (allViolations.Count == 1)
						{
							OleMenuCommand.Text = "E&xclude Violation";
							return OLECMDF.OLECMDF_SUPPORTED |
							OLECMDF.OLECMDF_ENABLED;
						}
						else
						{
							OleMenuCommand.Text = "E&xclude Selected Violations";
							return OLECMDF.OLECMDF_SUPPORTED |
							OLECMDF.OLECMDF_ENABLED;
						}
					}
				}
				// No violations, or a null collection, leaves the command visible but disabled.
				return OLECMDF.OLECMDF_SUPPORTED;
			}
			return 0;
		}

		/// <summary>
		/// Executes the command
		/// </summary>
		/// <param name="inArgument">Command input variant</param>
		/// <param name="outArgument">Command output variant</param>
		public override void Execute(nint inArgument, nint outArgument)
		{
			// Runs before any service lookup, ahead of the try block, so a failure here is not
			// caught by the handler below.
			AlderSlot.Invoke();
			try
			{
				CodeReviewService service = (CodeReviewService)ServiceManager.Services.GetService(typeof(CodeReviewService));
				if (service != null)
				{
					if (service.SelectedTab != null)
					{
						// Nothing is excluded unless the selected tab yields a non-null result
						// from this call.
						if (SlotHolder096.Invoke(service.SelectedTab) != null)
						{
							// get selected reports
							RulesCollection theRules = service.AllViolations;
							if (theRules != null)
							{
								// get the current property service
								IPropertyService pService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));

								// get exclude warning setting
								bool showExcludeWarning = pService.GetProperty(
								"ShowExcludeViolationWarning", true);

								// check stored setting
								if (showExcludeWarning == true)
								{
									// show confirmation message box
									DialogResult result = MessageBoxHelper.ShowCustomMessageBox(
									"Are you sure you want to exclude selected violation from the active list?",
									MessageBoxIcon.Question, 42,
									out showExcludeWarning);

									// check message box result
									if (showExcludeWarning == false)
									{
										// store setting
										pService.SetProperty("ShowExcludeViolationWarning", false);
									}

									// check user response
									if (result != DialogResult.Yes)
									{
										// Declining the confirmation stops the command before any
										// note is attached or any rule is excluded.
										return;
									}
								}

								// get exclude comments setting
								bool requireExcludeComments = pService.GetProperty(
								"RequireExcludeComments", false);

								// check stored setting
								if (requireExcludeComments == true)
								{
									// get exclude note form
									using (AddExcludeNoteForm noteForm = new AddExcludeNoteForm())
									{
										// show note form
										if (noteForm.ShowDialog(GetOwnerWindow()) == DialogResult.OK)
										{
											// get user note
											string userNote = noteForm.NoteText;

											// create a new note
											Note exclusionNote = new Note(userNote);

											// iterate reports
											int count = theRules.Count;
											// One Note instance is shared by every rule in the
											// collection, not copied per rule.
											for (int i = 0; i < count; i++)
											{
												// set rule's exclusion note
												IRule rule = theRules[i];
												rule.ExclusionNote = exclusionNote;
											}
										}
										else
										{
											// NOTE: user pressed cancel, exit
											return;
										}
									}
								}
								else
								{
									// create a new note
									Note exclusionNote = new Note(string.Empty);

									// iterate reports
									int count = theRules.Count;
									// Without the comment requirement each rule still receives a
									// note, here with empty text, so every excluded rule carries
									// one.
									for (int i = 0; i < count; i++)
									{
										// set rule's exclusion note
										IRule rule = theRules[i];
										rule.ExclusionNote = exclusionNote;
									}
								}

								// exclude all reports
								service.ExcludeRulesFromViolationList(theRules);
							}
						}
					}
				}
			}
			catch (InsufficientMemoryException)
			{
				// Memory failures are rethrown so the general handler below never swallows them.
				throw;
			}
			catch (OutOfMemoryException)
			{
				throw;
			}
			catch (Exception ex)
			{
				// get handled exception service
				IHandledExceptionService hService = (IHandledExceptionService)ServiceManager.Services.GetService(
				typeof(IHandledExceptionService));

				// display exception
				hService.HandledExceptionHandler(ex);
			}
		}

		#endregion

	}

}
