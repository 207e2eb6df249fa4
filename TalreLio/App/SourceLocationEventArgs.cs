/*
 * Carries a file name, line and column as event data, set once by the constructor and read-only
 * afterwards.
 */
using System;

namespace App
{
    internal class SourceLocationEventArgs : EventArgs
        {
            int column;
            string fileName;
            int line;

            /// <summary>
            /// Values are stored as given, with no range or null checks.
            /// </summary>
            public SourceLocationEventArgs(string fileName, int line, int column)
            {
                this.fileName = fileName;
                this.line = line;
                this.column = column;
            }

            public int Column { get { return column; } }
            public string FileName { get { return fileName; } }
            public int Line { get { return line; } }
        }
    }
