using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pool of idle scene objects kept for reuse, keyed by object name (a prefab path is keyed by its
/// last part, the prefab's name). Pooled objects wait inactive under a holder of the current scene
/// and go with the scene.
/// </summary>
public static class ObjectPool
{
    private static Dictionary<string, Stack<GameObject>> _pools = new Dictionary<string, Stack<GameObject>>();
    private static GameObject _holder;
    private static PoolRunner _runner;

    /// <summary>
    /// A pooled instance of the prefab at path, made active, or null when none is waiting.
    /// </summary>
    public static GameObject PoolInstantiate(string path)
    {
        Stack<GameObject> pool;
        if (string.IsNullOrEmpty(path) || !_pools.TryGetValue(GetKey(path), out pool))
        {
            return null;
        }
        while (pool.Count > 0)
        {
            GameObject go = pool.Pop();
            if (go != null)
            {
                go.transform.SetParent(null, false);
                go.SetActive(true);
                return go;
            }
        }
        return null;
    }

    /// <summary>
    /// Puts the object back into its pool (poolName, or its own name when empty) after delay
    /// seconds.
    /// </summary>
    public static void PoolDestroy(GameObject go, float delay = 0f, string poolName = "")
    {
        if (go == null)
        {
            return;
        }
        if (delay > 0f)
        {
            Runner.StartCoroutine(PoolDestroyLater(go, delay, poolName));
            return;
        }
        string key = string.IsNullOrEmpty(poolName) ? go.name : GetKey(poolName);
        Stack<GameObject> pool;
        if (!_pools.TryGetValue(key, out pool))
        {
            pool = new Stack<GameObject>();
            _pools.Add(key, pool);
        }
        if (pool.Contains(go))
        {
            return;
        }
        go.SetActive(false);
        go.transform.SetParent(Holder.transform, false);
        pool.Push(go);
    }

    /// <summary>
    /// Number of idle objects waiting under the key of path.
    /// </summary>
    public static int Count(string path)
    {
        Stack<GameObject> pool;
        if (!_pools.TryGetValue(GetKey(path), out pool))
        {
            return 0;
        }
        int count = 0;
        foreach (GameObject go in pool)
        {
            if (go != null)
            {
                count++;
            }
        }
        return count;
    }

    private static IEnumerator PoolDestroyLater(GameObject go, float delay, string poolName)
    {
        yield return new WaitForSeconds(delay);
        PoolDestroy(go, 0f, poolName);
    }

    private static string GetKey(string path)
    {
        int index = path.LastIndexOf('/');
        return index >= 0 ? path.Substring(index + 1) : path;
    }

    private static GameObject Holder
    {
        get
        {
            if (_holder == null)
            {
                _holder = new GameObject("ObjectPool");
                _holder.SetActive(false);
            }
            return _holder;
        }
    }

    private static PoolRunner Runner
    {
        get
        {
            if (_runner == null)
            {
                GameObject go = new GameObject("ObjectPoolRunner");
                Object.DontDestroyOnLoad(go);
                _runner = go.AddComponent<PoolRunner>();
            }
            return _runner;
        }
    }

    /// <summary>
    /// Runs the delayed returns.
    /// </summary>
    private class PoolRunner : MonoBehaviour
    {
    }
}
