/*
 * Routes named events to registered delegates through one static table keyed by EventName, with
 * overloads for zero to four arguments. Each message is bound to one delegate type. The first
 * listener added to an empty entry fixes that type, later listeners of another type are dropped,
 * and removing the last listener deletes the entry so the type can change. Broadcasting is
 * serialized by a busy flag: a broadcast made while another is running is queued with its
 * arguments and replayed in order after the current one finishes. Before invoking, listeners whose
 * target has been destroyed are pruned from the stored delegate.
 */
using System;
using System.Collections.Generic;

internal static class EventDispatcher
{
	/// <summary>
	/// Holds at most one combined delegate per message. A null value can remain after Broadcast
	/// prunes every listener, and PreListenerAdding treats that like a fresh entry.
	/// </summary>
	private static Dictionary<EventName,Delegate> _eventTable = new Dictionary<EventName, Delegate>();

    #region 事件监听

	//No parameters
    public static void AddListener(EventName message, EventHandler handler)
    {
        // The handler is combined only when its exact delegate type matches what is stored, and a
        // mismatch is ignored without error. For example, after AddListener<int>(m, a), a call to
        // AddListener<string>(m, b) leaves only a. The other arities follow the same rule.
        if (PreListenerAdding(message, handler))
        {
            _eventTable[message] = (EventHandler)_eventTable[message] + handler;
        }
    }

	//Single parameter
    public static void AddListener<T>(EventName message, EventHandler<T> handler)
    {
		if(PreListenerAdding(message, handler))
		{
			_eventTable[message] = (EventHandler<T>)_eventTable[message] + handler;
		}
    }

	//Two parameters
    public static void AddListener<T1, T2>(EventName message, EventHandler<T1, T2> handler)
    {
		if(PreListenerAdding(message, handler))
		{
			_eventTable[message] = (EventHandler<T1,T2>)_eventTable[message] + handler;
		}
    }

	//Three parameters
    public static void AddListener<T1, T2, T3>(EventName message, EventHandler<T1, T2, T3> handler)
    {
		if(PreListenerAdding(message, handler))
		{
			_eventTable[message] = (EventHandler<T1, T2, T3>)_eventTable[message] + handler;
		}
    }

	//Four parameters
    public static void AddListener<T1, T2, T3, T4>(EventName message, EventHandler<T1, T2, T3, T4> handler)
    {
		if(PreListenerAdding(message, handler))
		{
			_eventTable[message] = (EventHandler<T1, T2, T3, T4>)_eventTable[message] + handler;
		}
    }

    #endregion

    #region 移除监听

	//No parameters
    public static void RemoveListener(EventName message, EventHandler handler)
    {
        // Subtracting a handler that was never added leaves the delegate unchanged.
        // PostListenerRemoving runs on every call, so an entry emptied here is dropped from the
        // table and a later listener of any type may bind the message.
        if (PreListenerRemoving(message,handler))
        {
            _eventTable[message] = (EventHandler)_eventTable[message] - handler;
        }
        PostListenerRemoving(message);
    }

	//Single parameter
	public static void RemoveListener<T>(EventName message, EventHandler<T> handler)
	{
        if (PreListenerRemoving(message, handler))
        {
            _eventTable[message] = (EventHandler<T>)_eventTable[message] - handler;
        }
        PostListenerRemoving(message);
	}

	//Two parameters
	public static void RemoveListener<T1, T2>(EventName message, EventHandler<T1, T2> handler)
	{
        if (PreListenerRemoving(message, handler))
        {
            _eventTable[message] = (EventHandler<T1, T2>)_eventTable[message] - handler;
        }
        PostListenerRemoving(message);
	}

	//Three parameters
	public static void RemoveListener<T1,T2,T3>(EventName message, EventHandler<T1, T2, T3> handler)
	{
        if (PreListenerRemoving(message, handler))
        {
            _eventTable[message] = (EventHandler<T1, T2, T3>)_eventTable[message] - handler;
        }
        PostListenerRemoving(message);
	}

   
	//Four parameters
	public static void RemoveListener<T1, T2, T3,T4>(EventName message, EventHandler<T1, T2, T3, T4> handler)
	{
        if (PreListenerRemoving(message, handler))
        {
            _eventTable[message] = (EventHandler<T1, T2, T3, T4>)_eventTable[message] - handler;
        }
        PostListenerRemoving(message);
	}
    #endregion

    #region 广播

    /// <summary>
    /// Deferred broadcasts, oldest first; each lambda captures the message and the arguments given
    /// to the call that was deferred.
    /// </summary>
    private static List<Action> m_actionList = new List<Action>(); 
    /// <summary>
    /// Set while a broadcast is in progress, including listener code run by it; cleared in the
    /// finally block and again by PopMessageBroad.
    /// </summary>
    private static bool m_bBusy = false;
    //广播
    private static void PopMessageBroad()
    {
        // The flag is cleared before the queued action runs, so that action broadcasts instead of
        // queueing itself again. Only one item is taken here; the broadcast it starts calls
        // PopMessageBroad at its own end, so the queue drains item by item through nested calls.
        m_bBusy = false;
        if (m_actionList.Count>0)
        {
            Action action = m_actionList[0];
            m_actionList.RemoveAt(0);
            action();
        }
    }

    public static void Broadcast(EventName message)
    {
        // A Broadcast issued from inside a listener lands here. For example, a listener of A that
        // broadcasts B queues B, and B runs only after every listener of A has returned.
        if (m_bBusy)
        {
            m_actionList.Add(() =>
                {
                    Broadcast(message);
                });
            return;
        }
        m_bBusy = true;

        // An unknown message invokes nothing but still falls through to PopMessageBroad, which
        // clears the flag and runs any queued broadcast.
        if (PreBroadcasting(message) )
        {
            if (_eventTable[message] != null)
            {
                // The as cast yields null when the stored type differs from this overload's, so
                // Broadcast(m) on a message registered with EventHandler<int> delivers nothing and
                // raises no error.
                EventHandler d = _eventTable[message] as EventHandler;
                if (d != null)
                {
                    EventHandler del = null;
                    // Scans a copy of the invocation list; static handlers have a null Target and
                    // are never pruned.
                    Delegate[] tempDelegate = d.GetInvocationList();
                    foreach (Delegate item in tempDelegate)
                    {
                        if (item.Target != null)
                        {
                            // A destroyed UnityEngine.Object still referenced by a delegate prints
                            // as "null", so handlers whose component or GameObject is gone are
                            // collected for removal.
                            if (item.Target.ToString() == "null")
                            {
                                del += (EventHandler)item;
                            }
                        }
                    }
                    d -= del;
                    // The pruned delegate is stored back, so those entries are not scanned again
                    // on the next broadcast.
                    _eventTable[message] = d;
                   // If every listener was stale, d is null here and the entry stays null. A listener
                   // that throws still frees the flag, so later broadcasts are delivered.
                   if (d != null) { try { d(); } finally { m_bBusy = false; } }
                }
            }
        }
        // Also starts the next queued broadcast. If a listener threw, this line is skipped and
        // queued broadcasts wait for the next broadcast that completes.
        PopMessageBroad();
    }
    /// <summary>
    /// Same flow as the parameterless overload; arg is captured by the deferred lambda, so a queued
    /// call replays with the argument it was given.
    /// </summary>
    public static void Broadcast<T>(EventName message, T arg)
    {
        if (m_bBusy)
        {
            m_actionList.Add(() =>
            {
                Broadcast(message, arg);
            });
            return;
        }
        m_bBusy = true;
        if (PreBroadcasting(message) )
        {
            if (_eventTable[message] != null)
            {
                EventHandler<T> d = _eventTable[message] as EventHandler<T>;
                if (d != null)
                {
                    EventHandler<T> del = null;
                    Delegate[] tempDelegate = d.GetInvocationList();
                    foreach (Delegate item in tempDelegate)
                    {
                        if (item.Target != null)
                        {
                            if (item.Target.ToString() == "null")
                            {
                                del += (EventHandler<T>)item;
                            }
                        }
                    }
                    d -= del;
                    _eventTable[message] = d;
                    if (d != null) { try { d(arg); } finally { m_bBusy = false; } }
                }
            }
        }
        PopMessageBroad();
    }
    public static void Broadcast<T1, T2>(EventName message, T1 arg1, T2 arg2)
    {
        if (m_bBusy)
        {
            m_actionList.Add(() =>
            {
                Broadcast(message, arg1, arg2);
            });
            return;
        }
        m_bBusy = true;
        if (PreBroadcasting(message) )
        {
            if (_eventTable[message] != null)
            {
                EventHandler<T1, T2> d = _eventTable[message] as EventHandler<T1, T2>;
                if (d != null)
                {
                    EventHandler<T1, T2> del = null;
                    Delegate[] tempDelegate = d.GetInvocationList();
                    foreach (Delegate item in tempDelegate)
                    {
                        if (item.Target != null)
                        {
                            if (item.Target.ToString() == "null")
                            {
                                del += (EventHandler<T1, T2>)item;
                            }
                        }
                    }
                    d -= del;
                    _eventTable[message] = d;
                    if (d != null) { try { d(arg1, arg2); } finally { m_bBusy = false; } }
                }
            }
        }
        PopMessageBroad();
    }
    public static void Broadcast<T1, T2, T3>(EventName message, T1 arg1, T2 arg2, T3 arg3)
    {
        if (m_bBusy)
        {
            m_actionList.Add(() =>
            {
                Broadcast(message, arg1, arg2, arg3);
            });
            return;
        }
        m_bBusy = true;
        if (PreBroadcasting(message) )
        {
            if (_eventTable[message] != null)
            {
                EventHandler<T1, T2, T3> d = _eventTable[message] as EventHandler<T1, T2, T3>;
                if (d != null)
                {
                    EventHandler<T1, T2, T3> del = null;
                    Delegate[] tempDelegate = d.GetInvocationList();
                    foreach (Delegate item in tempDelegate)
                    {
                        if (item.Target != null)
                        {
                            if (item.Target.ToString() == "null")
                            {
                                del += (EventHandler<T1, T2, T3>)item;
                            }
                        }
                    }
                    d -= del;
                    _eventTable[message] = d;
                    if (d != null) { try { d( arg1, arg2, arg3); } finally { m_bBusy = false; } }
                }
            }
        }
        PopMessageBroad();
    }
    public static void Broadcast<T1, T2, T3, T4>(EventName message, T1 arg1, T2 arg2, T3 arg3, T4 arg4)
    {
        if (m_bBusy)
        {
            m_actionList.Add(() =>
            {
                Broadcast(message, arg1, arg2, arg3, arg4);
            });
            return;
        }
        m_bBusy = true;
        if (PreBroadcasting(message))
        {
            if (_eventTable[message] != null)
            {
                EventHandler<T1, T2, T3, T4> d = _eventTable[message] as EventHandler<T1, T2, T3, T4>;
                if (d != null)
                {
                    EventHandler<T1, T2, T3, T4> del = null;
                    Delegate[] tempDelegate = d.GetInvocationList();
                    foreach (Delegate item in tempDelegate)
                    {
                        if (item.Target != null)
                        {
                            if (item.Target.ToString() == "null")
                            {
                                del += (EventHandler<T1, T2, T3, T4>)item;
                            }
                        }
                    }
                    d -= del;
                    _eventTable[message] = d;
                    if (d != null) { try { d( arg1, arg2, arg3, arg4); } finally { m_bBusy = false; } }
                }
            }
        }
        PopMessageBroad();
    }
    #endregion
    /// <summary>
    /// Deletes the entry only when it is null, which releases the message's type binding; a
    /// non-empty entry is kept.
    /// </summary>
    private static void PostListenerRemoving(EventName message)
    {
        if (_eventTable.ContainsKey(message))
        {
            if (_eventTable[message] == null)
            {
                _eventTable.Remove(message);
            }
        }
    }

    /// <summary>
    /// Checks only that the key exists; a null entry passes and is filtered out by the caller's own
    /// null check.
    /// </summary>
    private static bool PreBroadcasting(EventName message)
    {
        bool hasKey = true;
        if (!_eventTable.ContainsKey(message))
        {
            hasKey = false;
        }
        return hasKey;
    }

    /// <summary>
    /// Creates a null entry for a new message, and a null entry accepts any delegate type, which is
    /// how the first listener fixes the message's type. The comparison uses the runtime type, so
    /// EventHandler&lt;int&gt; and EventHandler&lt;long&gt; count as different.
    /// </summary>
    private static bool PreListenerAdding(EventName message, Delegate listenerForAdding)
    {
        bool isRead = true;
        if (!_eventTable.ContainsKey(message))
        {
            _eventTable.Add(message,null );
        }
        Delegate d = _eventTable[message];
        if (d != null)
        {
            if (d.GetType() != listenerForAdding.GetType())
            {
                isRead = false;
            }
        }
        return isRead;
    }

    /// <summary>
    /// Returns false for a missing key, a null entry or a different delegate type, so such removals
    /// are silent no-ops.
    /// </summary>
    private static bool PreListenerRemoving(EventName message, Delegate listenerForRemoving)
    {
        bool isRead = true;
        if (_eventTable.ContainsKey(message))
        {
            Delegate d = _eventTable[message];
            if (d == null)
            {
                isRead = false;
                return isRead;
            }
            if (d.GetType() != listenerForRemoving.GetType())
            {
                isRead = false;
            }
        }
        else
        {
            isRead = false;
        }
        return isRead;
    }
}
