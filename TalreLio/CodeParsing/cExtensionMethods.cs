/*
 * Represents comment regions in source text. TextSpan is a plain mutable record of offsets, text,
 * flags and a parent. CommentBase ties a region to a compilation unit and reads the region's text
 * either from the unit's project file or from a caller's StringBuilder. SpanComment turns a
 * TextSpan into a comment that keeps the span's captured text.
 */
namespace CodeParsing {
	using System.Text;
	using System.Xml.XPath;
	using System.Xml.Serialization;
	using System.CodeDom;
	using EnvDTE;
	using EnvDTE80;
	using System.Windows.Forms;
	using TalreLio.CodeObjectModel.Reflection;
	using TalreLio.Core.Services;
	
	internal sealed class TextSpan {
		private int start;
		private int end;
		private string text;
		private bool solid;
		private bool processed;
		private object parent;
		
		public TextSpan() {}
		
		public int Start {
			get {
				return start;
			}
			set {
				start = value;
			}
		}
		
		public int End {
			get {
				return end;
			}
			set {
				end = value;
			}
		}
		
		public string Text {
			get {
				return text;
			}
			set {
				text = value;
			}
		}
		
		public bool Solid {
			get {
				return solid;
			}
			set {
				solid = value;
			}
		}
		
		public bool Processed {
			get {
				return processed;
			}
			set {
				processed = value;
			}
		}
		
		public object Parent {
			get {
				return parent;
			}
			set {
				parent = value;
			}
		}
	}
	
	internal class CommentBase : IComment, IScope {
		protected internal IRegion sourceRegion;
		private ICompilationUnit compilationUnit;
		protected internal object parentObject;
		
		public CommentBase() {}
		
		public CommentBase(ICompilationUnit unit, IRegion region) : this() {
			compilationUnit = unit;
			sourceRegion = region;
		}
		
		public ICompilationUnit Unit {
			get {
				return compilationUnit;
			}
		}
		
		public IRegion Region {
			get {
				return sourceRegion;
			}
			set {
				sourceRegion = value;
			}
		}
		
		public object Parent {
			get {
				return parentObject;
			}
			set {
				parentObject = value;
			}
		}
		
		public virtual string Text {
			get {
				// Text yields null unless both the region and the unit are set.
				if (sourceRegion != null) {
					if (compilationUnit != null) {
						return FileUtilityService.GetProjectFileRegionContent(compilationUnit.ProjectFile, sourceRegion);
					}
				}
				return null;
			}
		}
		
		public string GetTextFromBuffer(StringBuilder buffer) {
			if (sourceRegion != null) {
				if (buffer.Length > 0) {
					// The sum reduces to EndOffset <= buffer.Length: with offsets 10 and 25 on a
					// 20-character buffer, 10 + 15 = 25 > 20, so empty is returned instead of
					// ToString throwing.
					if (sourceRegion.StartOffset + (sourceRegion.EndOffset - sourceRegion.StartOffset) <= buffer.Length) {
						return buffer.ToString(sourceRegion.StartOffset, sourceRegion.EndOffset - sourceRegion.StartOffset);
					}
				}
			}
			// Returns an empty string, not null, when there is no region, the buffer is empty or
			// the region overruns it.
			return string.Empty;
		}
	}
	
	internal sealed class SpanComment : CommentBase {
		private string commentText;
		
		/// <summary>
		/// No compilation unit is set here, so the base Text would yield null; the override below
		/// supplies text instead.
		/// </summary>
		public SpanComment(TextSpan span) {
			commentText = span.Text;
			// Only the span's start and end offsets are carried over; the other four region
			// arguments are passed as -1.
			sourceRegion = new SimpleRegion(span.Start, -1, -1, span.End, -1, -1);
			parentObject = span.Parent;
		}
		
		/// <summary>
		/// Returns the text copied from the span at construction, so later changes to that span's
		/// Text are not seen.
		/// </summary>
		public override string Text {
			get {
				return commentText;
			}
		}
	}
}
