using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace QuabeRex
{
    /// <summary>
    /// Notifies views when a model property changes. Listeners are bound under a property key and get
    /// the value the model passes along with the change.
    /// </summary>
    public static class ModelBinder
    {
        public delegate void PropChangedListener(object changeValue);

        private static Dictionary<string, List<PropChangedListener>> _listeners = new Dictionary<string, List<PropChangedListener>>();

        private static ModelBinderRunner _runner;

        public static void BindProp(string key, PropChangedListener listener)
        {
            List<PropChangedListener> list;
            if (!_listeners.TryGetValue(key, out list))
            {
                list = new List<PropChangedListener>();
                _listeners.Add(key, list);
            }
            if (!list.Contains(listener))
            {
                list.Add(listener);
            }
        }

        public static void UnbindProp(string key, PropChangedListener listener)
        {
            List<PropChangedListener> list;
            if (_listeners.TryGetValue(key, out list))
            {
                list.Remove(listener);
            }
        }

        /// <summary>
        /// Calls every listener of key with changeValue; with a delay above 0 the call happens that
        /// many seconds later.
        /// </summary>
        public static void OnPropChanged(string key, object changeValue = null, float delay = 0f)
        {
            if (delay > 0f)
            {
                if (_runner == null)
                {
                    GameObject go = new GameObject("ModelBinderRunner");
                    Object.DontDestroyOnLoad(go);
                    _runner = go.AddComponent<ModelBinderRunner>();
                }
                _runner.StartCoroutine(NotifyLater(key, changeValue, delay));
                return;
            }
            Notify(key, changeValue);
        }

        private static IEnumerator NotifyLater(string key, object changeValue, float delay)
        {
            yield return new WaitForSeconds(delay);
            Notify(key, changeValue);
        }

        private static void Notify(string key, object changeValue)
        {
            List<PropChangedListener> list;
            if (!_listeners.TryGetValue(key, out list) || list.Count == 0)
            {
                return;
            }
            // A copy, so listeners may unbind themselves while being called.
            PropChangedListener[] current = list.ToArray();
            for (int i = 0; i < current.Length; i++)
            {
                current[i](changeValue);
            }
        }
    }

    /// <summary>
    /// Hidden object that runs the delayed notifications of ModelBinder.
    /// </summary>
    internal class ModelBinderRunner : MonoBehaviour
    {
    }

    /// <summary>
    /// Plain notifications without a value, bound under keys of type T.
    /// </summary>
    public static class ModelBinder<T>
    {
        private static Dictionary<T, List<System.Action>> _listeners = new Dictionary<T, List<System.Action>>();

        public static void Bind(T key, System.Action listener)
        {
            List<System.Action> list;
            if (!_listeners.TryGetValue(key, out list))
            {
                list = new List<System.Action>();
                _listeners.Add(key, list);
            }
            if (!list.Contains(listener))
            {
                list.Add(listener);
            }
        }

        public static void Unbind(T key, System.Action listener)
        {
            List<System.Action> list;
            if (_listeners.TryGetValue(key, out list))
            {
                list.Remove(listener);
            }
        }

        public static void Invoke(T key)
        {
            List<System.Action> list;
            if (!_listeners.TryGetValue(key, out list) || list.Count == 0)
            {
                return;
            }
            System.Action[] current = list.ToArray();
            for (int i = 0; i < current.Length; i++)
            {
                current[i]();
            }
        }
    }
}
