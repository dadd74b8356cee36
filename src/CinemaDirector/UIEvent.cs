/*
 * Generic cutscene event that shows the singleton panel of type T when triggered and ends when
 * that panel raises Hided. If the event ends early, it hides the panel when the panel is still
 * shown. It triggers only while the cutscene is playing or preview playing.
 */
using UnityEngine;
using System;

namespace CinemaDirector
{
    public class UIEvent<T> : CinemaGlobalSpringEvent where T : ContentUIBase<T>
    {
        protected override bool CanTrigger
        {
            get
            {
                return Cutscene.State == Cutscene.CutsceneState.Playing || Cutscene.State == Cutscene.CutsceneState.PreviewPlaying;
            }
        }

        protected override void OnTrigger()
        {
            ContentUIBase<T>.Current.Show();
            ContentUIBase<T>.Current.Hided += End;
        }

        protected override void OnEnd()
        {
            if (ContentUIBase<T>.Current.IsShow)
            {
                ContentUIBase<T>.Current.Hide();
            }
        }

        protected override void OnReverse()
        {
        }

        void End(object sender, EventArgs e)
        {
            End();
            // Removes the handler so that each trigger adds one handler and removes one.
            ContentUIBase<T>.Current.Hided -= End;
        }
    }
}
