/*
 * Drives a map button that counts down the time left to claim a bird login gift, and opens the
 * bird login panel when tapped. The button is visible only while the gift has been bought and the
 * fifth reward has not been taken. OnStateChanged is the single place that decides visibility, and
 * it is re-run on controller events, on app resume and before each click. Update keeps a local
 * float countdown that is re-seeded from the user model whenever it reaches zero. The label is
 * built lazily from a prefab the first time assets are ready.
 */
using System;
using QuabeRex;
using UnityEngine;
using UnityEngine.UI;

public class BirdLoginEntry : MapButtonEntry
{
    private Text _timeText;
    /// <summary>
    /// Local countdown in seconds; zero or below means the next Update must re-read the remaining
    /// time from the user model.
    /// </summary>
    private float _leftTime = -1f;
    /// <summary>
    /// Last whole-second value written to the label, so the text is only reformatted when the
    /// displayed second changes.
    /// </summary>
    private int _lastLeftTime = -1;
    
    private void Awake()
    {
        base.Awake();
        // Evaluates the current state once before subscribing, so the button starts out correct
        // without waiting for an event.
        OnStateChanged();
        EventManager.RegisterEvent("BirdLoginController.StateChanged", OnStateChanged);
        EventManager.RegisterEvent("BirdLoginController.AssetDownLoadComplete", OnStateChanged);
    }
    
    protected override void Update()
    {
        base.Update();
        if (state == State.Hide)
        {
            return;
        }

        // Re-checks eligibility every frame so the button hides itself even if no state event
        // arrives.
        if (!BirdLoginController.Instance.GetUserModel().purchaseGift)
        {
            Hide(false);
            return;
        }

        if (BirdLoginController.Instance.GetUserModel().fifthGet)
        {
            Hide(false);
            return;
        }

        int timeLeft = -1;
        // Seeding branch: with a model value of 5, _leftTime becomes 5 and the label shows 5;
        // later frames only subtract unscaled time.
        if (_leftTime <= 0f)
        {
            timeLeft = (int)BirdLoginController.Instance.GetUserModel().timeLeft;
            // A non-positive model value means the offer is over, so the button hides instead of
            // showing zero.
            if (timeLeft <= 0)
            {
                Hide(false);
                return;
            }

            _leftTime = timeLeft;
        }
        else
        {
            _leftTime -= Time.unscaledDeltaTime;
            // Rounds up so the label reaches 0 only when time is fully spent. For example, 4.98
            // seconds shows as 5. Once _leftTime drops to 0 or below, the next frame re-seeds from
            // the model.
            timeLeft = Mathf.Max(Mathf.CeilToInt(_leftTime), 0);
        }

        if (timeLeft != _lastLeftTime)
        {
            _lastLeftTime = timeLeft;
            _timeText.text = UserInfo.FormatUnlimitedTime(timeLeft);
        }
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // On resume, OnStateChanged resets _leftTime to -1. The next Update then re-reads the
        // model instead of continuing the local countdown.
        if (pauseStatus == false)
        {
            OnStateChanged();
        }
    }

    private void OnDestroy()
    {
        // Removes the same two handlers registered in Awake, so a destroyed entry is not called
        // back.
        EventManager.UnregisterEvent("BirdLoginController.StateChanged", OnStateChanged);
        EventManager.UnregisterEvent("BirdLoginController.AssetDownLoadComplete", OnStateChanged);
    }

    public override void OnClick()
    {
        base.OnClick();
        // Refreshes state first so the panel only opens if the entry is still eligible at the
        // moment of the click.
        OnStateChanged();
        if (state != State.Hide)
        {
            if (!BirdLoginController.Instance.GetUserModel().fifthGet)
            {
                if (PopupPanelManager.Current != null)
                {
                    PopupPanelManager.Current.ShowBirdLoginMainUI(ValentineLoveGiftPanelSource.Icon, "No");
                }
            }
        }
    }

    /// <summary>
    /// Sort rule: a visible entry goes before every other entry except a visible
    /// HopUIDailyBonusEntry, which goes first. Hidden entries sink to the end, and two hidden
    /// entries compare equal. A null comparand sorts after this entry.
    /// </summary>
    public override int CompareTo(MapButtonEntry comparePart)
    {
        if (comparePart == null)
        {
            return -1;
        }

        if (this == comparePart || (state == State.Hide && comparePart.state == State.Hide))
        {
            return 0;
        }

        if (state == State.Hide)
        {
            return 1;
        }

        if (comparePart is HopUIDailyBonusEntry)
        {
            if (comparePart.state != State.Hide)
            {
                return 1;
            }
        }

        return -1;
    }
    
    private void OnStateChanged()
    {
        // Shows only when the gift is purchased and the fifth reward is unclaimed. Resetting
        // _leftTime forces the countdown to resync from the model.
        if (BirdLoginController.Instance.GetUserModel().purchaseGift && !BirdLoginController.Instance.GetUserModel().fifthGet)
        {
            _leftTime = -1f;
            Show();
            UpdateIcon();
        }
        else
        {
            Hide(false);
        }
    }

    private void UpdateIcon()
    {
        // Any asset state other than 2 hides the button again, even right after Show.
        if (BirdLoginController.Instance.GetAssetState() != 2)
        {
            Hide(false);
            return;
        }
        
        InitIcon();
    }

    private void InitIcon()
    {
        // _timeText doubles as the "icon already built" flag, so the prefab is instantiated at
        // most once per entry.
        if (_timeText == null)
        {
            Transform entryContainer = GetContent();

            //移除原本的东西！比如该按钮下默认主题
            if (entryContainer.childCount > 0)
            {
                QuabeRex.Utils.TransformUtil.RemoveAllChildren(entryContainer);
            }

            var tran = UnityEngine.Object.Instantiate(Singleton<AssetBundleManager>.Instance.LoadAsset<Transform>("Assets/Art/AbResources/Activity/ValentineSale/ValentineSale_Icon2.prefab"));
            // Passing false keeps the prefab's local layout instead of preserving its world
            // position under the new parent.
            tran.SetParent(entryContainer, false);
            var icon = tran.GetChild(0).gameObject;
            // The countdown label is expected on the prefab's first child.
            _timeText = icon.GetComponent<Text>();
        }
    }
}
