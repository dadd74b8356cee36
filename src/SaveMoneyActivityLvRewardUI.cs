/*
 * Shows the savings-event reward: coins fly from a given spot into a fill bar and a Spine
 * character whose stage depends on the coin count. Init reads the previous amount from
 * SaveMoneyActivityController. Each FlyOneGold call then launches one coin, and only that coin's
 * arrival adds to LastGoldCount, refreshes the bar and steps the animation. Two counters exist
 * because launches run ahead of arrivals: _lastGoldOfQuick stops new launches at the cap, while
 * LastGoldCount drives the display. Complete hides the parent UILevelReward once, after a delay.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using QuabeRex;
using QuabeRex.Actions;

public class SaveMoneyActivityLvRewardUI : MonoBehaviour
{
    //上一次更新金币数
    private int _lastGoldCount = 0;

    public Transform _goldTemplete;
    public Transform _goldTarget;

    //飞金币计数器
    private int _lastGoldOfQuick = 0;

    //飞金币延迟时间
    private float _delayTime = 0f;

    public Image _progress;
    public Text _progressLable;

    public SkeletonGraphic _pig;

    private const string Ani_Still = "still_{0}";
    private const string Ani_Strick = "strike_{0}";
    private const string Ani_Strick_End = "strike_{0}_{1}";

    public SkeletonGraphic _tapMax;

    /// <summary>
    /// Each strike goes onto a new Spine track index, and a new animation set on a track replaces
    /// that track's current one.
    /// </summary>
    private int layer = 0;

    public GameObject _fullText;

    private bool _canQuit = false;

    private bool _quitting = false;

    /// <summary>
    /// Zero means unset. The first FlyOneGold caller's position is kept for every later coin.
    /// </summary>
    private Vector3 _beginPos = Vector3.zero;

    private Vector3 _lableStart = new Vector3(207, -335, 0);

    private Vector3 _lableEnd = new Vector3(234, 32, 0);

    //当前动画下标
    private int _aniIndex = 1;

    //是否显示动画
    private bool _showAnimation = true;

    //控制器
    private SaveMoneyActivityController SaveMoneyController { get { return Singleton<ActivityManager>.Instance.GetController<SaveMoneyActivityController>(ActivityType.DailyEvent_SaveMoney); } }
    // 上一次金币数
    private int LastGoldCount { get { return Mathf.Clamp(_lastGoldCount, 0, MaxCount); } set { _lastGoldCount = value; } }
    //真是的金币数
    private int TargetGoldCount { get { return Mathf.Clamp(SaveMoneyController.GetMoney(), 0, MaxCount); } }

    // 满钱袋数量
    private int MaxCount { get { return SaveMoneyActivityController.MONEY_FULL; } }

    // 满罐
    private bool IsFull { get { return LastGoldCount >= MaxCount; } }

    public override string ToString()
    {
        return string.Format("[SaveMoneyActivityLvRewardUI: LastGoldCount: {0}    TargetGoldCount: {1}    ]", LastGoldCount, TargetGoldCount);
    }

    public void Init()
    {
        LastGoldCount = SaveMoneyController.GetLastMoney();
        _lastGoldOfQuick = SaveMoneyController.GetLastMoney();
        UpdateProgress();
        InitAnimation();
    }

    public Transform GoldTempleteTransform { get { return _goldTemplete; } }
    //飞金币
    public void FlyOneGold(Transform begin, int count)
    {
        // Checked before count is added, so the last launch may push the launched total past the
        // cap.
        if (_lastGoldOfQuick >= MaxCount)
        {
            return;
        }
        _lastGoldOfQuick += count;

        if (_beginPos == Vector3.zero)
        {
            _beginPos = transform.InverseTransformPoint(begin.position);
        }
        Transform gold = Instantiate(_goldTemplete, transform);
        gold.transform.localPosition = _beginPos;
        _delayTime += 0.03f;
        // The coin fades out 0.6 s after its own delay. On arrival it is faded out in 0.01 s, and
        // only then are the count and display updated.
        gold.gameObject.RunActions(new MTDelayTime(_delayTime + 0.6f), new MTFadeOut(0.15f));
        FlyWithCurveTemplete(gold, _goldTarget.localPosition, "Savings_jinbi_FlyCurve", "Effects/Particle/Gold/Gold_flying_y", _delayTime, () =>
        {
            gold.gameObject.RunActions(new MTFadeOut(0.01f), new MTCallFunc(() =>
            {
                LastGoldCount += count;
                UpdateProgress();
                UpdateAnimation();
            }));
        });
    }

    public void FlyWithCurveTemplete(Transform trans, Vector3 end, string curveName, string particleName, float delayTime, System.Action callback = null)
    {
        CurveTemplate template = AssetUtility.CreateCurveTemplate(curveName);
        template.target = trans;
        template.info.distanceX = end.x - trans.localPosition.x;
        template.info.distanceY = end.y - trans.localPosition.y;
        template.endCallBack = callback;

        GameObject particle = AssetUtility.InstantiatePrefab(particleName);
        EffectController.TrailRendererBugFix(particle);
        particle.transform.SetParent(trans, false);
        particle.transform.localPosition = Vector3.zero;
        trans.gameObject.SetActive(true);

        template.info.path = 0;
        // A random pathRate in 0..2 varies each coin's curve. Setting isExecute last starts the
        // flight after every field is filled.
        template.info.pathRate = Random.Range(0f, 2f);
        template.info.delay = delayTime;
        template.isExecute = true;
    }

    /// <summary>
    /// 进度更新
    /// </summary>
    private void UpdateProgress()
    {
        float per = 1f * LastGoldCount / MaxCount;
        // Maps the share onto 0.045..0.78 of the image and jumps to 1 when full, e.g. half full
        // gives 0.045 + 0.735·0.5 = 0.4125.
        _progress.fillAmount = IsFull ? 1 : Mathf.Lerp(0.045f, 0.78f, per);
        _progressLable.text = LastGoldCount.ToString();
        _progressLable.transform.parent.localPosition = Vector3.Lerp(_lableStart, _lableEnd, per);
    }

    private void InitAnimation()
    {
        _aniIndex = GetAnimationIndex();
        _pig.AnimationState.SetAnimation(0, string.Format(Ani_Still, _aniIndex), false);
        FullTapMaxAnimation(0.4f);
    }

    private void UpdateAnimation()
    {
        //是否显示动画
        if (!_showAnimation)
        {
            return;
        }
        // Strikes while the displayed coins are behind the controller's real amount. Once they
        // catch up, animations stop for good, and a stage change plays if the index rose since
        // Init, e.g. from 1 to 2 it plays strike_1_2.
        if (LastGoldCount < TargetGoldCount)
        {
            _pig.AnimationState.SetAnimation(layer, string.Format(Ani_Strick, _aniIndex), false);
            layer++;
            return;
        }
        else
        {
            _showAnimation = false;
        }

        var n = GetAnimationIndex();
        if (n > _aniIndex)
        {
            _pig.AnimationState.SetAnimation(layer, string.Format(Ani_Strick_End, n - 1, n), false);
        }
        FullTapMaxAnimation(1f);
    }

    private void FullTapMaxAnimation(float delayTime)
    {
        if (IsFull)
        {
            _fullText.SetActive(true);
            // After the delay, plays strike on the max badge, then returns it to still_1 0.7 s
            // later.
            this.gameObject.RunActions(new MTDelayTime(delayTime),
                                        new MTCallFunc(() => { _tapMax.AnimationState.SetAnimation(0, "strike", false); }),
                                        new MTDelayTime(0.7f),
                                        new MTCallFunc(() => { _tapMax.AnimationState.SetAnimation(0, string.Format(Ani_Still, 1), false); }));
        }
    }

    private int GetAnimationIndex()
    {
        // One stage per 1500 coins: 0–1499 gives 1, and 3000 gives 3.
        return (LastGoldCount / 1500) + 1;
    }

    public void Complete()
    {
        _canQuit = true;

        Hide(1.3f);
    }
    private void Hide(float delayTime = 0)
    {
        // _quitting makes the hide run once, even if Complete is called again.
        if (_canQuit && !_quitting)
        {
            _quitting = true;
            this.gameObject.RunActions(
                                       new MTDelayTime(delayTime),
                                       new MTCallFunc(transform.GetComponentInParent<UILevelReward>().Hide)
                                      );
        }
    }
}
