using UnityEngine;

namespace LevelEditor
{
    /// <summary>
    /// Makes the rows of the level editor's property panel from its row prefabs; the caller places
    /// the rows it gets.
    /// </summary>
    public class PropertyViewManager : MonoBehaviour
    {
        public static PropertyViewManager Current { get; private set; }

        public PropertyDropdownView dropdownViewPrefab;
        public PropertyInputView inputViewPrefab;

        void Awake()
        {
            Current = this;
        }

        void OnDestroy()
        {
            if (Current == this)
            {
                Current = null;
            }
        }

        public PropertyDropdownView CreateDropdownView()
        {
            return CreateView(dropdownViewPrefab);
        }

        public PropertyInputView CreateInputView()
        {
            return CreateView(inputViewPrefab);
        }

        private T CreateView<T>(T prefab) where T : Component
        {
            T view = Instantiate(prefab.gameObject).GetComponent<T>();
            view.transform.SetParent(transform, false);
            view.gameObject.SetActive(true);
            return view;
        }
    }
}
