/*
 * Cutscene event that shows a Closeup dialogue line by id and ends itself when the Closeup raises
 * Hided. OnTrigger subscribes to Hided only once, guarded by _isAddEvent, and the first Hided
 * callback or OnDestroy removes that subscription. When the cutscene ends the event, it hides the
 * Closeup with playNext false, so no chained line starts.
 */
using UnityEngine;

namespace CinemaDirector
{
    [CutsceneItem("UI", "Dialogue(Closeup)", CutsceneItemGenre.GlobalItem)]
    public class DialogueEvent : CinemaGlobalSpringEvent
    {
        [SerializeField]
        public string dialogueID = string.Empty;

        /// <summary>
        /// Passed to ShowById; when true, Closeup.Hide raises Hided but leaves the line on screen.
        /// </summary>
        public bool NeedHold = false;

        bool _isAddEvent = false;

        void AddEvent()
        {
            if (_isAddEvent == false)
            {
                if (Closeup.Current != null)
                {
                    Closeup.Current.Hided += End;
                }
                _isAddEvent = true;
            }
        }

        void RemoveEvent()
        {
            if (_isAddEvent)
            {
                if (Closeup.Current != null)
                {
                    Closeup.Current.Hided -= End;
                }
                _isAddEvent = false;
            }
        }

        void OnDestroy()
        {
            RemoveEvent();
        }

        protected override void OnTrigger()
        {
            AddEvent();
            if (Closeup.Current != null)
            {
                Closeup.Current.ShowById(dialogueID, NeedHold);
            }
        }

        protected override void OnEnd()
        {
            if (Closeup.Current != null)
            {
                Closeup.Current.Hide(false);
            }
        }

        protected override void OnReverse()
        {
        }

        /// <summary>
        /// Unsubscribes before ending, so a Hided raised by later lines does not end this event
        /// again.
        /// </summary>
        void End(object sender, System.EventArgs e)
        {
            RemoveEvent();
            End();
        }

    }
}
