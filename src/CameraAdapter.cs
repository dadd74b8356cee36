using UnityEngine;

/// <summary>
/// Fits the main camera to the screen so the whole design area (designWidth x designHeight pixels
/// at pixelsPerUnit) stays visible; cameraSize is the visible world area in units.
/// </summary>
[RequireComponent(typeof(Camera))]
public class CameraAdapter : MonoBehaviour
{
    public float designWidth = 1920f;
    public float designHeight = 1080f;
    public float pixelsPerUnit = 100f;

    private Rect _cameraSize;

    public Rect cameraSize
    {
        get { return _cameraSize; }
    }

    private void Awake()
    {
        Adapt();
    }

    public void Adapt()
    {
        Camera camera = GetComponent<Camera>();
        float screenAspect = (float)Mathf.Max(1, Screen.width) / Mathf.Max(1, Screen.height);
        float designAspect = designWidth / designHeight;
        float height = designHeight / pixelsPerUnit;
        // A screen narrower than the design keeps the design width and shows more height.
        if (screenAspect < designAspect)
        {
            height = designWidth / pixelsPerUnit / screenAspect;
        }
        camera.orthographicSize = height * 0.5f;
        _cameraSize = new Rect(0f, 0f, height * screenAspect, height);
    }
}
