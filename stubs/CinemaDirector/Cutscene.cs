// Stand-in for the Cinema Director plug-in: Cutscene, a timeline of items (the TimelineItem
// components under it) played on the engine clock. Play starts it; every Update moves its clock by
// Time.deltaTime and fires, in time order, the items whose Firetime it has reached (an item may
// pause the cutscene, and the items after it wait). It finishes, raising CutsceneFinished, once
// its clock has passed its duration and its last item.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CinemaDirector
{
    public class Cutscene : MonoBehaviour
    {
        public enum CutsceneState
        {
            Inactive,
            Playing,
            PreviewPlaying,
            Scrubbing,
            Paused,
        }

        [SerializeField]
        private float duration;

        /// <summary>The asset path the cutscene was loaded from.</summary>
        public string path;
        /// <summary>Whether starting the cutscene is reported to tracking.</summary>
        public bool trackable;
        /// <summary>Whether the close-up's cache of speakers is cleared when the cutscene finishes.</summary>
        public bool ClearCloseupCacheCharactorID;

        private CutsceneState state = CutsceneState.Inactive;
        private float runningTime;
        private readonly List<TimelineItem> items = new List<TimelineItem>();
        // Index of the next item to fire.
        private int nextItem;

        public event CutsceneHandler CutsceneFinished;

        public CutsceneState State
        {
            get { return state; }
        }

        /// <summary>Starts from the beginning, or goes on after a pause.</summary>
        public void Play()
        {
            if (state == CutsceneState.Paused)
            {
                state = CutsceneState.Playing;
                return;
            }
            if (state != CutsceneState.Inactive)
            {
                return;
            }
            CollectItems();
            runningTime = 0f;
            nextItem = 0;
            state = CutsceneState.Playing;
        }

        public void Pause()
        {
            if (state != CutsceneState.Playing)
            {
                return;
            }
            state = CutsceneState.Paused;
        }

        public void Resume()
        {
            if (state == CutsceneState.Paused)
            {
                state = CutsceneState.Playing;
            }
        }

        /// <summary>Stops every item and ends the cutscene where it is.</summary>
        public void Stop()
        {
            if (state == CutsceneState.Inactive)
            {
                return;
            }
            foreach (TimelineItem item in items)
            {
                if (item != null)
                {
                    item.Stop();
                }
            }
            Finish();
        }

        /// <summary>
        /// Jumps ahead to the next item that may not be skipped, which then fires, or else to the
        /// end. Every item passed over, fired or not, is told it was skipped. While a fired item that
        /// may not be skipped holds the cutscene paused, the skip is ignored.
        /// </summary>
        public void Skip()
        {
            if (state == CutsceneState.Inactive)
            {
                return;
            }
            if (state == CutsceneState.Paused && nextItem > 0 && items[nextItem - 1] != null && !items[nextItem - 1].skippable)
            {
                return;
            }
            int stop = nextItem;
            while (stop < items.Count && (items[stop] == null || items[stop].skippable))
            {
                stop++;
            }
            for (int i = 0; i < stop; i++)
            {
                if (items[i] != null)
                {
                    items[i].Skip();
                }
            }
            if (state == CutsceneState.Inactive)
            {
                // An item's skip stopped the cutscene.
                return;
            }
            nextItem = stop;
            state = CutsceneState.Playing;
            if (stop < items.Count)
            {
                runningTime = items[stop].Firetime;
                FireDueItems();
            }
            else
            {
                runningTime = Mathf.Max(runningTime, duration);
                Finish();
            }
        }

        private void Update()
        {
            if (state != CutsceneState.Playing)
            {
                return;
            }
            runningTime += Time.deltaTime;
            FireDueItems();
            if (state == CutsceneState.Playing && nextItem >= items.Count && runningTime >= duration)
            {
                Finish();
            }
        }

        private void CollectItems()
        {
            items.Clear();
            // OrderBy is stable: items that fire together keep their hierarchy order.
            items.AddRange(GetComponentsInChildren<TimelineItem>(true).OrderBy(item => item.Firetime));
        }

        // Fires the items that are due, in order, until one pauses or ends the cutscene.
        private void FireDueItems()
        {
            while (state == CutsceneState.Playing && nextItem < items.Count && items[nextItem].Firetime <= runningTime)
            {
                TimelineItem item = items[nextItem];
                nextItem++;
                if (item == null)
                {
                    continue;
                }
                CinemaGlobalEvent globalEvent = item as CinemaGlobalEvent;
                if (globalEvent != null)
                {
                    globalEvent.Trigger();
                    continue;
                }
                CinemaActorEvent actorEvent = item as CinemaActorEvent;
                if (actorEvent != null)
                {
                    ActorTrackGroup group = actorEvent.GetComponentInParent<ActorTrackGroup>();
                    if (group != null && group.Actor != null)
                    {
                        actorEvent.Trigger(group.Actor.gameObject);
                    }
                    else
                    {
                        Debug.LogWarning("[Cutscene] " + name + ": actor event " + actorEvent.name + " has no actor.");
                    }
                }
            }
        }

        private void Finish()
        {
            state = CutsceneState.Inactive;
            if (CutsceneFinished != null)
            {
                CutsceneFinished(this, new CutsceneEventArgs());
            }
        }
    }
}
