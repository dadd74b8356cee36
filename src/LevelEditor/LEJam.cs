/*
 * Flags a cell as jammed using a boolean "Jam" entry in the cell's JSON data, with no settings of
 * its own, so any two jam properties are equal. The entry must exist and be true for the property
 * to load. Serialize always writes true, and RemoveSelfFromCellData deletes the key.
 */
using QuabeRex.Utils;
using UnityEngine;

namespace LevelEditor
{
    public class LEJam : LECellProperty
    {
        public override string PropertyName()
        {
            return "Jam";
        }

        public override bool Equals(LECellProperty other)
        {
            return other is LEJam;
        }

        public override bool CopyFrom(LECellProperty other)
        {
            LEJam typed = other as LEJam;
            if (typed == null)
            {
                return false;
            }

            return base.CopyFrom(other);
        }

        public override bool CanDeserialize(MTJSONObject cellData)
        {
            // The key is spelled "Jam" with a capital J, and Serialize and RemoveSelfFromCellData
            // use the same spelling.
            MTJSONObject jamData = cellData["Jam"];
            return jamData != null && jamData.b;
        }

        public override bool Deserialize(MTJSONObject cellData)
        {
            MTJSONObject jamData = cellData["Jam"];
            if (jamData != null && jamData.b)
            {
                return base.Deserialize(cellData);
            }
            return false;
        }

        public override bool Serialize(MTJSONObject cellData)
        {
            cellData.Set("Jam", true);
            return base.Serialize(cellData);
        }

        public override void RemoveSelfFromCellData(MTJSONObject cellData)
        {
            cellData.Remove("Jam");
        }

        protected override void UpdateView()
        {
            SetSprite(LEAssets.current.GetSprite("LEJam"));
            base.UpdateView();
        }
    }
}
