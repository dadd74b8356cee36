using System.Collections;
using QuabeRex;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The launch scene's controller: launches the game, gets the bundles the map needs, loads the
/// map scene beside this one and then, once no box waits for the player, goes to the map. While it
/// is up, notice boxes may show here.
/// </summary>
public class Launcher : MonoBehaviour
{
    /// <summary>
    /// True while the launch scene's controller is enabled.
    /// </summary>
    public static bool active;

    public ProgressBar progressBar;

    private LauncherLoadingStep _step;
    private bool _launchComplete;

    void OnEnable()
    {
        active = true;
    }

    void OnDisable()
    {
        active = false;
    }

    IEnumerator Start()
    {
        // Boxes shown during the launch are drawn by the launch scene's canvas.
        Singleton<UIManager>.Instance.SetCanvas(GetComponentInParent<Canvas>());
        SetStep(LauncherLoadingStep.LauncherLoader);
        // A maintenance stop kept from the last start shows before the server answers.
        Singleton<MaintenanceWatcher>.Instance.Init();
        GameManager gameManager = Singleton<GameManager>.Instance;
        gameManager.LaunchComplete += OnLaunchComplete;

        SetStep(LauncherLoadingStep.GameManagerLaunch);
        gameManager.Launch();
        while (!_launchComplete)
        {
            yield return null;
        }
        gameManager.LaunchComplete -= OnLaunchComplete;

        SetStep(LauncherLoadingStep.DownloadResouce);
        AssetBundleManager bundles = Singleton<AssetBundleManager>.Instance;
        string[] necessary = new string[NessaryABConfig.NECESSARY_AB_NAMES.Length];
        for (int i = 0; i < necessary.Length; i++)
        {
            necessary[i] = NessaryABConfig.NECESSARY_AB_NAMES[i].ToLower();
        }
        if (bundles.HasMissingAssets(true, necessary))
        {
            bundles.SetMissingAssetsHighestPriority(true, necessary);
            bundles.DownloadMissingAssets(true, necessary);
            while (bundles.HasMissingAssets(true, necessary))
            {
                progressBar.SetValueImmedia(bundles.GetMissingAssetsDownloadProgress(true));
                yield return null;
            }
        }
        gameManager.HasDownloadNecessaryAssetBundle = true;

        SetStep(LauncherLoadingStep.LoadMapScene);
        // The map tracks its entry as it loads: this one comes from the login.
        gameManager.MapChangeActionType = TrackChangeMapActionType.Login;
        AsyncOperation loading = SceneManager.LoadSceneAsync(SceneType.MapScene.ToString(), LoadSceneMode.Additive);
        while (!loading.isDone)
        {
            yield return null;
        }

        SetStep(LauncherLoadingStep.PlayAnimation);
        bool filled = false;
        progressBar.SetValueTween(progressBar.MaxValue, () => { filled = true; });
        // A box shown during the launch (e.g. a save that could not be read) waits for the player:
        // going to the map clears the boxes.
        while (!filled || UIBoxOverlay.HasBox())
        {
            yield return null;
        }

        gameManager.GotoMapScene(TrackChangeMapActionType.Login);
        if (gameManager.isMapScene())
        {
            // The map is entered, as at the end of a loading scene.
            HopEnvController.Current.OnLoadingFinishedBeforeAnim(true);
            HopEnvController.Current.OnLoadingFinished(true);
        }
    }

    private void OnLaunchComplete()
    {
        _launchComplete = true;
    }

    private void SetStep(LauncherLoadingStep step)
    {
        _step = step;
        Tracker.Instance.Track("launcherLoadingStep", _step.ToString());
    }
}
