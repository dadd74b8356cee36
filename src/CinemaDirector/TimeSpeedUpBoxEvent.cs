/*
 * Pauses a playing cutscene and opens the time speed-up popup for the building in MapBuildInfoId,
 * then resumes the cutscene once that popup finishes hiding. Trigger pauses the cutscene and asks
 * PopupPanelManager to show the box. The manager's load callback hands back the panel, which is
 * kept in _panel and subscribed so that ResumeCutscene runs on OnHideDone. Reverse, Stop and Skip
 * close the box early if it is still showing. ResumeCutscene then unsubscribes itself, so a later
 * hide of the same panel does not resume the cutscene again.
 */
using QuabeRex;
using QuabeRex.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace CinemaDirector
{
    [CinemaDirector.CutsceneItem("UI", "Time Speed Up Box", CinemaDirector.CutsceneItemGenre.GlobalItem)]
    public class TimeSpeedUpBoxEvent : CinemaDirector.CinemaGlobalEvent
    {
        /// <summary>
        /// ID of MapBuildInfo
        /// </summary>
        [Tooltip("ID of MapBuildInfo")]
        public string MapBuildInfoId;

        /// <summary>
        /// The panel.
        /// </summary>
        private PopupPanel _panel;

        public override void Trigger()
        {
            // Acts only at runtime; in edit mode the trigger does nothing.
            if (!Application.isPlaying)
            {
                return;
            }

            // Only a cutscene that is currently playing is paused and shown the popup;
            // ResumeCutscene later undoes the pause.
            if (Cutscene.State == CinemaDirector.Cutscene.CutsceneState.Playing)
            {
                Cutscene.Pause();

                // _panel is set only when OnLoadDone fires, so until then Reverse, Stop and Skip
                // find it null and hide nothing.
                PopupPanelManager.Current.ShowTimeSpeedUpBox(MapBuildInfoId, PopupPanelWayType.Normal, OnLoadDone);
            }
        }

        /// <summary>
        /// Reverse this instance.
        /// </summary>
        public override void Reverse()
        {
            if (!Application.isPlaying)
            {
                return;
            }

            base.Reverse();
            HideTimeSpeedUpBox();
        }

        /// <summary>
        /// Stop this instance.
        /// </summary>
        public override void Stop()
        {
            if (!Application.isPlaying)
            {
                return;
            }

            base.Stop();
            HideTimeSpeedUpBox();
        }

        /// <summary>
        /// Skip this instance.
        /// </summary>
        public override void Skip()
        {
            // Unlike Reverse and Stop, Skip has no play-mode check.
            base.Skip();
            HideTimeSpeedUpBox();
        }

        /// <summary>
        /// Resumes the cutscene.
        /// </summary>
        private void ResumeCutscene()
        {
            Cutscene.Resume();
            if (_panel != null)
            {
                // Removes the handler added in OnLoadDone, so it fires once per show.
                _panel.OnHideDone -= ResumeCutscene;
            }
        }

        /// <summary>
        /// Raises the load done event.
        /// </summary>
        /// <param name="panel">Panel.</param>
        private void OnLoadDone(PopupPanel panel)
        {
            _panel = panel;
            _panel.OnHideDone += ResumeCutscene;
        }

        private void HideTimeSpeedUpBox()
        {
            if (_panel != null)
            {
                // The cast skips hiding if the panel is not a TimeSpeedUpBox, and IsShowing avoids
                // hiding one that is already closed.
                var timeSpeedUpBox = _panel as TimeSpeedUpBox;
                if (timeSpeedUpBox != null && timeSpeedUpBox.IsShowing())
                {
                    PopupPanelManager.Current.HideTimeSpeedUpBox(timeSpeedUpBox, PopupPanelCloseType.Close);
                }
            }
        }
    }
}
