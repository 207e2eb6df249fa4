using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Classification;
using Microsoft.VisualStudio.Utilities;
using System.ComponentModel.Composition;
using TalreLio.Core.ExceptionHandling;

namespace Singletons
{
    [Export(typeof(IClassifierProvider))]
    [ContentType("text")]
    internal sealed class MarkerAdornmentClassifierProvider : IClassifierProvider
    {
        /// <summary>
        /// Import the <see cref="IClassificationTypeRegistryService"/> instance that is used to classify text spans using a specified classification tag.
        /// </summary>
        [Import]
        IClassificationTypeRegistryService _typeService = null;

        /// <summary>
        /// Import the <see cref="IClassifierAggregatorService"/> instance that is used to get an <see cref="IClassifier"/>
        /// instance specific to a certain <see cref="ITextBuffer"/> instance in order to classify its content.
        /// </summary>
        [Import]
        internal IClassifierAggregatorService classifierAggregator; // Set via MEF

        /// <summary>
        /// Set while a classifier is being built and cleared in the finally block, so a call that
        /// re-enters GetClassifier during construction returns null instead of building a second
        /// classifier.
        /// </summary>
        static bool exceptionInGetClassifer = false;

        /// <summary>
        /// Returns the violation marker classifier for the given text buffer.
        /// </summary>
        /// <param name="textBuffer">The text buffer that contains the text to be classified.</param>
        public IClassifier GetClassifier(ITextBuffer textBuffer)
        {
            if (textBuffer == null)
                return null;

            // Re-entrant call made while an outer call on this provider is still running; the
            // outer call supplies the classifier.
            if (exceptionInGetClassifer)
                // prevent multiple invocation, where multiple invocation was observed in CLR 4.0/VS 2010
                return null;
            
            try
            {
                exceptionInGetClassifer = true;
                string documentPath; 
                // Buffers with no ITextDocument, or with an empty path, get no classifier, because
                // violations are looked up by document path.
                if (!TryParseFilePath(textBuffer, out documentPath) || string.IsNullOrEmpty(documentPath))
                    // ok, so this might be for a preview document for sure
                    return null;

                // One classifier per buffer is cached in the buffer's property bag, so later calls
                // for the same buffer return the same instance and do not subscribe to Changed a
                // second time.
                MarkerAdornmentClassifier classifier = textBuffer.Properties.GetOrCreateSingletonProperty(() => new MarkerAdornmentClassifier(documentPath, textBuffer, this.classifierAggregator.GetClassifier(textBuffer), this._typeService));

                // An adornment that already exists for this path is handed the classifier so it
                // can raise ClassificationChanged when its markers change.
                if (MarkerAdornmentManager.Instance().Adornments.ContainsKey(documentPath))
                    MarkerAdornmentManager.Instance().Adornments[documentPath].Classifier = classifier;

                return classifier;
            }
            catch (Exception exception)
            {
                UnhandledExceptionManager.LogExceptionHandler("MarkerAdornmentClassifierProvider->GetClassifier", exception);
                // Failures are logged and turned into null, so the editor gets no classifier for
                // this buffer rather than an exception.
                return null;
            }
            finally
            {
                exceptionInGetClassifer = false;
            }
        }

        /// <summary>
        /// Returns true whenever the buffer has an ITextDocument, even if its FilePath is empty;
        /// the caller checks for that separately.
        /// </summary>
        private static bool TryParseFilePath(ITextBuffer textBuffer, out string filePath)
        {
            filePath = null;
            ITextDocument document;
            if (textBuffer.Properties.TryGetProperty<ITextDocument>(typeof(ITextDocument), out document))
            {
                filePath = document.FilePath;
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Classifies the text spans of code violations as violation markers.
    /// </summary>
    internal sealed class MarkerAdornmentClassifier : IClassifier
    {
        #region private fields

        private string _documentFilename;
        private ITextBuffer _buffer;
        private IClassifier _parentClassifier;
        private IClassificationTypeRegistryService _typeService;
        private IList<ClassificationSpan> _classificationSpans;
        private IClassificationType _classificationType;

        #endregion private fields

        #region constructors

        public MarkerAdornmentClassifier(string documentFilename, ITextBuffer buffer, IClassifier parentClassifier, IClassificationTypeRegistryService typeService)
        {
            this._documentFilename = documentFilename;
            this._buffer = buffer;
            this._parentClassifier = parentClassifier;
            this._typeService = typeService;
            this._classificationSpans = new List<ClassificationSpan>();

            // Every edit reclassifies the whole buffer, because stored violation spans may shift
            // anywhere in the text.
            this._buffer.Changed += new EventHandler<Microsoft.VisualStudio.Text.TextContentChangedEventArgs>(this.OnBufferChanged);

            // create the single classification type we provide
            this._classificationType = this._typeService.GetClassificationType("CodeIt.Right Violation Marker");
        }

        #endregion constructors

        #region public methods

        /// <summary>
        /// An event that occurs when the classification of some text changes.
        /// </summary>
        public event EventHandler<Microsoft.VisualStudio.Text.Classification.ClassificationChangedEventArgs> ClassificationChanged;

        public void RaiseClassificationChanged()
        {
            // Covers the entire current snapshot, from 0 to its length.
            RaiseClassificationChanged(0, this._buffer.CurrentSnapshot.Length);
        }

        public void RaiseClassificationChanged(int start, int length)
        {
            if (this.ClassificationChanged != null)
                this.ClassificationChanged(this, new ClassificationChangedEventArgs(new SnapshotSpan(this._buffer.CurrentSnapshot, start, length)));
        }

        /// <summary>
        /// This method scans the given SnapshotSpan for potential matches for this classification
        /// </summary>
        /// <param name="span">The span currently being classified</param>
        /// <returns>A list of ClassificationSpans that represent spans identified to be of this classification</returns>
        /// <remarks>This method is called by VS iteslf</remarks>
        public IList<ClassificationSpan> GetClassificationSpans(SnapshotSpan span)
        {
            try
            {
                // The same empty list is returned on every path with no result, so it must never
                // be changed.
                if (string.IsNullOrEmpty(this._documentFilename))
                {
                    return this._classificationSpans;
                }

                //create a list to hold the results
                NormalizedSnapshotSpanCollection spansCollection = new NormalizedSnapshotSpanCollection(span);

                if (spansCollection.Count == 0)
                    // nothing to work with - return empty list
                    return this._classificationSpans;

                List<SnapshotSpan> violationHighlightSpans = null;

                if (MarkerAdornmentManager.Instance().Adornments.ContainsKey(this._documentFilename))
                {
                    // Violation spans are stored per marker in the manager and are updated in
                    // place below, so later calls start from the current positions.
                    ICollection<SnapshotSpan> spanCollection = MarkerAdornmentManager.Instance().Adornments[this._documentFilename].MarkerViolationSpans.Values;

                    if (spanCollection == null || spanCollection.Count == 0)
                        // nothing to work with - return empty list
                        return this._classificationSpans;

                    ITextSnapshot snapshot = null;
                    violationHighlightSpans = new List<SnapshotSpan>(spanCollection.Count);
                    if (spanCollection.Any())
                    {
                        if (spansCollection.Any())
                        {
                            // the snapshot of the classified span is used to adjust violation highlight spans
                            snapshot = spansCollection[0].Snapshot;
                            var markerSpanCollection = MarkerAdornmentManager.Instance().Adornments[this._documentFilename].MarkerViolationSpans;
                            List<ViolationMarker> violatedRules = new List<ViolationMarker>(markerSpanCollection.Keys);

                            foreach (ViolationMarker codeViolation in violatedRules)
                            {
                                if (codeViolation.Violation != null)
                                {
                                    MarkerStyleProvider.MarkerStyle violationInformation = MarkerStyleProvider.Instance().GetStyle(codeViolation.Violation.Severity);

                                    // Styles flagged DoNotInvertFontColor get no classification
                                    // here and are drawn only by the adornment.
                                    if (violationInformation.DoNotInvertFontColor)
                                        continue;
                                }

                                // A zero-length span means the marker has not been placed yet. Its
                                // position is worked out from the line and column numbers the
                                // violation reports.
                                SnapshotSpan trackingViolationSpan = markerSpanCollection[codeViolation];

                                // an empty span has no position yet, calculate its position and intialize it
                                if (trackingViolationSpan.Length == 0)
                                {
                                    int startPos = codeViolation.GetStartLine();
                                    int startOffset = codeViolation.GetStartIndex();
                                    int endPos = codeViolation.GetEndLine();
                                    int endOffset = codeViolation.GetEndIndex();

                                    // GetLineFromLineNumber takes zero-based lines and throws if
                                    // the line is past the end of the snapshot; the catch below
                                    // then drops the whole result for this call.
                                    ITextSnapshotLine startSnapshotLine = snapshot.GetLineFromLineNumber(startPos);
                                    ITextSnapshotLine endSnapshotLine = snapshot.GetLineFromLineNumber(endPos);

                                    // Offsets are added to the line start. For example, a line
                                    // starting at 120 with offset 4 gives position 124. An offset
                                    // that runs past the line spills into the next line.
                                    SnapshotPoint startPoint = new SnapshotPoint(startSnapshotLine.Snapshot, startSnapshotLine.Start.Position + startOffset);
                                    SnapshotPoint endPoint = new SnapshotPoint(endSnapshotLine.Snapshot, endSnapshotLine.Start.Position + endOffset);
                                    SnapshotSpan refreshedSpan = new SnapshotSpan(startPoint, endPoint);

                                    // Markers whose start and end are the same point stay
                                    // zero-length and are placed again on each call.
                                    if (refreshedSpan.Length == 0)
                                        continue;

                                    trackingViolationSpan = markerSpanCollection[codeViolation] = refreshedSpan;
                                }

                                if (!trackingViolationSpan.Snapshot.Equals(snapshot))
                                {
                                    // if the span does not belong to the classified snapshot, translate it to that snapshot
                                    SnapshotSpan convertedTrackingViolationSpan = trackingViolationSpan.TranslateTo(snapshot, SpanTrackingMode.EdgeExclusive);
                                    violationHighlightSpans.Add(convertedTrackingViolationSpan);
                                    if (convertedTrackingViolationSpan.Length > 0)
                                        markerSpanCollection[codeViolation] = convertedTrackingViolationSpan;
                                }
                                else
                                {
                                    // if the span already belongs to the classified snapshot, simply add it
                                    violationHighlightSpans.Add(trackingViolationSpan);
                                }
                            }
                        }
                    }

                    if (violationHighlightSpans.Count == 0)
                        // nothing to work with - return empty list
                        return this._classificationSpans;

                    NormalizedSnapshotSpanCollection markerCollection = new NormalizedSnapshotSpanCollection(violationHighlightSpans);

                    if (markerCollection.Count == 0)
                        // nothing to work with - return empty list
                        return this._classificationSpans;

                    // Only the parts of the markers that fall inside the requested span are
                    // returned, as the classifier contract requires.
                    NormalizedSnapshotSpanCollection intersectSpanCollection = NormalizedSnapshotSpanCollection.Intersection(spansCollection, markerCollection);

                    return intersectSpanCollection.Select((snapshotSpanResult => new ClassificationSpan(snapshotSpanResult, this._classificationType))).ToList();
                }
            }
            catch (Exception exception)
            {
                UnhandledExceptionManager.LogExceptionHandler("MarkerAdornmentClassifier->GetClassificationSpans", exception);
            }
            // Reached when the document has no adornment entry, or after an exception.
            return this._classificationSpans;
        }

        #endregion public methods

        #region private methods

        void OnBufferChanged(object sender, TextContentChangedEventArgs e)
        {
            if (this.ClassificationChanged != null)
                this.ClassificationChanged(this, new Microsoft.VisualStudio.Text.Classification.ClassificationChangedEventArgs(new SnapshotSpan(this._buffer.CurrentSnapshot, 0, this._buffer.CurrentSnapshot.Length)));
        }

        #endregion private methods
    }
}
