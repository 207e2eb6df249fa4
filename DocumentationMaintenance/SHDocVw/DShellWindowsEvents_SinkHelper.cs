/*
 * Receives the shell-windows callbacks from COM and forwards them to .NET handlers.
 * ClassInterfaceType.None means COM sees only the implemented DShellWindowsEvents interface. The
 * event provider passes an instance to the connection point and stores the returned cookie in
 * Cookie. For each of the two callbacks it holds one delegate field: the provider's accessors add
 * and remove handlers on it without locks, and the COM callback invokes it with the integer it
 * receives. Get_ methods let the provider tell whether a removal changed anything.
 */
using System;
using System.Runtime.InteropServices;
namespace SHDocVw
{
	[ClassInterface(ClassInterfaceType.None)]
	public class DShellWindowsEvents_SinkHelper : DShellWindowsEvents
	{
		/// <summary>
		/// Written by the event provider's Advise with the value the connection point returns, and
		/// passed back to it when disconnecting.
		/// </summary>
		public int Cookie;

		private DShellWindowsEvents_WindowRegisteredEventHandler _WindowRegisteredDelegate;
public event DShellWindowsEvents_WindowRegisteredEventHandler WindowRegisteredDelegate
{
add
{
	DShellWindowsEvents_WindowRegisteredEventHandler handler = _WindowRegisteredDelegate;
	DShellWindowsEvents_WindowRegisteredEventHandler snapshot;
	do
	{
		snapshot = handler;
		DShellWindowsEvents_WindowRegisteredEventHandler newDel = (DShellWindowsEvents_WindowRegisteredEventHandler)System.Delegate.Combine(snapshot, value);
		// CompareExchange stores the combined delegate only if the field still holds the snapshot.
		// If another thread changed it first, the returned value differs, and the loop retries by
		// combining onto that newer value.
		handler = System.Threading.Interlocked.CompareExchange(ref _WindowRegisteredDelegate, newDel, snapshot);
	} while ((System.Object)handler != (System.Object)snapshot);
}
remove
{
	DShellWindowsEvents_WindowRegisteredEventHandler handler = _WindowRegisteredDelegate;
	DShellWindowsEvents_WindowRegisteredEventHandler snapshot;
	do
	{
		snapshot = handler;
		// Delegate.Remove returns the snapshot itself when value is not in it; the provider's
		// before/after reference check relies on this.
		DShellWindowsEvents_WindowRegisteredEventHandler newDel = (DShellWindowsEvents_WindowRegisteredEventHandler)System.Delegate.Remove(snapshot, value);
		handler = System.Threading.Interlocked.CompareExchange(ref _WindowRegisteredDelegate, newDel, snapshot);
	} while ((System.Object)handler != (System.Object)snapshot);
}
}

/// <summary>
/// Set and Clear write the field directly, outside the compare-exchange loop that add and remove
/// use.
/// </summary>
public void Set_WindowRegisteredDelegate (DShellWindowsEvents_WindowRegisteredEventHandler deleg)
{
_WindowRegisteredDelegate = deleg;
}

public DShellWindowsEvents_WindowRegisteredEventHandler Get_WindowRegisteredDelegate ()
{
return _WindowRegisteredDelegate;
}
/// <summary>
/// Uses delegate equality, which compares invocation lists, so a separate but equal delegate also
/// gives true.
/// </summary>
public bool Is_WindowRegisteredDelegate (DShellWindowsEvents_WindowRegisteredEventHandler deleg)
{
return _WindowRegisteredDelegate == deleg;
}
public void Clear_WindowRegisteredDelegate ()
{
_WindowRegisteredDelegate = null;
}
		void SHDocVw.DShellWindowsEvents.WindowRegistered(int lCookie)
		{
			// Copying the field to a local first means a concurrent removal that nulls the field
			// cannot make the call below run on null.
			var windowRegistered = _WindowRegisteredDelegate;

			if (windowRegistered != null)
			{
windowRegistered(lCookie);

			}
		}

		private DShellWindowsEvents_WindowRevokedEventHandler _WindowRevokedDelegate;
public event DShellWindowsEvents_WindowRevokedEventHandler WindowRevokedDelegate
{
add
{
	DShellWindowsEvents_WindowRevokedEventHandler handler = _WindowRevokedDelegate;
	DShellWindowsEvents_WindowRevokedEventHandler snapshot;
	do
	{
		snapshot = handler;
		DShellWindowsEvents_WindowRevokedEventHandler newDel = (DShellWindowsEvents_WindowRevokedEventHandler)System.Delegate.Combine(snapshot, value);
		handler = System.Threading.Interlocked.CompareExchange(ref _WindowRevokedDelegate, newDel, snapshot);
	} while ((System.Object)handler != (System.Object)snapshot);
}
remove
{
	DShellWindowsEvents_WindowRevokedEventHandler handler = _WindowRevokedDelegate;
	DShellWindowsEvents_WindowRevokedEventHandler snapshot;
	do
	{
		snapshot = handler;
		DShellWindowsEvents_WindowRevokedEventHandler newDel = (DShellWindowsEvents_WindowRevokedEventHandler)System.Delegate.Remove(snapshot, value);
		handler = System.Threading.Interlocked.CompareExchange(ref _WindowRevokedDelegate, newDel, snapshot);
	} while ((System.Object)handler != (System.Object)snapshot);
}
}

public void Set_WindowRevokedDelegate (DShellWindowsEvents_WindowRevokedEventHandler deleg)
{
_WindowRevokedDelegate = deleg;
}

public DShellWindowsEvents_WindowRevokedEventHandler Get_WindowRevokedDelegate ()
{
return _WindowRevokedDelegate;
}
public bool Is_WindowRevokedDelegate (DShellWindowsEvents_WindowRevokedEventHandler deleg)
{
return _WindowRevokedDelegate == deleg;
}
public void Clear_WindowRevokedDelegate ()
{
_WindowRevokedDelegate = null;
}
		void SHDocVw.DShellWindowsEvents.WindowRevoked(int lCookie)
		{
			// Same local copy as in WindowRegistered, guarding the revoke callback against a
			// concurrent removal.
			var windowRevoked = _WindowRevokedDelegate;

			if (windowRevoked != null)
			{
windowRevoked(lCookie);

			}
		}
	}
}
