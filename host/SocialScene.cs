using System;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// The map's social panel: the number of friends, the visit button on the player's own map
        /// and the home button while visiting; shown in both states.
        /// </summary>
        private static GameObject Social()
        {
            GameObject social = UI("MapUISocial", GameType("MapUISocial")).With(
                UI("FriendsCount", typeof(Text)),
                Button("VisitButton", "OnVisitBtnClicked"),
                Button("HomeButton", "OnHomeBtnClicked"));
            Link(social, "friendsCountText", social.transform.Find("FriendsCount").gameObject);
            Link(social, "visitButton", social.transform.Find("VisitButton").gameObject);
            Link(social, "homeButton", social.transform.Find("HomeButton").gameObject);
            Type status = GameType("HopEnvStatus");
            Array shown = Array.CreateInstance(status, 2);
            shown.SetValue(Enum.Parse(status, "Normal"), 0);
            shown.SetValue(Enum.Parse(status, "Visit"), 1);
            Link(social, "showStatus", shown);
            return social;
        }
    }
}
