using UnityEngine;

/// <summary>
/// Named spot of the home map that characters walk to; a disabled point is not used.
/// </summary>
public class MapPoint : MonoBehaviour
{
    public string id = string.Empty;

    [SerializeField]
    private bool _enable = true;

    public bool Enable
    {
        get { return _enable; }
        set { _enable = value; }
    }

    private void Awake()
    {
        if (string.IsNullOrEmpty(id))
        {
            id = gameObject.name;
        }
    }
}
