/*
 * Declares callback delegate types that take zero to four typed arguments and return nothing.
 */
using UnityEngine;

public delegate void EventHandler();

public delegate void EventHandler<T>(T arg);

public delegate void EventHandler<T1, T2>(T1 arg1, T2 arg2);

public delegate void EventHandler<T1, T2,T3>(T1 arg1, T2 arg2,T3 arg3);

public delegate void EventHandler<T1, T2, T3, T4>(T1 arg1, T2 arg2, T3 arg3, T4 arg4);
