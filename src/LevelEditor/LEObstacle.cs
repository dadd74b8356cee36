/*
 * Describes an obstacle on a cell by its ObstacleType, ElementColor and hit points, stored in an
 * "obstacle" object of the cell's JSON data. The property panel shows a color dropdown only for
 * chains, and an HP dropdown only when GameConfig allows more than one hit point for the type.
 * Serialize leaves out color when it is 0 and hp when it is 1 or less. Deserialize reads hp with 1
 * passed as the fallback. The sprite name combines type, color and hp, and SetType redraws it at
 * once.
 */
using System.Collections.Generic;
using QuabeRex.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace LevelEditor
{
    public class LEObstacle : LECellProperty
    {
        [SerializeField] private ObstacleType _type;
        [SerializeField] private ElementColor _color;
        /// <summary>
        /// Hit points start at 1, the lowest value the HP dropdown offers.
        /// </summary>
        [SerializeField] private int _hp = 1;

        public override string PropertyName()
        {
            return "Obstacle";
        }

        public override bool Equals(LECellProperty other)
        {
            if (other is LEObstacle)
            {
                LEObstacle typed = other as LEObstacle;
                return typed._type == _type && typed._color == _color && typed._hp == _hp;
            }
            return false;
        }

        public override List<RectTransform> GetPropertyInfoView(bool includeTitle)
        {
            PropertyDropdownView colorView = null;
            if (_type == ObstacleType.Chain)
            {
                colorView = PropertyViewManager.Current.CreateDropdownView();
                Dropdown.DropdownEvent colorEvent = new Dropdown.DropdownEvent();
                colorEvent.AddListener((int index) =>
                {
                    _color = (ElementColor)index;
                });
                colorView.SetView("Color", _elementColorSgtring, (int)_color, colorEvent);
            }

            PropertyDropdownView hpView = null;
            // HP option index 0 stands for 1 hit point, so with maxHP 3 the options run from 1 to
            // 3 and choosing index 2 sets _hp to 3.
            int maxHP = GameConfig.GetMaxHP(_type);
            if (maxHP > 1)
            {
                hpView = PropertyViewManager.Current.CreateDropdownView();
                Dropdown.DropdownEvent hpEvent = new Dropdown.DropdownEvent();
                hpEvent.AddListener((int index) =>
                {
                    _hp = 1 + index;
                });
                hpView.SetView("HP", 1, maxHP, _hp - 1, hpEvent);
            }

            // The includeTitle argument is overwritten, so a title is requested only when at least
            // one editor view was made.
            includeTitle = hpView != null || colorView != null;
            List<RectTransform> res = base.GetPropertyInfoView(includeTitle);

            if (colorView != null)
            {
                res.Add(colorView.transform as RectTransform);
            }
            if (hpView != null)
            {
                res.Add(hpView.transform as RectTransform);
            }

            return res;
        }

        public override bool CopyFrom(LECellProperty other)
        {
            LEObstacle typed = other as LEObstacle;
            if (typed == null)
            {
                return false;
            }

            _type = typed._type;
            _color = typed._color;
            _hp = typed._hp;

            return base.CopyFrom(other);
        }

        public override bool CanDeserialize(MTJSONObject cellData)
        {
            MTJSONObject obstacleData = cellData["obstacle"];
            return obstacleData != null;
        }

        public override bool Deserialize(MTJSONObject cellData)
        {
            MTJSONObject obstacleData = cellData["obstacle"];
            if (obstacleData != null)
            {
                // The type is read with an indexer rather than GetInt, so the "obstacle" object is
                // expected to hold it.
                _type = (ObstacleType) obstacleData["type"].i;
                _color = (ElementColor)obstacleData.GetInt("color");
                _hp = obstacleData.GetInt("hp", 1);
                return base.Deserialize(cellData);
            }
            return false;
        }

        public override bool Serialize(MTJSONObject cellData)
        {
            MTJSONObject obstacleData = cellData["obstacle"];
            if (obstacleData == null || !obstacleData.isDict)
            {
                obstacleData = MTJSONObject.CreateDict();
                cellData.Add("obstacle", obstacleData);
            }
            obstacleData.Set("type", (int) _type);
            // A color of 0 and an hp of 1 or less are removed rather than written, so stale values
            // from an earlier save do not stay in a reused object.
            if (((int)_color) != 0)
            {
                obstacleData.Set("color", (int) _color);
            }
            else
            {
                obstacleData.Remove("color");
            }
            if (_hp > 1)
            {
                obstacleData.Set("hp", _hp);
            }
            else
            {
                obstacleData.Remove("hp");
            }
            return base.Serialize(cellData);
        }

        public override void RemoveSelfFromCellData(MTJSONObject cellData)
        {
            cellData.Remove("obstacle");
        }

        public void SetType(ObstacleType type)
        {
            // Redraws immediately, because the sprite name starts with the type.
            _type = type;
            UpdateView();
        }

        protected override void UpdateView()
        {
            // For example, a Chain with color 0 and hp 2 loads the sprite Chain_2; a nonzero color
            // adds its enum name between the two parts.
            string spriteName = _type.ToString();
            if (((int) _color) != 0)
            {
                spriteName += "_" + _color;
            }
            spriteName += "_" + _hp;
            SetSprite(LEAssets.current.GetSprite(spriteName));
            base.UpdateView();
        }
    }
}
