/*
 * Shares one COM connection-point subscription among any number of .NET subscribers. The first add
 * to either event calls Init, which finds the connection point on the container given to the
 * constructor, creates a sink helper and advises it. Later adds reuse that sink, attach the
 * delegate and raise fReferenceCount. Each remove detaches the delegate and lowers the count. When
 * the count reaches zero or below, Release unadvises and drops the connection point and helper, so
 * the next add connects again. Dispose also releases and clears the container.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Threading;

namespace SHDocVw
{
	public sealed class _SearchAssistantEvents_EventProvider : IDisposable, _SearchAssistantEvents_Event
	{
		// Fields
		private IConnectionPointContainer cpc;
		private IConnectionPoint cp;
		private _SearchAssistantEvents_SinkHelper helper;
		/// <summary>
		/// Counts delegates attached across both events together, not per event; it is reset to 0
		/// whenever Init makes a new connection.
		/// </summary>
		private int fReferenceCount;

		// Methods
		private _SearchAssistantEvents_EventProvider(object container)
		{
			this.cpc = (IConnectionPointContainer) container;
		}

		void IDisposable.Dispose()
		{
			this.Release();
			this.cpc = null;
			GC.SuppressFinalize(this);
		}

		private void Init()
		{
			if (this.cp == null)
			{
				this.fReferenceCount = 0;
				Guid guid = new Guid("1611FDDA-445B-11D2-85DE-00C04FA35C89");
				this.cpc.FindConnectionPoint(ref guid, out this.cp);
				this.helper = new _SearchAssistantEvents_SinkHelper();
				// The cookie Advise returns is stored on the helper, and Release passes it to
				// Unadvise to end this subscription.
				this.cp.Advise(this.helper, out this.helper.Cookie);
			}
		}

		private void Release()
		{
			object obj1 = this;
			Monitor.Enter(obj1);
			try
			{
				if (this.helper != null)
				{
					this.cp.Unadvise(this.helper.Cookie);
				}
				this.cp = null;
				this.helper = null;
			}
			catch {}
			Monitor.Exit(obj1);
		}

		private void RemoveSink()
		{
			this.fReferenceCount -= 1;
			if (this.fReferenceCount <= 0)
			{
				this.Release();
			}
		}

		/// <summary>
		/// Remove does nothing when no helper exists, so removing before any add leaves the count
		/// untouched.
		/// </summary>
		event _SearchAssistantEvents_OnNextMenuSelectEventHandler _SearchAssistantEvents_Event.OnNextMenuSelect
		{
			add
			{
				object obj1 = this;
				Monitor.Enter(obj1);
				try
				{
					this.Init();
					this.helper.OnNextMenuSelectDelegate += value;
					this.fReferenceCount += 1;
				}
				catch {}
				Monitor.Exit(obj1);
			}
			remove
			{
				if (this.helper != null)
				{
					object obj1 = this;
					Monitor.Enter(obj1);
					try
					{
						this.helper.OnNextMenuSelectDelegate -= value;
						this.RemoveSink();
					}
					catch {}
					Monitor.Exit(obj1);
				}
			}
		}

		event _SearchAssistantEvents_OnNewSearchEventHandler _SearchAssistantEvents_Event.OnNewSearch
		{
			add
			{
				object obj1 = this;
				Monitor.Enter(obj1);
				try
				{
					this.Init();
					this.helper.OnNewSearchDelegate += value;
					this.fReferenceCount += 1;
				}
				catch {}
				Monitor.Exit(obj1);
			}
			remove
			{
				if (this.helper != null)
				{
					object obj1 = this;
					Monitor.Enter(obj1);
					try
					{
						this.helper.OnNewSearchDelegate -= value;
						this.RemoveSink();
					}
					catch {}
					Monitor.Exit(obj1);
				}
			}
		}
	}
}
