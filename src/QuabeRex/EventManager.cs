/*
 * Keeps a process-wide map from event name to the delegates registered under it and dispatches by
 * name. Every typed RegisterEvent and UnregisterEvent overload funnels into AddListener and
 * RemoveListener, and each ExecuteEvent overload walks a snapshot of that name's list. A listener
 * whose delegate type matches the overload is called directly; any other goes through Invoke,
 * which checks the arguments against its parameters by reflection before calling it dynamically.
 * The static dictionary has no locking.
 */
using System;
using System.Collections.Generic;

namespace QuabeRex
{
    /// <summary>
    /// Named events. Listeners are registered under an event name with the argument types they take;
    /// ExecuteEvent calls every listener of that name, in the order they were registered.
    /// </summary>
    public static class EventManager
    {
        /// <summary>
        /// Lists keep registration order and allow duplicates: a delegate registered twice runs
        /// twice. A name stays in the map only while its list is non-empty.
        /// </summary>
        private static readonly Dictionary<string, List<Delegate>> _events = new Dictionary<string, List<Delegate>>();

        public static void RegisterEvent(string eventName, Action listener)
        {
            AddListener(eventName, listener);
        }

        public static void RegisterEvent<T>(string eventName, Action<T> listener)
        {
            AddListener(eventName, listener);
        }

        public static void RegisterEvent<T1, T2>(string eventName, Action<T1, T2> listener)
        {
            AddListener(eventName, listener);
        }

        public static void RegisterEvent<T1, T2, T3>(string eventName, Action<T1, T2, T3> listener)
        {
            AddListener(eventName, listener);
        }

        public static void RegisterEvent<T1, T2, T3, T4>(string eventName, Action<T1, T2, T3, T4> listener)
        {
            AddListener(eventName, listener);
        }

        public static void UnregisterEvent(string eventName, Action listener)
        {
            RemoveListener(eventName, listener);
        }

        public static void UnregisterEvent<T>(string eventName, Action<T> listener)
        {
            RemoveListener(eventName, listener);
        }

        public static void UnregisterEvent<T1, T2>(string eventName, Action<T1, T2> listener)
        {
            RemoveListener(eventName, listener);
        }

        public static void UnregisterEvent<T1, T2, T3>(string eventName, Action<T1, T2, T3> listener)
        {
            RemoveListener(eventName, listener);
        }

        public static void UnregisterEvent<T1, T2, T3, T4>(string eventName, Action<T1, T2, T3, T4> listener)
        {
            RemoveListener(eventName, listener);
        }

        public static void ExecuteEvent(string eventName)
        {
            foreach (Delegate listener in GetListeners(eventName))
            {
                // A listener registered as, for example, Action<string> is not an Action, so it
                // falls through to Invoke, which logs it as a mismatch because the parameter
                // counts differ.
                Action action = listener as Action;
                if (action != null)
                {
                    action();
                }
                else
                {
                    Invoke(eventName, listener);
                }
            }
        }

        public static void ExecuteEvent<T>(string eventName, T arg)
        {
            foreach (Delegate listener in GetListeners(eventName))
            {
                // For example, ExecuteEvent<int>("x", 5) against a listener registered as
                // Action<long> reaches Invoke, where a boxed int is not an instance of long, so
                // the listener is logged and skipped, not converted.
                Action<T> action = listener as Action<T>;
                if (action != null)
                {
                    // Nothing here catches, so an exception from a listener propagates and the
                    // listeners after it do not run.
                    action(arg);
                }
                else
                {
                    Invoke(eventName, listener, arg);
                }
            }
        }

        public static void ExecuteEvent<T1, T2>(string eventName, T1 arg1, T2 arg2)
        {
            foreach (Delegate listener in GetListeners(eventName))
            {
                Action<T1, T2> action = listener as Action<T1, T2>;
                if (action != null)
                {
                    action(arg1, arg2);
                }
                else
                {
                    Invoke(eventName, listener, arg1, arg2);
                }
            }
        }

        public static void ExecuteEvent<T1, T2, T3>(string eventName, T1 arg1, T2 arg2, T3 arg3)
        {
            foreach (Delegate listener in GetListeners(eventName))
            {
                Action<T1, T2, T3> action = listener as Action<T1, T2, T3>;
                if (action != null)
                {
                    action(arg1, arg2, arg3);
                }
                else
                {
                    Invoke(eventName, listener, arg1, arg2, arg3);
                }
            }
        }

        public static void ExecuteEvent<T1, T2, T3, T4>(string eventName, T1 arg1, T2 arg2, T3 arg3, T4 arg4)
        {
            foreach (Delegate listener in GetListeners(eventName))
            {
                Action<T1, T2, T3, T4> action = listener as Action<T1, T2, T3, T4>;
                if (action != null)
                {
                    action(arg1, arg2, arg3, arg4);
                }
                else
                {
                    Invoke(eventName, listener, arg1, arg2, arg3, arg4);
                }
            }
        }

        private static void AddListener(string eventName, Delegate listener)
        {
            // A null name or listener is silently ignored; a null key would make the dictionary
            // throw.
            if (eventName == null || listener == null)
            {
                return;
            }
            List<Delegate> listeners;
            if (!_events.TryGetValue(eventName, out listeners))
            {
                listeners = new List<Delegate>();
                _events.Add(eventName, listeners);
            }
            listeners.Add(listener);
        }

        private static void RemoveListener(string eventName, Delegate listener)
        {
            if (eventName == null || listener == null)
            {
                return;
            }
            List<Delegate> listeners;
            if (_events.TryGetValue(eventName, out listeners))
            {
                // Delegates compare equal when method and target match, so a freshly created
                // capturing lambda finds nothing. The last match is removed, so of two identical
                // registrations one stays.
                int index = listeners.LastIndexOf(listener);
                if (index >= 0)
                {
                    listeners.RemoveAt(index);
                }
                if (listeners.Count == 0)
                {
                    _events.Remove(eventName);
                }
            }
        }

        // A copy, so that listeners may register or unregister while the event runs.
        private static Delegate[] GetListeners(string eventName)
        {
            List<Delegate> listeners;
            if (eventName != null && _events.TryGetValue(eventName, out listeners))
            {
                return listeners.ToArray();
            }
            // An unknown or null name yields an empty array, so executing an event nobody
            // registered does nothing.
            return new Delegate[0];
        }

        // A listener registered with other argument types than the event was executed with: it is
        // called when the arguments fit its parameters (e.g. a base type of the argument), otherwise
        // the mismatch is logged.
        private static void Invoke(string eventName, Delegate listener, params object[] args)
        {
            System.Reflection.ParameterInfo[] parameters = listener.Method.GetParameters();
            // Counts must match: ExecuteEvent<int, int> against an Action<int> listener fails
            // here.
            bool fits = parameters.Length == args.Length;
            for (int i = 0; fits && i < args.Length; i++)
            {
                Type type = parameters[i].ParameterType;
                // A null argument fits a reference-type or Nullable parameter but not a plain
                // value type: null is accepted for string or int?, rejected for int. A non-null
                // argument must be an instance of the parameter type, which allows a base type or
                // interface.
                fits = args[i] == null ? !type.IsValueType || Nullable.GetUnderlyingType(type) != null : type.IsInstanceOfType(args[i]);
            }
            if (!fits)
            {
                // Only this listener is skipped; the calling loop goes on with the rest.
                MTDebug.LogErrorFormat("[EventManager] Event {0}: listener {1} does not take the arguments it was executed with", eventName, listener.Method);
                return;
            }
            try
            {
                listener.DynamicInvoke(args);
            }
            catch (System.Reflection.TargetInvocationException e)
            {
                // DynamicInvoke wraps listener exceptions in TargetInvocationException; rethrowing
                // the inner one through ExceptionDispatchInfo keeps its original stack trace, so
                // callers see the same exception as from a direct call.
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }
    }
}
