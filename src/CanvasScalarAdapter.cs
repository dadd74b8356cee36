/*
 * Keeps the CanvasScaler's reference resolution matched to device orientation. In play mode, Awake
 * subscribes to orientation changes and applies the current orientation at once, and OnDestroy
 * unsubscribes. In the editor, ExecuteInEditMode runs Awake, but no listener is attached.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasScaler))]
//屏幕自适应适配类
[ExecuteInEditMode]
public class CanvasScalarAdapter : MonoBehaviour {

    CanvasScaler canvasScaler;

    void Awake()
    {
        canvasScaler = GetComponent<CanvasScaler>();
        if (Application.isPlaying)
        {
            DeviceOrientationInfo.instance.orientationChanged.AddListener(OrientationChanged);
            OrientationChanged(DeviceOrientationInfo.instance.isLandscape);            
        }

    }

    void OnDestroy()
    {
        if (Application.isPlaying)
        {
            DeviceOrientationInfo.instance.orientationChanged.RemoveListener(OrientationChanged);
        }
    }

    //修改UI的参考分辨率
    void OrientationChanged(bool isLandscape)
    {
        // The larger side becomes the width in landscape. A 1080x1920 reference gives 1920x1080 in
        // landscape and 1080x1920 in portrait, so repeated calls never change the values.
        float x = canvasScaler.referenceResolution.x;
        float y = canvasScaler.referenceResolution.y;

        float max = Mathf.Max(x, y);
        float min = Mathf.Min(x, y);
        if(isLandscape)
        {
            canvasScaler.referenceResolution = new Vector2(max, min);
        }
        else
        {
            canvasScaler.referenceResolution = new Vector2(min, max);
        }
    }

}
