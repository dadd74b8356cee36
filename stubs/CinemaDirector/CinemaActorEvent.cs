// Stand-in for the Cinema Director plug-in: CinemaActorEvent, a timeline item that fires once on
// the actor of its ActorTrackGroup.
using UnityEngine;

namespace CinemaDirector
{
    public abstract class CinemaActorEvent : TimelineItem
    {
        public abstract void Trigger(GameObject actor);

        /// <summary>Undoes the event when the cutscene plays back past it.</summary>
        public virtual void Reverse(GameObject actor)
        {
        }
    }
}
