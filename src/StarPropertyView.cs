/*
 * Shows the player's star count, minus the amounts still held in pending delay entries, so the
 * number catches up as each delay completes. Two base-class events drive it: a completed delay
 * plays the arrival effects, and a change in delay info refreshes the text. Update runs two
 * timers. One fades a floating "-n" label over two seconds. The other swaps the Spine arrival
 * animation back to the static icon once the clip's length has passed.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;

public class StarPropertyView : CommonPropertyView<int>
{
    [SerializeField]
    private SkeletonGraphic _iconAnim;
    [SerializeField]
    private GameObject _iconUI;
    public Text text;
    public int UserDataValue { get; private set; }

    public override CommonPropertyViewType GetPropertyViewType()
    {
        return CommonPropertyViewType.Star;
    }

    public override string GetPropertyKey()
    {
        return ModelPropKey.UserStar.ToString();
    }

    /// <summary>
    /// 星星到达播放动画需要的时间
    /// </summary>
    private float _animationOverRemainTime;

    /// <summary>
    /// Both handlers are attached before base.Awake runs, and OnDestroy removes the same two. The
    /// decrease label and the Spine object start hidden, with only the static icon visible.
    /// </summary>
    protected override void Awake()
    {
        onDelayComplete += PlayArrivedAni;
        onDelayInfoChanged += UpdateView;

        decreaseNumEff.gameObject.SetActive(false);
        _iconUI.SetActive(true);
        _iconAnim.gameObject.SetActive(false);
        base.Awake();
    }

    protected override void OnDestroy()
    {
        onDelayComplete -= PlayArrivedAni;
        onDelayInfoChanged -= UpdateView;
        base.OnDestroy();
    }

    /// <summary>
    /// 播放星星到达的动画
    /// </summary>
    public void PlayArrivedAni()
    {
        // If the skeleton has no AnimationState, its object is hidden again and the static icon
        // stays. Otherwise the icon is swapped for the clip, which plays once on track 0.
        if(_iconAnim!=null)
        {
            _iconAnim.gameObject.SetActive(true);
            if(_iconAnim.AnimationState==null)
            {
                _iconAnim.gameObject.SetActive(false);
            }
            else
            {
                _iconUI.SetActive(false);
                _iconAnim.AnimationState.SetAnimation(0, "star_arrived", false);
                // Update counts this down and restores the static icon when it reaches zero.
                _animationOverRemainTime = 0.667f;//星星到达的动画时间
            }
        }
        // The particle and sound play whether or not the Spine clip could run. The particle goes
        // back to the pool after 1.5 seconds.
        GameObject starParticle = AssetUtility.InstantiatePrefab("Effects/Particle/Gold/Gold_arrived",true,true,true);
        starParticle.transform.position = icon.position;
        AssetUtility.PoolDestroy(starParticle, 1.5f);
        SoundManager.Instance.GainStar();
    }

    public override void UpdateView()
    {
        UserModel userModel = QuabeRex.Singleton<GameManager>.Instance.User;
        if (userModel == null)
        {
            return;
        }
        UserDataValue = userModel.StarInfo.Star;
        // Worked example: Star = 120, with unfinished delays of 10 and 5, gives a displayed value
        // of 105.
        foreach (PropertyViewDelayInfo<int> data in DelayInfo)
        {
            if (!data.Check())
            {
                UserDataValue -= data.Value;
            }
        }
        text.text = QuabeRex.Utils.StringUtil.FormatNum(UserDataValue, 2);
    }

    private float dereaseTime=0;
    public Text decreaseNumEff;
    public AnimationCurve dereaseAlphaCurve;
    /// <summary>
    /// Values of zero or less are ignored. Each call restarts the two-second fade from a fully
    /// transparent "-num".
    /// </summary>
    public void Decrease(int num)
    {
        if (num <= 0)
            return;
        dereaseTime = 0;
        decreaseNumEff.text = (-num).ToString();
        decreaseNumEff.gameObject.SetActive(true);
        decreaseNumEff.color = new Color(decreaseNumEff.color.r, decreaseNumEff.color.g, decreaseNumEff.color.b,0);
    }

    protected override void Update()
    {
        base.Update();
        if (decreaseNumEff.gameObject.activeInHierarchy)
        {
            dereaseTime += Time.deltaTime;
            // The curve is sampled on time normalised to 0..1 over two seconds. At 0.5 s, for
            // example, it is evaluated at 0.25.
            decreaseNumEff.color = new Color(decreaseNumEff.color.r, decreaseNumEff.color.g, decreaseNumEff.color.b,dereaseAlphaCurve.Evaluate(dereaseTime/2));
            if(dereaseTime>=2)
            {
                decreaseNumEff.gameObject.SetActive(false);
            }
        }
        if(_animationOverRemainTime > 0)
        {
            _animationOverRemainTime -= Time.deltaTime;
            if(_animationOverRemainTime<=0)
            {
                _iconUI.SetActive(true);
                _iconAnim.gameObject.SetActive(false);
            }
        }
    }
}
