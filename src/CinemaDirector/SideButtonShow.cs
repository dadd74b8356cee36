/*
 * Cutscene actor event that reveals a side button picked by the boxType field rather than by the
 * actor, finding the scene's mail-box or daily-bonus entry and calling ForceShow on it.
 */
using UnityEngine;

namespace CinemaDirector
{
    [CutsceneItemAttribute("uGUI", "ShowSideButton", CutsceneItemGenre.ActorItem)]
    public class SideButtonShow : CinemaActorEvent
    {
        public enum BoxType { Email, DailyBonus, Download };

        public BoxType boxType;

        public override void Trigger(GameObject actor)
        {
            switch (boxType)
            {
                case BoxType.Email:
                    // ForceShow skips the state check that Show has, so the entry's content is
                    // enabled and the group told to show even if the entry is already visible.
                    FindObjectOfType<HopUIMailBoxEntry>().ForceShow();
                    break;
                case BoxType.DailyBonus:
                    FindObjectOfType<HopUIDailyBonusEntry>().ForceShow();
                    break;
                case BoxType.Download:
                    break;
            }
            
        }
    }
}
