/*
 * Flags a cell as a level exit with a boolean "isExit" entry that carries no other settings, so
 * any two exits compare equal. A cell loads as an exit only when the entry exists and is true. The
 * sprite is moved to the edge of the cell that the cell view faces and is rotated to match. It is
 * redrawn whenever the cell's direction changes.
 */
using QuabeRex.Utils;
using UnityEngine;

namespace LevelEditor
{
    public class LEExit : LECellProperty
    {
        public override string PropertyName()
        {
            return "Exit";
        }

        public override bool Equals(LECellProperty other)
        {
            return other is LEExit;
        }

        public override void OnCellDirectionChanged(Direction direction)
        {
            // Position and rotation depend on cellView.direction, so the view must be rebuilt on
            // every direction change.
            UpdateView();
        }

        public override bool CopyFrom(LECellProperty other)
        {
            LEExit typed = other as LEExit;
            if (typed == null)
            {
                return false;
            }

            return base.CopyFrom(other);
        }

        public override bool CanDeserialize(MTJSONObject cellData)
        {
            MTJSONObject isExitData = cellData["isExit"];
            return isExitData != null && isExitData.b;
        }

        public override bool Deserialize(MTJSONObject cellData)
        {
            MTJSONObject isExitData = cellData["isExit"];
            if (isExitData != null && isExitData.b)
            {
                return base.Deserialize(cellData);
            }
            return false;
        }

        public override bool Serialize(MTJSONObject cellData)
        {
            cellData.Set("isExit", true);
            return base.Serialize(cellData);
        }

        public override void RemoveSelfFromCellData(MTJSONObject cellData)
        {
            cellData.Remove("isExit");
        }

        protected override void UpdateView()
        {
            SetSprite(LEAssets.current.GetSprite("LEExit"));
            Vector3 localEulerAngles = new Vector3(0f, 0f, 0f);
            // In UI mode the position is left alone, and only the rotation is reset to zero below.
            if (!isUI)
            {
                Vector3 localPosition = new Vector3(0f, 0f, transform.localPosition.z);
                switch (cellView.direction)
                {
                    case Direction.Up:
                        localPosition.y = 0.7f;
                        localEulerAngles.z = 180f;
                        break;
                    case Direction.Left:
                        localPosition.x = -0.7f;
                        localEulerAngles.z = 270f;
                        break;
                    case Direction.Right:
                        localPosition.x = 0.7f;
                        localEulerAngles.z = 90f;
                        break;
                    // Down, and any direction not listed, places the sprite 0.7 below the centre
                    // with no rotation; by comparison, Left gives x = -0.7 and a 270 degree turn.
                    default:
                        localPosition.y = -0.7f;
                        localEulerAngles.z = 0f;
                        break;
                }
                transform.localPosition = localPosition;
            }
            transform.localEulerAngles = localEulerAngles;
            base.UpdateView();
        }
    }
}
