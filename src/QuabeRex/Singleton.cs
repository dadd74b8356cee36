using UnityEngine;

namespace QuabeRex
{
    /// <summary>
    /// MonoBehaviour singleton. Instance returns the live component of type T: the one already in the
    /// scene if there is one, otherwise a new GameObject named after T holding it. The instance is kept
    /// across scene loads.
    /// </summary>
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = (T)Object.FindObjectOfType(typeof(T));
                    if (_instance == null)
                    {
                        GameObject go = new GameObject(typeof(T).Name);
                        _instance = go.AddComponent<T>();
                    }
                    Object.DontDestroyOnLoad(_instance.gameObject);
                }
                return _instance;
            }
        }

        protected virtual void OnDestroy()
        {
            if (_instance == this)
            {
                _instance = null;
            }
        }
    }
}
