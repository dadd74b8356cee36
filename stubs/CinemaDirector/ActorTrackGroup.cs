// Stand-in for the Cinema Director plug-in: ActorTrackGroup, the group of a cutscene's tracks that
// act on one actor; the actor events under it fire on that actor.
using UnityEngine;

namespace CinemaDirector
{
    public class ActorTrackGroup : MonoBehaviour
    {
        [SerializeField]
        private Transform actor;

        public Transform Actor
        {
            get { return actor; }
            set { actor = value; }
        }
    }
}
