/*
 * Starts a tutorial from the timeline and keeps this spring event open until that tutorial reports
 * it has finished. OnTrigger plays tutorialID. The handler registered in Awake listens for
 * TutorialManager's finish event and calls End when the finished ID equals finishTutorialID, which
 * falls back to tutorialID when left empty.
 */
using System;
using UnityEngine;
using CinemaDirector;
using QuabeRex;
using QuabeRex.Utils;
using CinemaDirector.Helpers;

namespace CinemaDirector
{
    [CutsceneItem("UI", "Tutorial", CutsceneItemGenre.GlobalItem)]
    public class TutorialEvent : CinemaGlobalSpringEvent
    {
        [SerializeField]
        public string tutorialID = string.Empty;

        public string finishTutorialID = string.Empty;

        /// <summary>
        /// Triggers both in normal play and in editor preview play.
        /// </summary>
        protected override bool CanTrigger
        {
            get
            {
                return Cutscene.State == Cutscene.CutsceneState.Playing ||
                    Cutscene.State == Cutscene.CutsceneState.PreviewPlaying;
            }
        }

        private void Awake()
        {
            EventManager.RegisterEvent<string>(TutorialManager.TutorialFinishEvent, OnTutorialFinished);
        }

        private void OnDestroy()
        {
            // Unregistering on destroy keeps the event manager from holding a handler to a
            // destroyed object.
            EventManager.UnregisterEvent<string>(TutorialManager.TutorialFinishEvent, OnTutorialFinished);
        }

        public override void SetDefaults()
        {
            base.SetDefaults();
            skippable = false;
        }

        protected override void OnTrigger()
        {
            // Filled in at trigger time, so an empty finish ID waits for the tutorial that was
            // started.
            if (string.IsNullOrEmpty(finishTutorialID))
            {
                finishTutorialID = tutorialID;
            }
            TutorialManager.Current.Play(tutorialID);
        }

        protected override void OnEnd()
        {
        }

        protected override void OnReverse()
        {
        }

        private void OnTutorialFinished(string tutorialId)
        {
            // Only the configured finish ID ends the event; other tutorials finishing are ignored.
            if (finishTutorialID.CompareTo(tutorialId) == 0)
            {
                End();
            }
        }
    }
}
