/// <summary>
/// Scene kinds: None at 0, then launcher, map, level, level editor and loading.
/// </summary>
public enum SceneType
{
    None = 0,
    LauncherScene,
    MapScene,
    LevelScene,
    LevelEditorScene,
	LoadingScene
}
