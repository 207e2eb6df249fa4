/*
 * Hosts a WPF hint bar tied to one documentation maintenance item, showing only the buttons that
 * match the item's flags and running the chosen action on that item's code element. Each click
 * handler fetches the DTE2 application object, shows a wait cursor, locks redraw of the main
 * window and opens a named undo context unless one is already open. It then either calls a command
 * found in RuleService by a numeric id or hands the item to DocCommentUpdater. A finally block
 * undoes the cursor, lock and undo setup. Any exception in a handler is logged and not rethrown,
 * so a failed action leaves the bar in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO;
using TalreLio.Core;
using TalreLio.CodeObjectModel.Reflection;
using EnvDTE80;
using TalreLio.GhostDoc.DocumentationMaintenance;
using TalreLio.GhostDoc;
using TalreLio.Core.Services;
using TalreLio.Core.Wrappers;
using TalreLio.Core.ExceptionHandling;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Interaction logic for HintBarUserControl.xaml
    /// </summary>
    internal partial class HintBarUserControl : UserControl
    {
        #region Fields

        /// <summary>
        /// The item every button acts on, set once by the constructor; each handler copies it into
        /// a local and skips the work when it is null.
        /// </summary>
        DocumentationMaintenanceItem mItem = null;
        /// <summary>
        /// Shared by all four handlers to hold the cursor in effect before the wait cursor, so the
        /// finally block can put it back.
        /// </summary>
        Cursor oldCursor;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Shows or collapses each button from the item's match flags; the item is stored first so
        /// the click handlers can use it later.
        /// </summary>
        public HintBarUserControl(DocumentationMaintenanceItem item)
        {
            this.mItem = item;

            // Must run before any button is touched, because the named button fields are only
            // created when the XAML is loaded here.
            InitializeComponent();
            // FirstFlag governs two buttons together: adding the missing comment and excluding the
            // member from documentation.
            if ((item.GetMatchFlags() & HolderFlags.FirstFlag) == HolderFlags.FirstFlag)
            {
                AddXmlCommentButton.Visibility = Visibility.Visible;
                IgnoreButton.Visibility = Visibility.Visible;
            }
            else
            {
                AddXmlCommentButton.Visibility = Visibility.Collapsed;
                IgnoreButton.Visibility = Visibility.Collapsed;
            }

            // SecondFlag drives the Tertiary button and ThirdFlag the Secondary one, so keep this
            // mapping in mind when editing the XAML or the flags.
            if ((item.GetMatchFlags() & HolderFlags.SecondFlag) == HolderFlags.SecondFlag)
            {
                AddXmlCommentTertiaryButton.Visibility = Visibility.Visible;
            }
            else
            {
                AddXmlCommentTertiaryButton.Visibility = Visibility.Collapsed;
            }

            if ((item.GetMatchFlags() & HolderFlags.ThirdFlag) == HolderFlags.ThirdFlag)
            {
                AddXmlCommentSecondaryButton.Visibility = Visibility.Visible;
            }
            else
            {
                AddXmlCommentSecondaryButton.Visibility = Visibility.Collapsed;
            }

            // RemoveDefaultComment shows only with FourthFlag; MarkEdited also needs FifthFlag, so
            // FifthFlag alone never shows any button.
            if ((item.GetMatchFlags() & HolderFlags.FourthFlag) == HolderFlags.FourthFlag)
            {
                RemoveDefaultCommentButton.Visibility = Visibility.Visible;
                if ((item.GetMatchFlags() & HolderFlags.FifthFlag) == HolderFlags.FifthFlag)
                {
                    MarkEditedButton.Visibility = Visibility.Visible;
                }
                else
                {
                    MarkEditedButton.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                RemoveDefaultCommentButton.Visibility = Visibility.Collapsed;
                MarkEditedButton.Visibility = Visibility.Collapsed;
            }

        }

        #endregion

        /// <summary>
        /// Looks up the command stored under id 8241 and applies it to this item's code element,
        /// all inside one undo step.
        /// </summary>
        private void MarkEditedButton_Click(object sender, RoutedEventArgs e)
        {
            DTE2 app = ((IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService))).ApplicationObject;
            // Records whether an undo context was already open, so this handler neither reopens
            // nor closes a context owned by someone else.
            bool undoContextOpen = DTEWrapper.GetUndoContext(app) != null ? DTEWrapper.GetUndoContext(app).IsOpen : false;
            try
            {
                oldCursor = Mouse.OverrideCursor;
                Mouse.OverrideCursor = Cursors.Wait;

                // Freezes painting of the IDE main window while the command edits the text; the
                // finally block passes 0 to end the freeze.
                WindowHelper2.LockWindowUpdate(WindowWrapper.GetHWnd(app.MainWindow).ToInt32());
                // When no context was open, opening one here turns all edits made by the command
                // into a single undo entry under this title.
                if (!undoContextOpen && DTEWrapper.GetUndoContext(app) != null)
                    DTEWrapper.GetUndoContext(app).Open("GhostDoc Action: Mark Documentation as Edited", false);

                RuleService invoker = (RuleService)ServiceManager.Services.GetService(typeof(RuleService));
                if (invoker != null)
                {
                    uint id = 8241;

                    // If the id is missing or maps to a different command type, the `as` cast
                    // gives null and the click does nothing but the setup and cleanup.
                    MarkEditedCommand command = invoker.FindItem(id) as MarkEditedCommand;
                    if (command != null)
                    {
                        var mitem = mItem;
                        if (mitem != null)
                        {
                            // The command's DocumentMembers takes an array of code elements, so
                            // the single element is wrapped in a one-item array.
                            object[] codeElement = new object[] { mitem.GetCodeElement() };
                            CodeLanguage language = mitem.GetCodeLanguage();
                            IProjectFile projectFile = mitem.GetProjectFile();
                            // Start and end use the same line and column, so the region and the
                            // selection built from it are collapsed to the item's position.
                            IRegion region = ((IParserService)ServiceManager.Services.GetService(typeof(IParserService))).CreateRegion(mitem.Line, mitem.Column, -1, mitem.Line, mitem.Column, -1);
                            EnvDTE.TextSelection selection = CodeDomHelper.GetTextSelectionForRegion(projectFile, region);

                            // The project file is set on the command before DocumentMembers so
                            // that the call acts on the same file the selection came from.
                            command.SetProjectFile(projectFile);
                            command.DocumentMembers(selection, codeElement, language);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so a failing command never escapes the
                // WPF click event.
                UnhandledExceptionManager.LogExceptionHandler(ex);
            }
            finally
            {
                // Closes the context only when this handler found none open, using the flag read
                // before the try.
                if (!undoContextOpen && DTEWrapper.GetUndoContext(app) != null)
                    DTEWrapper.GetUndoContext(app).Close();
                // Cursor reset and unlock run on success and on failure alike, so an exception
                // cannot leave the IDE frozen or busy.
                Mouse.OverrideCursor = oldCursor;
                WindowHelper2.LockWindowUpdate(0);
            }
        }

        /// <summary>
        /// Same flow as MarkEdited, but uses the DocumentMemberCommand stored under id 8240 and its
        /// own undo title.
        /// </summary>
        private void IgnoreButton_Click(object sender, RoutedEventArgs e)
        {
            DTE2 app = ((IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService))).ApplicationObject;
            bool undoContextOpen = DTEWrapper.GetUndoContext(app) != null ? DTEWrapper.GetUndoContext(app).IsOpen : false;
            try
            {
                oldCursor = Mouse.OverrideCursor;
                Mouse.OverrideCursor = Cursors.Wait;

                WindowHelper2.LockWindowUpdate(WindowWrapper.GetHWnd(app.MainWindow).ToInt32());
                if (!undoContextOpen && DTEWrapper.GetUndoContext(app) != null)
                    DTEWrapper.GetUndoContext(app).Open("GhostDoc Action: Exclude from Documentation", false);

                RuleService invoker = (RuleService)ServiceManager.Services.GetService(typeof(RuleService));
                if (invoker != null)
                {
                    uint id = 8240;

                    DocumentMemberCommand command = invoker.FindItem(id) as DocumentMemberCommand;
                    if (command != null)
                    {
                        var mitem = mItem;
                        if (mitem != null)
                        {
                            object[] codeElement = new object[] { mitem.GetCodeElement() };
                            CodeLanguage language = mitem.GetCodeLanguage();
                            IProjectFile projectFile = mitem.GetProjectFile();
                            IRegion region = ((IParserService)ServiceManager.Services.GetService(typeof(IParserService))).CreateRegion(mitem.Line, mitem.Column, -1, mitem.Line, mitem.Column, -1);
                            EnvDTE.TextSelection selection = CodeDomHelper.GetTextSelectionForRegion(projectFile, region);

                            command.SetProjectFile(projectFile);
                            command.DocumentMembers(selection, codeElement, language);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.LogExceptionHandler(ex);
            }
            finally
            {
                if (!undoContextOpen && DTEWrapper.GetUndoContext(app) != null)
                    DTEWrapper.GetUndoContext(app).Close();
                Mouse.OverrideCursor = oldCursor;
                WindowHelper2.LockWindowUpdate(0);
            }
        }
        /// <summary>
        /// Same flow again, with the DocumentThisCommand stored under id 8194, shown only when the
        /// item carries FirstFlag.
        /// </summary>
        private void AddXmlCommentButton_Click(object sender, RoutedEventArgs e)
        {
            DTE2 app = ((IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService))).ApplicationObject;
            bool undoContextOpen = DTEWrapper.GetUndoContext(app) != null ? DTEWrapper.GetUndoContext(app).IsOpen : false;
            try
            {
                oldCursor = Mouse.OverrideCursor;
                Mouse.OverrideCursor = Cursors.Wait;

                WindowHelper2.LockWindowUpdate(WindowWrapper.GetHWnd(app.MainWindow).ToInt32());
                if (!undoContextOpen && DTEWrapper.GetUndoContext(app) != null)
                    DTEWrapper.GetUndoContext(app).Open("GhostDoc Action: Add Missing Documentation", false);

                RuleService invoker = (RuleService)ServiceManager.Services.GetService(typeof(RuleService));
                if (invoker != null)
                {
                    uint id = 8194;

                    DocumentThisCommand command = invoker.FindItem(id) as DocumentThisCommand;
                    if (command != null)
                    {
                        var mitem = mItem;
                        if (mitem != null)
                        {
                            object[] codeElement = new object[] { mitem.GetCodeElement() };
                            CodeLanguage language = mitem.GetCodeLanguage();
                            IProjectFile projectFile = mitem.GetProjectFile();
                            IRegion region = ((IParserService)ServiceManager.Services.GetService(typeof(IParserService))).CreateRegion(mitem.Line, mitem.Column, -1, mitem.Line, mitem.Column, -1);
                            EnvDTE.TextSelection selection = CodeDomHelper.GetTextSelectionForRegion(projectFile, region);

                            command.SetProjectFile(projectFile);
                            command.DocumentMembers(selection, codeElement, language);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.LogExceptionHandler(ex);
            }
            finally
            {
                if (!undoContextOpen && DTEWrapper.GetUndoContext(app) != null)
                    DTEWrapper.GetUndoContext(app).Close();
                Mouse.OverrideCursor = oldCursor;
                WindowHelper2.LockWindowUpdate(0);
            }
        }

        /// <summary>
        /// Unlike the other handlers, this one does not use RuleService; it passes the item
        /// straight to DocCommentUpdater under the same undo, cursor and lock handling.
        /// </summary>
        private void RemoveDefaultCommentButton_Click(object sender, RoutedEventArgs e)
        {
            DTE2 app = ((IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService))).ApplicationObject;
            bool undoContextOpen = DTEWrapper.GetUndoContext(app) != null ? DTEWrapper.GetUndoContext(app).IsOpen : false;
            try
            {
                oldCursor = Mouse.OverrideCursor;
                Mouse.OverrideCursor = Cursors.Wait;

                WindowHelper2.LockWindowUpdate(WindowWrapper.GetHWnd(app.MainWindow).ToInt32());
                if (!undoContextOpen && DTEWrapper.GetUndoContext(app) != null)
                    DTEWrapper.GetUndoContext(app).Open("GhostDoc Action: Remove Auto-generated Documentation", false);

                var mitem = mItem;
                if (mitem != null)
                {
                    object[] codeElement = new object[] { mitem.GetCodeElement() };
                    CodeLanguage language = mitem.GetCodeLanguage();
                    IProjectFile projectFile = mitem.GetProjectFile();

                    // ProcessMaintenanceItems takes a list, so the single item is wrapped in a
                    // one-element list for this file.
                    List<DocumentationMaintenanceItem> items = new List<DocumentationMaintenanceItem>();
                    items.Add(mitem);
                    DocCommentUpdater.ProcessMaintenanceItems(projectFile, items);
                }
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.LogExceptionHandler(ex);
            }
            finally
            {
                if (!undoContextOpen && DTEWrapper.GetUndoContext(app) != null)
                    DTEWrapper.GetUndoContext(app).Close();
                Mouse.OverrideCursor = oldCursor;
                WindowHelper2.LockWindowUpdate(0);
            }
        }


        #region Private methods

        /// <summary>
        /// Returns the image's bytes encoded as BMP, whatever format the source image had.
        /// </summary>
        private byte[] ConvertImageToArray(System.Drawing.Image toConvert)
        {
            MemoryStream mStream = new MemoryStream();
            // Saving into a MemoryStream keeps the encoding in memory; ToArray then copies out
            // only the bytes written.
            toConvert.Save(mStream, System.Drawing.Imaging.ImageFormat.Bmp);
            return mStream.ToArray();
        }

        /// <summary>
        /// Builds a WPF BitmapImage from encoded image bytes, such as the BMP bytes made by
        /// ConvertImageToArray.
        /// </summary>
        private BitmapImage ConvertArrayToImageSource(byte[] imageData)
        {
            MemoryStream mStream = new MemoryStream(imageData);
            System.Windows.Media.Imaging.BitmapImage img = new System.Windows.Media.Imaging.BitmapImage();
            // StreamSource can only be set between BeginInit and EndInit; the image is decoded
            // from the stream when EndInit runs.
            img.BeginInit();
            img.StreamSource = mStream;
            img.EndInit();
            return img;
        }
        #endregion
    }
}
