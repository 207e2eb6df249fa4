/*
 * Base for a progress window that other threads can drive: each public progress call first re-runs
 * itself on the form's UI thread through Invoke, then updates the shared ProgressBar. A caller
 * either sets a fixed range with BeginProgress and reports values through Worked, or starts a
 * self-advancing bar with BeginExponentProgress; Done resets the bar and stops that timer. Derived
 * forms create ProgressBar and show the Message field in SetMessage.
 */
using System;
using System.Windows.Forms;
using TalreLio.CodeItRight.Gui;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.Gui
{
	public abstract class AbstractWaitForm : System.Windows.Forms.Form, IProgressMonitor
	{
		internal TalreLio.CodeItRight.Gui.CustomProgressBar ProgressBar;
		internal string Message;
		private Timer timer;
		private int startProgress;
		
		private delegate void BeginProgressDelegate(string name, int totalProgress);
		public virtual void BeginProgress(string label, int totalProgress)
		{
			if (this.InvokeRequired)
			{
				// Invoke blocks until the UI thread has run the call, so the label and maximum are
				// set before this returns.
				this.Invoke(new BeginProgressDelegate(BeginProgress), new object[] {label, totalProgress});
				return;
			}
			this.Message = label;
			this.SetMessage();
			this.ProgressBar.Maximum = totalProgress;
		}
		
		public void Worked(string text, int progress)
		{
		}
		
		private delegate void WorkedDelegate(int progress);
		public virtual void Worked(int progress)
		{
			if (this.InvokeRequired)
			{
				this.Invoke(new WorkedDelegate(Worked), new object[] {progress});
				return;
			}
			this.ProgressBar.Value = progress;
		}
		
		public virtual void Done() 
		{ 
			if (this.InvokeRequired)
			{
				this.Invoke(new MethodInvoker(Done), new object[] {});
				return;
			}
			this.ProgressBar.Value = 0;
			
			if(this.timer != null) 
			{
				this.timer.Enabled = false;
				this.timer.Tick -= new EventHandler(timer_Tick);
				this.timer = null;
			}
		}		
		
		private delegate void BeginExponentProgressDelegate(string label);
		public virtual void BeginExponentProgress(string label)
		{
			if (this.InvokeRequired)
			{
				this.Invoke(new BeginExponentProgressDelegate(BeginExponentProgress), new object[] {label});
				return;
			}
			this.Message = label;
			this.SetMessage();
			ProgressBar.Value = 10;
			ProgressBar.Minimum = 0;
			ProgressBar.Maximum = 100;
			startProgress = 0;
			
			timer = new Timer();
			timer.Interval = 50;
			timer.Tick += new EventHandler(timer_Tick);
			timer.Enabled = true;
		}
		
		private void timer_Tick(object sender, EventArgs e)
		{
			try
			{
				if(ProgressBar.Value == ProgressBar.Maximum) return;
				startProgress++;
				// The expression reduces to startProgress, so the bar climbs one step per 50 ms
				// tick, e.g. 100 ticks (about five seconds) from 0 to the maximum of 100, then
				// stays there.
				ProgressBar.Value = (int)((double)startProgress / (double)100 * (double)100);
			}
			catch(Exception)
			{
			}
		}
		protected abstract void SetMessage();
	}
}
