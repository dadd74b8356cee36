/*
 * Each frame, places this object where the map camera's ray through the bottom-right screen corner
 * meets the given mesh collider.
 */
using UnityEngine;

public class SpecularMoveFollowCam : MonoBehaviour {
	public MeshCollider collider;

	private Camera _mapCamera;
	public Camera mapCamera
	{
		get
		{
			if(_mapCamera == null && MapManager.Current != null)
			{
				_mapCamera = MapManager.Current.mapCamera.camera;
			}
			return _mapCamera;
		}
	}

	void Update () 
	{
		if (mapCamera == null || collider == null)
		{
			return;
		}
		RaycastHit hitInfo;
		// Screen point (Screen.width, 0) is the bottom-right corner, and the ray length is capped
		// at twice the camera's height.
		collider.Raycast (mapCamera.ScreenPointToRay(new Vector3(Screen.width, 0)), out hitInfo, mapCamera.transform.position.y * 2);
		transform.position = hitInfo.point;
	}
}
