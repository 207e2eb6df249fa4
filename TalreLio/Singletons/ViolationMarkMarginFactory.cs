/*
 * Creates a violation-mark margin for code document views, placed in the editor's right margin
 * container after the vertical scroll bar, and keeps a static map from document file path to the
 * latest margin created for it. CreateMargin drops any earlier margin registered under the same
 * path, builds the new margin on the shared MarkerStore instance, subscribes to its MarginDisposed
 * event and registers it. The disposal handler removes that entry again. SetMarginsEnabled walks
 * the map and, on each live margin's own dispatcher, shows or collapses it depending on the flag
 * and on whether the project service knows the file.
 */
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Utilities;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.CodeObjectModel.Reflection;
using Microsoft.VisualStudio.Text;
using System.Collections.Generic;
using System.ComponentModel.Composition;

using System;
using System.Windows;
using System.Windows.Threading;

namespace Singletons
{
	/// <summary>
	/// Export a <see cref="IWpfTextViewMarginProvider"/>, which returns an instance of the margin for the editor
	/// to use.
	/// </summary>
	[Export(typeof(IWpfTextViewMarginProvider))]

	[Name("Violation Mark Margin")]
	[Order(After = PredefinedMarginNames.VerticalScrollBar)]
	[MarginContainer(PredefinedMarginNames.Right)]
	[ContentType("code"), TextViewRole(PredefinedTextViewRoles.Document)]
	internal sealed class ViolationMarkMarginFactory : IWpfTextViewMarginProvider
	{
		/// <summary>
		/// Shared by all factory instances and keyed by the path from GetFilePath, so a path holds
		/// one margin and the most recently created view wins.
		/// </summary>
		private static IDictionary<string, ViolationMarkMargin> MarginMap = new Dictionary<string, ViolationMarkMargin>();

		public static IDictionary<string, ViolationMarkMargin> Margins
		{
			get { return MarginMap; }
		}

		/// <summary>
		/// Any exception is logged and null is returned, so the editor gets no margin for that
		/// view.
		/// </summary>
		public IWpfTextViewMargin CreateMargin(IWpfTextViewHost textViewHost, IWpfTextViewMargin containerMargin)
		{
			try
			{
				lock (MarginMap)
				{
					string filePath = null;

					if (textViewHost != null)
					{
						filePath = GetFilePath(textViewHost.TextView);

						if (filePath != null)
						{
							if (MarginMap.ContainsKey(filePath))
							{
								ViolationMarkMargin existing = MarginMap[filePath];
								// Unsubscribing before removal matters: otherwise, when the older
								// view closed, its handler would look up the same path and remove
								// the newer margin's entry.
								existing.MarginDisposed -= margin_MarginDisposed;
								MarginMap.Remove(filePath);
							}
						}
					}

					if (filePath != null)
					{
						UnhandledExceptionManager.LogHandler("ViolationMarkMarginFactory->CreateMargin for \"" + filePath + "\"");
					}
					else
					{
						UnhandledExceptionManager.LogHandler("ViolationMarkMarginFactory->CreateMargin for NULL");
					}

                	var margin = new ViolationMarkMargin(textViewHost.TextView, MarkerStore.Instance);
					margin.MarginDisposed += margin_MarginDisposed;

					if (filePath != null)
					{
						if(!MarginMap.ContainsKey(filePath))
							MarginMap.Add(filePath, margin);
					}

					return margin;
				}
			}
			catch(Exception ex) 
			{
				UnhandledExceptionManager.LogExceptionHandler(ex);
			}

			return null;
		}

		/// <summary>
		/// Visibility changes are posted with BeginInvoke to each margin's dispatcher because a WPF
		/// element must be changed on its own UI thread, so this method returns before any margin
		/// actually changes.
		/// </summary>
		public static void SetMarginsEnabled(bool show)
		{
			IDictionary<string, ViolationMarkMargin> copy = Margins;
			try
			{
				if (copy != null)
				{
					lock (MarginMap)
					{
						// Resolved once, outside the loop, and captured by every queued callback;
						// if it is null, each margin is collapsed whatever the value of show.
						IProjectService projectService = (IProjectService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IProjectService));

						foreach (ViolationMarkMargin margin in copy.Values)
						{
							if (!margin.GetIsDisposed())
							{
								Dispatcher dispatcher = margin.Dispatcher;
								dispatcher.BeginInvoke(DispatcherPriority.Normal, new DispatcherOperationCallback(delegate(object arg)
								{
									try
									{
										if (projectService == null)
										{
											UnhandledExceptionManager.LogHandler("ViolationMarkMarginFactory-> Hide margin for file \"" + margin.GetFilePath() + "\"");
											margin.Visibility = Visibility.Collapsed;
										}
										else
										{
											var projectFiles = projectService.GetProjectFilesByFileName(margin.GetFilePath());
											// A margin is shown only when show is true and the
											// service returns at least one project file for its
											// path; files outside any project are always
											// collapsed.
											if (projectFiles != null && projectFiles.Count > 0)
											{
												if (show)
												{
													UnhandledExceptionManager.LogHandler("ViolationMarkMarginFactory-> Show margin for file \"" + margin.GetFilePath() + "\"");
													margin.Visibility = Visibility.Visible;
												}
												else
												{
													UnhandledExceptionManager.LogHandler("ViolationMarkMarginFactory-> Hide margin for file \"" + margin.GetFilePath() + "\"");
													// Clears every marker in the shared MarkerStore
													// instance before collapsing this margin.
													MarkerStore.Instance.ClearAllMarkers();
													margin.Visibility = Visibility.Collapsed;
												}
											}
											else
											{
												UnhandledExceptionManager.LogHandler("ViolationMarkMarginFactory-> Hide margin for file \"" + margin.GetFilePath() + "\"");
												MarkerStore.Instance.ClearAllMarkers();
												margin.Visibility = Visibility.Collapsed;
											}
										}
									}
									catch (Exception ex)
									{
										UnhandledExceptionManager.LogExceptionHandler(ex);
									}
									return null;
								}
								), null);
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				UnhandledExceptionManager.LogExceptionHandler(ex);
			}
		}

		/// <summary>
		/// Keeps the map from holding disposed margins. Because replaced margins are unsubscribed
		/// in CreateMargin, the entry found under the sender's path is the sender's own.
		/// </summary>
		private void margin_MarginDisposed(object sender, EventArgs e)
		{
			try
			{
				ViolationMarkMargin tag = (ViolationMarkMargin)sender;
				string filePath = tag.GetFilePath();
				if (filePath != null)
				{
					if (MarginMap.ContainsKey(filePath))
					{
						tag.MarginDisposed -= margin_MarginDisposed;
						MarginMap.Remove(filePath);
					}
				}
			}
			catch (Exception ex)
			{
				UnhandledExceptionManager.LogExceptionHandler(ex);
			}
		}

		/// <summary>
		/// Reads the ITextDocument that the editor keeps in the buffer's property bag. It returns
		/// string.Empty rather than null when the view, the document or its path is missing, for
		/// example for a buffer with no backing file.
		/// </summary>
		internal static string GetFilePath(IWpfTextView textView)
		{
			ITextDocument document;
			if (textView == null || !textView.TextBuffer.Properties.TryGetProperty<ITextDocument>(typeof(ITextDocument), 
							out document))
			{
				return string.Empty;
			}

			if (document == null || document.FilePath == null)
			{
				return string.Empty;
			}

			return document.FilePath;
		}
	}
}
