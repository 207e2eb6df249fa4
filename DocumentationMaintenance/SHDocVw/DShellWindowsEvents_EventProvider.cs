/*
 * Turns the COM shell-windows event interface into two .NET events, WindowRegistered and
 * WindowRevoked, using the same scheme as the name-space provider. The first add connects a sink
 * helper through the object's connection-point container. A shared count of additions goes down on
 * each effective removal, and the sink is disconnected when it reaches zero. Dispose disconnects
 * whatever the count is.
 */
using System;
using System.Runtime.InteropServices;
using IConnectionPoint = System.Runtime.InteropServices.UCOMIConnectionPoint;
using IConnectionPointContainer = System.Runtime.InteropServices.UCOMIConnectionPointContainer;
namespace SHDocVw
{
	public class DShellWindowsEvents_EventProvider : DShellWindowsEvents_Event, IDisposable
	{
		private IConnectionPointContainer _connectionPointContainer;

		private IConnectionPoint _connectionPoint;

		private DShellWindowsEvents_SinkHelper _sinkHelper;

		/// <summary>
		/// Number of handlers added across both events since the last connect; removals that bring
		/// it to 0 disconnect the sink.
		/// </summary>
		private int _dwCookie;

		private DShellWindowsEvents_EventProvider(object RCWObject)
		{
_connectionPointContainer = (IConnectionPointContainer)RCWObject;
		}

		void IDisposable.Dispose()
		{
Unadvise();
_connectionPointContainer = null;
GC.SuppressFinalize(this);
		}

		private void Advise()
		{
Guid tmp_guid = new Guid("FE4106E0-399A-11D0-A48C-00A0C90A8F39");
// Only connects when no connection point is held, resetting the count for the fresh connection.
if (_connectionPoint == null)
{
_dwCookie = 0;
_connectionPointContainer.FindConnectionPoint(ref tmp_guid, out _connectionPoint);
_sinkHelper = new DShellWindowsEvents_SinkHelper();
_connectionPoint.Advise(_sinkHelper, out _sinkHelper.Cookie);
}
		}

		private void Unadvise()
		{
lock ((System.Object)this)
{
	try
	{
		{
if (_sinkHelper != null)
{
// The cookie passed here is the one the connection point wrote into the sink helper during Advise.
_connectionPoint.Unadvise(_sinkHelper.Cookie);
}
		}
		_connectionPoint = null;
		_sinkHelper = null;
	}
	catch
	{
	}
}
		}

		private void CumulativeUnadvise()
		{
_dwCookie--;
if (_dwCookie <= 0)
{
	Unadvise();
}
		}

		event DShellWindowsEvents_WindowRegisteredEventHandler DShellWindowsEvents_Event.WindowRegistered
		{
			add
			{
				lock ((System.Object)this)
				{
					try
					{
						{
Advise();
_sinkHelper.WindowRegisteredDelegate += value;
++_dwCookie;
						}
					}
					catch 
					{
						{
						}
					}
				}
			}
			remove
			{
				if (_sinkHelper != null)
				{
					lock ((System.Object)this)
					{
						try
						{
							{
System.Delegate before = _sinkHelper.Get_WindowRegisteredDelegate();
_sinkHelper.WindowRegisteredDelegate -= value;
// Comparing references before and after shows whether the handler was really removed; an unknown
// handler leaves both the delegate and the count unchanged.
if ((object)before != (object)_sinkHelper.Get_WindowRegisteredDelegate())
{
	CumulativeUnadvise();
}
							}
						}
						catch 
						{
							{
							}
						}
					}
				}
			}
		}

		event DShellWindowsEvents_WindowRevokedEventHandler DShellWindowsEvents_Event.WindowRevoked
		{
			add
			{
				lock ((System.Object)this)
				{
					try
					{
						{
// The sink must exist before the handler is attached, so Advise comes first.
Advise();
_sinkHelper.WindowRevokedDelegate += value;
++_dwCookie;
						}
					}
					catch 
					{
						{
						}
					}
				}
			}
			remove
			{
				if (_sinkHelper != null)
				{
					lock ((System.Object)this)
					{
						try
						{
							{
System.Delegate before = _sinkHelper.Get_WindowRevokedDelegate();
_sinkHelper.WindowRevokedDelegate -= value;
if ((object)before != (object)_sinkHelper.Get_WindowRevokedDelegate())
{
	CumulativeUnadvise();
}
							}
						}
						catch 
						{
							{
							}
						}
					}
				}
			}
		}
	}
}
