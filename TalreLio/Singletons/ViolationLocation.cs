/*
 * Holds where one rule violation sits in a file: the rule, the file name, and a start and end line
 * and column. The constructor sets every value, and each one can be changed afterwards through
 * plain get/set properties.
 */
using System;
using TalreLio.CodeItRight.Sdk.Core.Rules;

namespace Singletons
{
    internal sealed class ViolationLocation
    {
        private IRule violation;
        private String fileName;
        private Int32 startLine;
        private Int32 startColumn;
        private Int32 endLine;
        private Int32 endColumn;

        /// <summary>
        /// Values are stored exactly as given; nothing checks that the start comes before the end,
        /// that the numbers are non-negative or that the file name is present.
        /// </summary>
        public ViolationLocation(IRule aviolation, String filename, Int32 sLine, Int32 sColumn, Int32 eLine, Int32 eColumn)
        {
            Violation = aviolation;
            FileName = filename;
            StartLine = sLine;
            StartColumn = sColumn;
            EndLine = eLine;
            EndColumn = eColumn;
        }

        public IRule Violation
        {
            get { return violation; }
            set { this.violation = value; }
        }

        public String FileName
        {
            get { return fileName; }
            set { this.fileName = value; }
        }

        public Int32 StartLine
        {
            get { return startLine; }
            set { this.startLine = value; }
        }

        public Int32 StartColumn
        {
            get { return startColumn; }
            set { this.startColumn = value; }
        }

        public Int32 EndLine
        {
            get { return endLine; }
            set { this.endLine = value; }
        }

        public Int32 EndColumn
        {
            get { return endColumn; }
            set { this.endColumn = value; }
        }
    }
}
