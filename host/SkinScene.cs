using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// The map's skin panel: the chosen style's name (with its price when not owned), the list
        /// of styles (its first item the template the others are cloned from) with the selection
        /// frame and the scroll arrows, and the cancel and confirm buttons.
        /// </summary>
        private static GameObject SkinCustomizePanel()
        {
            // The first item is the template the other style items are cloned from. Its five mark
            // children are looked up by these names just below.
            GameObject item = UI("Item", typeof(Image), typeof(Button), GameType("SkinChoiceItem")).With(
                UI("Selected"), UI("Current"), UI("Owned"), UI("Free"), UI("New"));
            Link(item, "icon", item);
            Link(item, "button", item);
            foreach (string mark in new[] { "Selected", "Current", "Owned", "Free", "New" })
            {
                // The field name is the child's name in lower case plus "Mark", e.g. "Selected"
                // gives "selectedMark". Renaming a child therefore renames the field it fills.
                Link(item, mark.ToLower() + "Mark", item.transform.Find(mark).gameObject);
            }
            GameObject list = UI("Skins", typeof(ScrollRect)).With(UI("Viewport").With(UI("Items").With(item)), UI("Left"), UI("Right"), UI("SelectedFrame"));
            Transform items = list.transform.Find("Viewport/Items");
            // The arrows show only once the list is long enough to scroll.
            list.transform.Find("Left").gameObject.SetActive(false);
            list.transform.Find("Right").gameObject.SetActive(false);
            // Items is the scroll content and Viewport, its parent, is the viewport. Both casts
            // throw InvalidCastException unless the objects carry a RectTransform.
            list.GetComponent<ScrollRect>().content = (RectTransform)items;
            list.GetComponent<ScrollRect>().viewport = (RectTransform)items.parent;
            GameObject owned = UI("NameOwned", typeof(Text), GameType("UITextLanguage"));
            GameObject unowned = UI("NameUnowned", typeof(Text), GameType("UITextLanguage"));
            GameObject coins = UI("CoinNum", typeof(Text));
            GameObject info = UI("SkinInfo", GameType("UIElementEffect")).With(UI("Owned").With(owned), UI("Unowned").With(unowned, coins));
            GameObject cancel = UI("CancelButton", typeof(Image), typeof(Button), GameType("UIElementEffect"));
            GameObject confirm = UI("ConfirmButton", typeof(Image), typeof(Button), GameType("UIElementEffect"));
            GameObject panel = UI("SkinCustomizePanel", typeof(ToggleGroup), GameType("SkinCustomizePanel")).With(UI("Content").With(info, list, cancel, confirm));
            // The listeners capture panel, which is already built by this line, so the clicks
            // reach the finished panel.
            cancel.GetComponent<Button>().onClick.AddListener(() => Call(panel, "OnClickCancel"));
            confirm.GetComponent<Button>().onClick.AddListener(() => Call(panel, "OnClickConfirm"));
            Link(panel, "_content", panel.transform.Find("Content").gameObject);
            Link(panel, "skinInfo", info);
            Link(panel, "buttonUIElementEffects", new[] { cancel.GetComponent<UIElementEffect>(), confirm.GetComponent<UIElementEffect>() });
            Link(panel, "scrollRect", list);
            Link(panel, "leftView", list.transform.Find("Left").gameObject);
            Link(panel, "rightView", list.transform.Find("Right").gameObject);
            Link(panel, "itemsHolder", items);
            // The list starts with only the template item.
            Link(panel, "items", new List<SkinChoiceItem> { item.GetComponent<SkinChoiceItem>() });
            Link(panel, "_selected", list.transform.Find("SelectedFrame"));
            // _owned and _unowned are the "Owned" and "Unowned" holders around the name texts, not
            // the texts themselves.
            Link(panel, "_owned", owned.transform.parent.gameObject);
            Link(panel, "_unowned", unowned.transform.parent.gameObject);
            // Both name texts share the same language key prefix.
            Link(owned, "langKey", "skin.name.");
            Link(unowned, "langKey", "skin.name.");
            Link(panel, "_nameOwned", owned);
            Link(panel, "_nameUnowned", unowned);
            Link(panel, "_coinNum", coins);
            Link(panel, "_cancel", cancel);
            return panel;
        }
    }
}
