/*
 * Adds a comment-shortcut handler to Visual Studio text editors by subscribing to the text
 * manager's connection point and placing a command filter at the head of each newly registered
 * view's command chain. SubscribeToEvents must run before views open, because filters are only
 * added from OnRegisterView, and it stores the Advise cookie that UnsubscribeFromEvents later
 * needs. The filter sees a typed character before the rest of the chain inserts it. When a line
 * holds only the language's comment marker and the user types its last character, TryFormat moves
 * the caret to the code below and runs a document command inside one undo context, swallowing the
 * keystroke.
 */
using System;
using System.Runtime.InteropServices;
using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.Core.Win32;
using TalreLio.Core.Wrappers;

namespace DocumentationMaintenance
{
	internal class TextViewEventSink : IVsTextManagerEvents
	{
		/// <summary>
		/// Cookie value meaning no connection is advised; UnsubscribeFromEvents does nothing while
		/// idleCookie holds it.
		/// </summary>
		private const uint UNADVISED = 0;

		/// <summary>
		/// Cookie returned by IConnectionPoint.Advise; it is required to Unadvise the same
		/// connection.
		/// </summary>
		private uint idleCookie;

		#region Static fields
		/// <summary>
		/// Shared instance returned by GetInstance; the constructor is still public, so separate
		/// instances can also be created.
		/// </summary>
		private static TextViewEventSink instance = new TextViewEventSink();
		#endregion

		#region Constructor
		public TextViewEventSink()
		{
		}
		#endregion

		#region Static methods
		public static TextViewEventSink GetInstance()
		{
			return instance;
		}
		#endregion

		#region Public methods
		#region SubscribeToEvents
		/// <summary>
		/// Every early return leaves idleCookie at UNADVISED, so a later UnsubscribeFromEvents
		/// skips all work; exceptions go to the shared handler instead of propagating.
		/// </summary>
		public void SubscribeToEvents()
		{
			try
			{
				idleCookie = UNADVISED;

				var packageService = (IPackageService) 
					ServiceManager.Services.GetService(typeof(IPackageService));
				if (packageService == null)
				{
					return;
				}

				IVsTextManager txtMgr = packageService.GetService(
					typeof(SVsTextManager)) as IVsTextManager;
				
				if (txtMgr != null)
				{
					idleCookie = UNADVISED;

					// Get connection point container from SVsTextManager
					var cpc = txtMgr as IConnectionPointContainer;

					if (cpc == null)
					{
						return;
					}

					Guid riid = typeof(IVsTextManagerEvents).GUID;
					IConnectionPoint cp = null;
					
					// Find connection point for this event
					cpc.FindConnectionPoint(ref riid, out cp);
					
					if (cp != null)
					{
						cp.Advise(this, out idleCookie);
					}
				} 
			}
			catch(Exception ex)
			{
				UnhandledExceptionManager.GenericExceptionHandler(ex);
			}
		}
		#endregion
		
		#region UnsubscribeFromEvents
		/// <summary>
		/// The cookie is reset after a successful lookup, or when the text manager is null, but not
		/// on the two early returns.
		/// </summary>
		public void UnsubscribeFromEvents()
		{
			try
			{
				if (idleCookie != UNADVISED)
				{
					var packageService = (IPackageService) 
					                     ServiceManager.Services.GetService(
						typeof(IPackageService));
					if (packageService == null)
					{
						return;
					}

					IVsTextManager txtMgr = packageService.GetService(
						typeof(SVsTextManager)) as IVsTextManager;

					if (txtMgr != null)
					{
						// Get connection point container from SVsTextManager
						var cpc = txtMgr as IConnectionPointContainer;

						if (cpc == null)
						{
							return;
						}

						Guid riid = typeof(IVsTextManagerEvents).GUID;
						IConnectionPoint cp;

						// Find connection point for this event
						cpc.FindConnectionPoint(ref riid, out cp);

						if (cp != null)
						{
							cp.Unadvise(idleCookie);
						}
					}
					
					idleCookie = UNADVISED;
				}
			}
			catch(Exception ex)
			{
				UnhandledExceptionManager.GenericExceptionHandler(ex);
			}
		}
		#endregion
		#endregion

		#region IVsTextManagerEvents members

		void IVsTextManagerEvents.OnRegisterMarkerType(int markerType)
		{}

		/// <summary>
		/// AddCommandFilter puts the new filter at the head of this view's chain and returns the
		/// previous head, which becomes the filter's forwarding target.
		/// </summary>
		void IVsTextManagerEvents.OnRegisterView(IVsTextView pView)
		{
			var filter = new CommandFilter();

			// Get any existing filter and insert the Ghost filter into chain
			IOleCommandTarget nextTarget;
			int rc = pView.AddCommandFilter(filter, out nextTarget);
			// Must be set before the filter gets commands, since QueryStatus and Exec forward to
			// it without a null check.
			filter.NextCommandTarget = nextTarget;
		}

		void IVsTextManagerEvents.OnUnregisterView(IVsTextView pView)
		{}

		void IVsTextManagerEvents.OnUserPreferencesChanged(VIEWPREFERENCES[] pViewPrefs,
			FRAMEPREFERENCES[] pFramePrefs, LANGPREFERENCES[] pLangPrefs,
			FONTCOLORPREFERENCES[] pColorPrefs)
		{
			// Any preference change triggers the zoom refresh, whichever preference arrays are
			// filled.
			EditorSettings.GetInstance().OnZoomChanged();
		}
		#endregion

		#region Typing support
		/// <summary>
		/// pvaIn points to a native VARIANT holding the typed character as a 16-bit value.
		/// </summary>
		private static char OnCommandFilterChar(IntPtr parameter)
		{
			return (char) Convert.ToUInt16(Marshal.GetObjectForNativeVariant(parameter));
		}

		/// <summary>
		/// Returns true only when the document command ran; the caller then consumes the keystroke
		/// instead of forwarding it.
		/// </summary>
		private static bool TryFormat(char filteredChar)
		{
			var propertyService = (IPropertyService) 
				ServiceManager.Services.GetService(
				typeof(IPropertyService));
			if (propertyService != null)
			{
				// The property defaults to true, so the shortcut is on unless explicitly disabled.
				if (!propertyService.GetProperty("TripleSlashShortcut", true))
				{
					return false;
				}
			}

			var ghostService = (AmbienceAddInService) 
				ServiceManager.Services.GetService(typeof(AmbienceAddInService));
			DTE2 dte = ghostService.ApplicationObject;
			if (dte == null)
			{
				return false;
			}

			TextSelection selection = GetCurrentTextSelection();
			if (selection == null)
			{
				return false;
			}

			EditPoint ep = selection.ActivePoint.CreateEditPoint();
			
			// If the document is empty
			if (ep.AtEndOfDocument)
			{
				return false;
			}
			
			// Get the text before the cursor
			EditPoint ep2 = ep.CreateEditPoint();
			ep2.StartOfLine();
			// Text from the start of the line up to the caret; a lone "/" means the user has typed
			// only one slash so far, which is too early to act.
			String lineText = ep2.GetText(ep).Trim();
			
			// If the line is completely empty => done
			if (String.IsNullOrEmpty(lineText) || lineText.Equals("/"))
			{
				return false;
			}
			
			// Get the current line text
			String prefix = ep.GetLines(ep.Line,
				ep.Line + 1);
			
			String fourCharsString = prefix.Trim();

			// If the line is empty => not ready yet
			if (String.IsNullOrEmpty(fourCharsString))
			{
				return false;
			}
			
			String supportChar = String.Empty;
			
			var activeDocument = DocumentLocator.FindPeekDocument(dte);
			String language = activeDocument.Language;

			// Check if the current language support this shortcut
			if (language.Equals("CSharp") || language.Equals("C/C++"))
			{
				supportChar = "//";
			}
			else if (language.Equals("Basic"))
			{
				supportChar = "''";
			}
			else if (language.Equals("TypeScript"))
			{
				supportChar = @"/*";
			}

			// Make sure its not on the first line
			if (ep.Line > 1)
			{
				// If its a comment
				if (fourCharsString.Equals(supportChar))
				{
					// If the next line already starts with the marker, the user is inside an
					// existing comment block and nothing is triggered.
					if (!GetNextLineText(ep).Trim().StartsWith(supportChar))
					{
						if (supportChar.Equals("//"))
						{
							if (filteredChar != '/')
							{
								return false;
							}
						}
						else if (supportChar.Equals("''"))
						{
							if (filteredChar != '\'')
							{
								return false;
							}
						}
						else if (supportChar.Equals(@"/*"))
						{
							if (filteredChar != '*')
							{
								return false;
							}
						}

						// Stays false when the rule service or command is unavailable, so the
						// keystroke then passes on normally.
						bool done = false;

						var ruleService = ServiceManager.Services.GetService(
							typeof(RuleService)) as RuleService;
						if (ruleService != null)
						{
							// Moves the caret to the first non-blank line below before the command
							// checks whether it can run there.
							DocumentThisTextChange(dte, selection, ep);

							var command = ruleService.FindItem(8194u) as 
								DocumentThisCommand;
							if (command != null && command.CanDocumentThis())
							{
								// CharLeft then StartOfLine gives the start of the line being
								// replaced.
								EditPoint start = ep.CreateEditPoint();
								start.CharLeft(1);
								start.StartOfLine();

								// Leading whitespace of the current line; for "    //" this is "
								// ".
								String comment = SetEmptyCommentLine(prefix);

								var started = false;
								// An undo context is opened only if none is already open, and
								// started records that this call owns it, so only an owned context
								// is closed afterwards.
								if (DTEWrapper.GetUndoContext(dte) != null 
								    && !DTEWrapper.GetUndoContext(dte).IsOpen)
								{
									if (DTEWrapper.GetUndoContext(dte) != null)
									{
										DTEWrapper.GetUndoContext(dte).Open(
											"GhostDoc Action: Document This", 
											false);
									}
									started = true;
								}

								// Replace the typed comment chars with the line indentation
								try
								{
									// Replaces the line start through the caret with its
									// indentation, removing the typed marker; a COMException is
									// ignored and the command still runs.
									start.ReplaceText(ep, comment, 0);
								}
								catch (COMException)
								{
								}
								command.Run(false);

								if (started)
								{
									if (DTEWrapper.GetUndoContext(dte) != null 
									    && DTEWrapper.GetUndoContext(dte).IsOpen)
									{
										DTEWrapper.GetUndoContext(dte).Close();
									}
								}

								done = true;
							}
							else
							{
								// When the command cannot run, the caret goes back to where the
								// user was typing.
								var textSelection = (TextSelection) 
									activeDocument.Selection;
								textSelection.MoveToPoint(ep, false);
							}
						}

						return done;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Walks down from ep until the following line has non-blank text, the selection's last
		/// line is passed, or LineDown stops moving. It then puts the caret on that following line
		/// just after its indentation.
		/// </summary>
		private static void DocumentThisTextChange(_DTE dte, TextSelection selection, EditPoint ep)
		{
			EditPoint start = selection.ActivePoint.CreateEditPoint();
			EditPoint finish = selection.AnchorPoint.CreateEditPoint();
			finish.EndOfLine();

			try
			{
				start.MoveToPoint(ep);

				String txt = null;
				while (start.Line <= finish.Line)
				{
					txt = GetNextLineText(start);

					if (!String.IsNullOrEmpty(txt.Trim()))
					{
						break;
					}

					int x = start.Line;
					start.LineDown(1);
					// An unchanged line number after LineDown means the document's last line was
					// reached.
					if (start.Line == x)
					{
						break;
					}
				}

				String result = SetEmptyCommentLine(txt);

				// Column is one past the indentation: for "    void M()" the result is "    " of
				// length 4, so the caret goes to offset 5.
				start.MoveToLineAndOffset(start.Line + 1, 
					result.Length + 1);

				if (start.LineCharOffset > result.Length + 1)
				{
					start.CharLeft(1);
				}

				((TextSelection) DocumentLocator.FindPeekDocument(dte).Selection)
					.MoveToPoint(start, false);
			}
			catch (Exception)
			{}
			finally
			{
				// Both edit points are released whether or not the move succeeded.
				MemoryUtil.ReleaseComObject(ref start);
				MemoryUtil.ReleaseComObject(ref finish);
			}
		}

		/// <summary>
		/// Returns the leading run of spaces, tabs and line breaks, e.g. "\t  x" gives "\t  "; an
		/// all-blank string is returned whole.
		/// </summary>
		private static String SetEmptyCommentLine(String txt)
		{
			// Take the leading whitespace of the text
			int whitespace = 0;

			while (whitespace < txt.Length 
			       && IsBlankChar(txt[whitespace]))
			{
				whitespace++;
			}

			return txt.Substring(0, whitespace);
		}

		private static bool IsBlankChar(char c)
		{
			return c == ' ' || c == '\t' || c == '\r' || c == '\n';
		}

		private static String GetPreviousLineText(EditPoint ep)
		{
			// Empty for a null point or the first line, since there is no line above.
			return ep != null && ep.Line > 1
				? ep.GetLines(ep.Line - 1,
					ep.Line)
				: String.Empty;
		}

		private static String GetNextLineText(EditPoint ep)
		{
			try
			{
				// Any failure, such as asking past the last line, yields an empty string.
				return ep.GetLines(ep.Line + 1, 
					ep.Line + 2);
			}
			catch
			{
				return String.Empty;
			}
		}

		/// <summary>
		/// Null when no document is found or its selection is not a TextSelection.
		/// </summary>
		private static TextSelection GetCurrentTextSelection()
		{
			Document actDoc = null;

			var dte = ((AmbienceAddInService) 
				ServiceManager.Services.GetService(
				typeof(AmbienceAddInService))).ApplicationObject;

			var currentWindow = DTEWrapper.GetActiveWindow(dte);

			// If the current window is a document window
			actDoc = DocumentLocator.FindPeekDocument(dte);
			if (actDoc == null)
			{
				return null;
			}

			return actDoc.Selection as TextSelection;
		}
		#endregion

		#region CommandFilter
		/// <summary>
		/// One instance per view; it relays everything to the previous chain head except keystrokes
		/// it chooses to consume.
		/// </summary>
		private sealed class CommandFilter : IOleCommandTarget
		{
			private IOleCommandTarget nextCommandTarget;

			public CommandFilter()
			{
			}

			public IOleCommandTarget NextCommandTarget
			{
				get { return nextCommandTarget; }
				set { nextCommandTarget = value; }
			}

			int IOleCommandTarget.QueryStatus(ref Guid pguidCmdGroup, uint cCmds,
				OLECMD[] prgCmds, IntPtr pCmdText)
			{
				return NextCommandTarget.QueryStatus(ref pguidCmdGroup, cCmds, 
					prgCmds, pCmdText);
			}

			int IOleCommandTarget.Exec(ref Guid pguidCmdGroup, uint nCmdID,
				uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
			{
				bool handled = false;
				try
				{
					// Only TYPECHAR in the VSStd2K group with '/', '\'' or '*' reaches TryFormat;
					// any exception is swallowed, so the keystroke falls through to the next
					// target.
					if (pguidCmdGroup == VSConstants.VSStd2K)
					{
						if (nCmdID == (uint) VSConstants.VSStd2KCmdID.TYPECHAR)
						{
							char typedChar = OnCommandFilterChar(pvaIn);
							if (typedChar == '/' || typedChar == '\'' || typedChar == '*')
							{
								if (TryFormat(typedChar))
								{
									handled = true;
								}
							}
						}
					}
				}
				catch
				{
				}

				// Returning S_OK without forwarding means the typed character is never inserted.
				if (handled)
				{
					return VSConstants.S_OK;
				}

				return NextCommandTarget.Exec(ref pguidCmdGroup, nCmdID, 
					nCmdexecopt, pvaIn, pvaOut);
			}
		}
		#endregion
	}
}
