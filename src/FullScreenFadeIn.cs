/*
 * Fades a full-screen image only after arriving from the launcher scene; from any other scene it
 * deletes itself in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class FullScreenFadeIn : MonoBehaviour
{
    Image _image;
    [SerializeField]
    float changeTime = 0.8f;
    [SerializeField]
    AnimationCurve _curve;

    float passedTime;
    Color _initColor;

    void Awake()
    {
        if (GameManager.Instance.LastSceneType != SceneType.LauncherScene)
        {
            Destroy(gameObject);
            return;
        }

        _image = GetComponent<Image>();
        _initColor = _image.color;
    }

    void Update()
    {
        passedTime += Time.deltaTime;
        // The curve is sampled in elapsed seconds, and the object is destroyed once changeTime
        // (0.8 s by default) has passed.
        _initColor.a = _curve.Evaluate(passedTime);
        _image.color = _initColor;

        if (passedTime >= changeTime)
        {
            Destroy(gameObject);
        }
    }
}
