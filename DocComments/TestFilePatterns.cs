using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace DocComments
{
    /// <summary>
    /// Shows which files of the open solution the ignore list's patterns leave out
    /// (SolutionIgnoreListPanel's Test button): the matched files and the others.
    /// </summary>
    internal class TestFilePatterns : Form
    {
        private readonly List<string> patterns;
        private readonly TextBox matchedTextBox = new TextBox();
        private readonly TextBox otherTextBox = new TextBox();

        public TestFilePatterns(List<string> patterns)
        {
            this.patterns = patterns;
            Text = "Test File Patterns";
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(480, 360);
            foreach (TextBox box in new[] { matchedTextBox, otherTextBox })
            {
                box.Multiline = true;
                box.ReadOnly = true;
                box.ScrollBars = ScrollBars.Both;
            }
            matchedTextBox.SetBounds(8, 8, 464, 160);
            otherTextBox.SetBounds(8, 176, 464, 176);
            Controls.AddRange(new Control[] { matchedTextBox, otherTextBox });
            Load += OnLoad;
        }

        private void OnLoad(object sender, EventArgs e)
        {
            IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
            if (projectService == null || projectService.CurrentOpenSolution == null)
            {
                return;
            }
            ProjectFileListDictionary files = projectService.CurrentOpenSolution.GetAllProjectFiles();
            for (int index = 0; files != null && index < files.Count; index++)
            {
                string fileName = files[index].FullName;
                bool matches = patterns.Exists(pattern => LikeOperator.LikeString(fileName, pattern, CompareMethod.Text));
                TextBox target = matches ? matchedTextBox : otherTextBox;
                target.AppendText((target.TextLength > 0 ? Environment.NewLine : string.Empty) + fileName);
            }
        }
    }
}
