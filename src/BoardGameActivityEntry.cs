/*
 * Shows the board game's entry button on the map, with its icon prefab built once and a time label
 * taken from that prefab. A click opens the main UI, but only while the activity is in the Started
 * period. The static Instance lets the map item send its clicks here.
 */
using QuabeRex;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 入口ボタン。
/// </summary>
public class BoardGameActivityEntry : ActivityEntry
{
	/// <summary>
	/// Set in Awake and cleared in OnDestroy only by the object that holds it.
	/// </summary>
	public static BoardGameActivityEntry Instance { get; private set; }

	private Text timeLabel = null;

	private ActivityController _controller = null;
	private GameObject _icon = null;

	protected override void Awake()
	{
		base.Awake();
        Instance = this;
	}

    public override void UpdateView(bool isCanShow)
	{
        if (!isCanShow)
        {
            Hide();
            return;
        }

        _controller = Singleton<ActivityManager>.Instance.GetController(ActivityType.BoardGame);
        // The icon is built only on the first call that finds a controller; later calls reuse it.
        if (_controller != null && _icon == null)
        {
                GameObject asset = Singleton<AssetBundleManager>.Instance.LoadAsset<GameObject>(BoardGameActivityController.ENTRY_PREFAB);
                if (asset != null)
                {
                    _icon = GameObject.Instantiate(asset);
                    // Local position, scale and rotation are reset so the icon sits at the content
                    // origin whatever the prefab held.
                    _icon.transform.SetParent(GetContent());
                    _icon.transform.localPosition = Vector3.zero;
                    _icon.transform.localScale = Vector3.one;
                    _icon.transform.localEulerAngles = Vector3.zero;
                    // The time label is the first Text found under the icon; it stays null if the
                    // asset failed to load.
                    timeLabel = _icon.transform.GetComponentInChildren<Text>();
                }
        }
		
		// Both a controller and a built icon are needed to show the button; otherwise it hides.
		if (_controller != null && _icon != null)
		{
			Show();
        }
        else
        {
            Hide();
        }
	}

    public override void OnClick()
    {
        base.OnClick();

        if (_controller != null && _controller.GetPeriod() == ActivityPeriod.Started)
        {
            // The main UI opens with false, while the controller's own automatic openings pass
            // true.
            PopupPanelManager.Current.ShowBoardGameActivityMainUI(false);
        }
    }

    public override ActivityType GetActivityType()
    {
        return ActivityType.BoardGame;
    }

    protected override ActivityUserModel GetUserModel()
    {
        // This reads _controller, which is set only by UpdateView.
        return _controller.GetUserModel<BoardGameActivityUserModel>();
    }

    protected override Text GetTimeLabel()
    {
        return timeLabel;
    }

    private void OnDestroy()
    {
        // Clearing only when Instance is this object keeps a newer entry from being unset when an
        // older one is destroyed.
        if (Instance == this)
        {
            Instance = null;
        }
    }
}
