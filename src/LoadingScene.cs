using System.Collections;
using QuabeRex;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The loading scene's controller, between two scenes: while the loading screen covers them it
/// loads the scene GameManager is changing to, then takes the loading screen away once that scene
/// is ready (the map once its map is shown, other scenes once they have started).
/// </summary>
public class LoadingScene : MonoBehaviour
{
    public const string LEVEL_SCENE_WALLPAPER_HIDED = "LoadingScene_LEVEL_SCENE_WALLPAPER_HIDED";

    // Share of the loading bar taken by loading the scene; the map fills the rest as it loads.
    private const float SCENE_LOAD_SHARE = 0.6f;

    private bool _mapReady;

    IEnumerator Start()
    {
        DontDestroyOnLoad(gameObject);
        GameManager gameManager = Singleton<GameManager>.Instance;
        SceneType target = gameManager.CurrSceneType;
        EventManager.RegisterEvent(HopEnvController.InitFinishedEvent, OnMapReady);

        AsyncOperation loading = SceneManager.LoadSceneAsync(target.ToString());
        while (!loading.isDone)
        {
            LoadingTips.Instance.SetProgress(SCENE_LOAD_SHARE * loading.progress);
            yield return null;
        }
        if (target == SceneType.MapScene)
        {
            while (!_mapReady)
            {
                yield return null;
            }
            HopEnvController.Current.OnLoadingFinishedBeforeAnim(true);
        }
        else
        {
            // Other scenes build themselves in their Awake and Start.
            yield return null;
            LoadingTips.Instance.SetProgress(1f);
        }
        EventManager.UnregisterEvent(HopEnvController.InitFinishedEvent, OnMapReady);

        bool hidden = false;
        LoadingTips.Instance.Hide(() => { hidden = true; });
        while (!hidden)
        {
            yield return null;
        }
        gameManager.OnLoadingSceneFinish();
        if (target == SceneType.MapScene)
        {
            HopEnvController.Current.OnLoadingFinished(true);
        }
        else if (target == SceneType.LevelScene)
        {
            EventManager.ExecuteEvent<LevelStatus>(LEVEL_SCENE_WALLPAPER_HIDED, gameManager.CurrLevelStatus);
        }
        Destroy(gameObject);
    }

    private void OnMapReady()
    {
        _mapReady = true;
    }
}
