/*
 * Places a nozzle on one of the four sides of a cell. The side is chosen by an index into
 * fourDirections and saved as a Direction value in the "position" field of a "nozzle" object in
 * the cell's JSON data. The property panel offers a dropdown of the four direction names.
 * Serialize maps the index to its Direction, and Deserialize maps it back with
 * GetFourDirectionIndex. UpdateView uses the same Direction to move the sprite to that side of the
 * cell and turn it to face it.
 */
using System.Collections.Generic;
using QuabeRex.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace LevelEditor
{
    public class LENozzle : LECellProperty
    {
        /// <summary>
        /// Index into fourDirections and into the dropdown built from GetFourDirectionNames, so
        /// both lists must share one order; it starts at 1.
        /// </summary>
        [SerializeField] private int _positionIndex = 1;   // direction

        public override string PropertyName()
        {
            return "Nozzle";
        }

        public override bool Equals(LECellProperty other)
        {
            if (other is LENozzle)
            {
                LENozzle typed = other as LENozzle;
                return typed._positionIndex == _positionIndex;
            }
            return false;
        }

        public override List<RectTransform> GetPropertyInfoView(bool includeTitle)
        {
            List<RectTransform> res = base.GetPropertyInfoView(true);
            PropertyDropdownView positionView = PropertyViewManager.Current.CreateDropdownView();
            Dropdown.DropdownEvent positionEvent = new Dropdown.DropdownEvent();
            positionEvent.AddListener((int value) =>
            {
                _positionIndex = value;
            });
            positionView.SetView("Position", GetFourDirectionNames(), _positionIndex, positionEvent);
            res.Add(positionView.transform as RectTransform);

            return res;
        }

        public override bool CopyFrom(LECellProperty other)
        {
            LENozzle typed = other as LENozzle;
            if (typed == null)
            {
                return false;
            }

            _positionIndex = typed._positionIndex;

            return base.CopyFrom(other);
        }

        public override bool CanDeserialize(MTJSONObject cellData)
        {
            MTJSONObject nozzleData = cellData["nozzle"];
            return nozzleData != null;
        }

        public override bool Deserialize(MTJSONObject cellData)
        {
            MTJSONObject nozzleData = cellData["nozzle"];
            if (nozzleData != null)
            {
                // The stored value is a Direction, not the index, so it is converted back; the 1
                // passed here matches the field's default index.
                _positionIndex = GetFourDirectionIndex((Direction) nozzleData.GetInt("position"), 1);
                return base.Deserialize(cellData);
            }
            return false;
        }

        public override bool Serialize(MTJSONObject cellData)
        {
            // An existing "nozzle" dictionary is reused so other fields in it survive; when the
            // entry is missing or is not a dictionary, a new dictionary is created and added.
            MTJSONObject nozzleData = cellData["nozzle"];
            if (nozzleData == null || !nozzleData.isDict)
            {
                nozzleData = MTJSONObject.CreateDict();
                cellData.Add("nozzle", nozzleData);
            }
            // Writing the Direction value rather than the index keeps the saved data independent
            // of the order of fourDirections.
            nozzleData.Set("position", (int) fourDirections[_positionIndex]);
            return base.Serialize(cellData);
        }

        public override void RemoveSelfFromCellData(MTJSONObject cellData)
        {
            cellData.Remove("nozzle");
        }

        protected override void UpdateView()
        {
            SetSprite(LEAssets.current.GetSprite("LENozzle"));
            Vector3 localEulerAngles = new Vector3(0f, 0f, 0f);
            Direction direction = fourDirections[_positionIndex];
            if (!isUI)
            {
                Vector3 localPosition = new Vector3(0f, 0f, transform.localPosition.z);
                // Down, Left and Right move the sprite 0.7 toward that side; Up and any other
                // value place it at y = 0.7.
                switch (direction)
                {
                    case Direction.Down:
                        localPosition.y = -0.7f;
                        break;
                    case Direction.Left:
                        localPosition.x = -0.7f;
                        break;
                    case Direction.Right:
                        localPosition.x = 0.7f;
                        break;
                    default:
                        localPosition.y = 0.7f;
                        break;
                }
                transform.localPosition = localPosition;
            }
            // Unlike the position, rotation is set in both UI and scene modes: Down keeps 0
            // degrees, Left gets 270, Right gets 90, and Up or any other value gets 180.
            switch (direction)
            {
                case Direction.Down:
                    localEulerAngles.z = 0f;
                    break;
                case Direction.Left:
                    localEulerAngles.z = 270f;
                    break;
                case Direction.Right:
                    localEulerAngles.z = 90f;
                    break;
                default:
                    localEulerAngles.z = 180f;
                    break;
            }
            transform.localEulerAngles = localEulerAngles;
            base.UpdateView();
        }
    }
}
