// Stand-in for Unity's engine: UnityEngine.Events (UnityEvent, UnityAction). Persistent calls
// (wired in a prefab) are kept through Instantiate; listeners added in code are not, as in Unity.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    // A call set in the prefab: the target object, the method name and an optional argument (a
    // value, or an object, which Instantiate points at the copy as it does the target).
    [Serializable]
    internal class PersistentCall
    {
        [SerializeField] internal Object m_Target;
        [SerializeField] internal string m_MethodName;
        [SerializeField] internal string m_Argument;
        [SerializeField] internal Object m_ObjectArgument;

        public PersistentCall() { }

        public PersistentCall(Object target, string methodName, string argument, Object objectArgument = null)
        {
            m_Target = target;
            m_MethodName = methodName;
            m_Argument = argument;
            m_ObjectArgument = objectArgument;
        }

        internal static MethodInfo FindMethod(Type type, string name, bool withArgument)
        {
            foreach (MethodInfo m in type.GetMethods(BindingFlags.Instance | BindingFlags.Public))
            {
                if (m.Name != name || m.IsGenericMethodDefinition) continue;
                int n = m.GetParameters().Length;
                if (withArgument ? n == 1 : n <= 1) return m;
            }
            return null;
        }

        // Calls the method with the prefab's argument, else with the event's own argument, else with none.
        public void Invoke(object[] eventArgs)
        {
            if (m_Target == null) return;
            MethodInfo m = FindMethod(m_Target.GetType(), m_MethodName, m_Argument != null || m_ObjectArgument != null);
            if (m == null) return;
            ParameterInfo[] ps = m.GetParameters();
            object[] args = null;
            if (ps.Length == 1)
            {
                Type pt = ps[0].ParameterType;
                if (m_ObjectArgument != null)
                {
                    args = new object[] { m_ObjectArgument };
                }
                else if (m_Argument != null)
                {
                    args = new[] { pt.IsEnum ? Enum.Parse(pt, m_Argument) : pt == typeof(string) ? m_Argument : Convert.ChangeType(m_Argument, pt, CultureInfo.InvariantCulture) };
                }
                else if (eventArgs.Length == 1 && (eventArgs[0] == null || pt.IsInstanceOfType(eventArgs[0])))
                {
                    args = eventArgs;
                }
                else
                {
                    args = new[] { pt.IsValueType ? Activator.CreateInstance(pt) : null };
                }
            }
            try
            {
                m.Invoke(m_Target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] internal List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        [NonSerialized] private readonly List<Delegate> m_Listeners = new List<Delegate>();

        internal void AddPersistentCall(PersistentCall call) { m_PersistentCalls.Add(call); }

        protected void AddDelegate(Delegate d) { if (d != null) m_Listeners.Add(d); }

        protected void RemoveDelegate(Delegate d)
        {
            int i = m_Listeners.LastIndexOf(d);
            if (i >= 0) m_Listeners.RemoveAt(i);
        }

        // Persistent calls first, then the listeners added in code, each as it was when the event was raised.
        protected void Raise(object[] args, Action<Delegate> call)
        {
            foreach (PersistentCall p in m_PersistentCalls.ToArray()) p.Invoke(args);
            foreach (Delegate d in m_Listeners.ToArray())
            {
                try
                {
                    call(d);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddDelegate(call); }
        public void RemoveListener(UnityAction call) { RemoveDelegate(call); }
        public void Invoke() { Raise(new object[0], d => ((UnityAction)d)()); }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddDelegate(call); }
        public void RemoveListener(UnityAction<T0> call) { RemoveDelegate(call); }
        public void Invoke(T0 arg0) { Raise(new object[] { arg0 }, d => ((UnityAction<T0>)d)(arg0)); }
    }
}
