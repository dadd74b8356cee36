// Stand-in for the Cinema Director plug-in: TimelineItem, an item on a cutscene's timeline, fired
// by its Cutscene (the nearest one up the hierarchy) when the cutscene's clock reaches Firetime.
using UnityEngine;

namespace CinemaDirector
{
    public abstract class TimelineItem : MonoBehaviour
    {
        [SerializeField]
        protected float firetime;

        /// <summary>False for an item that a skip of the cutscene must not pass: the skip stops there
        /// and the item fires.</summary>
        public bool skippable = true;

        /// <summary>
        /// The defaults apply before the serialized values, as for an item the director has just
        /// made.
        /// </summary>
        protected TimelineItem()
        {
            SetDefaults();
        }

        public float Firetime
        {
            get { return firetime; }
            set { firetime = value; }
        }

        public Cutscene Cutscene
        {
            get { return GetComponentInParent<Cutscene>(); }
        }

        public virtual void SetDefaults()
        {
        }

        /// <summary>Called when the cutscene stops.</summary>
        public virtual void Stop()
        {
        }

        /// <summary>Called when a skip of the cutscene passes the item, whether it fired or not.</summary>
        public virtual void Skip()
        {
        }
    }
}
