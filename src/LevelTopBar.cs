/*
 * Drives the in-level top bar. At Start it reads the level's config and model, then keeps the
 * moves panel, the per-target require widgets, a coin counter and a progress icon (or baking oven)
 * in step with later changes. Those changes arrive through ModelBinder property bindings and
 * EventManager events registered in Start and removed in OnDestroy, so the two lists must stay
 * paired. Score and star thresholds live here: AddScore accumulates and getStar maps the total
 * onto the thresholds. Short-lived effects are spawned through EffectController, and boolean flags
 * reset by timed action chains stop the same burst from stacking while one is playing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine.UI;
using Spine.Unity;
using PathologicalGames;
using Newtonsoft.Json;
using QuabeRex;
using QuabeRex.Actions;

public class LevelTopBar : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so other code sees null once the bar is gone.
    /// </summary>
    public static LevelTopBar Current;

    //与设计联系，调星级阈值
    private const float STAR0_FILLAMOUNT = 0.18f;
    private const float STAR2_FILLAMOUNT = 0.85f;

    [SerializeField] private ProgressBar scoreSlider;
    [SerializeField] private Text stepLeftLabel;
    [SerializeField] private TopBarMovesPanel movesPanel;
    [SerializeField] private Text _plankNumText;

    private Dictionary<string, Text> _plankTextDic;

    public static string LEVEL_MOVES_VIEW_UPDATE_INSTANT = "Level_Moves_View_Update_Instantly";
    public static string MOVES_START_UPDATE = "Level_Moves_Start_Update";

    //star
    private int _score;

    /// <summary>
    /// Set by SetStar to 120% of the highest threshold, e.g. a last threshold of 1000 gives 1200.
    /// </summary>
    private int _scoreUpperBound = 0;

    //star score max
    private int[] stars;

    //target
    [SerializeField] private GameObject[] requires;

    //金币
    private int _cashReward;
    public int CoinReward { get { return _cashReward; } }

    public Text StepLeftLabel { get { return stepLeftLabel; } }

    public SkeletonGraphic CoinGraphic;
    public Transform CoinGO;
    public Text LabelCoinCount;

    //标记是否开启"到达" 飘字
    private bool _isShowingArrivedMove;
    /// <summary>
    /// This flag and _isShowingArrivedMove each stay true for one effect lifetime, and repeat
    /// effects requested meanwhile are skipped.
    /// </summary>
    private bool _isShowingGoldArrived;
    public Transform _progressTrans;
    private SkeletonGraphic progressIcon;
    /// <summary>
    /// Present only when the baking event applies; in that case progressIcon stays null.
    /// </summary>
    private LevelOvenUI _oven;
    /// <summary>
    /// Highest progress step already animated. It only rises, so each step flies once.
    /// </summary>
    private int _curProgress;
    /// <summary>
    /// Number of progress steps for the icon; with 2 the icon goes 0 to 1 to 2.
    /// </summary>
    private readonly int progressMax = 2;

    void Awake()
    {
        // Placeholder until Init calls SetStar with the level's thresholds.
        stars = new int[3];
        Current = this;
    }

    // Use this for initialization
    void Start()
    {
        // Init runs before the bindings, so the first values come straight from the model;
        // LevelController.Current must already be set up here.
        Init();
        //添加Binder的监听
        QuabeRex.ModelBinder.BindProp(ModelPropKey.LevelMoves.ToString(), OnMoveChanged);
        QuabeRex.ModelBinder.BindProp(ModelPropKey.LevelTargets.ToString(), OnTargetsChanged);
        QuabeRex.ModelBinder.BindProp(ModelPropKey.LevelTargetsInstantly.ToString(), OnTargetsChangedInstantly);
        EventManager.RegisterEvent<int>(LEVEL_MOVES_VIEW_UPDATE_INSTANT, OnMovesViewUpdated);
        EventManager.RegisterEvent<int>(MOVES_START_UPDATE, OnMovesViewStartUpdated);
    }

    public GameObject GetMoveTextObj()
    {
        return movesPanel.gameObject;
    }

    public GameObject GetTargetObj()
    {
        // Uses the parent of the second require widget as the target container, so requires needs
        // at least two entries.
        return requires[1].transform.parent.gameObject;
    }

    public GameObject GetTargetSubObj(int idx)
    {
        // The bounds and null check make this the tolerant lookup; GetRequireObj below indexes
        // directly and throws on a bad index.
        if (idx >= 0 && idx < requires.Length && requires[idx] != null)
        {
            return requires[idx].transform.gameObject;
        }
        return null;
    }


    public GameObject GetRequireObj(int index)
    {
        return requires[index].gameObject;
    }


    public GameObject GetMovesPanel()
    {
        return movesPanel.gameObject;
    }

    void OnDestroy()
    {
        // Unbinds the same delegates bound in Start; a handler left bound would still be called
        // after this component is destroyed.
        Current = null;
        //移除Binder的绑定
        QuabeRex.ModelBinder.UnbindProp(ModelPropKey.LevelMoves.ToString(), OnMoveChanged);
        QuabeRex.ModelBinder.UnbindProp(ModelPropKey.LevelTargets.ToString(), OnTargetsChanged);
        QuabeRex.ModelBinder.UnbindProp(ModelPropKey.LevelTargetsInstantly.ToString(), OnTargetsChangedInstantly);
        EventManager.UnregisterEvent<int>(LEVEL_MOVES_VIEW_UPDATE_INSTANT, OnMovesViewUpdated);
        EventManager.UnregisterEvent<int>(MOVES_START_UPDATE, OnMovesViewStartUpdated);
    }

    public Vector3 GetMovesPanelPos()
    {
        Vector3 result = new Vector3(0, 0, 0);
        GameObject movePanel = GetMovesPanel();
        if (movePanel != null)
        {
            result = movePanel.transform.position;
        }
        // Shifts 0.45 world units to the right of the panel, or of the origin when the panel is
        // missing, to place the arrival effect.
        result = new Vector3(result.x + 0.45f, result.y, result.z);
        return result;
    }

    /// <summary>
    /// 初始化加步播放特效
    /// </summary>
    public void PlayAdd5Animation(Vector3 position)
    {
        StartCoroutine(PlayAdd5AnimationCoroutine(position));
    }

    /// <summary>
    ///额外步数动画前协程等待 
    /// </summary>
    private IEnumerator PlayAdd5AnimationCoroutine(Vector3 position)
    {
        // The particle flies for 0.8 s along Plus5FlyCurve by the offset to the panel, and the
        // pool reclaims it at 1.4 s, 0.6 s after landing.
        var flyParticle = AssetUtility.InstantiatePrefab("Effects/Particle/number/fly_number");
        ObjectPool.PoolDestroy(flyParticle, 1.4f);//0.8 flyTime + 0.6 waitTime;
        flyParticle.transform.position = position;
        var disVec = GetMovesPanel().transform.position - position;
        AnimCurveInfo info = new AnimCurveInfo(flyParticle, disVec.x, disVec.y, 1, 1, 0.8f);
        AnimCurveManager.Current.CurveFlyTo(info, "Plus5FlyCurve");
        yield return new WaitForSeconds(0.8f);
        // Runs after the flight lands and reads moves at that moment, so steps added during the
        // flight are included.
        OnMovesViewStartUpdated(LevelController.Current.level.moves);
    }

    private void Init()
    {
        _score = 0;
        // Resets the score and the bar, shows the model's moves, loads the thresholds and the
        // progress display, and hides the coin counter until ShowCashReward.
        scoreSlider.SetValueImmedia(0);
        LevelConfig conf = LevelController.Current.conf;
        LevelModel model = LevelController.Current.level;
        SetStepLeftNum(model.moves);
        movesPanel.SetMoves(model.moves);
        // ToArray gives SetStar its own copy, so the zero replacement there leaves the config list
        // untouched.
        SetStar(conf.starScores.ToArray());

        InitProgressIcon(conf.id);
        CoinGO.gameObject.SetActive(false);
    }

    public Vector3 GetRequireTargetPos(int index, Transform relativeTo = null)
    {
        Vector3 res = new Vector3(0, 0, 0);
        GameObject item = requires[index];
        if (item != null)
        {
            // Aims at the widget's first child plus the Require's own fly offset. With relativeTo,
            // the world point is converted into that transform's local space.
            res = item.transform.GetChild(0).position;
            Vector3 offset = item.GetComponent<Require>().GetCollectFlyTargetOffset();
            res += offset;
        }
        if (relativeTo != null)
        {
            res = relativeTo.InverseTransformPoint(res);
        }
        return res;
    }

    public Vector3 GetRequireMiddlePos()
    {
        return Vector3.zero;
    }

    public void SetStar(int[] stars)
    {
        this.stars = stars;
        // Computed before the zero fix-up below, so it uses the raw last threshold.
        _scoreUpperBound = (int)(stars[stars.Length - 1] * 1.2f);
        string str = string.Empty;
        for (int i = 0; i < stars.Length; i++)
        {

            if (0 == stars[i])
            {
                // A zero threshold becomes its 1-based index, e.g. {0, 500, 0} turns into {1, 500,
                // 3}, so a score of 0 never earns that star.
                stars[i] = (i + 1);
            }
            str += "star" + i + ":" + stars[i] + "   ";
        }
    }

    public void AddScore(int addNum)
    {
        _score += addNum;
    }

    public void OnMoveChanged(object changeValue)
    {
        SetStepLeftNum((int)changeValue);
    }

    public void SetLevelNum(int value)
    {
    }

    public void SetStepLeftNum(int value)
    {
    }

    public int getStar()
    {
        int star = 0;
        // Needs at least three thresholds and checks from the highest down, e.g. thresholds
        // 100/200/300 with a score of 250 give 2, and a score under the first gives 0.
        if (_score >= stars[2])
        {
            star = 3;
        }
        else if (_score >= stars[1])
        {
            star = 2;
        }
        else if (_score >= stars[0])
        {
            star = 1;
        }

        return star;
    }

    public int GetStarScore(int index)
    {
        // An out-of-range index yields 0 instead of throwing.
        if (index < 0 || index >= stars.Length)
        {
            return 0;
        }
        return stars[index];
    }

    public int Score { get { return _score; } }

    void OnTargetsChanged(object changeValue)
    {
        // While the bar is inactive the change is dropped entirely, including the NumFlyArrived
        // count.
        if (!gameObject.activeInHierarchy)
        {
            return;
        }
        TargetModelChangeInfo change = (TargetModelChangeInfo)changeValue;
        List<TargetModel> targets = LevelController.Current.level.targets;
        for (int i = 0; i < targets.Count; ++i)
        {
            // Matches by reference and uses the same index into requires, so requires must be
            // ordered like level.targets.
            if (change.targetModel == targets[i])
            {
                GameObject requireObj = requires[i];
                Require require = requireObj.GetComponent<Require>();
                if (!require.Completed)
                {
                    // Counts one arrived flying item per change. The completion animation starts
                    // only on the change where a completed target's arrival count reaches numReq.
                    targets[i].NumFlyArrived++;
                    //如果target的飘字已经完成，那么播放所有目标都完成的动画
                    if (targets[i].isComplete && targets[i].NumFlyArrived == targets[i].numReq)
                    {
                        StartCoroutine(DelayShowCompleteAnim(require, targets[i]));
                    }
                    // Applies the signed change but floors it at 0, e.g. num 2 with a change of -3
                    // shows 0.
                    require.num = Mathf.Max(0, require.num + change.changeValue); //这里予以调整

                    if (change.showAnim)
                    {
                        require.ShowCollectAnimAndPlaySound();
                    }
                    if (change.targetModel.type == ItemType.Collection)
                    {
                        require.ShowParticleEffect("Effects/Particle/target/arrived_target", 3);
                    }
                }
                // Stops at the first matching target; a require that is already completed ignores
                // the change.
                break;
            }
        }
    }

    IEnumerator DelayShowCompleteAnim(Require req, TargetModel target)
    {
        // Publishes satisfaction at once; the completion visuals and sound follow one second
        // later.
        QuabeRex.ModelBinder.OnPropChanged(ModelPropKey.LevelTargetSatisfied.ToString(), target);
        yield return new WaitForSeconds(1f);
        req.ShowCompleteAnim(target);
        SoundManager.Instance.TargetCompleted();
    }

    /// <summary>
    /// 钱袋主题活动用的奖励通用界面
    /// </summary>
    /// <param name="basegold"></param>
    public void ShowCashReward(int basegold)
    {
        for (var i = 0; i < requires.Length; ++i)
        {
            requires[i].gameObject.SetActive(false);
        }
        CoinGO.gameObject.SetActive(true);
        _cashReward = basegold;
        LabelCoinCount.text = _cashReward.ToString();
    }


    public void AddCash(int cash)
    {
        // The total and the label update on every call. Only the burst animation and particle are
        // limited, to one per second by _isShowingGoldArrived.
        SoundManager.Instance.GainCoins();
        _cashReward += cash;
        this.LabelCoinCount.text = this._cashReward.ToString();
        
        if (_isShowingGoldArrived)
        {
            return;
        }
        CoinGraphic.AnimationState.SetAnimation(0, "Gold_arrived", false);
        // Converts the coin's world position into the effects holder's local space, where
        // ShowEffectAndDestroy places the particle.
        Vector2 position = EffectController.Current.uiEffectsHolder.transform.InverseTransformPoint(CoinGraphic.transform.position);
        var effectName = "Effects/Particle/Gold/Gold_arrived";
        float lifeTime = 1f;
        EffectController.Current.ShowEffectAndDestroy(effectName, position, 0, lifeTime, 1f, EffectController.Current.uiEffectsHolder);
        _isShowingGoldArrived = true;
        gameObject.RunActions(new MTDelayTime(lifeTime), new MTCallFunc(()=> { _isShowingGoldArrived = false; }));
    }

    /// <summary>
    ///  进度图标初始化
    /// </summary>
    private void InitProgressIcon(int levelId)
    {

        // 活动类型中如果有糕点活动，则显示活动类型来UI，否则显示
        if (Singleton<ActivityManager>.Instance.IsCanGetAwardsInLevel(ActivityType.HappyCooking, Singleton<GameManager>.Instance.CurrLevelStatus))
        {
            //替换活动UI成进度提示
            var prefab = AssetUtility.InstantiatePrefab("Assets/Art/AbResources/Activity/DailyEventBakingEvent/OvenInLevel.prefab");
            // On the oven path the prefab is parented under _progressTrans and reset to zero
            // offset, unit scale and no rotation. The early return leaves progressIcon null.
            var rect = prefab.GetComponent<RectTransform>();
            _oven = prefab.GetComponent<LevelOvenUI>();
            rect.SetParent(_progressTrans);
            rect.localScale = Vector3.one;
            rect.anchoredPosition3D = Vector3.zero;
            rect.anchoredPosition = Vector2.zero;
            rect.localRotation = Quaternion.identity;
            return;
        }

        _curProgress = 0;
        // Otherwise the level's progress ID picks a LevelProgressIconType, and the type's name
        // becomes the prefab path under LevelProgress.
        var index = LevelSupplyConfig.Current.GetProgressID(levelId);
        LevelProgressIconType type = (LevelProgressIconType)index;
        var prefabPath = string.Format("LevelProgress/{0}", type);
        GameObject template = AssetUtility.InstantiatePrefab(prefabPath, true, true, false);
        // A copy of the loaded template goes under _progressTrans, and its SkeletonGraphic plays
        // the progress steps.
        var go = GameObject.Instantiate(template, _progressTrans);
        go.transform.localPosition = Vector3.zero;
        progressIcon = go.GetComponent<SkeletonGraphic>();
    }

    private int GetProgress(int max)
    {
        var targets = LevelController.Current.level.targets;
        var numReq = 0;
        var numEli = 0;
        for (var i = 0; i < targets.Count; ++i)
        {
            numEli += targets[i].numElim;
            numReq += targets[i].numReq;
        }
        // Float division floors the share of collected items onto 0..max; with max
        // 2, 7 of 10 required gives floor(1.4) = 1, and the Min caps overshoot when more are
        // eliminated than required.
        var progress = Mathf.FloorToInt(numEli * max / (float)numReq);
        return Mathf.Min(progress, max);
    }

    /// <summary>
    /// The oven stands in for the progress icon while the baking event counts the level: the goals
    /// met so far bake their share of the cake's pieces, so meeting every goal bakes the whole cake.
    /// </summary>
    private void BakeCakePieces()
    {
        LevelLog log = LevelController.Current.levelLog;
        int pieces = GetProgress(log.targetCakeBakingEvent);
        // Collects cakes one at a time until the log's count catches up, so each piece added to
        // the log also gets one AddTarget on the oven. If the count is already at or past pieces,
        // nothing happens.
        while (log.currentCakeBakingEvent < pieces)
        {
            log.CollectOneCake();
            _oven.AddTarget();
        }
    }

    void OnTargetsChangedInstantly(object value)
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        if (_oven != null)
        {
            // When the oven is present progressIcon is null, so the method ends right after
            // baking.
            BakeCakePieces();
        }

        if (progressIcon == null)
        {
            return;
        }

        int progress = GetProgress(progressMax);

        // Flies only when the floored step rises. With 10 required, going from 4 to 5 eliminated
        // moves the step from 0 to 1, while going from 5 to 6 adds nothing.
        if (progress > _curProgress)
        {
            _curProgress = progress;
            TargetModelInstantChangeInfo change = (TargetModelInstantChangeInfo)value;
            // The value is cast to TargetModelInstantChangeInfo only here. Its flySource is where
            // the flight starts, and OnFlyArrived receives the new step.
            EffectController.Current.ProgressIconCurveFly(progressIcon.transform.position, change.flySource, OnFlyArrived, progress);
        }
    }

    void OnFlyArrived(int progress)
    {
        if (progressIcon == null)
        {
            return;
        }
        // Plays a burst at the icon, then the Spine transition named from the step, e.g. step 1
        // plays change_1_2.
        var effectName = "Effects/Particle/progressUI/progress_hua";
        Vector2 position = EffectController.Current.uiEffectsHolder.transform.InverseTransformPoint(progressIcon.transform.position);
        EffectController.Current.ShowEffectAndDestroy(effectName, position, 0, 2.2f, 1f, EffectController.Current.uiEffectsHolder);

        if (progressIcon != null)
        {
            var aniName = string.Format("change_{0}_{1}", progress, progress + 1);
            progressIcon.AnimationState.SetAnimation(0, aniName, false);
        }
    }

    # region 步数剩余数字改变动画

    /// <summary>
    /// 监听步数剩余数改变
    /// </summary>
    /// <param name="leftMoves">Moves.</param>
    void OnMovesViewUpdated(int leftMoves)
    {
        // Sets the number directly with no fly effect, unlike OnMovesViewStartUpdated.
        movesPanel.SetMoves(leftMoves);
    }

    void OnMovesViewStartUpdated(int moves)
    {
        movesPanel.StartUpdateMovesAnim(moves);
        ShowArrivedNumberEffect();
    }

    void ShowArrivedNumberEffect()
    {
        // Ignores calls during the 1.2 s effect lifetime, while the panel animation in
        // OnMovesViewStartUpdated still runs on every call.
        if (_isShowingArrivedMove) return;
        Vector2 movePanelPos = GetMovesPanelPos();
        Vector2 position = EffectController.Current.uiEffectsHolder.transform.InverseTransformPoint(movePanelPos);
        var effectName = "Effects/Particle/number/arrived_number";
        float lifeTime = 1.2f;
        EffectController.Current.ShowEffectAndDestroy(effectName, position, 0, lifeTime, 1, EffectController.Current.uiEffectsHolder);
        _isShowingArrivedMove = true;
        gameObject.RunActions(new MTDelayTime(lifeTime), new MTCallFunc(() => { _isShowingArrivedMove = false; }));
    }
    #endregion
}
