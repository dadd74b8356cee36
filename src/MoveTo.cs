using UnityEngine;
public class MoveTo : MonoBehaviour {
 
  public Transform goal;
  private int idx = 0;

  /// <summary>
  /// Three fixed waypoints on the y = 0 plane, filled in Start.
  /// </summary>
  Vector3[] posArray = new Vector3[3];
	// Use this for initialization
  void Start () {
    posArray[0] = new Vector3(3f, 0f, 1.54f); 
    posArray[1] = new Vector3(2.55f, 0f, -9.2f); 
    posArray[2] = new Vector3(-11.9f, 0f, -3.04f); 
  }
	
	// Update is called once per frame
	void Update () {
	
	}
}
