namespace TalreLio.GhostDoc.Gui.Wizards
{
	using System;
	using System.Windows.Forms;
	using System.Drawing;
	using System.ComponentModel;

	public class WizardPage : UserControl
	{
		#region Const

		protected const string DefaultDescriptionColor = "#535353";

		#endregion

		#region Instance fields

		private string pageCaption = string.Empty;

		private WizardPage _prev = null;
		private WizardPage _next = null;
		private bool _prevEnabled;
		private bool _nextEnabled;
		private bool _finishEnabled;
		private IContainer components;
		private int _index = (-1);

		#endregion

		#region Constructors

		public WizardPage()
		{
			this.InitializeComponent();
		}
		#endregion

		#region Properties

		protected internal string PageCaption
		{
			get { return this.pageCaption; }
			set { this.pageCaption = value; }
		}


		//Get the Wizard Form that this WizardPage was Hosted in.
		protected WizardWindow Window
		{
			get
			{
				if (this.ParentForm is WizardWindow)
				{
					return (WizardWindow)this.ParentForm;
				}
				return null;
			}
		}

		public bool PrevPageEnabled
		{
			get { return this._prevEnabled; }
			set { this._prevEnabled = value; }
		}

		public bool NextPageEnabled
		{
			get { return this._nextEnabled; }
			set { this._nextEnabled = value; }
		}

		public bool FinishPageEnabled
		{
			get { return this._finishEnabled; }
			set { this._finishEnabled = value; }
		}

		public WizardPage NextPage
		{
			get { return this._next; }
			set
			{
				if (!(this.Equals(value)))
				{
					this._next = value;
				}
			}
		}

		public WizardPage PrevPage
		{
			get { return this._prev; }
			set
			{
				if (!(this.Equals(value)))
				{
					this._prev = value;
				}
			}
		}

		public int PageIndex
		{
			get { return this._index; }
			set { this._index = value; }
		}
		#endregion


		#region Methods

		public virtual void SaveData()
		{
		}

		public virtual void PrepareData()
		{
		}

		public virtual bool ValidateData()
		{
			return true;
		}
		#endregion


		#region Overriden Methods

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (this.components != null)
				{
					this.components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Instance methods

		private void InitializeComponent()
		{
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
			this.Name = "WizardPage";
			this.Size = new System.Drawing.Size(498, 304);
		}
		#endregion
	}
}
