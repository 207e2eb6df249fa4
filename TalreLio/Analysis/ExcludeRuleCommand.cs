/*
 * Lets the user exclude one analysis rule from the active list in the violation grid.
 * CommandStatus reads the selection and scope from ViolationViewGridService to decide whether the
 * menu command is reported with no flags, shown greyed or enabled, and it captions the command
 * with the selected rule. ProcessMessage works on the grid's active row rather than on that
 * selection. It asks for confirmation and an exclusion note only when IPropertyService settings
 * call for them, then hands a clone of the rule to the service. Failures other than memory
 * exhaustion go to IHandledExceptionService.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;
using Microsoft.VisualStudio.OLE.Interop;

using TalreLio.Core.Services;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeItRight.Gui;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Collections;


namespace Analysis
{
    internal sealed class ExcludeRuleCommand : GridRuleHandlerBase
    {
        public ExcludeRuleCommand()
        {
            // The command number this handler answers to is kept in the inherited
            // windowHandleValue field.
            this.windowHandleValue = 8746;
        }

        /// <summary>
        /// Outside solution scope, or with more than one rule selected, no flags are returned. With
        /// nothing selected the command is SUPPORTED only, which greys it out. With exactly one
        /// rule it is SUPPORTED | ENABLED and gets a rule-specific caption.
        /// </summary>
        public override OLECMDF CommandStatus()
        {
            {
                ViolationViewGridService taskService = (ViolationViewGridService)ServiceManager.Services.GetService(typeof(ViolationViewGridService));

                if (taskService != null)
                {
                    if (!taskService.IsSolutionScope())
                    {
                        // default(OLECMDF) is zero, so not even SUPPORTED is reported.
                        return default(OLECMDF);
                    }

                    RulesCollection rules = taskService.SelectedRules();
                    if (rules != null && rules.Count > 0)
                    {
                        if (rules.Count != 1)
                        {
                            return default(OLECMDF);
                        }

                        IRule rule = rules[0];
                        // Rules flagged IsStyleCopRule are captioned by the fixed prefix plus
                        // their ID instead of their Name. The '&' makes the next letter the menu
                        // accelerator, so a rule named X shows as "Exclude Rule 'X'" with an
                        // underlined u.
                        if (rule.IsStyleCopRule)
                        {
                            NativeMethods.SetCommandText(objectHandleValue, String.Format(CultureInfo.CurrentCulture, "Excl&ude Rule '{0}'", "StyleCop Rule " + rule.ID));
                        }
                        else
                        {
                            NativeMethods.SetCommandText(objectHandleValue, String.Format(CultureInfo.CurrentCulture, "Excl&ude Rule '{0}'", rule.Name));
                        }

                        return OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED;
                    }

                    return OLECMDF.OLECMDF_SUPPORTED;
                }

                return default(OLECMDF);
            }
        }

        public override void ProcessMessage(IntPtr inArg, IntPtr outArg)
        {
            // Pending window messages are processed before the confirmation dialog and the grid
            // work begin.
            Application.DoEvents();

            try
            {
                ViolationViewGridService taskService = (ViolationViewGridService)ServiceManager.Services.GetService(typeof(ViolationViewGridService));

                if (taskService != null)
                {
                    if ((taskService.SolutionView() != null) && (taskService.SolutionView().ActiveRow != null))
                    {
                        UltraGridRow row = taskService.SolutionView().ActiveRow;

                        // ListObject is the object bound to the row. Group-by rows, or rows bound
                        // to anything other than IRule, give null and the command does nothing.
                        IRule rule = row.ListObject as IRule;

                        if (rule != null)
                        {
                            // Check if a warning should be shown
                            IPropertyService properties = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));

                            // The default of true means the warning appears until the user opts
                            // out.
                            if (properties.GetProperty("ShowExcludeRuleWarning", true))
                            {
                                bool showAgain;

                                DialogResult result = MessageBoxHelper.ShowCustomMessageBox("Are you sure you want to exclude selected rule from the active list?", MessageBoxIcon.Question, MessageBoxCheckbox.DonNotShowAgain, out showAgain);
                                // The opt-out is saved before the answer is checked, so it sticks
                                // even when the user answers No. It is stored as the string form
                                // of false.
                                if (!showAgain)
                                {
                                    properties.SetProperty("ShowExcludeRuleWarning", false.ToString());
                                }

                                if (result != DialogResult.Yes)
                                {
                                    return;
                                }
                            }

                            // When notes are required, cancelling the note form aborts the whole
                            // exclusion.
                            bool needsComments = properties.GetProperty<bool>("RequireExcludeComments", false);

                            if (needsComments)
                            {
                                using (AddExcludeNoteForm form = new AddExcludeNoteForm())
                                {
                                    if (form.ShowDialog(ApplicationWrapper()) == DialogResult.OK)
                                    {
                                        string noteText = form.NoteText;
                                        Note note = new Note(noteText);
                                        rule.ExclusionNote = note;
                                    }
                                    else
                                    {
                                        return;
                                    }
                                }
                            }
                            else
                            {
                                // Without that requirement an empty note is still assigned,
                                // replacing any note the rule held before.
                                Note note = new Note(string.Empty);
                                rule.ExclusionNote = note;
                            }

                            // ExclusionNote is set on the row's rule first, and only the result of
                            // Clone is passed on to AddExcludedRule.
                            taskService.AddExcludedRule(rule.Clone() as IRule);
                        }
                    }
                }
            }
            catch (InsufficientMemoryException)
            {
                // Memory exhaustion is rethrown unchanged rather than being passed to the general
                // handler below.
                throw;
            }
            catch (OutOfMemoryException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Every other exception is reported through the handled-exception service and is
                // not rethrown.
                IHandledExceptionService exceptionHandler = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                exceptionHandler.HandledExceptionHandler(ex);
            }
        }
    }
}
