// Stand-in for the Cinema Director plug-in: ActorTrackGroup, the group of a cutscene's tracks that
// act on one actor; the actor events under it fire on that actor. A cutscene made from a prefab
// cannot point at the scene's objects, so its group may name its actor instead: the active scene
// object of that name, found when the group's events fire.
using UnityEngine;

namespace CinemaDirector
{
    public class ActorTrackGroup : MonoBehaviour
    {
        [SerializeField]
        private Transform actor;

        [SerializeField]
        private string actorName;

        public Transform Actor
        {
            get
            {
                if (actor == null && !string.IsNullOrEmpty(actorName))
                {
                    GameObject found = GameObject.Find(actorName);
                    actor = found != null ? found.transform : null;
                }
                return actor;
            }
            set { actor = value; }
        }
    }
}
