/*
 * Connects a code model of project files and regions to the Visual Studio editor. It finds the WPF
 * text view for a project file or an IVsTextView through the package's component model and editor
 * adapters, and converts one-based line/column regions and legacy line-change records into
 * snapshot points and spans. Beside that, it reads solution properties and project names from
 * IVsSolution, logging COM failures instead of rethrowing them. It also checks a new identifier
 * name, showing message boxes on rejection and optionally wrapping keyword names in brackets. The
 * classes keep no state of their own; each call queries the service manager afresh.
 */
using System.IO;
namespace DocumentationMaintenance {
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.Text.RegularExpressions;
    using Microsoft.VisualStudio;
    using Microsoft.VisualStudio.ComponentModelHost;
    using Microsoft.VisualStudio.Editor;
    using Microsoft.VisualStudio.Shell.Interop;
    using Microsoft.VisualStudio.Text;
    using Microsoft.VisualStudio.Text.Editor;
    using Microsoft.VisualStudio.TextManager.Interop;

    /// <summary>
    /// Line and column conventions differ by method: GetSnapshotPoint and GetSpanFromRegion take
    /// one-based lines and columns, while GetChangedSpans and GetSnapshotPoints take zero-based
    /// ones, so callers must not mix them.
    /// </summary>
    internal static class TextViewUtilities {
        /// <summary>
        /// Returns the view whose document path matches the project file, or null when no open view
        /// is found or any service along the way is missing.
        /// </summary>
        public static IWpfTextView GetTextView(TalreLio.CodeObjectModel.Reflection.IProjectFile projectFile) {
            TextViewUtilities.TextViewLookup lookup = new TextViewUtilities.TextViewLookup();
            lookup.ProjectFile = projectFile;
            lookup.TextView = null;
            ((TalreLio.Core.Services.UserInterfaceInvokerService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.Core.Services.UserInterfaceInvokerService))).InvokeOnUserInterface(new TalreLio.Core.Services.UserInvocationHandler(lookup.FindTextView));
            return lookup.TextView;
        }

        /// <summary>
        /// Unlike the project-file overload, this runs on the caller's thread; a missing package
        /// service, service provider, component model, adapter factory or a null vsTextView each
        /// yields null.
        /// </summary>
        public static IWpfTextView GetTextView(IVsTextView vsTextView) {
            IWpfTextView textView = null;
            TalreLio.CodeObjectModel.Reflection.IPackageService packageService = (TalreLio.CodeObjectModel.Reflection.IPackageService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IPackageService));
            if (packageService != null) {
                if (packageService.ServiceProvider != null) {
                    IComponentModel componentModel = packageService.GetService(typeof(SComponentModel)) as IComponentModel;
                    if (componentModel != null) {
                        IVsEditorAdaptersFactoryService adaptersFactory = componentModel.GetService<IVsEditorAdaptersFactoryService>();
                        if (adaptersFactory != null && vsTextView != null) {
                            textView = adaptersFactory.GetWpfTextView(vsTextView);
                        }
                    }
                }
            }
            return textView;
        }

        public static SnapshotPoint GetContainingLineStart(SnapshotPoint point) {
            return point.GetContainingLine().Start;
        }

        public static SnapshotPoint GetContainingLineEnd(SnapshotPoint point) {
            return point.GetContainingLine().End;
        }

        /// <summary>
        /// Returns the start of the following line, or the given point unchanged when there is no
        /// following line.
        /// </summary>
        public static SnapshotPoint GetNextLineStart(SnapshotPoint point) {
            ITextSnapshot snapshot = point.Snapshot;
            int lineNumber = snapshot.GetLineNumberFromPosition(point.Position);
            // GetLineNumberFromPosition gives a zero-based index that is always below LineCount,
            // so this test passes; on the last line, asking for lineNumber + 1 throws, the empty
            // catch swallows it, and the original point is returned.
            if (lineNumber < snapshot.LineCount) {
                try {
                    ITextSnapshotLine nextLine = snapshot.GetLineFromLineNumber(lineNumber + 1);
                    if (nextLine != null) {
                        return nextLine.Start;
                    }
                }
                catch (Exception) {
                }
            }
            return point;
        }

        /// <summary>
        /// Example: on the line "    foo" with the point at offset 4, the span holds four spaces,
        /// which trim to empty, so the result is false; at offset 5 the text "    f" gives true.
        /// </summary>
        public static bool HasNonWhitespaceBefore(SnapshotPoint point) {
            SnapshotPoint lineStart = GetContainingLineStart(point);
            // At the very start of a line the span would be empty, so false is returned without
            // reading text; HasNonWhitespaceAfter does the same at the line end.
            if (lineStart < point) {
                ITextSnapshot snapshot = point.Snapshot;
                SnapshotSpan span = new SnapshotSpan(lineStart, point);
                return !string.IsNullOrEmpty(snapshot.GetText(span.Span).Trim());
            }
            return false;
        }

        public static bool HasNonWhitespaceAfter(SnapshotPoint point) {
            SnapshotPoint lineEnd = GetContainingLineEnd(point);
            if (lineEnd > point) {
                ITextSnapshot snapshot = point.Snapshot;
                SnapshotSpan span = new SnapshotSpan(point, lineEnd);
                return !string.IsNullOrEmpty(snapshot.GetText(span.Span).Trim());
            }
            return false;
        }

        public static SnapshotPoint GetSnapshotPoint(TalreLio.CodeObjectModel.Reflection.IProjectFile projectFile, int line, int column) {
            return GetSnapshotPoint(GetTextView(projectFile), line, column);
        }

        public static SnapshotPoint GetSnapshotPoint(IWpfTextView textView, int line, int column) {
            SnapshotPoint lineStart = textView.TextSnapshot.GetLineFromLineNumber(line - 1).Start;
            return lineStart.Add(column - 1);
        }

        /// <summary>
        /// TextLineChange coordinates are zero-based lines and character indices, and every point
        /// is resolved against the view's current snapshot. A change that fails to resolve is
        /// logged and skipped, and the normalized collection merges overlapping or adjacent spans.
        /// </summary>
        public static NormalizedSnapshotSpanCollection GetChangedSpans(IWpfTextView textView, TextLineChange[] changes) {
            List<SnapshotSpan> spans = new List<SnapshotSpan>();
            ITextSnapshot snapshot = textView.TextSnapshot;
            for (int index = 0; index < changes.Length; index = index + 1) {
                TextLineChange change = changes[index];
                try {
                    SnapshotPoint start;
                    SnapshotPoint end;
                    if (change.iNewEndLine == change.iStartLine
                                && change.iNewEndIndex == change.iStartIndex) {
                        SnapshotPoint lineStart = snapshot.GetLineFromLineNumber(change.iStartLine).Start;
                        start = lineStart.Add(change.iStartIndex);
                        lineStart = textView.TextSnapshot.GetLineFromLineNumber(change.iOldEndLine).Start;
                        end = lineStart.Add(change.iOldEndIndex);
                        SnapshotSpan removedSpan = new SnapshotSpan(start, end);
                        spans.Add(removedSpan);
                    }
                    else {
                        // Otherwise the span covers the new text, from the start to the new end.
                        SnapshotPoint lineStart = snapshot.GetLineFromLineNumber(change.iStartLine).Start;
                        start = lineStart.Add(change.iStartIndex);
                        lineStart = textView.TextSnapshot.GetLineFromLineNumber(change.iNewEndLine).Start;
                        end = lineStart.Add(change.iNewEndIndex);
                        SnapshotSpan changedSpan = new SnapshotSpan(start, end);
                        spans.Add(changedSpan);
                    }
                }
                catch (Exception ex) {
                    TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler(ex);
                }
            }
            return new NormalizedSnapshotSpanCollection(spans);
        }

        /// <summary>
        /// Both region ends are one-based; a region from (1,1) to (1,5) maps to positions 0 to 4 on
        /// the first line, a span of length 4.
        /// </summary>
        public static SnapshotSpan GetSpanFromRegion(IWpfTextView textView, TalreLio.CodeObjectModel.Reflection.IRegion region) {
            SnapshotPoint end;
            SnapshotPoint lineStart = textView.TextSnapshot.GetLineFromLineNumber(region.StartLine - 1).Start;
            SnapshotPoint start = lineStart.Add(region.StartColumn - 1);
            lineStart = textView.TextSnapshot.GetLineFromLineNumber(region.EndLine - 1).Start;
            end = lineStart.Add(region.EndColumn - 1);
            return new SnapshotSpan(start, end);
        }

        public static SnapshotSpan GetSpanFromRegion(TalreLio.CodeObjectModel.Reflection.IProjectFile projectFile, TalreLio.CodeObjectModel.Reflection.IRegion region) {
            return GetSpanFromRegion(GetTextView(projectFile), region);
        }

        public static int GetLineColumnOffset(TalreLio.CodeObjectModel.Reflection.IProjectFile projectFile, SnapshotPoint point) {
            return GetLineColumnOffset(GetTextView(projectFile), point);
        }

        /// <summary>
        /// A point from another snapshot is first translated to the view's current snapshot. The
        /// result is that snapshot's zero-based line number, so a point on the third line gives 2;
        /// without a view the result is -1.
        /// </summary>
        public static int GetLineColumnOffset(IWpfTextView textView, SnapshotPoint point) {
            if (textView != null) {
                if (textView.TextSnapshot != point.Snapshot) {
                    point = point.TranslateTo(textView.TextSnapshot, PointTrackingMode.Positive);
                }
                if (textView.TextSnapshot != point.Snapshot) {
                    point = point.TranslateTo(textView.TextSnapshot, PointTrackingMode.Negative);
                }
                return point.Snapshot.GetLineNumberFromPosition(point.Position);
            }
            return -1;
        }

        public static int GetColumnOffsetFromLineStart(TalreLio.CodeObjectModel.Reflection.IProjectFile projectFile, SnapshotPoint point) {
            return GetColumnOffsetFromLineStart(GetTextView(projectFile), point);
        }

        /// <summary>
        /// Measures the distance from the containing line's start after the same snapshot
        /// translation; a point at position 46 on a line starting at 40 gives 6, and a missing view
        /// gives -1.
        /// </summary>
        public static int GetColumnOffsetFromLineStart(IWpfTextView textView, SnapshotPoint point) {
            if (textView != null) {
                if (textView.TextSnapshot != point.Snapshot) {
                    point = point.TranslateTo(textView.TextSnapshot, PointTrackingMode.Positive);
                }
                if (textView.TextSnapshot != point.Snapshot) {
                    point = point.TranslateTo(textView.TextSnapshot, PointTrackingMode.Negative);
                }
                SnapshotPoint lineStart = GetContainingLineStart(point);
                return point.Position - lineStart.Position;
            }
            return -1;
        }

        /// <summary>
        /// Unlike GetSnapshotPoint, both lines and both columns here are zero-based and are used
        /// without adjustment.
        /// </summary>
        private static void GetSnapshotPoints(IWpfTextView textView, int startLine, int startColumn, int endLine, int endColumn, out SnapshotPoint start, out SnapshotPoint end) {
            ITextSnapshotLine line = textView.TextSnapshot.GetLineFromLineNumber(startLine);
            SnapshotPoint lineStart = line.Start;
            start = lineStart.Add(startColumn);
            line = textView.TextSnapshot.GetLineFromLineNumber(endLine);
            lineStart = line.Start;
            end = lineStart.Add(endColumn);
        }

        /// <summary>
        /// Holder passed to the user interface invoker: ProjectFile must be set before FindTextView
        /// runs, and TextView stays null unless a view is found.
        /// </summary>
        private sealed class TextViewLookup {
            public TalreLio.CodeObjectModel.Reflection.IProjectFile ProjectFile;

            public IWpfTextView TextView;

            public TextViewLookup() {
            }

            internal void FindTextView() {
                TalreLio.CodeObjectModel.Reflection.IPackageService packageService = (TalreLio.CodeObjectModel.Reflection.IPackageService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IPackageService));
                if (packageService != null) {
                    if (packageService.ServiceProvider != null) {
                        IComponentModel componentModel = packageService.GetService(typeof(SComponentModel)) as IComponentModel;
                        if (componentModel != null) {
                            IVsEditorAdaptersFactoryService adaptersFactory = componentModel.GetService<IVsEditorAdaptersFactoryService>();
                            if (adaptersFactory != null) {
                                // The view is located by the file's full path; a null result
                                // leaves TextView unchanged.
                                IVsTextView vsTextView = DocumentLocator.FindTextViewByPath(this.ProjectFile.FullName);
                                if (vsTextView != null) {
                                    this.TextView = adaptersFactory.GetWpfTextView(vsTextView);
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Each getter reads one solution property by its numeric id, logs a failing HRESULT through
    /// the handled exception service, and then casts whatever the out value holds.
    /// </summary>
    internal class SolutionProperties {
        private SolutionProperties() {
        }

        public static int GetSolutionStatus(IVsSolution solution) {
            object value = default(object);
            int result = solution.GetProperty(-8006, out value);
            try {
                // ThrowOnFailure turns a failing HRESULT into an exception only so it can be
                // logged here; execution always continues to the cast below.
                ErrorHandler.ThrowOnFailure(result);
            }
            catch (Exception ex) {
                ((TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService))).LogExceptionHandler(ex);
            }
            // The unboxing cast requires value to hold a boxed int.
            return (int)value;
        }

        public static bool IsSolutionOpen(IVsSolution solution) {
            object value = default(object);
            int result = solution.GetProperty(-8005, out value);
            try {
                ErrorHandler.ThrowOnFailure(result);
            }
            catch (Exception ex) {
                ((TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService))).LogExceptionHandler(ex);
            }
            // The unboxing cast requires value to hold a boxed bool.
            return (bool)value;
        }

        public static string GetSolutionFileName(IVsSolution solution) {
            object value = default(object);
            int result = solution.GetProperty(-8003, out value);
            try {
                ErrorHandler.ThrowOnFailure(result);
            }
            catch (Exception ex) {
                ((TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService))).LogExceptionHandler(ex);
            }
            return (string)value;
        }

        /// <summary>
        /// Collects the name of each project in the solution whose automation object is an
        /// EnvDTE.Project; other hierarchies are skipped.
        /// </summary>
        public static string[] GetSolutionProjectNames(IVsSolution solution) {
            Collection<string> names = new Collection<string>();
            string[] result;
            IEnumHierarchies hierarchies = null;
            Guid projectType;
            uint fetched;
            IVsHierarchy[] hierarchy;
            object extObject = null;
            try {
                projectType = Guid.Empty;
                // An empty project type guid with EPF_ALLPROJECTS enumerates projects of every
                // type.
                solution.GetProjectEnum((uint)__VSENUMPROJFLAGS.EPF_ALLPROJECTS, ref projectType, out hierarchies);
                if (hierarchies != null) {
                    fetched = 0u;
                    hierarchy = new IVsHierarchy[1];
                    // Hierarchies are fetched one at a time into a one-element array; the loop
                    // ends when Next returns anything other than S_OK (0).
                    while (hierarchies.Next(1u, hierarchy, out fetched) == 0) {
                        // Asking the root item for its ExtObject yields the automation object that
                        // is tested for EnvDTE.Project just below.
                        hierarchy[0].GetProperty(VSConstants.VSITEMID_ROOT, (int)__VSHPROPID.VSHPROPID_ExtObject, out extObject);
                        EnvDTE.Project project = extObject as EnvDTE.Project;
                        if (project != null) {
                            // Names that pass File.Exists are stored in the form
                            // Path.GetFileName returns; all others are stored as is.
                            if (File.Exists(project.Name)) {
                                names.Add(Path.GetFileName(project.Name));
                            }
                            else {
                                names.Add(project.Name);
                            }
                        }
                    }
                }
            }
            catch (Exception ex) {
                // Any exception ends the enumeration, but the names gathered so far are still
                // returned.
                TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler("GetSolutionProjectNames: ", ex);
            }
            // The result is an empty array when the enumerator is null or nothing matched.
            result = new string[names.Count];
            names.CopyTo(result, 0);
            return result;
        }
    }

    internal sealed class IdentifierValidator {
        /// <summary>
        /// Accepts a bracketed name such as "[class]" or "[_a1]"; "[]" also matches because the
        /// inner run may be empty, while "[a b]" fails on the space.
        /// </summary>
        private const string BracketedIdentifierPattern = @"^(\[){1}([a-zA-Z_0-9])*(\]){1}$";

        private const string IdentifierPattern = @"^(@|_|[a-zA-Z_]){1}([a-zA-Z_0-9])*$";

        private IdentifierValidator() {
        }

        /// <summary>
        /// Checks run in a fixed order and the first failure shows a message and returns false:
        /// empty name, optional sameness with the old name, comment elements accepted outright,
        /// optional identifier syntax, then keyword handling, which may rewrite newName through the
        /// ref parameter.
        /// </summary>
        internal static bool ValidateName(string oldName, ref string newName, object element, TalreLio.CodeObjectModel.Reflection.ICompilationUnit compilationUnit, bool checkIdentifier, string caption, TalreLio.CodeObjectModel.Reflection.IMessageService messageService, bool disallowEscaped, System.Windows.Forms.IWin32Window owner, bool extraOption, bool checkSameAsOld) {
            if (newName == null
                        || newName.Length == 0) {
                messageService.ShowExclamation(owner, "The name is empty.", caption);
                return false;
            }
            if (checkSameAsOld) {
                // The comparison is case-sensitive, so renaming "Foo" to "foo" passes this check.
                if (string.Compare(newName, oldName, false, CultureInfo.CurrentCulture) == 0) {
                    messageService.ShowExclamation(owner, "The name cannot be the same as old name.", caption);
                    return false;
                }
            }
            // Comment elements skip both the identifier syntax and the keyword checks.
            if (element is TalreLio.CodeObjectModel.Reflection.IComment) {
                return true;
            }
            // The syntax check runs only when there is an element and checkIdentifier is set.
            if (element != null
                        && checkIdentifier) {
                if (!IdentifierValidator.IsValidIdentifier(newName, disallowEscaped)) {
                    messageService.ShowExclamation(owner, "The name you entered is invalid.", caption);
                    return false;
                }
            }
            // Without a compilation unit no keyword check is made, and the name is accepted as it
            // stands.
            if (compilationUnit != null) {
                if (compilationUnit.IsKeyword(newName)) {
                    if (disallowEscaped) {
                        messageService.ShowExclamation(owner, "The name you entered is invalid.", caption);
                        return false;
                    }
                    if (!messageService.AskQuestion(owner, string.Format(CultureInfo.CurrentCulture, "The name \'{0}\' conflicts with language keyword and will be changed on \'{1}\'.\r\nDo you want to continue?", new object[] {
                                        newName,
                                        string.Concat("[", newName, "]")}), caption)) {
                        return false;
                    }
                    // Example: "class" becomes "[class]" once the user agrees, and the caller sees
                    // the bracketed form in newName.
                    newName = string.Concat("[", newName, "]");
                }
            }
            return true;
        }

        private static bool IsValidIdentifier(string name, bool disallowEscaped) {
            Regex regex = null;
            // Trim only decides which pattern applies; the regex is matched against the untrimmed
            // name, so "  [x]" selects the bracketed pattern and then fails its ^ anchor, and a
            // bracketed name is rejected outright when disallowEscaped is set.
            if (name.Trim().StartsWith("[")) {
                if (!disallowEscaped) {
                    regex = new Regex(IdentifierValidator.BracketedIdentifierPattern);
                }
                else {
                    return false;
                }
            }
            else {
                regex = new Regex(IdentifierValidator.IdentifierPattern);
            }
            return regex.IsMatch(name);
        }
    }
}
