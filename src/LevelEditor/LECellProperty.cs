using System;
using System.Collections.Generic;
using QuabeRex.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace LevelEditor
{
    /// <summary>
    /// Base of the things the level editor puts on a cell (addition, obstacle, exit, jam, nozzle,
    /// ...). Each reads and writes its own key of the cell data, copies itself and offers the views
    /// that edit it. It is drawn on the board (or, with isUI, in the side panel) with its sprite.
    /// </summary>
    public abstract class LECellProperty : MonoBehaviour
    {
        /// <summary>
        /// The sides a property can face, in the order of its dropdown.
        /// </summary>
        protected static readonly Direction[] fourDirections = { Direction.Up, Direction.Down, Direction.Left, Direction.Right };

        /// <summary>
        /// Dropdown entries of the colours, in ElementColor order.
        /// </summary>
        protected static readonly List<string> _elementColorSgtring = new List<string>(Enum.GetNames(typeof(ElementColor)));

        private const string ID_FLAG = "IDFlag";

        public bool isUI;

        public LECellView cellView;

        public abstract string PropertyName();

        public abstract bool Equals(LECellProperty other);

        /// <summary>
        /// The edit views of the property, led by a title row with its name when includeTitle.
        /// </summary>
        public virtual List<RectTransform> GetPropertyInfoView(bool includeTitle)
        {
            List<RectTransform> views = new List<RectTransform>();
            if (includeTitle)
            {
                GameObject title = new GameObject(PropertyName(), typeof(RectTransform));
                Text text = title.AddComponent<Text>();
                text.text = PropertyName();
                views.Add(title.transform as RectTransform);
            }
            return views;
        }

        public virtual bool CopyFrom(LECellProperty other)
        {
            UpdateView();
            return true;
        }

        public abstract bool CanDeserialize(MTJSONObject cellData);

        public virtual bool Deserialize(MTJSONObject cellData)
        {
            UpdateView();
            return true;
        }

        public virtual bool Serialize(MTJSONObject cellData)
        {
            return true;
        }

        public abstract void RemoveSelfFromCellData(MTJSONObject cellData);

        public virtual void OnCellDirectionChanged(Direction direction)
        {
            UpdateView();
        }

        protected virtual void UpdateView()
        {
        }

        protected void SetSprite(Sprite sprite)
        {
            Image image = GetComponent<Image>();
            if (image != null)
            {
                image.sprite = sprite;
                return;
            }
            SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
            if (spriteRenderer != null)
            {
                spriteRenderer.sprite = sprite;
            }
        }

        /// <summary>
        /// Shows the id as a label under parent at localPosition.
        /// </summary>
        protected static void AddIDFlag(int id, Transform parent, Vector3 localPosition)
        {
            Transform flag = parent.Find(ID_FLAG);
            if (flag == null)
            {
                flag = new GameObject(ID_FLAG).transform;
                flag.SetParent(parent, false);
                flag.gameObject.AddComponent<TextMesh>();
            }
            flag.localPosition = localPosition;
            flag.GetComponent<TextMesh>().text = id.ToString();
        }

        protected static void RemoveIDFlag(Transform parent)
        {
            Transform flag = parent.Find(ID_FLAG);
            if (flag != null)
            {
                Destroy(flag.gameObject);
            }
        }

        protected static List<string> GetFourDirectionNames()
        {
            List<string> names = new List<string>();
            for (int i = 0; i < fourDirections.Length; i++)
            {
                names.Add(fourDirections[i].ToString());
            }
            return names;
        }

        protected static int GetFourDirectionIndex(Direction direction, int fallback)
        {
            int index = Array.IndexOf(fourDirections, direction);
            return index >= 0 ? index : fallback;
        }
    }
}
