/*
 * Keeps a single on-screen error panel. The first instance becomes the static current one and
 * later instances destroy themselves, while Hide clears the slot so a new panel can be created.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ErrorBox : MonoBehaviour {

	public GameObject eventSystem;
	public ScrollRect scrollText;
	public Text textError;

	static ErrorBox _current = null;
	public static ErrorBox current {
		get {
			return _current;
		}
	}

	void Awake() {
		if (_current != null) {
			Destroy(gameObject);
			return;
		}
		_current = this;
	}

	void Start() {
		// Enables its own event system only when the scene has none.
		if (EventSystem.current == null) {
			eventSystem.SetActive(true);
		}
	}

	public void Show(string error) {
		textError.text = error;
		scrollText.verticalNormalizedPosition = 1;
	}

	public void Hide() {
		_current = null;
		Destroy(gameObject);
	}

}
