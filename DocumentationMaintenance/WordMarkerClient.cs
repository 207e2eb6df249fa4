/*
 * Serves as the text-marker client for a Word inside a WordElement. Most callbacks only return
 * S_OK or do nothing, and the one that acts is MarkerInvalidated, which asks
 * SpellingAdornmentManager to drop the entry for this client's LineMarker, keyed by the
 * lower-cased full path of the element's source file. TextView and LineMarker are set from outside
 * after construction, so LineMarker must be assigned before invalidation for the removal to name a
 * marker.
 */
using System;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio;
using TalreLio.Spelling;

namespace DocumentationMaintenance
{
	internal class WordMarkerClient : IVsTextMarkerClient
	{
		private IVsTextView view;
		private IVsTextLineMarker marker;
		private Word word;
		private WordElement element;

		public WordMarkerClient(Word word, WordElement element)
		{
			this.word = word;
			this.element = element;
		}

		public IVsTextView TextView
		{
			get { return view; }
			set { view = value; }
		}

		public IVsTextLineMarker LineMarker
		{
			get { return marker; }
			set { marker = value; }
		}

		#region IVsTextMarkerClient Members

		public int ExecMarkerCommand(IVsTextMarker pMarker, int iItem)
		{
			return VSConstants.S_OK;
		}

		public int GetMarkerCommandInfo(IVsTextMarker pMarker, int iItem,
			string[] pbstrText, uint[] pcmdf)
		{
			return VSConstants.S_OK;
		}

		public int GetTipText(IVsTextMarker pMarker, string[] pbstrText)
		{
			return VSConstants.S_OK;
		}

		public void MarkerInvalidated()
		{
			// If any link in the element, source line and source file chain is null, removal is
			// skipped quietly instead of throwing.
			if (element != null && element.SourceLine != null &&
				element.SourceLine.SourceFile != null)
			{
				SpellingAdornmentManager.Instance().RemoveSpellingWordByMarker(
					element.SourceLine.SourceFile.FullName.ToLowerInvariant(), marker);
			}
		}

		public int OnAfterMarkerChange(IVsTextMarker pMarker)
		{
			return VSConstants.S_OK;
		}

		public void OnAfterSpanReload()
		{
		}

		public void OnBeforeBufferClose()
		{
		}

		public void OnBufferSave(string pszFileName)
		{
		}

		#endregion
	}
}
