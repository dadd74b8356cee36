/*
 * Once at start, and only if enabled, turns on depth texture rendering for the camera on this
 * object.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class EnableDepthBuffer : MonoBehaviour
{
    public bool enable = true;
	// Use this for initialization
	void Start ()
    {
        Set ();
    }
	private void Set()
    {
        if(enable)
        {
            GetComponent<Camera>().depthTextureMode |= DepthTextureMode.Depth;
        }
    }
}
