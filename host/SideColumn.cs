using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// The side column's groups, as the map scene holds them, each with its entries: the daily
        /// gifts (the daily bonus, then the logins, which sort after it), the mail box, the
        /// promotions (ordered by PromotionManager), the download status and the activities (which
        /// sort only among ActivityEntries). ActivityEntry counts at most five groups.
        /// </summary>
        private static readonly KeyValuePair<string, string[]>[] SideGroups =
        {
            new KeyValuePair<string, string[]>("HopUIDailyBonusGroup", new[] { "HopUIDailyBonusEntry", "BirdLoginEntry", "ChristmasLoginActivityEntry" }),
            new KeyValuePair<string, string[]>("HopUIMailBoxGroup", new[] { "HopUIMailBoxEntry" }),
            new KeyValuePair<string, string[]>("HopUIDiamondGiftGroup", new[]
            {
                "HopUIDiamondGiftEntry", "FeatureGiftEntry", "AmazonGiftEntry", "ValentineSaleActivityEntry", "WinterSaleActivityEntry",
                "ThanksGivingSaleActivityEntry", "ChristmasSaleActivityEntry", "HalloweenGiftEntry", "DayOfTheDeadGiftEntry", "NewYearGiftEntry",
                "CombinationSofaSaleEntry", "CombinationTeaSaleEntry", "CombinationClockSaleEntry", "CombinationPackageSaleEntry", "FindDucksGiftEntry",
            }),
            new KeyValuePair<string, string[]>("HopUIDownloadStatusBoxGroup", new[] { "HopUIDownloadStatusBoxEntry" }),
            new KeyValuePair<string, string[]>("ActivityGroup", new[]
            {
                "LuckyStreakActivityEntry", "BalloonActivityEntry", "SnowBallActivityEntry", "FoodTruckActivityEntry", "SaveMoneyActivityEntry",
                "BeachActivityEntry", "FindDucksActivityEntry", "ToyCarRacingActivityEntry", "BakeActivityEntry", "HalloweenActivityEntry",
                "GuitarStreakActivityEntry", "BoardGameActivityEntry", "TimeLimitedDecorActivityEntry",
            }),
        };

        /// <summary>
        /// The side column: each group with its arrow and its entries.
        /// </summary>
        private static GameObject SideButtons()
        {
            GameObject container = UI("MapButtonEntryContainer", GameType("MapButtonEntryContainer"));
            foreach (KeyValuePair<string, string[]> pair in SideGroups)
            {
                GameObject arrow = UI("Arrow", typeof(Image), GameType("MapButtonGroupArrow")).With(UI("_img", typeof(Image)));
                Link(arrow, "_img", arrow.transform.Find("_img").gameObject);
                GameObject items = UI("Items");
                GameObject group = UI(pair.Key, GameType("MapButtonEntryGroup")).With(arrow, UI("Content", GameType("MapButtonEntryGroupContent")).With(items));
                foreach (string entryType in pair.Value)
                {
                    items.With(SideEntry(entryType, group));
                }
                container.With(group);
            }
            return container;
        }

        // The entries whose content stands in the scene (those whose fields hold it or its parts, or
        // that reach it when disabled); the others make theirs from the entry button prefab when
        // first shown, active, so that their icons' texts are found.
        private static readonly HashSet<string> SceneContents = new HashSet<string>
        {
            "HopUIDailyBonusEntry", "HopUIMailBoxEntry", "HopUIDiamondGiftEntry", "HopUIDownloadStatusBoxEntry",
            "LuckyStreakActivityEntry", "BalloonActivityEntry", "FoodTruckActivityEntry", "SaveMoneyActivityEntry",
        };

        /// <summary>
        /// An entry of the group. Its content is a highlight button calling the entry's OnClick, into
        /// which the entry puts the icon it loads. The fields the entry sets itself stay empty.
        /// </summary>
        private static GameObject SideEntry(string entryType, GameObject group)
        {
            GameObject entry = UI(entryType, GameType(entryType));
            Link(entry, "entryGroup", group);
            if (!SceneContents.Contains(entryType))
            {
                Link(entry, "buttonPrafebName", "HopUI/MapEntryButton");
            }
            else
            {
                GameObject button = UI("Content", typeof(Image), GameType("HighLightButton"));
                entry.With(button);
                button.GetComponent<Button>().onClick.AddListener(() => Call(entry, "OnClick"));
            }
            switch (entryType)
            {
                case "BalloonActivityEntry":
                    Link(entry, "content", entry.transform.Find("Content").gameObject);
                    break;
                case "FoodTruckActivityEntry":
                    IconAndTime(entry, "icon", "timeLabel");
                    break;
                case "SaveMoneyActivityEntry":
                    IconAndTime(entry, "_icon", "_timeLabel");
                    break;
                case "TimeLimitedDecorActivityEntry":
                    Link(entry, "_arrowImage", group.transform.Find("Arrow/_img").gameObject);
                    break;
                case "LuckyStreakActivityEntry":
                    Empty(entry, "icon");
                    break;
                case "GuitarStreakActivityEntry":
                    Empty(entry, "icon");
                    Empty(entry, "timeLabel");
                    break;
                case "SnowBallActivityEntry":
                    Empty(entry, "icon");
                    Empty(entry, "timeLabel");
                    Empty(entry, "animatorObj");
                    Empty(entry, "flyText");
                    break;
            }
            return entry;
        }

        /// <summary>
        /// The icon image and the countdown text in the content of an entry whose view is in the scene.
        /// </summary>
        private static void IconAndTime(GameObject entry, string iconField, string timeField)
        {
            Transform button = entry.transform.Find("Content");
            button.gameObject.With(UI("Icon", typeof(Image)), UI("Time", typeof(Text)));
            Link(entry, iconField, button.Find("Icon").gameObject);
            Link(entry, timeField, button.Find("Time").gameObject);
        }
    }
}
