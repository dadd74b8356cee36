using UnityEngine;

public class FameTarge : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		// A global setting that stays in effect after this object is gone.
		Application.targetFrameRate = 60;
	}
	
	// Update is called once per frame
	void Update ()
	{

	}
}
