using QuabeRex;
using UnityEngine;

/// <summary>
/// Camera of the home map. While Operable the player drags the map; ViewPosition brings a world
/// point to the centre of the view, at once or over some time. Every change of the zoom
/// (orthographic size) is announced by OrthographicUpdateEvent.
/// </summary>
[RequireComponent(typeof(Camera))]
public class MapCamera : MonoBehaviour
{
    public const string OrthographicUpdateEvent = "MapCamera.OrthographicUpdateEvent";

    public float defaultOrthographicSize = 5f;
    public float minOrthographicSize = 3f;
    public float maxOrthographicSize = 8f;
    /// <summary>
    /// Time of a camera move when ViewPosition is given a negative time.
    /// </summary>
    public float defaultMoveTime = 0.5f;

    private Camera _camera;
    private bool _operable;
    private bool _dragging;
    private Vector3 _lastMousePosition;
    private bool _moving;
    private Vector3 _moveFrom;
    private Vector3 _moveTo;
    private float _moveTime;
    private float _moveElapsed;

    public Camera camera
    {
        get
        {
            if (_camera == null)
            {
                _camera = GetComponent<Camera>();
            }
            return _camera;
        }
    }

    public bool Operable
    {
        get { return _operable; }
        set
        {
            _operable = value;
            if (!_operable)
            {
                _dragging = false;
            }
        }
    }

    private void Awake()
    {
        SetOrthographicSizeToDefault();
    }

    public void SetOrthographicSizeToDefault()
    {
        SetOrthographicSize(defaultOrthographicSize);
    }

    public void SetOrthographicSize(float size)
    {
        camera.orthographicSize = Mathf.Clamp(size, minOrthographicSize, maxOrthographicSize);
        EventManager.ExecuteEvent(OrthographicUpdateEvent);
    }

    /// <summary>
    /// Zoom as a share of the zoom range: 0 fully zoomed in, 1 fully zoomed out.
    /// </summary>
    public float CurrOrthographicSizePercent()
    {
        float range = maxOrthographicSize - minOrthographicSize;
        if (range <= 0f)
        {
            return 0f;
        }
        return Mathf.Clamp01((camera.orthographicSize - minOrthographicSize) / range);
    }

    /// <summary>
    /// A time of 0 jumps, a negative time uses defaultMoveTime.
    /// </summary>
    public void ViewPosition(Vector3 position, float time)
    {
        // The camera keeps its distance along its own view axis.
        Vector3 offset = transform.position - position;
        Vector3 target = position + transform.forward * Vector3.Dot(offset, transform.forward);
        if (time < 0f)
        {
            time = defaultMoveTime;
        }
        if (time <= 0f)
        {
            _moving = false;
            transform.position = target;
            return;
        }
        _moveFrom = transform.position;
        _moveTo = target;
        _moveTime = time;
        _moveElapsed = 0f;
        _moving = true;
    }

    public void ViewViewPoint(Transform viewPoint)
    {
        if (viewPoint == null)
        {
            return;
        }
        ViewPosition(viewPoint.position, 0f);
    }

    private void Update()
    {
        if (_moving)
        {
            _moveElapsed += Time.deltaTime;
            float t = Mathf.Clamp01(_moveElapsed / _moveTime);
            transform.position = Vector3.Lerp(_moveFrom, _moveTo, t);
            if (t >= 1f)
            {
                _moving = false;
            }
            return;
        }
        if (!_operable)
        {
            return;
        }
        if (Input.GetMouseButtonDown(0))
        {
            _dragging = true;
            _lastMousePosition = Input.mousePosition;
        }
        else if (_dragging && Input.GetMouseButton(0))
        {
            Vector3 mousePosition = Input.mousePosition;
            Vector3 delta = mousePosition - _lastMousePosition;
            _lastMousePosition = mousePosition;
            // One screen height covers twice the orthographic size in world units.
            float unitsPerPixel = 2f * camera.orthographicSize / Mathf.Max(1, Screen.height);
            transform.position -= (transform.right * delta.x + transform.up * delta.y) * unitsPerPixel;
        }
        else
        {
            _dragging = false;
        }
    }
}
