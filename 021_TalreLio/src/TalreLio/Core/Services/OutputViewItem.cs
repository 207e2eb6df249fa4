using System;
using EnvDTE;
using System.Globalization;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core;
using TalreLio.Core.Win32;

namespace TalreLio.Core.Services
{
    /// <summary>
    /// Contains an item for a position in a file in the <see cref="OutputViewService"/>.
    /// </summary>
    public sealed class OutputViewItem : IDisposable
    {
        private string _name = String.Empty;
        private IProjectFile _projectFile;
        private EditPoint _point;
        private string _description = String.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="OutputViewItem"/> class.
        /// </summary>
        /// <param name="name">The displayed name in the UI.</param>
        /// <param name="projectFile">The project file containing this element.</param>
        /// <param name="description">The description of the element.</param>
        /// <param name="point">The position in the file.</param>
        public OutputViewItem(string name, IProjectFile projectFile, string description, EditPoint point)
        {
            _name = name;
            _projectFile = projectFile;
            _description = description;
            _point = point;
        }

        /// <summary>
        /// Gets the name of the item.
        /// </summary>
        /// <value>The name of the item.</value>
        public string Name
        {
            get
            {
                return _name;
            }
        }

        /// <summary>
        /// Gets the project file.
        /// </summary>
        /// <value>The <see cref="IProjectFile"/>.</value>
        public IProjectFile ProjectFile
        {
            get
            {
                return _projectFile;
            }
        }

        /// <summary>
        /// Gets the line.
        /// </summary>
        /// <value>The line.</value>
        public int Line
        {
            get
            {
                // Line and Column read through the edit point, so they throw once Dispose has
                // released it.
                return _point.Line;
            }
        }

        /// <summary>
        /// Gets the column.
        /// </summary>
        /// <value>The column.</value>
        public int Column
        {
            get
            {
                return _point.DisplayColumn;
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Releases all resources used by this <see cref="OutputViewItem"/>.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Releases the unmanaged resources used by the <see cref="OutputViewItem"/> and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">True to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected void Dispose(bool disposing)
        {
            if (disposing)
            {
                _projectFile = null;
                // Releases the COM edit point; Line, Column and both string methods depend on it
                // and cannot be used after this.
                MemoryUtil.ReleaseComObject<EditPoint>(ref _point);
                // There is no finalizer here, so this call only matters for a subclass-free sealed
                // type as a no-op guard.
                GC.SuppressFinalize(this);
            }
        }

        #endregion

        /// <summary>
        /// Prepares the output for the tasklist.
        /// </summary>
        /// <returns>
        /// The text of the task list entry.
        /// </returns>
        public string ToTaskListItemString()
        {
            // The stored description is used as a composite format string, so {0} is the file
            // path, {1} the line and {2} the column; literal braces in it must be doubled or
            // String.Format throws.
            CultureInfo ci = CultureInfo.CurrentUICulture;
            string format = _description;
            object[] arr = new object[3];
            arr[0] = _projectFile.FullName;
            arr[1] = Line.ToString(CultureInfo.CurrentUICulture);
            arr[2] = Column.ToString(CultureInfo.CurrentUICulture);
            return String.Format(ci, format, arr);
        }

        /// <summary>
        /// Prepares the output for the output pane.
        /// </summary>
        /// <returns>
        /// The text of the output row.
        /// </returns>
        public string ToOutputViewItemString()
        {
            // The column is shifted down by one, so an item at display column 5 prints as
            // "C:\a.cs(12,4) : name".
            return String.Format(CultureInfo.CurrentUICulture,
                "{0}({1},{2}) : {3}",
                _projectFile.FullName, Line, Column - 1, _name);
        }
    }
}
