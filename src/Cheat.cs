using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The cheat entry shown over the game while the user holds the cheat authorisation: a button that
/// opens the cheat panel and an info line (frame rate, time scale, current level) that can be
/// switched on and off.
/// </summary>
public class Cheat : MonoBehaviour
{
    private static Cheat _current;
    public static Cheat Current
    {
        get
        {
            if (_current == null)
            {
                _current = FindObjectOfType<Cheat>();
                if (_current == null)
                {
                    GameObject go = new GameObject("Cheat");
                    _current = go.AddComponent<Cheat>();
                }
                DontDestroyOnLoad(_current.gameObject);
            }
            return _current;
        }
    }

    [SerializeField]
    private GameObject _view;
    [SerializeField]
    private Button _cheatButton;
    [SerializeField]
    private Text _info;

    private bool _showView = true;
    private bool _infoActive = false;

    public bool ShowView
    {
        get { return _showView; }
        set
        {
            _showView = value;
            if (_view != null)
            {
                _view.SetActive(_showView);
            }
        }
    }

    private void Awake()
    {
        if (_cheatButton != null)
        {
            _cheatButton.onClick.AddListener(OnClickCheat);
        }
        ShowView = _showView;
        if (_info != null)
        {
            _info.gameObject.SetActive(_infoActive);
        }
        // Hidden from the start until the cheat server's authorisation is known.
        if (_current == null)
        {
            _current = this;
            DontDestroyOnLoad(gameObject);
        }
        UpdateActive();
    }

    private void OnDestroy()
    {
        if (_current == this)
        {
            _current = null;
        }
    }

    /// <summary>
    /// The entry is live only while the user holds the cheat authorisation.
    /// </summary>
    public void UpdateActive()
    {
        gameObject.SetActive(QuabeRex.MTCheat.Instance != null && QuabeRex.MTCheat.Instance.Authorized);
    }

    public void ChangeInfoActive()
    {
        _infoActive = !_infoActive;
        if (_info != null)
        {
            _info.gameObject.SetActive(_infoActive);
        }
    }

    private void OnClickCheat()
    {
        if (PopupPanelManager.Current != null)
        {
            PopupPanelManager.Current.ShowCheatBox();
        }
    }

    private void Update()
    {
        if (_infoActive && _info != null)
        {
            float fps = Time.unscaledDeltaTime > 0 ? 1f / Time.unscaledDeltaTime : 0f;
            int level = QuabeRex.Singleton<GameManager>.Instance.currLevel;
            _info.text = string.Format("FPS:{0:F0} timeScale:{1} level:{2}", fps, Time.timeScale, level);
        }
    }
}
