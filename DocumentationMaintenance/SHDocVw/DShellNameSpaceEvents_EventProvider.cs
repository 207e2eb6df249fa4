/*
 * Turns the COM object's shell name-space event interface into four .NET events. The constructor
 * treats the wrapped COM object as a connection-point container. The first handler added through
 * any event calls Advise, which finds the connection point and registers a new sink helper.
 * Handlers are stored on the sink helper's delegates. _dwCookie counts additions across all four
 * events, and each removal that really changes a delegate lowers it. At zero, Unadvise disconnects
 * and drops the sink, and the next add reconnects. Dispose disconnects whatever the count is.
 */
using System;
using System.Runtime.InteropServices;
using IConnectionPoint = System.Runtime.InteropServices.UCOMIConnectionPoint;
using IConnectionPointContainer = System.Runtime.InteropServices.UCOMIConnectionPointContainer;
namespace SHDocVw
{
	public class DShellNameSpaceEvents_EventProvider : DShellNameSpaceEvents_Event, IDisposable
	{
		/// <summary>
		/// Set once in the constructor and cleared by Dispose; Advise asks it for the connection
		/// point each time no sink is connected.
		/// </summary>
		private IConnectionPointContainer _connectionPointContainer;

		private IConnectionPoint _connectionPoint;

		private DShellNameSpaceEvents_SinkHelper _sinkHelper;

		/// <summary>
		/// Counts handler additions across all four events and is not a COM cookie; the connection
		/// cookie is kept in the sink helper's Cookie field. Example: adding SelectionChange and
		/// DoubleClick gives 2, and removing one leaves 1 with the connection kept.
		/// </summary>
		private int _dwCookie;

		private DShellNameSpaceEvents_EventProvider(object RCWObject)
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
Guid tmp_guid = new Guid("55136806-B2DE-11D1-B9F2-00A0C98BC547");
// Connects only when no connection point is held, so later adds reuse the existing sink. The count
// restarts at 0 so a value left by Dispose does not carry over: Dispose at 2 followed by one add
// gives 1.
if (_connectionPoint == null)
{
_dwCookie = 0;
_connectionPointContainer.FindConnectionPoint(ref tmp_guid, out _connectionPoint);
_sinkHelper = new DShellNameSpaceEvents_SinkHelper();
_connectionPoint.Advise(_sinkHelper, out _sinkHelper.Cookie);
}
		}

		private void Unadvise()
		{
// Locks the same instance as the event accessors; C# locks are reentrant, so CumulativeUnadvise
// can reach here from inside a remove accessor.
lock ((System.Object)this)
{
	try
	{
		{
if (_sinkHelper != null)
{
_connectionPoint.Unadvise(_sinkHelper.Cookie);
}
		}
		// Clearing both fields makes the next Advise look up the connection point again and build
		// a new sink.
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
// When the last counted handler is gone, the sink is disconnected.
if (_dwCookie <= 0)
{
	Unadvise();
}
		}

		event DShellNameSpaceEvents_FavoritesSelectionChangeEventHandler DShellNameSpaceEvents_Event.FavoritesSelectionChange
		{
			add
			{
				lock ((System.Object)this)
				{
					try
					{
						{
// Advise must run first because it creates the sink helper that receives the handler.
Advise();
_sinkHelper.FavoritesSelectionChangeDelegate += value;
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
				// With no sink there is nothing to remove from, so the call does nothing.
				if (_sinkHelper != null)
				{
					lock ((System.Object)this)
					{
						try
						{
							{
object before = _sinkHelper.Get_FavoritesSelectionChangeDelegate();
_sinkHelper.FavoritesSelectionChangeDelegate -= value;
// Delegate removal returns the same reference when the handler was not subscribed, so only a real
// removal lowers the count.
if (!object.ReferenceEquals(before, _sinkHelper.Get_FavoritesSelectionChangeDelegate()))
CumulativeUnadvise();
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

		event DShellNameSpaceEvents_SelectionChangeEventHandler DShellNameSpaceEvents_Event.SelectionChange
		{
			add
			{
				lock ((System.Object)this)
				{
					try
					{
						{
Advise();
_sinkHelper.SelectionChangeDelegate += value;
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
object before = _sinkHelper.Get_SelectionChangeDelegate();
_sinkHelper.SelectionChangeDelegate -= value;
if (!object.ReferenceEquals(before, _sinkHelper.Get_SelectionChangeDelegate()))
CumulativeUnadvise();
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

		event DShellNameSpaceEvents_DoubleClickEventHandler DShellNameSpaceEvents_Event.DoubleClick
		{
			add
			{
				lock ((System.Object)this)
				{
					try
					{
						{
Advise();
_sinkHelper.DoubleClickDelegate += value;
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
object before = _sinkHelper.Get_DoubleClickDelegate();
_sinkHelper.DoubleClickDelegate -= value;
if (!object.ReferenceEquals(before, _sinkHelper.Get_DoubleClickDelegate()))
CumulativeUnadvise();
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

		event DShellNameSpaceEvents_InitializedEventHandler DShellNameSpaceEvents_Event.Initialized
		{
			add
			{
				lock ((System.Object)this)
				{
					try
					{
						{
Advise();
_sinkHelper.InitializedDelegate += value;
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
object before = _sinkHelper.Get_InitializedDelegate();
_sinkHelper.InitializedDelegate -= value;
if (!object.ReferenceEquals(before, _sinkHelper.Get_InitializedDelegate()))
CumulativeUnadvise();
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
