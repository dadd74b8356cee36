/*
 * Shows the guitar streak daily event's entry and opens its main panel on click. UpdateView looks
 * up the activity controller and its user model, instantiates the entry prefab from the asset
 * bundle once under the content node, binds timeLabel to its child named Text and shows the entry;
 * any missing piece hides it instead. Instance points to the most recently awakened entry.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

using QuabeRex;



public class GuitarStreakActivityEntry : ActivityEntry
{
    public Text timeLabel;

	public RectTransform icon;

    GuitarStreakActivityController _controller = null;
    GuitarStreakActivityUserModel _userModel = null;

    public static GuitarStreakActivityEntry Instance { get; private set; }


    #region 生命周期


    protected override void Awake ()
    {
        base.Awake();

        Instance = this;
    }

    void OnDisable ()
    {
        isPlayingAnim = false;
    }

    void OnDestroy ()
    {
        // Cleared only while it still points here, so destroying an older entry does not wipe a
        // newer one.
        if (Instance == this)
        {
            Instance = null;
        }
    }


    #endregion 生命周期



    #region 功能点


    public override void UpdateView (bool isCanShow)
    {
        isPlayingAnim = false;

        if (!isCanShow)
        {
            Hide(false);
            return;
        }

        _controller = Singleton<ActivityManager>.Instance.GetController<GuitarStreakActivityController>(ActivityType.DailyEvent_GuitarStreak, false);

        if (_controller != null)
        {
            _userModel = _controller.GetUserModel() as GuitarStreakActivityUserModel;

            if (_userModel == null)
            {
                Hide(false);
                return;
            }

            // The prefab is loaded only while icon is unset; later calls reuse the same instance.
            if (icon == null)
            {
                var prefab = Singleton<AssetBundleManager>.Instance.LoadAsset<GameObject>("Assets/Art/AbResources/Activity/DailyEventGuitarStreak/GuitarStreakEntry.prefab");

                if (prefab != null)
                {
                    icon = UnityEngine.Object.Instantiate(prefab).GetComponent<RectTransform>();
                    icon.SetParent(GetContent());
                    icon.anchoredPosition3D = Vector3.zero;
                    icon.localEulerAngles   = Vector3.zero;
                    icon.localScale         = Vector3.one;                    
                }
                else
                {
                    MTDebug.LogError("Assets/Art/AbResources/Activity/DailyEventGuitarStreak/GuitarStreakEntry.prefab has downloaded but load failed!");
                }
            }

            if (icon != null)
            {
				// timeLabel is rebound on each call, replacing any label assigned in the
				// inspector.
				timeLabel = icon.Find("Text").GetComponent<Text>();

				Show();
			}
			else
			{
				Hide(false);
			}
        }
        else
        {
            Hide(false);
        }
    }
    
    #region 事件回调

    public override void OnClick ()
    {
        base.OnClick();

        // The panel opens only while the activity period is Started; the tracking call also needs
        // the user model and the config.
        if (_controller != null && PopupPanelManager.Current != null && _controller.GetPeriod() == ActivityPeriod.Started) {
            PopupPanelManager.Current.ShowGuitarStreakActivityMainUI("1");

            if(_userModel != null && _controller.GetConfig() != null) {
                Tracker.Instance.TrackMSPanel("0", "1", _userModel.timeLeft.ToString(), _userModel.streakCount.ToString(), _controller.GetConfig().Id.ToString());
            }
        }
    }

    #endregion 事件回调
    
    public override ActivityType GetActivityType()
    {
        return ActivityType.DailyEvent_GuitarStreak;
    }


    protected override ActivityUserModel GetUserModel()
    {
        return _userModel;
    }


    protected override Text GetTimeLabel()
    {
        return timeLabel;
    }


    #endregion 功能点
}
