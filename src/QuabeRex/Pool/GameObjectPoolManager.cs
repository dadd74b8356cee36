using System;
using System.Collections.Generic;
using UnityEngine;

namespace QuabeRex.Pool
{
    /// <summary>
    /// Fills the object pool ahead for the scene being played: every configured prefab of the
    /// scene's place (map or level) gets countReal idle copies, so the first uses need not load.
    /// Subclasses work out countReal from the scene's content in DynamicConfigPool.
    /// </summary>
    public class GameObjectPoolManager : MonoBehaviour
    {
        /// <summary>
        /// One pooled prefab: where it is used, its group and how many copies to keep.
        /// </summary>
        [Serializable]
        public class PoolObjConfig
        {
            public string path = string.Empty;
            public PoolObjectResource resource = PoolObjectResource.Resource;
            public PoolPlace place = PoolPlace.Global;
            public PoolGroup group = PoolGroup.Default;
            public int countConfig;
            [NonSerialized]
            public int countReal;
        }

        public PoolObjConfig[] configs = new PoolObjConfig[0];

        protected PoolPlace _curPlace = PoolPlace.None;

        private SceneType _loadedScene = SceneType.LauncherScene;
        private bool _loaded;

        protected virtual void Update()
        {
            GameManager gameManager = Singleton<GameManager>.Instance;
            if (gameManager == null)
            {
                return;
            }
            SceneType scene = gameManager.CurrSceneType;
            if (_loaded && scene == _loadedScene && !ForceRefreshReloadCurScene())
            {
                return;
            }
            _loaded = true;
            _loadedScene = scene;
            _curPlace = scene == SceneType.MapScene ? PoolPlace.Map : (scene == SceneType.LevelScene ? PoolPlace.Level : PoolPlace.None);
            if (_curPlace == PoolPlace.None)
            {
                return;
            }
            DynamicConfigPool();
            FillPools();
        }

        /// <summary>
        /// True to set the pools up again although the scene did not change.
        /// </summary>
        protected virtual bool ForceRefreshReloadCurScene()
        {
            return false;
        }

        /// <summary>
        /// Sets countReal of the current place's configs; by default the configured count.
        /// </summary>
        protected virtual void DynamicConfigPool()
        {
            PoolObjConfig[] current = GetConfig(_curPlace);
            for (int i = 0; i < current.Length; i++)
            {
                current[i].countReal = current[i].countConfig;
            }
        }

        /// <summary>
        /// The configs used in place (global ones included).
        /// </summary>
        protected PoolObjConfig[] GetConfig(PoolPlace place)
        {
            List<PoolObjConfig> result = new List<PoolObjConfig>();
            for (int i = 0; i < configs.Length; i++)
            {
                if ((configs[i].place & place) != 0)
                {
                    result.Add(configs[i]);
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// The current place's configs by group; every group has a list, empty when unused.
        /// </summary>
        protected Dictionary<PoolGroup, LinkedList<PoolObjConfig>> GroupedPool()
        {
            Dictionary<PoolGroup, LinkedList<PoolObjConfig>> result = new Dictionary<PoolGroup, LinkedList<PoolObjConfig>>();
            foreach (PoolGroup group in Enum.GetValues(typeof(PoolGroup)))
            {
                result[group] = new LinkedList<PoolObjConfig>();
            }
            PoolObjConfig[] current = GetConfig(_curPlace);
            for (int i = 0; i < current.Length; i++)
            {
                result[current[i].group].AddLast(current[i]);
            }
            return result;
        }

        private void FillPools()
        {
            PoolObjConfig[] current = GetConfig(_curPlace);
            for (int i = 0; i < current.Length; i++)
            {
                PoolObjConfig config = current[i];
                int missing = config.countReal - ObjectPool.Count(config.path);
                for (int n = 0; n < missing; n++)
                {
                    GameObject go = AssetUtility.InstantiatePrefab(config.path, false);
                    if (go == null)
                    {
                        break;
                    }
                    ObjectPool.PoolDestroy(go);
                }
            }
        }
    }
}
