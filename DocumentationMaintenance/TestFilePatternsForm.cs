/*
 * Sorts the open solution's project files into two read-only boxes by whether they match any of
 * the given patterns. On Load it gets the project service and every project file. It tests each
 * full path against the patterns with the Visual Basic Like operator, stopping at the first match.
 * It then appends the path, relative to the solution location, to the matching or the non-matching
 * box. A wait cursor is shown throughout and is reset in the finally block, even on an early
 * return.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace DocumentationMaintenance
{
    internal partial class TestFilePatternsForm : Form
    {
        /// <summary>
        /// Kept from the constructor and only read in Load, where a null list would throw on the
        /// foreach.
        /// </summary>
        private List<string> patterns;

        public TestFilePatternsForm(List<string> patterns)
        {
            this.patterns = patterns;
            InitializeComponent();
        }

        private void TestFilePatternsForm_Load(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
                ProjectFileListDictionary files = projectService.CurrentOpenSolution.GetAllProjectFiles();
                // With no file list both boxes stay empty.
                if (files == null)
                    return;

                string solutionLocation = projectService.CurrentOpenSolution.Location;
                for (int index = 0; index < files.Count; index++)
                {
                    IProjectFile file = files[index];
                    string fileName = file.FullName;
                    bool matches = false;
                    foreach (string pattern in this.patterns)
                    {
                        // CompareMethod.Text compares without regard to case, so the pattern
                        // "*tests.cs" matches "C:\Src\FooTests.cs".
                        if (LikeOperator.LikeString(fileName, pattern, CompareMethod.Text))
                        {
                            matches = true;
                            break;
                        }
                    }

                    string relativePath = GetRelativePath(solutionLocation, file.FullName);
                    TextBox target = matches ? this.PassedTextBox : this.FailedTextBox;
                    // A newline goes only before later entries, so the box never starts with a
                    // blank line.
                    if (!string.IsNullOrEmpty(target.Text))
                        target.AppendText(Environment.NewLine + relativePath);
                    else
                        target.AppendText(relativePath);
                }
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        private string GetRelativePath(string basePath, string fullPath)
        {
            string relativePath = FileUtilityService.AbsoluteToRelativePath(basePath, fullPath);
            // Drops one leading "..\", so "..\Proj\A.cs" becomes "Proj\A.cs"; other results are
            // returned unchanged.
            if (!string.IsNullOrEmpty(relativePath) && relativePath.Length > 2 && relativePath.StartsWith("..\\"))
            {
                relativePath = relativePath.Substring("..\\".Length);
            }
            return relativePath;
        }

        private void OKButton_Click(object sender, EventArgs e)
        {
            // The button's DialogResult is Cancel, so the dialog closes with that result.
            Close();
        }
    }
}
