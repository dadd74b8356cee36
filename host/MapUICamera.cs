using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// The camera that renders the map's UI canvas (the canvas's worldCamera): it looks at the
        /// canvas's pixel space, so a point of the UI shows on the screen where the canvas places it.
        /// </summary>
        private static GameObject UICamera(GameObject uiRoot)
        {
            GameObject camera = Obj("UICamera", typeof(Camera));
            camera.GetComponent<Camera>().orthographicSize = Screen.height / 2f;
            camera.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, -100f);
            uiRoot.GetComponent<Canvas>().worldCamera = camera.GetComponent<Camera>();
            return camera;
        }
    }
}
