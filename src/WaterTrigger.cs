/*
 * Turns a map character's water effect on while it is inside this trigger and off when it leaves.
 */
using UnityEngine;

public class WaterTrigger : MonoBehaviour {
	void OnTriggerEnter(Collider other)
	{
		// Only colliders with a MapCharactorObject on the same GameObject count; all others are
		// ignored.
		MapCharactorObject character = other.GetComponent<MapCharactorObject> ();
		if (character == null)
		{
			return;
		}
		character.SetWaterEffectVisiable (true);
	}

	void OnTriggerStay(Collider other)
	{
		MapCharactorObject character = other.GetComponent<MapCharactorObject> ();
		if (character == null)
		{
			return;
		}
		character.SetWaterEffectVisiable (true);
		// Keeps the effect at this trigger's height on each physics step the character stays
		// inside.
		character.SetWaterEffectHeight (transform.position.y);
	}

	void OnTriggerExit(Collider other)
	{
		MapCharactorObject character = other.GetComponent<MapCharactorObject> ();
		if (character == null)
		{
			return;
		}
		character.SetWaterEffectVisiable (false);
	}
}
