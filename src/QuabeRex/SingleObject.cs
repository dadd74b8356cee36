using System;
using System.Collections.Generic;
using UnityEngine;

namespace QuabeRex
{
    /// <summary>
    /// The one live object of a component type in the loaded scenes, found once and remembered until
    /// it is destroyed. Unlike Singleton, nothing is created: null when there is none.
    /// </summary>
    public static class SingleObject
    {
        private static readonly Dictionary<Type, Component> _objects = new Dictionary<Type, Component>();

        public static T Get<T>() where T : Component
        {
            Component component;
            if (_objects.TryGetValue(typeof(T), out component) && component != null)
            {
                return (T)component;
            }
            T found = UnityEngine.Object.FindObjectOfType<T>();
            if (found != null)
            {
                _objects[typeof(T)] = found;
            }
            else
            {
                _objects.Remove(typeof(T));
            }
            return found;
        }
    }
}
