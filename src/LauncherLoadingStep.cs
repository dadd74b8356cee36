/// <summary>
/// Loading stages numbered 0 to 4, from resource download through LauncherLoader.
/// </summary>
public enum LauncherLoadingStep
{
    DownloadResouce,
    GameManagerLaunch,
    LoadMapScene,
    PlayAnimation,
    LauncherLoader
}
