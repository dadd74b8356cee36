/*
 * Cutscene event that opens the name input popup for _objectName, ends when that popup finishes
 * hiding, and cannot be skipped. The popup arrives in the load callback, which subscribes to
 * OnHideDone; the handler ends the event and then unsubscribes.
 */
using UnityEngine;

namespace CinemaDirector
{
    [CutsceneItem("UI", "Input Name Panel", CutsceneItemGenre.GlobalItem)]
    public class InputNamePanelEvent : CinemaGlobalSpringEvent
    {
        [SerializeField]
        string _objectName = string.Empty;

        PopupPanel _panel;

        public override void SetDefaults()
        {
            base.SetDefaults();
            skippable = false;
        }
        protected override void OnTrigger()
        {
            PopupPanelManager.Current.ShowInputNameBox(_objectName, OnLoadDone);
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
                _panel.OnHideDone -= EndAndRemoveListener;
            }
        }
    }
}
