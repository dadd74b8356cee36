/*
 * View for a multi-cell plank that must collect a number of elements. AddTarget counts
 * collections; when the plank fills, it marks the model invincible and keeps a hidden copy of
 * itself, which ShowCollectAnim later flies to the level target. ShowElimPlankEffect starts a
 * state machine, and Update advances it by elapsed time through bottom nails, a roller climbing
 * while the mask shrinks, top nails, a border break and a wait, then deactivates the object. Spine
 * events on the target animation and the state changes send the remaining count through the
 * "Update_Plank_Num_Display" event.
 */
using Spine;
using Spine.Unity;
using System;
using System.Linq;
using UnityEngine;
using QuabeRex.Actions;

public class PlankView : ItemView
{
    /// <summary>
    /// Coefficients of the quadratic in GetTime that turns the plank's row span into the roller's
    /// travel time.
    /// </summary>
    const float FuncParamA = 0.010389f;
    const float FuncParamB = 0.3585f;

    public enum State
    {
        Init,
        PreOpening,//对应动画开始
        BottomNail,
        Opening,//对应打开动画
        Rolling,
        TopNail,
        Border,
        Down,
        End
    }

    public const string ANIM_NAME_COLLECT = "strike";
    public const string ANIM_NAME_CLICK = "click";
    public const string ANIM_NAME_ELIM = "eliminate";
    /// <summary>
    /// The Down state waits 2.33 + 0.67 = 3.0 s before End.
    /// </summary>
    private const float _dwonWaitTime = 2.33f;//开始往下掉的等待时间
    private const float _downAnimTime = 0.67f;//往下掉的动画时长
    /// <summary>
    /// BottomNail lasts this long, and Rolling is shortened by the same amount so that the two
    /// together equal the roller's travel time.
    /// </summary>
    private const float _nailStrikeAnimTime = 0.5f;//钉子的敲击动画时长
    private const float _borderDisappearBeforeTime = 0.3f;//边框消失的缩小动画开始时长
    private const float _borderDisappearTime = 0.5f;//边框消失总动画时长

    ///数据相关
    ////滚轴的动画
    [SerializeField]
    private SkeletonAnimation _rollerAnim;
    [SerializeField]
    private GameObject _rollerAnimObj;
    [SerializeField, Tooltip("滚轴的特效的父物体")]
    private GameObject _rollerEffectObj;
    [SerializeField, Tooltip("滚轴的特效")]
    private GameObject _rollerEffectItem;
    ///遮罩相关
    [SerializeField]
    private GameObject _maskObj;
    [SerializeField]
    private GameObject _maskSprite;
    ///被收集目标
    [SerializeField]
    private SkeletonAnimation _targetAnim;
    [SerializeField]
    private PlankGridSlices _gridBk;// 棋盘背景格子的Prefab
    [SerializeField]
    private PlankGridSlices _gridBorder;// 边框格子的prefab
    [SerializeField]
    private PlankGridSlices _effect;// 弹出后效果的格子Prefab
    [SerializeField]
    private PlankNailViews _bottomNails;// 棋盘底部钉子的Prefab管理类
    [SerializeField]
    private PlankNailViews _topNails;// 棋盘顶部钉子的Prefab管理类
    /// <summary>
    /// targetCount comes from the model's Capacity in InitView; AddTarget raises currentCount by
    /// one per call and never past targetCount.
    /// </summary>
    [HideInInspector] public int targetCount;
    [HideInInspector] public int currentCount;
    private PlankModel _plankModel;


    ///表现相关
    [HideInInspector]
    public bool ReadyToRun;
    /// <summary>
    /// Hidden copy made when the plank fills; ShowCollectAnim flies it, or falls back to this
    /// object when no copy exists.
    /// </summary>
    private GameObject _collectPlank = null;

    /// <summary>
    /// Seconds since the last SetState; Update compares it with the current state's duration.
    /// </summary>
    private float _stateTime;
    /// <summary>
    /// Starts at Init, the enum's first value, where Update only adds time; nothing else happens
    /// until ShowElimPlankEffect sets PreOpening.
    /// </summary>
    private State _state;

    protected override void InitView()
    {
        ///准备齐全之后，才去 显示Plank
        _anim = _targetAnim;
        this.ReadyToRun = false;
        _plankModel = model as PlankModel;
        // Without a PlankModel, the rest of setup is skipped and targetCount stays 0, so AddTarget
        // returns at once.
        if (_plankModel == null)
        {
            MTDebug.LogError("model 不是一个 正确的 PlankModel");
            return;
        }
        targetCount = _plankModel.Capacity;
        _gridBk.InitView(_plankModel);
        _gridBorder.InitView(_plankModel);
        _effect.InitView(_plankModel);
        _gridBk.gameObject.SetActive(true);
        _gridBorder.gameObject.SetActive(true);
        // The effect grid stays hidden until the Border state shows it.
        _effect.gameObject.SetActive(false);

        // 初始化钉子位置
        _bottomNails.InitView(_plankModel.colSpan, -0.5f);
        _topNails.InitView(_plankModel.colSpan, _plankModel.rowSpan - 0.5f);


        ///  目标显示
        ShowTargetSkin();
        // Centres the target over the plank's cells; for example, colSpan 3 and rowSpan 2 give (1,
        // 0.5), with z set to -0.5.
        _targetAnim.transform.localPosition = new Vector3(0.5f * (_plankModel.colSpan - 1), 0.5f * (_plankModel.rowSpan - 1), -0.5f);
        _targetAnim.AnimationState.Event += TargetAnimEvent;

        // 遮罩、滚轴的Scale设置
        _maskSprite.transform.localScale = new Vector3(_plankModel.colSpan, _plankModel.rowSpan, 1f);//有两副遮罩 mask  得设置全局 Z = 1f 否则看不见
        // The mask is centred on x and anchored at the plank's top edge; colSpan 3 and rowSpan 2
        // give (1, 1.5, 1).
        _maskSprite.transform.localPosition = new Vector3(_plankModel.colSpan * 0.5f - 0.5f, _plankModel.rowSpan - 0.5f, 1f);

        _rollerAnim.transform.localPosition = new Vector3(-0.4f, -0.6f, 0f);

        //// 滚轴光特效初始化 并隐藏
        InitRollerEffect();
    }

    /// <summary>
    /// 滚轴光特效初始化 并隐藏
    /// </summary>
    void InitRollerEffect()
    {
        if (this._rollerEffectObj == null || this._rollerEffectItem == null)
            return;
        
        // Offsets are divided by the roller's scale; for example, a roller scale x of 0.5 makes
        // each column step 2 local units.
        float rollerAnimScaleX = 1f / _rollerAnim.transform.localScale.x;
        float rollerAnimScaleY = 1f / _rollerAnim.transform.localScale.y;

        // The template takes the first column's centre, and the loop adds a clone for each further
        // column. For example, colSpan 3 adds clones at 1.5 and 2.5 times the scale factor.
        _rollerEffectItem.transform.localPosition = new Vector3(0.5f * rollerAnimScaleX, 0f, 0f);
        _rollerEffectItem.transform.localScale = Vector3.one;

        for (int i = 1; i < _plankModel.colSpan; i++)
        {
            GameObject rollerEffect = GameObject.Instantiate<GameObject>(_rollerEffectItem);
            rollerEffect.transform.parent = _rollerEffectObj.transform;
            rollerEffect.transform.localPosition = new Vector3((i + 0.5f) * rollerAnimScaleX, 0f, 0f);
            rollerEffect.transform.localScale = Vector3.one;
        }
        // The light effects stay hidden until the roller's move callback in the Rolling state
        // turns them on.
        _rollerEffectObj.SetActive(false);
    }


    //播放在滚动之前的 “被收集着，文字显示剩余个数”
    private void TargetAnimEvent(TrackEntry trackEntry, Spine.Event e)
    {
        // Only the "bianzi" event of the collect animation sends the count. For example, target 5
        // with 3 collected sends "2", and 0 remaining sends an empty string to clear the display.
        if (trackEntry.Animation.Name == ANIM_NAME_COLLECT)
        {
            if (e.Data.Name == "bianzi")
            {
                int num = targetCount - currentCount;
                QuabeRex.EventManager.ExecuteEvent<int, string, string>("Update_Plank_Num_Display", _plankModel.Index, _plankModel.TargetID, num == 0 ? string.Empty : num.ToString());
            }
        }
    }

    private void ShowTargetSkin()
    {
        string skin = string.Empty;

        // Jelly uses "brike_" plus its colour's numeric value. Element types not listed, and bomb
        // subtypes not matched, leave skin empty, so SetSkin is skipped and the current skin
        // stays.
        switch (_plankModel.TargetType)
        {
            case ElementType.Jelly:
                skin = string.Format("brike_{0}", (int)_plankModel.TargetColor);
                break;
            case ElementType.MarkedJelly:
                skin = "sign";
                break;
            case ElementType.CupCake:
                skin = "Cake";
                break;
            case ElementType.Bomb:
                if (_plankModel.TargetSubType == 4)
                {
                    skin = "bomb_color";
                }
                else if (_plankModel.TargetSubType == 1 || _plankModel.TargetSubType == 2 || _plankModel.TargetSubType == 9)
                {
                    skin = "bomb_hengshu";
                }
                else if (_plankModel.TargetSubType == 6)
                {
                    skin = "bomb_cross";
                }
                else if (_plankModel.TargetSubType == 3)
                {
                    skin = "bomb_square";
                }
                break;
        }
        if (!string.IsNullOrEmpty(skin))
            _targetAnim.skeleton.SetSkin(skin);

    }
    /// <summary>
    /// 加目标
    /// </summary>
    public void AddTarget()
    {
        // Nothing happens for a plank with no capacity or one already full, so extra calls neither
        // overcount nor replay the collect animation.
        if (targetCount <= 0)
            return;

        if (currentCount >= targetCount)
            return;

        currentCount++;

        // Runs once, on the call that fills the plank: the model becomes invincible, ReadyToRun is
        // set, and the copy is made if none exists yet.
        if (currentCount == targetCount) //现在的数量 等津上最大数量时
        {
            model.isInvincible = true;
            this.ReadyToRun = true;
            if (_collectPlank == null)
            {
                // Instantiating gameObject copies the plank as it is now. The copy's target is
                // hidden and the copy stays inactive until ShowCollectAnim activates it.
                _collectPlank = UnityEngine.Object.Instantiate(gameObject);
                if (_collectPlank != null)
                {
                    _collectPlank.SetActive(false);

                    var pv = _collectPlank.GetComponent<PlankView>();
                    if (pv != null)
                    {
                        pv.HideTarget();
                    }
                }
            }
        }

        // The collect animation plays on every accepted call, including the one that fills the
        // plank.
        ShowCollectElementEffect();
    }

    /// <summary>
    /// 隐藏被收集的目标
    /// </summary>
    private void HideTarget()
    {
        if (_targetAnim != null)
            _targetAnim.gameObject.SetActive(false);
    }

    /// <summary>
    /// 强行完成收集
    /// </summary>
    public void FullCollection()
    {
        // Setting the count one short makes the next AddTarget the filling call, so the normal
        // completion path runs. With targetCount 0, the count becomes -1 and AddTarget returns at
        // once.
        this.currentCount = this.targetCount - 1;
        //显示动画
        AddTarget();
        //隐藏显示
        QuabeRex.EventManager.ExecuteEvent<int, string, string>("Update_Plank_Num_Display", _plankModel.Index, _plankModel.TargetID, string.Empty);
    }
    /// <summary>
    /// 设置木板的层级
    /// </summary>
    public void AdjustZOrder(Grid grid)
    {
        var pos = this.transform.localPosition;
        // Depth comes from the grid at the plank's anchor row and column.
        pos.z = grid.GetZOrder(model.row, model.col);
        this.transform.localPosition = pos;
    }
    /// <summary>
    /// 状态切换
    /// PreOpening 开始文字
	/// 
    /// Opening 打开被收集物体
	/// BottomNail下钉子
	/// 
	/// Rolling 滚动滚轮，由下向上
	/// 
    /// Border 边框破碎
	/// TopNail上钉子
	/// 
    /// Down watle落下
    /// </summary>
    void Update()
    {
        // Time also accumulates in Init and End, where no transition is checked.
        _stateTime += Time.deltaTime;
        switch (_state)
        {
            case State.PreOpening://文字闪烁动画
                {
                    // The timer is reset to 0 on entry and grows on the next frame, so PreOpening
                    // and Opening each last one frame.
                    if (_stateTime >= 0)
                    {
                        SetState(State.Opening);
                    }
                }
                break;
            case State.Opening://被收集物体动画回退
                {
                    if (_stateTime >= 0)
                    {
                        SetState(State.BottomNail);
                    }
                }
                break;
            case State.BottomNail:// 下钉子
                if (_stateTime >= _nailStrikeAnimTime)
                {
                    SetState(State.Rolling);
                }
                break;
            case State.Rolling://滚动滚轮
                // Rolling lasts GetTime(1) minus the nail time; for example, rowSpan 6 gives
                // 0.010389·36 + 0.3585 ≈ 0.7325 s, minus 0.5, so about 0.23 s.
                if (_stateTime >= GetTime(1f) - _nailStrikeAnimTime)
                {
                    SetState(State.TopNail);
                }
                break;
            case State.TopNail://上钉子
                // TopNail lasts 0.5 - 0.3 = 0.2 s and Border lasts 0.3 s, so together they span
                // _borderDisappearTime.
                if (_stateTime >= _borderDisappearTime - _borderDisappearBeforeTime)
                {
                    SetState(State.Border);
                }
                break;
            case State.Border://边框消失
                if (_stateTime >= _borderDisappearBeforeTime)
                {
                    SetState(State.Down);
                }
                break;
            case State.Down: //板子往下掉，等待 2.33 + 0.67
                if (_stateTime >= _dwonWaitTime + _downAnimTime)
                {
                    SetState(State.End);
                }
                break;
            default:
                break;
        }
    }

    private void SetState(State s)
    {
        // Resetting the timer on each transition makes every duration count from the moment its
        // state is entered.
        _stateTime = 0;
        _state = s;
        switch (_state)
        {
            case State.PreOpening://播放文字闪烁动画 蓝色火焰
                break;
            case State.Opening://刷新显示被收集目标的个数 消息分发 PlankUispanel.Update_Plank_Num_Display
                {
                    QuabeRex.EventManager.ExecuteEvent<int, string, string>("Update_Plank_Num_Display", _plankModel.Index, _plankModel.TargetID, string.Empty);
                }
                break;
            case State.BottomNail://板子两边的钉子由中间往两端撞击消失
                {
                    _bottomNails.PlayElimAnim();
                    ShowAnim(ANIM_NAME_ELIM, false, 0, true);
                }
                break;
            case State.Rolling: //开始滚动
                {
                    _rollerAnimObj.gameObject.SetActive(true);
                    // The roller skin is chosen by width, for example "J_3" for three columns; the
                    // looping "go" animation is queued 0.13 s after "in".
                    _rollerAnim.skeleton.SetSkin("J_" + _plankModel.colSpan);
                    _rollerAnim.AnimationName = "in";
                    _rollerAnim.AnimationState.AddAnimation(0, "go", true, 0.13f);

                    // flyTime is the same GetTime(1) value that sets Rolling's length, so the
                    // roller move and the mask move share one duration.
                    float flyTime = GetTime(1);
                    //滚轴往上移动
                    AnimCurveInfo rollAnimInfo = new AnimCurveInfo(_rollerAnimObj.gameObject,
                        0,
                        _plankModel.rowSpan,
                        _rollerAnimObj.transform.localScale.x,
                        _rollerAnimObj.transform.localScale.y,
                        flyTime
                        );

                    rollAnimInfo.endCallBack = delegate ()
                    {
                        // When the roller finishes its move, it plays "down" on track 1, fades
                        // over 0.5 s, and the column light effects appear at their parent's
                        // origin.
                        _rollerAnim.AnimationState.SetAnimation(1, "down", false);
                        _rollerAnimObj.gameObject.RunAction(new MTFadeOut(0.5f));

                        //滚轴光特效开始
                        _rollerEffectObj.transform.localPosition = Vector3.zero;
                        _rollerEffectObj.SetActive(true);
                    };
                    AnimCurveManager.Current.CurveFlyTo(rollAnimInfo, "PlankRollerMoveCurve");

                    //遮罩往上移动
                    _maskSprite.transform.localScale = new Vector3(_maskSprite.transform.localScale.x, _maskSprite.transform.localScale.y - 0.4f, 1f);
                    AnimCurveInfo maskSpriteInfo = new AnimCurveInfo(_maskSprite, 0, 0, 0, -_maskSprite.transform.localScale.y, flyTime);
                    maskSpriteInfo.endCallBack = delegate
                    {
                        // After the mask move, the mask and the background grid are hidden,
                        // leaving only the border and the effect grid.
                        _maskObj.SetActive(false);
                        _gridBk.gameObject.SetActive(false);
                    };
                    maskSpriteInfo.startScale = _maskSprite.transform.localScale;
                    AnimCurveManager.Current.CurveFlyTo(maskSpriteInfo, "PlankRollerMoveCurve");
                }
                break;
            case State.TopNail://板子上面钉子的消失动画
                {
                    _topNails.PlayElimAnim();
                }
                break;
            case State.Border://边框效果
                {
                    _effect.gameObject.SetActive(true);
                    // The border lifts 0.2 over 0.2 s and then moves to -0.3 over 0.3 s, while it
                    // fades and rotates to 15 degrees over 0.5 s.
                    var move = new MTSequence(new MTMoveTo(0.2f, new Vector3(0, 0.2f, 0), false), new MTMoveTo(_borderDisappearBeforeTime, new Vector3(0, -0.3f, 0), false));
                    var spawn = new MTSpawn(new MTFadeOut(0.5f), new MTRotateTo(0.5f, new Vector3(0, 0, 15f)), move);
                    _gridBorder.RunActions(spawn);
                    _effect.RunActions(spawn);
                }
                break;
            // Down has no entry action; Update just waits out its 3 s.
            case State.Down://板子往下掉
                break;
            case State.End:
                {
                    // Deactivating the GameObject also stops Unity from calling Update, so the
                    // state machine halts here.
                    this.gameObject.SetActive(false);
                }
                break;
        }
    }

    private void ShowCollectElementEffect()
    {
        //1. 动画获得奖励
        ShowAnim(ANIM_NAME_COLLECT, false, 0, true);
    }

    public void ShowClickAnim()
    {
        ShowAnim(ANIM_NAME_CLICK, false, 0, true);
    }

    public override bool ShowCollectAnim(int index)
    {
        if (!base.ShowCollectAnim(index))
            return false;

        TargetModel targetInfo = LevelController.Current.level.targets[index];

        // If the plank never filled through AddTarget, no copy exists, so the plank object itself
        // flies.
        if (_collectPlank == null)
            _collectPlank = this.gameObject;
        if (_collectPlank != null)
        {
            // The flight starts from the plank's current world position, offset slightly in z.
            Vector3 flyViewPos = this.transform.position + new Vector3(0, 0, -0.2f);
            //. MARK :播放收集效果
            int curveIndexUsed = 0;
            float delay = 0;

            // 添加新的 飞行物
            float delay2 = 0;
            // Both delays are 0, so activation and flight run back to back through the action
            // queue. The lambdas check _collectPlank again before using it.
            _collectPlank.RunActions(
                new MTDelayTime(delay),
                new MTCallFunc(
                    () => {
                        if (_collectPlank != null)
                        {
                            _collectPlank.SetActive(true);
                            _collectPlank.transform.position = flyViewPos;
                        }
                    }),
                new MTDelayTime(delay2),
                new MTCallFunc(
                    () => {
                        if (_collectPlank != null)
                        {
                            EffectController.Current.ItemFlyToTargetByAnimCurve(
                                _collectPlank, index, false, 0, curveIndexUsed, null, true, false
                                );
                            // A particle trail follows the same target index and curve as the
                            // flying plank.
                            ShowCollectFlyEffect(_collectPlank, index, curveIndexUsed);
                        }
                    })
                );
            return true;
        }

        return false;
	}

    //收集飞行轨迹上的粒子效果
    protected void ShowCollectFlyEffect(GameObject flyView, int index, int curveIndex)
    {
        string effectName = "Effects/Particle/target/target_flying2";
        GameObject effect = AssetUtility.InstantiatePrefab(effectName, true, true, true);
        // The trail is created under the flying object's parent at the same local position, so the
        // two start together.
        effect.transform.SetParent(flyView.transform.parent);
        effect.transform.localPosition = flyView.transform.localPosition;
        EffectController.Current.ItemFlyToTargetByAnimCurve(
            effect, index, false, 1f, curveIndex, null, false, true);
    }

    public float ShowElimPlankEffect()
    {
        // Starts the sequence and returns GetTime(1) + 0.67 s; for example, rowSpan 6 gives about
        // 0.7325 + 0.67 ≈ 1.40 s.
        SetState(State.PreOpening);
        SoundManager.Instance.PlaySoundPlanks();
        return GetTime(1f) + _downAnimTime;
    }

    private float GetTime(float percent)
    {
        // Computes A·p·(rowSpan·p)² + B; for example, rowSpan 4 at p = 1 gives 0.010389·16 +
        // 0.3585 ≈ 0.525 s, and at p = 0.5 gives about 0.379 s.
        float longLength = _plankModel.rowSpan * percent;//滚到当前位置时的长度
        ///保证消除 几个框的 板子的滚动  和  整个板子的滚动  的动画时间一致。
        return FuncParamA * percent * longLength * longLength + FuncParamB;
    }
}
