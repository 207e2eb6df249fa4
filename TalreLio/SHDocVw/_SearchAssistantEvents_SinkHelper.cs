/*
 * Acts as the COM sink object that receives the two search assistant callbacks and hands them to
 * .NET delegates. Each callback has its own delegate field. The event accessors combine or remove
 * handlers with a compare-exchange loop, so concurrent adds and removes do not lose one another's
 * updates. The Set_, Is_ and Clear_ methods replace, compare or null that field directly. The
 * interface methods invoke the stored delegate only when it is non-null, so a callback with no
 * subscribers does nothing. Cookie holds the token from whoever advised this object.
 */
using System;
using System.Runtime.InteropServices;

namespace SHDocVw
{
	/// <summary>
	/// With ClassInterfaceType.None, COM sees only the implemented _SearchAssistantEvents
	/// interface, not a generated class interface.
	/// </summary>
	[System.Runtime.InteropServices.ClassInterface(ClassInterfaceType.None)]
	public sealed class _SearchAssistantEvents_SinkHelper : _SearchAssistantEvents
	{
		public int Cookie;
		private _SearchAssistantEvents_OnNextMenuSelectEventHandler m__CachedRcw1;
		private _SearchAssistantEvents_OnNewSearchEventHandler m__CachedRcw2;

		public event _SearchAssistantEvents_OnNextMenuSelectEventHandler OnNextMenuSelectDelegate
		{
			add
			{
				// Reads the current delegate, builds the combined one and stores it only if the
				// field still holds the value read. Otherwise CompareExchange returns the newer
				// value and the loop retries with it. Example: with A stored, adding B builds A+B.
				// If another thread has stored A+C meanwhile, the exchange fails and returns A+C,
				// and the next pass builds A+C+B.
				_SearchAssistantEvents_OnNextMenuSelectEventHandler CachedRw1 = this.m__CachedRcw1;
				_SearchAssistantEvents_OnNextMenuSelectEventHandler EventHandler ;
				do {
					EventHandler = CachedRw1;
					_SearchAssistantEvents_OnNextMenuSelectEventHandler temp12 = (_SearchAssistantEvents_OnNextMenuSelectEventHandler) System.Delegate.Combine(EventHandler, value);
					CachedRw1 = System.Threading.Interlocked.CompareExchange<_SearchAssistantEvents_OnNextMenuSelectEventHandler>(ref this.m__CachedRcw1, temp12, EventHandler);
				} while (CachedRw1 != EventHandler);
			}
			remove
			{
				// Same retry loop with Delegate.Remove. Removing a handler that is not in the list
				// leaves it unchanged, and removing the last handler leaves null.
				_SearchAssistantEvents_OnNextMenuSelectEventHandler CachedRw1 = this.m__CachedRcw1;
				_SearchAssistantEvents_OnNextMenuSelectEventHandler EventHandler ;
				do {
					EventHandler = CachedRw1;
					_SearchAssistantEvents_OnNextMenuSelectEventHandler temp12 = (_SearchAssistantEvents_OnNextMenuSelectEventHandler) System.Delegate.Remove(EventHandler, value);
					CachedRw1 = System.Threading.Interlocked.CompareExchange<_SearchAssistantEvents_OnNextMenuSelectEventHandler>(ref this.m__CachedRcw1, temp12, EventHandler);
				} while (CachedRw1 != EventHandler);
			}
		}

		public void Set_OnNextMenuSelectDelegate(_SearchAssistantEvents_OnNextMenuSelectEventHandler deleg)
		{
			// Replaces every attached handler at once with a plain write, outside the
			// compare-exchange loop.
			this.m__CachedRcw1 = deleg;
		}

		public bool Is_OnNextMenuSelectDelegate(_SearchAssistantEvents_OnNextMenuSelectEventHandler deleg)
		{
			return this.m__CachedRcw1 == deleg;
		}

		public void Clear_OnNextMenuSelectDelegate()
		{
			this.m__CachedRcw1 = null;
		}

		void SHDocVw._SearchAssistantEvents.OnNextMenuSelect(int SelectedMenuIndex)
		{
			// The null check keeps a callback that arrives with no handlers from throwing
			// NullReferenceException.
			if (this.m__CachedRcw1 != null)
			{
				this.m__CachedRcw1(SelectedMenuIndex);
			}
		}

		/// <summary>
		/// Same lock-free combine and remove pattern as OnNextMenuSelectDelegate, applied to the
		/// second field.
		/// </summary>
		public event _SearchAssistantEvents_OnNewSearchEventHandler OnNewSearchDelegate
		{
			add
			{
				_SearchAssistantEvents_OnNewSearchEventHandler CachedRw2 = this.m__CachedRcw2;
				_SearchAssistantEvents_OnNewSearchEventHandler EventHandler ;
				do {
					EventHandler = CachedRw2;
					_SearchAssistantEvents_OnNewSearchEventHandler temp13 = (_SearchAssistantEvents_OnNewSearchEventHandler) System.Delegate.Combine(EventHandler, value);
					CachedRw2 = System.Threading.Interlocked.CompareExchange<_SearchAssistantEvents_OnNewSearchEventHandler>(ref this.m__CachedRcw2, temp13, EventHandler);
				} while (CachedRw2 != EventHandler);
			}
			remove
			{
				_SearchAssistantEvents_OnNewSearchEventHandler CachedRw2 = this.m__CachedRcw2;
				_SearchAssistantEvents_OnNewSearchEventHandler EventHandler ;
				do {
					EventHandler = CachedRw2;
					_SearchAssistantEvents_OnNewSearchEventHandler temp13 = (_SearchAssistantEvents_OnNewSearchEventHandler) System.Delegate.Remove(EventHandler, value);
					CachedRw2 = System.Threading.Interlocked.CompareExchange<_SearchAssistantEvents_OnNewSearchEventHandler>(ref this.m__CachedRcw2, temp13, EventHandler);
				} while (CachedRw2 != EventHandler);
			}
		}

		public void Set_OnNewSearchDelegate(_SearchAssistantEvents_OnNewSearchEventHandler deleg)
		{
			this.m__CachedRcw2 = deleg;
		}

		public bool Is_OnNewSearchDelegate(_SearchAssistantEvents_OnNewSearchEventHandler deleg)
		{
			return this.m__CachedRcw2 == deleg;
		}

		public void Clear_OnNewSearchDelegate()
		{
			this.m__CachedRcw2 = null;
		}

		void SHDocVw._SearchAssistantEvents.OnNewSearch()
		{
			// Invokes the handlers only if any are attached; otherwise the callback returns
			// without effect.
			if (this.m__CachedRcw2 != null)
			{
				this.m__CachedRcw2();
			}
		}


	}
}
