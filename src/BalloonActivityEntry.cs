/*
 * Shows the balloon activity's entry button and animates bomb gains on it. UpdateView picks one of
 * two prefab layouts from the user model's period: period 2 gets the second status prefab, and any
 * other period gets the first, which carries a progress bar. The unneeded layout is destroyed, and
 * the needed one is built once and reparented under content. ShowBombCount then draws the counts,
 * and when a gain is passed it runs PlayBombSpine; its Spine completion handler tweens the bar,
 * and the tween callback finally clears isPlayingAnim. isPlayingAnim is set true only for that
 * chain and is cleared on every other path, including disable and destroy.
 */
using System.Collections;
using System.Collections.Generic;
using QuabeRex.Actions;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;

public class BalloonActivityEntry : ActivityEntry
{
    /// <summary>
    /// Parent for the instantiated layout; its HighLightButton is re-initialised after each layout
    /// is built, and it is the target of the breathe curve.
    /// </summary>
    public RectTransform content;
    Text timeLabel;
    GameObject icon1;
    GameObject icon2;
    /// <summary>
    /// Cached by UpdateView; ShowBombCount, OnClick and GetUserModel read it, so they see null
    /// until UpdateView has found a controller.
    /// </summary>
    BalloonActivityUserModel _userModel;
    /// <summary>
    /// _pbr and _pbrText come only from the first layout, and timeLabel and _bombCount only from
    /// the second, so each reader checks them for null.
    /// </summary>
    ProgressBar _pbr;
    Text _pbrText;
    SkeletonGraphic _bombSpine;
    Text _bombSpineTxt;
    Text _bombCount;

    public static BalloonActivityEntry Instance
    {
        get;
        private set;
    }

    protected override void Awake()
    {
        base.Awake();
        BalloonActivityEntry.Instance = this;
    }

    public override void UpdateView(bool isCanShow)
    {
        // A rebuild abandons any animation in progress, so the flag is cleared up front.
        this.isPlayingAnim = false;
        if (!isCanShow)
        {
            Hide(false);
        }
        else
        {
            ActivityController controller = ActivityManager.Instance.GetController(ActivityType.DailyEvent_Balloon_A, false);
            if (controller != null)
            {
                this._userModel = controller.GetUserModel<BalloonActivityUserModel>();
                if (this._userModel.period == 2)
                {
                    if (this.icon1 != null)
                    {
                        // DestroyImmediate removes the other layout at once; Unity's overloaded
                        // null check then reports the destroyed field as null, so switching back
                        // later rebuilds it.
                        GameObject.DestroyImmediate(this.icon1);
                    }
                    if (this.icon2 == null)
                    {
                        GameObject icon2Prefab = AssetBundleManager.Instance.LoadAsset<GameObject>("Assets/Art/AbResources/Activity/DailyEventBalloon/BalloonEntryStatus2.prefab", null);
                        if (icon2Prefab != null)
                        {
                            this.icon2 = GameObject.Instantiate<GameObject>(icon2Prefab);
                            // These child paths must exist in the prefab, since each result is
                            // used straight away.
                            this.timeLabel = this.icon2.transform.Find("Icon/Time").GetComponent<Text>();
                            this._bombCount = this.icon2.transform.Find("Icon/Text").GetComponent<Text>();
                            this._bombSpine = this.icon2.transform.Find("BombSpine").GetComponent<SkeletonGraphic>();
                            // The strike effect and its text start hidden and are shown only by
                            // PlayBombSpine.
                            this._bombSpine.gameObject.SetActive(false);
                            this._bombSpineTxt = this.icon2.transform.Find("BombSpineText").GetComponent<Text>();
                            this._bombSpineTxt.gameObject.SetActive(false);
                            // Scale, position and rotation are reset after reparenting so the
                            // layout sits at content's origin whatever the prefab root's transform
                            // was.
                            this.icon2.transform.SetParent(this.content);
                            this.icon2.transform.localScale = Vector3.one;
                            this.icon2.transform.localPosition = Vector3.zero;
                            this.icon2.transform.localEulerAngles = Vector3.zero;
                            this.content.GetComponent<HighLightButton>().InitTargetImage();
                        }
                    }
                    if (this.icon2 != null)
                    {
                        this.icon2.SetActive(true);
                    }
                }
                else
                {
                    if (this.icon2 != null)
                    {
                        GameObject.DestroyImmediate(this.icon2);
                    }
                    if (this.icon1 == null)
                    {
                        GameObject icon1Prefab = AssetBundleManager.Instance.LoadAsset<GameObject>("Assets/Art/AbResources/Activity/DailyEventBalloon/BalloonEntryStatus1.prefab", null);
                        if (icon1Prefab != null)
                        {
                            this.icon1 = GameObject.Instantiate<GameObject>(icon1Prefab);
                            this._bombSpine = this.icon1.transform.Find("BombSpine").GetComponent<SkeletonGraphic>();
                            this._bombSpine.gameObject.SetActive(false);
                            this._bombSpineTxt = this.icon1.transform.Find("BombSpineText").GetComponent<Text>();
                            this._bombSpineTxt.gameObject.SetActive(false);
                            this._pbr = this.icon1.GetComponent<ProgressBar>();
                            this._pbrText = this.icon1.transform.Find("Icon/ProgressText").GetComponent<Text>();
                            // The bar's maximum comes from the config's base award count, so the
                            // bar is full at that many bombs.
                            this._pbr.MaxValue = BalloonActivityConfig.Current.baseAwawrdBombCount;
                            this.icon1.transform.SetParent(this.content);
                            this.icon1.transform.localScale = Vector3.one;
                            this.icon1.transform.localPosition = Vector3.zero;
                            this.icon1.transform.localEulerAngles = Vector3.zero;
                            this.content.GetComponent<HighLightButton>().InitTargetImage();
                        }
                    }
                    if (this.icon1 != null)
                    {
                        this.icon1.SetActive(true);
                    }
                }
                // Hides the entry when the prefab for period 0 or 2 failed to load; other periods
                // are not checked here and go on to Show.
                if ((this._userModel.period == 0 && this.icon1 == null) || (this._userModel.period == 2 && this.icon2 == null))
                {
                    this.Hide(false);
                }
                else
                {
                    Show();
                    // A gain of 0 draws the current totals without the strike animation.
                    this.ShowBombCount(0);
                }
            }
            else
            {
                Hide(false);
            }
        }
    }

    public void ShowBombCount(int bombAdd)
    {
        this.isPlayingAnim = false;
        if (this._userModel == null)
        {
            this.Hide(false);
        }
        else
        {
            if (this._pbr != null)
            {
                // Bar and text first show the count before the gain, and OnBombSpineComplete later
                // moves them to the full count. Example: bombCount 12, bombAdd 3 and a maximum of
                // 10 show 9/10; after the strike the bar tweens to 10 while the text reads 12/10.
                this._pbr.SetValueImmedia(this._userModel.bombCount - bombAdd);
                this._pbrText.text = string.Format("<color=#009933>{0}</color>/{1}", this._userModel.bombCount - bombAdd, this._pbr.MaxValue);
            }
            // The strike plays only for a positive gain and only when the layout has both the
            // spine and its text; otherwise the full count is written at once.
            if (bombAdd > 0 && this._bombSpineTxt != null && this._bombSpine != null)
            {
                if (this._bombCount != null)
                {
                    this._bombCount.text = (this._userModel.bombCount - bombAdd).ToString();
                }
                this.PlayBombSpine(bombAdd);
            }
            else if (this._bombCount != null)
            {
                this._bombCount.text = this._userModel.bombCount.ToString();
            }
        }
    }

    private void PlayBombSpine(int bombAdd)
    {
        this.isPlayingAnim = true;
        this._bombSpineTxt.gameObject.SetActive(true);
        this._bombSpineTxt.text = "+" + bombAdd;
        this._bombSpine.gameObject.SetActive(true);
        // Tracks are cleared before subscribing and starting the one-shot strike on track 0, so
        // the Complete event that follows belongs to this play.
        this._bombSpine.AnimationState.ResetComplete();
        this._bombSpine.AnimationState.ClearTracks();
        this._bombSpine.AnimationState.Complete += OnBombSpineComplete;
        this._bombSpine.AnimationState.SetAnimation(0, "strike", false);

        // The breathe curve on content starts 0.8 s after the strike begins and runs once for 0.5
        // s; zero distances keep it in place.
        CurveTemplate action = AssetUtility.CreateCurveTemplate("button_Breathe");
        action.target = this.content;
        action.info.distanceX = 0;
        action.info.distanceY = 0;
        action.info.duration = 0.5f;
        action.info.loop = false;
        action.info.delay = 0.8f;
        action.isExecute = true;
    }

    private void OnBombSpineComplete(Spine.TrackEntry trackEntry)
    {
        // Detaches first, matching the single += in PlayBombSpine.
        this._bombSpine.AnimationState.Complete -= OnBombSpineComplete;
        this._bombSpineTxt.gameObject.SetActive(false);
        this._bombSpine.gameObject.SetActive(false);
        if (this._pbr != null)
        {
            // The bar value is capped at its maximum. isPlayingAnim stays true until
            // OnPbrTweenComplete; without a bar (the second layout) it is cleared here instead.
            this._pbr.SetValueTween(Mathf.Min(this._userModel.bombCount, this._pbr.MaxValue), OnPbrTweenComplete);
            this._pbrText.text = string.Format("<color=#009933>{0}</color>/{1}", this._userModel.bombCount, this._pbr.MaxValue);
        }
        else
        {
            this.isPlayingAnim = false;
        }
        if (this._bombCount != null)
        {
            this._bombCount.text = this._userModel.bombCount.ToString();
        }
    }

    private void OnPbrTweenComplete()
    {
        // The 0.5 s hold runs only while the bar is shown in the hierarchy; otherwise the flag is
        // cleared at once.
        if (this._pbr.gameObject.activeInHierarchy)
        {
            StartCoroutine(AfterPbrTweenComplete());
        }
        else
        {
            this.isPlayingAnim = false;
        }
    }

    private IEnumerator AfterPbrTweenComplete()
    {
        yield return new WaitForSeconds(0.5f);
        this.isPlayingAnim = false;
    }

    public override void OnClick()
    {
        base.OnClick();
        ActivityController controller = ActivityManager.Instance.GetController(ActivityType.DailyEvent_Balloon_A, false);
        // The main panel opens only while the controller reports Started and the user's period is
        // not 1.
        if (controller != null && this._userModel != null && controller.GetPeriod() == ActivityPeriod.Started && this._userModel.period != 1)
        {
            PopupPanelManager.Current.ShowBalloonActivityMainUI();

            // Period 0 and every other period send different tracker codes; the player's rank,
            // time left and config id are sent the same way in both cases.
            if (this._userModel.period == 0)
            {
                Tracker.Instance.TrackBalloonPanel("0", "1", this._userModel.selfRankListItemData.rank.ToString(), this._userModel.timeLeft.ToString(), controller.GetConfig().Id.ToString());
            }
            else
            {
                Tracker.Instance.TrackBalloonPanel("1", "4", this._userModel.selfRankListItemData.rank.ToString(), this._userModel.timeLeft.ToString(), controller.GetConfig().Id.ToString());
            }
        }
    }

    private void OnDisable()
    {
        // Deactivating the object stops its coroutines and can cut the animation chain short, so
        // the flag is cleared here.
        this.isPlayingAnim = false;
    }

    private void OnDestroy()
    {
        this.isPlayingAnim = false;
        // Clears the static only if it still points here, so a newer entry set in its own Awake is
        // kept.
        if (BalloonActivityEntry.Instance == this)
        {
            BalloonActivityEntry.Instance = null;
        }
    }

    public override ActivityType GetActivityType()
    {
        return ActivityType.DailyEvent_Balloon_A;
    }

    protected override ActivityUserModel GetUserModel()
    {
        return this._userModel;
    }

    protected override Text GetTimeLabel()
    {
        return this.timeLabel;
    }
}
