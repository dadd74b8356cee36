using UnityEngine;

namespace CinemaDirector
{
    /// <summary>
    /// Cutscene event that tells the game something happened in the story: it raises the
    /// EventManager event named after its CutSceneSendEvent value.
    /// </summary>
    [CutsceneItem("Game", "Send Event", CutsceneItemGenre.GlobalItem)]
    public class SendGameEvent : CinemaGlobalEvent
    {
        [SerializeField]
        private CutSceneSendEvent _event;

        public override void Trigger()
        {
            QuabeRex.EventManager.ExecuteEvent(_event.ToString());
        }
    }
}
