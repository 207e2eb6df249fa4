/*
 * A wizard page control that stores its caption, three navigation flags, links to the next and
 * previous pages, and its position index, for a WizardWindow parent to read. The links form a
 * chain that the setters guard only against self-reference, so cycles or mismatched back-links are
 * possible. The data hooks do nothing, and validation always passes.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TalreLio.Core.Workspace.Wizards
{
    public sealed class WizardPage : UserControl
    {
        #region Constants

        protected const string DefaultDescriptionColor = "#535353";

        #endregion
        #region Fields

        private System.ComponentModel.Container components = null;
        private string pageCaption = string.Empty;
        private bool prevPageEnabled;
        private bool nextPageEnabled;
        private bool finishPageEnabled;
        private WizardPage nextPage;
        private WizardPage prevPage;        
        /// <summary>
        /// -1 marks a page that has not been given a position; the setter accepts any value without
        /// checks.
        /// </summary>
        private int pageIndex = -1;

        #endregion
        #region Constructors

        public WizardPage()
        {
            InitializeComponent();
        }

        #endregion
        #region Properties

        public string PageCaption
        {
            get
            {
                return pageCaption;
            }

            set
            {
                pageCaption = value;
            }
        }        

        /// <summary>
        /// Returns the parent only when it is a WizardWindow, so a page not yet placed in a wizard
        /// yields null and callers must check for it.
        /// </summary>
        protected WizardWindow Window
        {
            get
            {
                if (Parent is WizardWindow)
                {
                    return (WizardWindow)Parent;
                }

                return null;
            }
        }

        public bool PrevPageEnabled
        {
            get { return prevPageEnabled; }
            set { prevPageEnabled = value; }
        }

        public bool NextPageEnabled
        {
            get { return nextPageEnabled; }
            set { nextPageEnabled = value; }
        }
        
        public bool FinishPageEnabled
        {
            get { return finishPageEnabled; }
            set { finishPageEnabled = value; }
        }

        public WizardPage NextPage
        {
            get
            {
                return nextPage;
            }

            set
            {
                // Assigning the page to itself is ignored and the old link is kept, while null is
                // accepted and clears the link.
                if (value != this)
                {
                    nextPage = value;
                }
            }
        }

        public WizardPage PrevPage
        {
            get
            {
                return prevPage;
            }

            set
            {
                // Same self-link guard as NextPage.
                if (value != this)
                {
                    prevPage = value;
                }
            }
        }

        public int PageIndex
        {
            get
            {
                return pageIndex;
            }

            set
            {
                pageIndex = value;
            }
        }

        #endregion
        #region Methods

        /// <summary>
        /// SaveData and PrepareData are empty, so calling them in any order has no effect.
        /// </summary>
        public void SaveData()
        {
        }

        public void PrepareData()
        {
        }

        /// <summary>
        /// Always reports valid, so navigation gated on this result never stops here.
        /// </summary>
        public bool ValidateData()
        {
            return true;
        }

        #endregion
        #region Protected Methods

        /// <summary>
        /// Releases the component container only when disposing is true; otherwise only the base
        /// class cleanup runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        #endregion
        #region Private Methods

        private void InitializeComponent()
        {
            this.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            this.Name = "WizardPage";
            this.Size = new Size(498, 304);
        }

        #endregion
    }
}
