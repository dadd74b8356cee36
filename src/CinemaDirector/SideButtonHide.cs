/*
 * Cutscene actor event that hides the map button entry on the triggering actor, doing nothing if
 * the actor has no MapButtonEntry.
 */
using UnityEngine;

namespace CinemaDirector
{
    [CutsceneItemAttribute("uGUI", "HideSideButton", CutsceneItemGenre.ActorItem)]
    public class SideButtonHide : CinemaActorEvent {
        public override void Trigger(GameObject actor) {
            MapButtonEntry entry = actor.GetComponent<MapButtonEntry>();
            if (entry != null) {
                entry.Hide();
            }
        }
    }
}
