/// <summary>
/// Two launcher steps: Launch at 0 and LoadLaunchScene at 1.
/// </summary>
public enum LauncherLoaderStep
{
    Launch,
	LoadLaunchScene
}
