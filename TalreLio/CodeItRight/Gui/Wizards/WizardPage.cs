/*
 * Base control for one wizard step: pages link into a chain through NextPage and PrevPage, carry
 * flags for the previous, next and finish buttons, and offer virtual hooks that derived pages
 * override to load, validate and store their data.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace TalreLio.CodeItRight.Gui.Wizards
{
	public class WizardPage : System.Windows.Forms.UserControl
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		private WizardPage nextPage;
		private WizardPage prevPage;
		
		private bool enabledPrevButton = false;
		private bool enabledNextButton = false;
		private bool enabledFinishButton = false;
		
		/// <summary>
		/// Stays -1 until a caller assigns an index.
		/// </summary>
		private int pageIndex = -1;		

		private string pageCaption = string.Empty;
		
		protected const string DefaultDescriptionColor = "#535353";
		
		public WizardPage()
		{
			// This call is required by the Windows.Forms Form Designer.
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.Name = "WizardPage";
			this.Size = new System.Drawing.Size(498, 304);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
		}
		#endregion
		
		protected internal string PageCaption
		{
			get { return pageCaption; }
			set { pageCaption = value; }
		}

		protected WizardWindow Window
		{
			get 
			{ 
				// Only a page whose direct parent is a WizardWindow sees it; a page placed inside
				// another control gets null.
				if ( Parent is WizardWindow )
					return (WizardWindow)Parent;
				return null;
			}
		}				

		public bool PrevPageEnabled
		{
			get { return enabledPrevButton; }
			set { enabledPrevButton = value; }
		}

		public bool NextPageEnabled
		{
			get { return enabledNextButton; }
			set { enabledNextButton = value; }
		}

		public bool FinishPageEnabled
		{
			get { return enabledFinishButton; }
			set { enabledFinishButton = value; }
		}
		
		public WizardPage NextPage
		{
			get { return nextPage; }
			set 
			{ 
				// Control.Contains is true for this page's own child controls, so a page nested
				// inside this one is silently not linked; null passes and clears the link.
				if ( !Contains( value ) )
					nextPage = value; 
			}
		}
		
		public WizardPage PrevPage
		{
			get { return prevPage; }
			set 
			{ 
				// Same rule as NextPage.
				if ( !Contains( value ) )
					prevPage = value; 
			}
		}

		public int PageIndex
		{
			get { return pageIndex; }
			set { pageIndex = value; }
		}
				
		public virtual void SaveData()
		{
		}

		public virtual void PrepareData()
		{
		}

		/// <summary>
		/// Default returns true; derived pages override it to report invalid input.
		/// </summary>
		public virtual bool ValidateData()
		{
			return true;
		}

	}
}
