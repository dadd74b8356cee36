/*
 * Attaches an integer ID to a cell, saved under the "cameraMoveToId" key of the cell's JSON data.
 * The ID is typed into an input field in the property panel and is copied and compared only
 * between properties of the same type. In the scene view it is shown as an ID flag beside the
 * sprite.
 */
using System;
using System.Collections.Generic;
using QuabeRex.Utils;
using UnityEngine;

namespace LevelEditor
{
    public class LEMoveToCamera : LECellProperty
    {
        [SerializeField] private int _id;

        public override string PropertyName()
        {
            return "MoveToCamera";
        }

        public override List<RectTransform> GetPropertyInfoView(bool includeTitle)
        {
            List<RectTransform> res = base.GetPropertyInfoView(true);
            PropertyInputView idView = PropertyViewManager.Current.CreateInputView();
            Action<string> idEvent = (string value) =>
            {
                // The handler ignores the text it receives and reads idView.numberValue instead,
                // so _id follows the input view's own number parsing.
                _id = idView.numberValue;
            };
            idView.SetView("ID", _id.ToString(), true, idEvent);
            res.Add(idView.transform as RectTransform);
            return res;
        }

        public override bool Equals(LECellProperty other)
        {
            if (other is LEMoveToCamera)
            {
                LEMoveToCamera typed = other as LEMoveToCamera;
                return typed._id == _id;
            }
            return false;
        }

        public override bool CopyFrom(LECellProperty other)
        {
            LEMoveToCamera typed = other as LEMoveToCamera;
            if (typed == null)
            {
                return false;
            }

            _id = typed._id;

            return base.CopyFrom(other);
        }

        public override bool CanDeserialize(MTJSONObject cellData)
        {
            MTJSONObject cameraMoveToIdData = cellData["cameraMoveToId"];
            return cameraMoveToIdData != null;
        }

        public override bool Deserialize(MTJSONObject cellData)
        {
            MTJSONObject cameraMoveToIdData = cellData["cameraMoveToId"];
            if (cameraMoveToIdData != null)
            {
                // The ID is read as a plain integer with no range check.
                _id = cameraMoveToIdData.i;
                return base.Deserialize(cellData);
            }
            return false;
        }

        public override bool Serialize(MTJSONObject cellData)
        {
            cellData.Set("cameraMoveToId", _id);
            return base.Serialize(cellData);
        }

        public override void RemoveSelfFromCellData(MTJSONObject cellData)
        {
            cellData.Remove("cameraMoveToId");
        }

        protected override void UpdateView()
        {
            SetSprite(LEAssets.current.GetSprite("LEMoveToCamera"));
            // The flag is drawn only in the scene view, at offset (-0.3, 0, -0.00001), which is
            // left of the cell centre; the UI copy has any existing flag removed instead.
            if (!isUI)
            {
                AddIDFlag(_id, transform, new Vector3(-0.3f, 0f, -0.00001f));
            }
            else
            {
                RemoveIDFlag(transform);
            }
            base.UpdateView();
        }
    }
}
