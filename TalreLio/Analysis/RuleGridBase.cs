using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.CodeItRight.Sdk.Core.Collections;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using Infragistics.Win.UltraWinGrid.ExcelExport;
using Infragistics.Win.UltraWinGrid;
using TalreLio.CodeItRight.Gui.Licensing;

namespace Analysis
{
    /// <summary>
    /// Represents a enhanced grid control.
    /// </summary>
    [LicenseProvider(typeof(CIRLicenseProvider))]
    internal abstract partial class RuleGridBase : Infragistics.Win.UltraWinGrid.UltraGrid
    {
        private EventHandler stateChangedHandlers;

        #region protected fields
        private CurrencyManager currencyManager;
        private SearchOptions searchOptions;
        private SearchRowForm columnFilterHelper;
        private UltraGridExcelExporter excelExporter;
        private UltraGridColumn activeColumn;
        private UltraGridRow contextRow;
        private UltraGridCell pressedCell;
        private ColumnChooserForm handleWindow;
        private CustomTooltip helpSetup;
        private Timer refreshTimer = new Timer();

        /// <summary>
        /// Path of the help file.
        /// </summary>
        protected string HelpFile = string.Empty;

        /// <summary>
        /// Shows the details of the row a click selects.
        /// </summary>
        internal readonly GridResultsHost ResultsHost = new GridResultsHost();
        /// <summary>
        /// Topic inside the help file.
        /// </summary>
        protected string HelpTopic = string.Empty;
        protected CellEditorOverlay SearchState = new CellEditorOverlay();
        protected bool IsRefreshing;
        protected bool suppressEvents;
        #endregion

        #region protected components
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// List with all the icons that are shown in front of the severity columns rows.
        /// </summary>
        protected System.Windows.Forms.ImageList severityImages;
        #endregion
        protected bool isReadOnly;
        private Hashtable keyedItems = new Hashtable();

        public abstract string GetCaption();
        public abstract string GetDescription();
        public abstract void OnLoadCompleted();

        public RuleGridBase()
        {
            ((ISupportInitialize)this).BeginInit();
            InitializeRow += new InitializeRowEventHandler(OnInitializeRow);
            InitializeLayout += new InitializeLayoutEventHandler(HandleInitializeLayout);
            InitializeGroupByRow += new InitializeGroupByRowEventHandler(OnInitializeGroupByRow);
            CellChange += new CellEventHandler(OnCellValueChanged);
            AfterCellUpdate += new CellEventHandler(OnCellActivate);
            BeforeEnterEditMode += new CancelEventHandler(OnDropDownClosing);
            BeforeColumnChooserDisplayed += new BeforeColumnChooserDisplayedEventHandler(OnBeforeColumnChooserDisplayed);
            BeforeRowFilterChanged += new BeforeRowFilterChangedEventHandler(OnBeforeRowFilterChanged);
            AfterRowFilterChanged += new AfterRowFilterChangedEventHandler(OnAfterRowFilterChanged);
            AfterSelectChange += new AfterSelectChangeEventHandler(OnAfterSelectChange);
            AfterSortChange += new BandEventHandler(OnBandEvent);
            BeforeSortChange += new BeforeSortChangeEventHandler(HandleBeforeSortChange);
            AfterColPosChanged += new AfterColPosChangedEventHandler(HandleAfterColPosChanged);
            MouseLeaveElement += new Infragistics.Win.UIElementEventHandler(HandleCellLeave);
            MouseEnterElement += new Infragistics.Win.UIElementEventHandler(HandleCellHover);
            DoubleClick += new EventHandler(OnHoverRuleRow);
            AfterRowActivate += new EventHandler(OnDescriptionLayoutRequested);
            BeforeRowFilterDropDown += new BeforeRowFilterDropDownEventHandler(PopulateFilterDropDown);
            ClickCellButton += new CellEventHandler(ToggleCellRow);
            Click += new EventHandler(HandleGridClick);
            try
            {
                // If the Excel exporter cannot be created, the error is logged and the grid still
                // builds; excelExporter then stays null.
                excelExporter = new UltraGridExcelExporter();
            }
            catch (Exception ex)
            {
                // This cast assumes the exception service is registered; if it is not, the catch
                // block itself fails.
                IHandledExceptionService exceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                exceptionService.LogExceptionHandler(ex);
            }
            // Cell tips start hidden; IsSingleRowSelected reads this setting.
            DisplayLayout.Override.TipStyleCell = TipStyle.Hide;
            // The help timer ticks every 750 ms and runs InitializeHelp.
            refreshTimer.Interval = 750;
            refreshTimer.Tick += new EventHandler(InitializeHelp);
            components = new System.ComponentModel.Container();
            ResourceManager resources = new ResourceManager(typeof(RuleGridBase));
            severityImages = new System.Windows.Forms.ImageList(components);
            severityImages.ImageSize = new Size(16, 16);
            // The severity icon strip is loaded from this class's resources, so it must exist
            // under this exact key.
            severityImages.ImageStream = (ImageListStreamer)resources.GetObject("_severityImageList.ImageStream");
            severityImages.TransparentColor = Color.Transparent;
            ((ISupportInitialize)this).EndInit();
        }

        private static HandlerHolder defaultHandlerHost = new HandlerHolder();

        #region Event Handling
        public void AddStateChangedHandler(EventHandler value)
        {
            EventHandler prev, curr;
            curr = this.stateChangedHandlers;
            // Lock-free add: combine against the snapshot and publish only if the field still
            // holds that snapshot; otherwise retry with the value another thread stored, so no
            // concurrent subscription is lost.
            do
            {
                prev = curr;
                EventHandler combination = (EventHandler)Delegate.Combine(prev, value);
                curr = (EventHandler)System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.stateChangedHandlers, combination, prev);
            }
            while (object.ReferenceEquals(curr, prev) == false);
        }
        public void RemoveStateChangedHandler(EventHandler value)
        {
            EventHandler prev, curr;
            curr = this.stateChangedHandlers;
            // Same compare-and-swap loop as adding; removing a handler that is not in the list
            // leaves the chain unchanged and the loop ends after one pass.
            do
            {
                prev = curr;
                EventHandler combination = (EventHandler)(Delegate)Delegate.Remove(prev, value);
                curr = (EventHandler)System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.stateChangedHandlers, combination, prev);
            }
            while (object.ReferenceEquals(curr, prev) == false);
        }
        #endregion
        /// <summary>
        /// Gets whether events are suppressed.
        /// </summary>
        internal bool GetSuppressEvents()
        {
            return suppressEvents;
        }
        /// <summary>
        /// Sets whether events are suppressed.
        /// </summary>
        internal void SetSuppressEvents(bool value)
        {
            suppressEvents = value;
        }
        /// <summary>
        /// Gets a reference to the CurrencyManager of the grid.
        /// </summary>
        private CurrencyManager GetDataManager()
        {
            return currencyManager;
        }
        /// <summary>
        /// Gets the search options, creating them on first use.
        /// </summary>
        public SearchOptions GetRowLayout()
        {
            // Created lazily on first use, so callers never get null.
            if (searchOptions == null)
            {
                searchOptions = new SearchOptions();
            }
            return searchOptions;
        }
        /// <summary>
        /// True, when the active row is a real data row and a column is active.
        /// </summary>
        public bool IsCellActionable()
        {
            if (IsActiveRowSelectable())
                return HasActiveColumn();
            return false;
        }
        /// <summary>
        /// True when the actitve row is a datasource row and everything is loaded.
        /// </summary>
        /// <returns></returns>
        public bool HasActiveRowWithItems()
        {
            // A group-by row can be active while the data source is empty; both checks are needed
            // before the row is treated as holding items.
            if (contextRow == null || currencyManager.Count == 0)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// True when the current active row is a real data row.
        /// </summary>
        /// <returns></returns>
        public bool IsActiveRowSelectable()
        {
            if (!HasActiveRowWithItems())
            {
                return false;
            }
            // Group-by header rows carry no data item, so they never count as selectable.
            if (contextRow is UltraGridGroupByRow)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// True, when a column is active in the grid.
        /// </summary>
        public bool HasActiveColumn()
        {
            if (activeColumn != null)
                return true;
            return false;
        }
        /// <summary>
        /// True, when cell tips are shown in the grid.
        /// </summary>
        public bool IsSingleRowSelected()
        {
            // Despite the name, this reports only whether cell tips are shown.
            if (DisplayLayout.Override.TipStyleCell == TipStyle.Show)
                return true;
            return false;
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The chooser window is owned by a native handle rather than by this control, so
                // it has to be closed here or it would outlive the grid.
                if (handleWindow != null)
                {
                    if (handleWindow.Visible)
                        handleWindow.Close();
                    handleWindow = null;
                }
                if (SearchState != null)
                {
                    SearchState.Dispose();
                    SearchState = null;
                }
                if (columnFilterHelper != null)
                {
                    if (columnFilterHelper.Visible)
                        columnFilterHelper.Close();
                    columnFilterHelper = null;
                }
                // The theme service is looked up again at dispose time; a missing service is
                // allowed and skips the unsubscription.
                ThemeService themeService = (ThemeService)ServiceManager.Services.GetService(typeof(ThemeService));
                if (themeService != null)
                    themeService.ThemeChanged -= new EventHandler(RefreshAllRows);
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Handles mouse down events to select the row under the mouse on a right click.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                pressedCell = GetCellAtPoint(new System.Drawing.Point(e.X, e.Y));
            }
            UpdateHitTest(new Point(e.X, e.Y));
            // On a right click the row under the pointer becomes the only selection, unless it is
            // already part of the selection, so a context menu acts on a multi-row selection as it
            // stands.
            if (e.Button == MouseButtons.Right && contextRow != null)
            {
                if (!Selected.Rows.Contains(contextRow))
                {
                    try
                    {
                        // Failures from clearing the selection are ignored so the row under the
                        // pointer can still be activated and selected.
                        Selected.Rows.Clear();
                    }
                    catch (Exception)
                    {
                        // do nothing
                    }
                    ActiveRow = contextRow;
                    Selected.Rows.Add(contextRow);
                }
            }
            try
            {
                // Exceptions from the grid's own mouse handling are swallowed so a right click
                // never reaches the host as an unhandled error.
                base.OnMouseDown(e);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Handles mouse up to toggle editable cells and to reset the search state on a right click.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                UltraGridCell popupCell = GetCellAtPoint(new Point(e.X, e.Y));
                if (popupCell != null && popupCell == pressedCell)
                {
                    if (popupCell.Activation == Activation.AllowEdit)
                    {
                        // A cell counts as clicked only when mouse down and mouse up land on the
                        // same editable cell; its value is flipped as a boolean, so a null value
                        // becomes true.
                        popupCell.Value = !Convert.ToBoolean(popupCell.Value);
                        // Clearing the pressed cell keeps a later mouse up without a fresh left
                        // press from toggling it again.
                        pressedCell = null;
                        // The chosen correction is cleared because it belongs to the old check
                        // state; the row is then reinitialized to redraw from the new values.
                        popupCell.Row.Cells["SelectedCorrectionIndex"].Value = null;
                        OnInitializeRow(this, new InitializeRowEventArgs(popupCell.Row, true));
                    }
                }
            }
            else if (e.Button == MouseButtons.Right)
            {
                ResetSearchState();
                OnRightButtonReleased();
            }
            base.OnMouseUp(e);
        }
       
        /// <summary>
        /// Raises the state changed event.
        /// </summary>
        public void RaiseStateChanged()
        {
            // The field is read twice, so a concurrent removal between the null test and the call
            // can leave a null delegate to invoke; copying it to a local first avoids that.
            if (stateChangedHandlers != null)
                stateChangedHandlers(this, EventArgs.Empty);
        }
        /// <summary>
        /// Is called when the right mouse button is released.
        /// </summary>
        protected virtual void OnRightButtonReleased()
        {
            //nothing here
        }
        /// <summary>
        /// Subscribes to the analysis on the UI thread.
        /// </summary>
        internal void RefreshOnUiThread()
        {
            // Off the UI thread the call is marshalled; on the UI thread it runs directly, so
            // callers may use it from any thread.
            if (InvokeRequired)
                InvokeMethod(new MethodInvoker(SubscribeToAnalysisCompleted));
            else
                SubscribeToAnalysisCompleted();
        }
        /// <summary>
        /// Creates the column chooser window if needed and makes it a child of the hosting window.
        /// </summary>
        internal void AttachHandleWindow()
        { 
            // A chooser closed by the user is disposed, so a new one must be created before it can
            // be shown again.
            if (handleWindow == null || handleWindow.IsDisposed)
            {
                handleWindow = new ColumnChooserForm(this);
            }
            // Assumes the grid sits exactly four parents below the hosting window; a shallower
            // nesting throws a NullReferenceException here.
            IntPtr parentHandle = Parent.Parent.Parent.Parent.Handle;
            // Index -8 is GWL_HWNDPARENT: it sets the owner window, so the chooser stays above the
            // host and minimizes with it without becoming a child control.
            NativeMethods.SetWindowLong(handleWindow.Handle, -8, parentHandle);
            handleWindow.Show();
        }
        /// <summary>
        /// Clears the violations on the UI thread.
        /// </summary>
        internal void RefreshLayoutOnUiThread()
        {
            if (InvokeRequired)
                InvokeMethod(new MethodInvoker(ClearViolations));
            else
                ClearViolations();
        }

        /// <summary>
        /// Adds a single rule to the grid.
        /// </summary>
        /// <param name="rule">The rule to add.</param>
        internal void AddRule(IRule rule)
        {
            // A single rule is wrapped in a one-item collection so every path binds through
            // AddRules and its thread check.
            RulesCollection rules = new RulesCollection(1);
            rules.Add(rule);
            AddRules(rules);
        }
        /// <summary>
        /// Binds the rules to the grid on the UI thread.
        /// </summary>
        /// <param name="rules">The rules to add.</param>
        internal void AddRules(RulesCollection rules)
        {
            if (InvokeRequired)
            {
                // The collection is passed as the one argument of the delegate; the return keeps
                // BindRules from also running on the calling thread.
                InvokeMethod(new SetViolationsDelegate(LoadRules), new object[] { rules });
                return;
            }
            LoadRules(rules);
        }
    }
}
