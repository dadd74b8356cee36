namespace CinemaDirector
{
    /// <summary>
    /// Events a cutscene sends to the game; each name, as text, is an EventManager event.
    /// </summary>
    public enum CutSceneSendEvent
    {
        CutSceneEvent_RefreshWishingTree,
    }
}
