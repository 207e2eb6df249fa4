/*
 * A docking user control that reports a fixed title through Description2 and, on construction and
 * on Refresh, checks the project service for an open solution before fetching the solution
 * property service.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.Spelling.Services;

namespace DocumentationMaintenance;

internal class MacrosPanel : UserControl, IDescribable {
    private const string TitleText = "Help Options";
    private const string EmptyText = "<empty>";
    /// <summary>
    /// Created in InitializeComponent and released in Dispose.
    /// </summary>
    private System.ComponentModel.Container components;

    public MacrosPanel() {
        InitializeComponent();
        LoadSettings();
    }

    [System.Runtime.CompilerServices.SpecialName]
    public string Description2() {
        return TitleText;
    }

    protected override void Dispose(bool disposing) {
        // Managed components are disposed only on an explicit Dispose, not from a finalizer.
        if (disposing) {
            if (components != null) {
                components.Dispose();
            }
        }

        base.Dispose(disposing);
    }

    private void InitializeComponent() {
        components = new System.ComponentModel.Container();
        SuspendLayout();
        Dock = DockStyle.Fill;
        Font = new Font("Tahoma", 8.25f);
        Name = "MacrosPanel";
        Size = new Size(424, 280);
        Load += MacrosPanel_Load;
        Visible = false;
        ResumeLayout(false);
    }

    private void MacrosPanel_Load(object sender, EventArgs e) {}

    /// <summary>
    /// Declared with new, so this method hides Control.Refresh and runs only when called through a
    /// MacrosPanel reference.
    /// </summary>
    public new void Refresh() {
        // Returns early when no solution is open.
        if (((IProjectService)(ServiceManager.Services.GetService(typeof(IProjectService)))).CurrentOpenSolution == null) {
            return;
        }

        SolutionPropertyService solutionPropertyService = (SolutionPropertyService)(
            ServiceManager.Services.GetService(typeof(SolutionPropertyService))
        );
    }

    private void LoadSettings() {
        if (((IProjectService)(ServiceManager.Services.GetService(typeof(IProjectService)))).CurrentOpenSolution == null) {
            return;
        }

        SolutionPropertyService solutionPropertyService = (SolutionPropertyService)(
            ServiceManager.Services.GetService(typeof(SolutionPropertyService))
        );
    }
}
