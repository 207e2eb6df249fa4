namespace TalreLio.Spelling
{
    using System;
    using System.IO;

    public class SourceLine
    {
        #region Public Methods

        public SourceLine(FileInfo sourcefile, string content, uint linenumber)
        {
            // A null content throws NullReferenceException here.
            this.lineContent = content.ToString();
            this.lineNumber = linenumber;
            this.sourceFile = sourcefile;
        }

        #endregion

        #region Fields

        private uint lineNumber;

        #endregion

        #region Properties

        /// <summary>
        /// The line content.
        /// </summary>
        public string LineContent
        {
            get
            {
                return this.lineContent;
            }

            set
            {
                this.lineContent = value;
            }
        }

        /// <summary>
        /// The line content.
        /// </summary>
        private string lineContent;

        /// <summary>
        /// The source file.
        /// </summary>
        private FileInfo sourceFile;

        /// <summary>
        /// The source file.
        /// </summary>
        public FileInfo SourceFile
        {
            get
            {
                return this.sourceFile;
            }
        }

        /// <summary>
        /// The zero-based line number.
        /// </summary>
        public uint LineNumber
        {
            get
            {
                return this.lineNumber;
            }
        }

        /// <summary>
        /// The one-based line number for display.
        /// </summary>
        public uint LineNumberDisplay
        {
            get
            {
                return this.lineNumber + 1;
            }
        }

        #endregion

        #region Public Methods

        public void OffsetLine(int offset)
        {
            this.lineNumber = (uint)(this.lineNumber + offset);
        }

        #endregion

        #region Equality members

        public override bool Equals(object obj)
        {
            var other = obj as SourceLine;
            if (other != null)
            {
                // Lines are equal only when both have a file, their line numbers match, and their
                // full paths match ignoring case in the current culture. The length test is a
                // cheap exit before that comparison. A line without a file equals nothing, not
                // even itself.
                if (this.lineNumber == other.LineNumber &&
                    this.sourceFile != null &&
                    other.SourceFile != null &&
                    this.sourceFile.FullName.Length == other.SourceFile.FullName.Length &&
                    string.Compare(this.sourceFile.FullName, other.SourceFile.FullName, StringComparison.CurrentCultureIgnoreCase) == 0)
                {
                    return true;
                }
            }

            return false;
        }

        public override int GetHashCode()
        {
            if (this.sourceFile != null)
            {
                return (this.sourceFile.FullName.ToLower() + this.lineNumber).GetHashCode();
            }
            // Lines without a file never compare equal, so a reference-based hash is enough.
            return base.GetHashCode();
        }

        #endregion
    }

    /// <summary>
    /// Represents a position in source code, based on line and column.
    /// Use TextPoint instead if you do not need source position
    /// </summary>
    public class SourcePosition : TextPoint
    {
        public readonly FileInfo SourceFile;

        #region Constructors and Destructors

        /// <summary>
        /// SourceFile may be null, but such a position never equals any other.
        /// </summary>
        public SourcePosition(uint line, uint column, FileInfo sourceFile) : base(line, column)
        {
            this.SourceFile = sourceFile;
        }

        #endregion

        #region Equality members

        public override bool Equals(object obj)
        {
            var other = obj as SourcePosition;
            if (other != null)
            {
                if (other.SourceFile != null && this.SourceFile != null &&
                    other.SourceFile.FullName.Length == this.SourceFile.FullName.Length)
                {
                    // Line and column equality is left to TextPoint, and paths are compared only
                    // after it passes.
                    if (base.Equals(obj))
                    {
                        if (string.Compare(other.SourceFile.FullName, this.SourceFile.FullName, StringComparison.CurrentCultureIgnoreCase) == 0)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        public override int GetHashCode()
        {
            // A position without a file never compares equal, so TextPoint's hash is enough.
            if (this.SourceFile == null)
            {
                return base.GetHashCode();
            }
            // The lower-cased path hash keeps positions whose paths differ only in case on the
            // same hash.
            return (this.SourceFile.FullName.ToLower()).GetHashCode() + base.GetHashCode();
        }

        #endregion
    }
}
