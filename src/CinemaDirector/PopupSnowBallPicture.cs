/*
 * Cutscene event that, when triggered, asks the current popup manager to show the snowball
 * activity picture panel. The load callback stores the returned panel and subscribes to its
 * hide-done event, so the event ends only once that panel has finished hiding.
 */
using UnityEngine;

namespace CinemaDirector
{
    [CutsceneItem("UI", "Popup SnowBall Picture UI", CutsceneItemGenre.GlobalItem)]
    public class PopupSnowBallPicture : CinemaGlobalSpringEvent
    {
        private PopupPanel _panel;

        public PopupSnowBallPicture()
        {
        }

        public override void SetDefaults()
        {
            base.SetDefaults();
            skippable = false;
        }

        protected override void OnTrigger()
        {
            // Without a popup manager nothing is shown, and this class never ends the event.
            if (PopupPanelManager.Current != null)
            {
                PopupPanelManager.Current.ShowSnowBallActivityPictureUI(OnLoadDone);                       
            }
        }

        protected override void OnEnd()
        {
        }

        protected override void OnReverse()
        {
        }

        private void OnLoadDone(PopupPanel panel)
        {
            _panel = panel;
            _panel.OnHideDone += EndAndRemoveListener;
        }

        private void EndAndRemoveListener()
        {
            End();
            if (_panel != null)
            {
                // Unsubscribing after End keeps the handler from running again if the same panel
                // hides a second time.
                _panel.OnHideDone -= EndAndRemoveListener;
            }
        }
    }
}
