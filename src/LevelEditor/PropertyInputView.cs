using System;
using UnityEngine;
using UnityEngine.UI;

namespace LevelEditor
{
    /// <summary>
    /// A property row of the level editor: a title and a text field, optionally for whole numbers.
    /// </summary>
    public class PropertyInputView : MonoBehaviour
    {
        public Text title;
        public InputField input;

        private Action<string> _onEndEdit;

        /// <summary>
        /// The field's text as a number, 0 when it is not one.
        /// </summary>
        public int numberValue
        {
            get
            {
                int value;
                return int.TryParse(input.text, out value) ? value : 0;
            }
        }

        public void SetView(string titleText, string value, bool isNumber, Action<string> onEndEdit)
        {
            title.text = titleText;
            input.contentType = isNumber ? InputField.ContentType.IntegerNumber : InputField.ContentType.Standard;
            input.text = value;
            _onEndEdit = onEndEdit;
            input.onEndEdit.RemoveListener(OnEndEdit);
            input.onEndEdit.AddListener(OnEndEdit);
        }

        private void OnEndEdit(string value)
        {
            if (_onEndEdit != null)
            {
                _onEndEdit(value);
            }
        }
    }
}
