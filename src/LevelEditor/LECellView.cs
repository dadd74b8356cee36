using UnityEngine;

namespace LevelEditor
{
    /// <summary>
    /// A cell of the board in the level editor; a new fall direction is passed on to the
    /// properties placed on it.
    /// </summary>
    public class LECellView : MonoBehaviour
    {
        [SerializeField]
        private Direction _direction = Direction.Down;

        public Direction direction
        {
            get { return _direction; }
            set
            {
                _direction = value;
                LECellProperty[] properties = GetComponentsInChildren<LECellProperty>(true);
                for (int i = 0; i < properties.Length; i++)
                {
                    properties[i].OnCellDirectionChanged(_direction);
                }
            }
        }
    }
}
