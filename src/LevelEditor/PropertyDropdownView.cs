using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace LevelEditor
{
    /// <summary>
    /// A property row of the level editor: a title and a dropdown of choices.
    /// </summary>
    public class PropertyDropdownView : MonoBehaviour
    {
        public Text title;
        public Dropdown dropdown;

        /// <summary>
        /// Offers options with index chosen; onValueChanged gets the index of a new choice.
        /// </summary>
        public void SetView(string titleText, IList<string> options, int index, Dropdown.DropdownEvent onValueChanged)
        {
            title.text = titleText;
            dropdown.ClearOptions();
            dropdown.AddOptions(new List<string>(options));
            dropdown.value = index;
            dropdown.onValueChanged = onValueChanged;
        }

        /// <summary>
        /// Offers the numbers min to max; index 0 is min.
        /// </summary>
        public void SetView(string titleText, int min, int max, int index, Dropdown.DropdownEvent onValueChanged)
        {
            List<string> options = new List<string>();
            for (int i = min; i <= max; i++)
            {
                options.Add(i.ToString());
            }
            SetView(titleText, options, index, onValueChanged);
        }
    }
}
