/*
 * Shows progress and messages on the IDE status bar (EnvDTE), and keeps the counters and events
 * that progress listeners read. AddStatusBar must be called before anything is drawn. Until then
 * the lazy statusBar property yields null, and every draw or message update is silently skipped.
 * Each call into the status bar is wrapped so that COM failures are ignored. A caller can hold a
 * progress run through the id returned by BeginProgress(int). A separate "total" counter tracks
 * outer steps, and a timer can drive a logarithmic progress curve.
 */
using System;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.Core.Services
{
	public sealed class StatusBarService : AbstractService, IStatusBarService, IDoubleProgressMonitor, IProgressMonitor
	{
		/// <summary>
		/// Fills the cache once from the ambience service's ApplicationObject, and only after
		/// AddStatusBar has set isAdded. If that service or its ApplicationObject is absent, it
		/// stays null and is retried on the next access.
		/// </summary>
		private EnvDTE.StatusBar statusBar
		{
			get {
				if (isAdded) {
					if (statusBarCache == null) {
						IAmbienceAddInService ambienceAddInService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
						if (ambienceAddInService != null && ambienceAddInService.ApplicationObject != null) {
							statusBarCache = ambienceAddInService.ApplicationObject.StatusBar;
						}
					}
				}
				return statusBarCache;
			}
		}
		
		public IDoubleProgressMonitor ProgressMonitor
		{
			get {
				return this;
			}
		}
		
		string message = String.Empty;
		
		public string Message
		{
			get {
				return message;
			}
			set {
				// The field is set first, so Message returns the new text even when no status bar
				// is available or the COM call throws.
				message = value;
				if (statusBar != null) {
					try {
						statusBar.Text = message;
					} catch (Exception) {
					}
				}
			}
		}
		
		public int Value
		{
			get {
				return progressValue;
			}
		}
		
		public int Total
		{
			get {
				return progressTotal;
			}
		}
		
		public int TotalValue
		{
			get {
				return totalValue;
			}
		}
		
		public int TotalTotal
		{
			get {
				return totalTotal;
			}
		}

		int               progressValue;
		int               progressTotal;

		public override void UnloadService()
		{
			if (statusBarCache != null) {
				try {
					draw(false, String.Empty, 0, 0);
				} catch (Exception) {
				}
				// isAdded stays true, so a later draw fetches the status bar again through the
				// ambience service.
				statusBarCache = null;
			}
		}
		
		EnvDTE.StatusBar statusBarCache = null;
		bool isAdded = false;
		
		public void AddStatusBar(object statusBarObject)
		{
			// If the object is not an EnvDTE.StatusBar, the cache becomes null and the statusBar
			// property falls back to the ambience service.
			this.statusBarCache = statusBarObject as EnvDTE.StatusBar;
			this.isAdded = true;
		}
		
		public void Animate(bool on, object status)
		{
			// Uses the cache directly, unlike draw, so animation does nothing until the status bar
			// has been cached.
			if (statusBarCache != null) {
				try {
					statusBarCache.Animate(on, status);
				} catch (Exception) {
				}
			}
		}
		
		#region IProgressMonitor interface implementation
		public event EventHandler StartProgress;
		public event EventHandler Progress;
		public event EventHandler FinishProgress;
		
		static Random random = new Random();
		int actionId = 0;
		
		public void BeginProgress(string label, int totalProgress)
		{
			progressValue = 0;
			draw(true, label, 0, totalProgress);
			Message = label;
			progressTotal = totalProgress;
			OnStartProgress(EventArgs.Empty);
		}

		public int BeginProgress(int totalProgress)
		{
			progressValue = 0;
			draw(true, Message, 0, totalProgress);
			progressTotal = totalProgress;
			OnStartProgress(EventArgs.Empty);
			// The id is random in 1..99. Worked(int, int) and Done(int) act only when given the id
			// of the latest run.
			actionId = random.Next(1, 100);
			return actionId;
		}
		
		public void Worked(string text, int progress)
		{
			progressValue = progress;
			// A progress value above the total is still stored and reported to listeners, but it
			// is not drawn.
			if (progress <= progressTotal) {
				draw(true, Message, progress, progressTotal);
			}
			OnProgress(text, EventArgs.Empty);
		}
		
		public void Worked(int progress)
		{
			progressValue = progress;
			if (progress <= progressTotal) {
				draw(true, Message, progress, progressTotal);
			}
			OnProgress(EventArgs.Empty);
		}
		
		public void Worked(int callerId, int progress)
		{
			if (actionId != callerId) {
				return;
			}
			Worked(progress);
		}
		
		public void Done()
		{
			// The event is raised before the reset, so handlers still see the final Value. The
			// total is not reset.
			OnFinishProgress(EventArgs.Empty);
			progressValue = 0;
			message = String.Empty;
			draw(false, String.Empty, 0, 0);
			
			if (exponentTimer != null) {
				exponentTimer.Enabled = false;
				exponentTimer.Tick -= new EventHandler(exponentTick);
				exponentTimer = null;
			}
		}
		
		public void Done(int callerId)
		{
			if (actionId != callerId) {
				return;
			}
			Done();
		}
		#endregion
		
		#region IDoubleProgressMonitor interface implementation
		int totalValue = 0;
		int totalTotal = 0;
		
		public event EventHandler TotalStartProgress;
		public event EventHandler TotalProgress;
		public event EventHandler TotalFinishProgress;
		
		public void TotalBeginProgress(int totalProgress)
		{
			totalValue = 0;
			totalTotal = totalProgress;
			OnTotalStartProgress(EventArgs.Empty);
		}
		
		public void TotalWorked()
		{
			// Nothing caps this increment, so it can pass TotalTotal.
			totalValue++;
			OnTotalProgress(EventArgs.Empty);
		}

		public void TotalDone()
		{
			OnTotalFinishProgress(EventArgs.Empty);
			totalValue = 0;
		}
		#endregion

		System.Windows.Forms.Timer exponentTimer = null;
		int exponenTimerTickCount = 0;
		
		#region IExponentialProgressMonitor implementation
		public void BeginExponentProgress(string label)
		{
			// The run starts at 10 of 100 only until the first tick, which recomputes the value
			// from the tick count.
			progressValue = 10;
			progressTotal = 100;
			exponenTimerTickCount = 0;
			exponentTimer = new System.Windows.Forms.Timer();
			exponentTimer.Interval = 100;
			exponentTimer.Tick += new EventHandler(exponentTick);
			exponentTimer.Enabled = true;
		}
		#endregion
		
		void exponentTick(object sender, EventArgs e)
		{
			// only update the progress if we're not already at 100% done
			if (progressValue != progressTotal) {
				++exponenTimerTickCount;
				// The value grows as log(n)/log(100)·100. Tick 1 gives 0, tick 10 gives 50, and
				// tick 100 gives exactly 100, which equals the total and stops further updates. At
				// 100 ms per tick, that takes about ten seconds.
				progressValue = (int)((Math.Log((double)exponenTimerTickCount)/Math.Log(100f))*100f);
				draw(true, message, progressValue, progressTotal);
				OnProgress(EventArgs.Empty);
			}
		}
		
		void OnStartProgress(EventArgs e)
		{
			if (StartProgress != null) {
				StartProgress(this, e);
			}
		}
		
		void OnProgress(EventArgs e)
		{
			if (Progress != null) {
				Progress(this, e);
			}
		}

		void OnProgress(string text, EventArgs e)
		{
			if (Progress != null) {
				// The progress text is passed as the sender, so Progress handlers receive a string
				// here instead of this service.
				Progress(text, e);
			}
		}
		
		void OnFinishProgress(EventArgs e)
		{
			if (FinishProgress != null) {
				FinishProgress(this, e);
			}
		}
		
		void OnTotalStartProgress(EventArgs e)
		{
			if (TotalStartProgress != null) {
				TotalStartProgress(this, e);
			}
		}
		
		void OnTotalProgress(EventArgs e)
		{
			if (TotalProgress != null) {
				TotalProgress(this, e);
			}
		}
		
		void OnTotalFinishProgress(EventArgs e)
		{
			if (TotalFinishProgress != null) {
				TotalFinishProgress(this, e);
			}
		}
		
		void draw(bool on, string status, int progress, int total)
		{
			try {
				if (statusBar != null) {
					statusBar.Progress(on, status, progress, total);
				}
			} catch (Exception) {
			}
		}
	}
}
