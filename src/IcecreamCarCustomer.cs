/*
 * Controls one ice cream car customer. It queues at wait points held by IcecreamCar.instance,
 * moves up when the point ahead frees, and walks off after the deliver animation. Occupancy lives
 * in IcecreamCar: Init and ChangeWaitPoint claim points with ComeToWaitPoint, and Freeze,
 * ChangeWaitPoint and Gohome release them with LeaveWaitPoint. Motion runs as action chains on the
 * game object, and PlayAnimation switches between the skeletons under SpineZheng and SpineBei. A
 * customer ends in Freeze, where it is handed back to the car through AddFreezeCustomer.
 */
using System;
using UnityEngine;
using QuabeRex.Actions;
using Spine.Unity;

/// <summary>
/// 冰激凌车顾客控制器
/// </summary>
public class IcecreamCarCustomer : MonoBehaviour {

    public enum ECustomerState
    {
        Freeze,
        Wait,
        ChangeWaitPoint,
        Gohome
    }

    /// <summary>
    /// Starts as Freeze in Awake, so the same-state check in SetState does not drop the Wait
    /// request from Init.
    /// </summary>
    private ECustomerState state;

    private Transform WaitPoint;
    private Transform NextWaitPoint;

    SkeletonAnimation dataAsset;
    SkeletonAnimation dataBeiAsset;

    SkeletonAnimation spine;

    public float speed = 26;

    [Space]
    public string idleAnim = "dengdai";
    public string deliverAnim = "na";
    public string walkAnim = "zou_1";
    public string walkWithIceAnim = "zou_2";

    void Awake()
    {
        state = ECustomerState.Freeze;

        dataAsset = transform.Find("SpineZheng").GetComponent<SkeletonAnimation>();
        dataBeiAsset = transform.Find("SpineBei").GetComponent<SkeletonAnimation>();

        dataAsset.CheckEnable(false);
        dataBeiAsset.CheckEnable(false);
    }

    /// <summary>
    /// Only the SpineBei skeleton is watched. DeliverIceCream plays deliverAnim there without
    /// looping, so its completion sends the customer home.
    /// </summary>
    void Start()
    {
        // 还冰淇淋动作播放结束
        dataBeiAsset.AnimationState.Complete += (trackEntry) =>
        {
            if (trackEntry.animation.Name == deliverAnim)
            {
                SetState(ECustomerState.Gohome);
            }
        };
    }

    /// <summary>
    /// Update is called once per frame
    /// </summary>
    void Update()
    {

    }

    /// <summary>
    /// 等待点为_WaitPoint
    /// </summary>
    /// <param name="_WaitPoint"></param>
    public void Init(Transform _WaitPoint)
    {
        // A point that already has a customer is refused with an error log, and this customer is
        // left unplaced.
        var owner = IcecreamCar.instance.CheckWaitPointCustomer(_WaitPoint);
        if (owner == null)
        {
            // 初始化等待点信息
            WaitPoint = _WaitPoint;
            this.transform.position = WaitPoint.position;
            // 获取下一个等待点
            NextWaitPoint = IcecreamCar.instance.GetNextWaitPoint(WaitPoint);

            // The point is claimed before entering Wait, so the car already counts it as taken
            // while this customer looks ahead.
            IcecreamCar.instance.ComeToWaitPoint(this, WaitPoint);

            // 设置状态为等待
            SetState(ECustomerState.Wait);
        }
        else
        {
            MTDebug.LogError("此处已有顾客在等候" + _WaitPoint.name);
        }
        gameObject.IsRunning();
    }

    /// <summary>
    /// 递有冰激凌动作
    /// </summary>
    public void DeliverIceCream()
    {
        PlayAnimation(deliverAnim, true, true);
    }

    public ECustomerState GetState()
    {
        return state;
    }

    /// <summary>
    /// 设置顾客状态
    /// </summary>
    /// <param name="newState"></param>
    public void SetState(ECustomerState newState)
    {
        // Repeating the current state does nothing, so Reset on a frozen customer only stops its
        // actions.
        if (state == newState)
            return;

        switch (newState)
        {
            case ECustomerState.Freeze:
                PlayAnimation(null, false, true);
                IcecreamCar.instance.LeaveWaitPoint(WaitPoint);
                IcecreamCar.instance.AddFreezeCustomer(this);
                break;
            case ECustomerState.Wait:
                // The next point is looked up again on every entry to Wait. With none ahead the
                // customer idles on the SpineBei skeleton; otherwise it idles on the other
                // skeleton and starts checking the point ahead.
                NextWaitPoint = IcecreamCar.instance.GetNextWaitPoint(WaitPoint);
                if (NextWaitPoint == null)
                {
                    PlayAnimation(idleAnim, true, true);
                }
                else
                {
                    PlayAnimation(idleAnim, false, true);
                    // state is set before CheckNextWaitPoint and the method returns right after,
                    // because that call may already switch to ChangeWaitPoint and the final
                    // assignment would then put Wait back.
                    state = newState;
                    CheckNextWaitPoint();
                    return;
                }
                break;
            case ECustomerState.ChangeWaitPoint:
                // The old point is released and the new one claimed before the move starts, so no
                // other customer can take it on the way.
                IcecreamCar.instance.LeaveWaitPoint(WaitPoint);
                IcecreamCar.instance.ComeToWaitPoint(this, NextWaitPoint);
                WaitPoint = NextWaitPoint;

                // 移动到下个等待点
                float move_t = Vector3.Distance(NextWaitPoint.position, transform.position);
                // The move duration equals the distance, which gives one unit per second: a point
                // 3 units away takes 3 seconds, after which Wait looks ahead again.
                gameObject.RunActions(new MTMoveTo(move_t, NextWaitPoint.position)
							  , new MTCallFunc(() =>
			                  {
                                  SetState(ECustomerState.Wait);
                              }));

                PlayAnimation(walkAnim, false, true);
                break;
            case ECustomerState.Gohome:
                IcecreamCar.instance.LeaveWaitPoint(WaitPoint);

                // 顾客离开等候点,随机随机一条回家的路线

                bool bei = UnityEngine.Random.Range(0, 100) < 50;
                // The way home has two legs: one unit toward negative x, then a straight run to
                // the chosen end point with x kept at the stop position's x. With the wait point
                // at (5,0,2), the first leg ends at (4,0,2) and lasts 1 second.
                Vector3 stop_pos = WaitPoint.position + new Vector3(-1f, 0, 0);
                Vector3 step_pos2 = IcecreamCar.instance.EndPoint1.position;
                // When bei comes up true, the second leg goes to EndPoint2 and plays on the
                // SpineBei skeleton; otherwise it goes to EndPoint1.
                if (bei)
                {
                    step_pos2 = IcecreamCar.instance.EndPoint2.position;
                }
                step_pos2.x = stop_pos.x;

                // Durations again equal distances, so each leg moves at one unit per second.
                // Arrival ends in Freeze, which hands the customer back to the car.
                float t = Vector3.Distance(stop_pos, WaitPoint.position);
                float t2 = Vector3.Distance(step_pos2, stop_pos);
                var action1 = new MTMoveTo(t, stop_pos);
                var action2 = new MTMoveTo(t2, step_pos2);
                gameObject.RunActions(
                	new MTCallFunc(() => { PlayAnimation(walkWithIceAnim, false, false); })
                	, action1
                	, new MTCallFunc(() => { PlayAnimation(walkWithIceAnim, bei, true); })
                	, action2
                	, new MTCallFunc(() =>
				                     {
                                         SetState(ECustomerState.Freeze);
                                     }));

                WaitPoint = null;
                break;
        }

        state = newState;
    }

    private void CheckNextWaitPoint()
    {
        if (state != ECustomerState.Wait && NextWaitPoint == null)
        {
            return;
        }

        // If the point ahead is free the customer moves there. If not, it waits a random 0.3 to
        // 1.5 seconds and checks again, repeating until the point frees or its actions are
        // stopped.
        var cus = IcecreamCar.instance.CheckWaitPointCustomer(NextWaitPoint);
        if (cus == null)
        {
            SetState(ECustomerState.ChangeWaitPoint);
        }
        else
        {
            // 保留自己,随机一个时间重新计算
            gameObject.RunActions(new MTDelayTime(UnityEngine.Random.Range(0.3f, 1.5f)),
		                new MTCallFunc(CheckNextWaitPoint));
        }
    }

    /// <summary>
    /// bei picks the SpineBei skeleton, otherwise dataAsset is used, and the skeleton not picked is
    /// hidden. An empty name only stops looping and clears the animation on the skeleton used last.
    /// Every clip except deliverAnim loops.
    /// </summary>
    private void PlayAnimation(string clipName, bool bei, bool dir)
    {
        if (string.IsNullOrEmpty(clipName))
        {
            if (spine != null)
            {
                spine.loop = false;
                spine.AnimationName = null;
            }
            return;
        }

        // On the SpineBei skeleton, deliverAnim and idleAnim are mirrored in x and all other clips
        // are shown unmirrored.
        if (bei)
        {
            spine = dataBeiAsset;
            spine.gameObject.SetActive(true);
            dataAsset.gameObject.SetActive(false);

            if (clipName == deliverAnim || clipName == idleAnim)
            {
                spine.transform.localScale = new Vector3(-1, 1, 1);
            }
            else
            {
                spine.transform.localScale = Vector3.one;
            }
        }
        else
        {
            spine = dataAsset;
            spine.gameObject.SetActive(true);
            dataBeiAsset.gameObject.SetActive(false);

            if (clipName == deliverAnim || clipName == idleAnim)
            {
                spine.transform.localScale = new Vector3(-1, 1, 1);
            }

            // On dataAsset, walkWithIceAnim is mirrored when dir is true and unmirrored when it is
            // false. deliverAnim and idleAnim are always mirrored, and other clips keep whatever
            // scale they had.
            if (!dir)
            {
                if (clipName == walkWithIceAnim)
                {
                    spine.transform.localScale = Vector3.one;
                }
            }
            else
            {
                if (clipName == walkWithIceAnim)
                {
                    spine.transform.localScale = new Vector3(-1, 1, 1);
                }
            }
        }


        // (!) : Default APIs fails when the new AnimationName is the same.
        spine.loop = clipName != deliverAnim;

        // Workaround for same name setting bug
        spine.AnimationName = string.Empty;
        spine.AnimationName = clipName;
    }

    /// <summary>
    /// Stops both the queued actions and the skeleton update, so the customer freezes mid-move and
    /// mid-animation until Resume.
    /// </summary>
    public void Pause()
    {
        MTActionManager.Instance.PauseTarget(gameObject);
        if (spine != null)
        {
            spine.enabled = false;
        }
    }

    public void Resume()
    {
        MTActionManager.Instance.ResumeTarget(gameObject);
        if (spine != null)
        {
            spine.enabled = true;
        }
    }

    /// <summary>
    /// Stopping the actions first cancels any pending move or retry, so no later callback can
    /// change the state after Freeze.
    /// </summary>
    public void Reset()
    {
        gameObject.StopAllActions();
        SetState(ECustomerState.Freeze);
    }

}
