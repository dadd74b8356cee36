/*
 * Spinner that sets its rotation every frame from the time since level load, turning clockwise at
 * speed degrees per second.
 */
using UnityEngine;


public class IconLoading : MonoBehaviour {

	private float _passedTime;

	private Transform _trans;

	public float speed = 360f;

	void Awake() {
		_trans = this.transform;
	}

	void Update () {
		_trans.localRotation = Quaternion.AngleAxis(speed * Time.timeSinceLevelLoad, -Vector3.forward);
	}
}
