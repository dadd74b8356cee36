/*
 * Serves the level editor's icons by name: the sprites array is searched first and Resources is
 * the fallback, while current returns the instance registered in Awake or builds a new holder
 * GameObject when none exists.
 */
using UnityEngine;

namespace LevelEditor
{
    /// <summary>
    /// The level editor's icons, found by name; names not in the list are loaded from
    /// Resources/LevelEditor.
    /// </summary>
    public class LEAssets : MonoBehaviour
    {
        private const string RESOURCE_FOLDER = "LevelEditor/";

        private static LEAssets _current;

        public Sprite[] sprites = new Sprite[0];

        public static LEAssets current
        {
            get
            {
                if (_current == null)
                {
                    _current = new GameObject("LEAssets").AddComponent<LEAssets>();
                }
                return _current;
            }
        }

        private void Awake()
        {
            _current = this;
        }

        public Sprite GetSprite(string spriteName)
        {
            for (int i = 0; i < sprites.Length; i++)
            {
                // Null entries are skipped; with duplicate names the earliest entry wins.
                if (sprites[i] != null && sprites[i].name == spriteName)
                {
                    return sprites[i];
                }
            }
            // Gives null when no sprite exists at that path.
            return Resources.Load<Sprite>(RESOURCE_FOLDER + spriteName);
        }
    }
}
