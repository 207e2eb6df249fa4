using System;
using System.Globalization;
using EnvDTE;
using IDisposable = System.IDisposable;
using TalreLio.Core.Win32;
using TalreLio.CodeObjectModel.Reflection;
using IService = TalreLio.CodeObjectModel.Reflection.IService;

namespace TalreLio.Core.Services
{
    /// <summary>
    /// Represents an item in the <see cref="OutputViewService" />.
    /// </summary>
    public sealed class OutputViewItem : IDisposable
    {
        #region Constructors and Destructor

        /// <summary>
        /// Null after Dispose, so the string methods throw NullReferenceException after disposal.
        /// </summary>
        private IProjectFile _projectFile;
        private EditPoint _point;
        /// <summary>
        /// The initializers are overwritten by the constructor, so a null argument leaves the field
        /// null.
        /// </summary>
        private string _name = string.Empty;
        private string _description = string.Empty;

        /// <summary>
        /// The item takes ownership of point and releases it as a COM object in Dispose.
        /// </summary>
        public OutputViewItem(string name, IProjectFile projectFile, string description,
                              EditPoint point)
        {
            _name = name;
            _projectFile = projectFile;
            _description = description;
            _point = point;
        }

        #endregion [ Constructors and Destructor ]

        #region Properties

        /// <summary>
        /// Gets the name of the collection item.
        /// </summary>
        /// <returns>
        /// The name of the collection item.
        /// </returns>
        public string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// Gets the project.
        /// </summary>
        /// <value>The project.</value>
        public IProjectFile ProjectFile
        {
            get { return _projectFile; }
        }

        /// <summary>
        /// Gets the line.
        /// </summary>
        /// <value>The line.</value>
        public int Line
        {
            // Read live from the EditPoint, so the value moves if the document is edited after the
            // item is created.
            get { return _point.Line; }
        }

        /// <summary>
        /// Gets the column.
        /// </summary>
        /// <value>The column.</value>
        public int Column
        {
            // LineCharOffset is one-based; ToOutputViewItemString subtracts one from it.
            get { return _point.LineCharOffset; }
        }

        #endregion [ Properties ]

        #region IDisposable Members

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing,
        /// or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // Dispose can run more than once, but after the first call _point and _projectFile are
            // cleared.
            Dispose(true);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected void Dispose(bool disposing)
        {
            // GC.SuppressFinalize is called only inside this branch, and the class declares no
            // finalizer.
            if (disposing)
            {
                // clear properties ...
                _projectFile = null;

                // release EditPoint COM object ...
                MemoryUtil.ReleaseComObject<EditPoint>(ref _point);

                // stop the Garbage Collector of calling Finalize ...
                GC.SuppressFinalize(this);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Converts to tasklistitemstring.
        /// </summary>
        /// <returns></returns>
        public string ToTaskListItemString()
        {
            // The current culture both formats the numbers and drives the format call, so output
            // differs from machine to machine.
            var provider = CultureInfo.CurrentCulture;

            // The description itself is the format string: {0} is the file path, {1} the line and
            // {2} the column. Any other braces in it make String.Format throw FormatException.
            var format = _description;

            var args = new object[3];
            args[0] = _projectFile.FullName;
            args[1] = Line.ToString(CultureInfo.CurrentCulture);
            args[2] = Column.ToString(CultureInfo.CurrentCulture);

            return String.Format(provider, format, args);
        }

        /// <summary>
        /// To the outputviewitemstring.
        /// </summary>
        /// <returns></returns>
        public string ToOutputViewItemString()
        {
            var provider = CultureInfo.CurrentCulture;

            // Example: line 12 and offset 5 in C:\a.cs named X give "C:\a.cs(12,4) : X".
            var format = "{0}({1},{2}) : {3}";

            var args = new object[4];
            args[0] = _projectFile.FullName;
            args[1] = Line;
            // The column is shown zero-based, one less than the offset the EditPoint reports.
            args[2] = (Column - 1);
            args[3] = _name;

            return String.Format(provider, format, args);
        }

        #endregion [ Methods ]
    }
}
