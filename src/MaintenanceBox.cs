using UnityEngine;
using UnityEngine.UI;
using QuabeRex;

/// <summary>
/// Full-screen notice that the game is stopped for maintenance, over every scene. In the init state
/// (a stop known at launch) it shows the server's text and, when a new version exists, a button to
/// the store; a stop found while playing shows the default text. Hide removes it.
/// </summary>
public class MaintenanceBox : MonoBehaviour
{
    private const string DEFAULT_TEXT_KEY = "Maintenance_Content";

    public static MaintenanceBox Current { get; private set; }

    public Text messageText;
    public GameObject updateButton;

    private bool _initState;

    void Awake()
    {
        Current = this;
        DontDestroyOnLoad(gameObject);
    }

    void OnDestroy()
    {
        if (Current == this)
        {
            Current = null;
        }
    }

    /// <summary>
    /// msg null or empty shows the default text (when the texts are loaded).
    /// </summary>
    public void Show(bool init, string msg, bool hasNewVersion)
    {
        _initState = init;
        gameObject.SetActive(true);
        if (!string.IsNullOrEmpty(msg))
        {
            messageText.text = msg;
        }
        else if (LangConfig.Current != null && LangConfig.Current.HasLangByKey(DEFAULT_TEXT_KEY))
        {
            messageText.text = LangConfig.Current.GetLangByKey(DEFAULT_TEXT_KEY);
        }
        updateButton.SetActive(hasNewVersion);
    }

    public void Hide()
    {
        Destroy(gameObject);
    }

    public bool IsInInitState()
    {
        return _initState;
    }

    public void OnUpdateClick()
    {
        Singleton<GameManager>.Instance.GotoStore();
    }

    public void OnQuitClick()
    {
        GameManager.QuitGame();
    }
}
