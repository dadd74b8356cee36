/*
 * Marks a level editor cell as a dye rug with one ElementColor, stored as an integer under the
 * "dyeRug" key of the cell's JSON data. The color is edited through a dropdown in the property
 * panel. It is compared and copied only between dye rugs, and it picks the sprite by the color's
 * name. Deserialize and Serialize read and write only that key before handing the cell data to the
 * base class.
 */
using System.Collections.Generic;
using QuabeRex.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace LevelEditor
{
    public class LEDyeRug : LECellProperty
    {
        [SerializeField] private ElementColor _color;

        public override string PropertyName()
        {
            return "DyeRug";
        }

        public override List<RectTransform> GetPropertyInfoView(bool includeTitle)
        {
            List<RectTransform> res = base.GetPropertyInfoView(true);
            PropertyDropdownView colorView = PropertyViewManager.Current.CreateDropdownView();
            Dropdown.DropdownEvent colorEvent = new Dropdown.DropdownEvent();
            colorEvent.AddListener((int index) =>
            {
                // The dropdown index is cast straight to ElementColor, so the option list must
                // follow the enum's order.
                _color = (ElementColor) index;
            });
            colorView.SetView("Color", _elementColorSgtring, (int) _color, colorEvent);
            res.Add(colorView.transform as RectTransform);

            return res;
        }

        public override bool Equals(LECellProperty other)
        {
            if (other is LEDyeRug)
            {
                LEDyeRug typed = other as LEDyeRug;
                return typed._color == _color;
            }
            return false;
        }

        public override bool CopyFrom(LECellProperty other)
        {
            // A property of another type returns false before _color is touched, so nothing is
            // half copied.
            LEDyeRug typed = other as LEDyeRug;
            if (typed == null)
            {
                return false;
            }

            _color = typed._color;

            return base.CopyFrom(other);
        }

        public override bool CanDeserialize(MTJSONObject cellData)
        {
            MTJSONObject dyeRugData = cellData["dyeRug"];
            return dyeRugData != null;
        }

        public override bool Deserialize(MTJSONObject cellData)
        {
            MTJSONObject dyeRugData = cellData["dyeRug"];
            if (dyeRugData != null)
            {
                _color = (ElementColor) dyeRugData.i;
                return base.Deserialize(cellData);
            }
            return false;
        }

        public override bool Serialize(MTJSONObject cellData)
        {
            cellData.Set("dyeRug", (int) _color);
            return base.Serialize(cellData);
        }

        public override void RemoveSelfFromCellData(MTJSONObject cellData)
        {
            cellData.Remove("dyeRug");
        }

        protected override void UpdateView()
        {
            // The sprite name is built from the enum name, so each color needs an asset named
            // LEDyeRug_ followed by that name.
            SetSprite(LEAssets.current.GetSprite("LEDyeRug_" + _color));
            base.UpdateView();
        }
    }
}
