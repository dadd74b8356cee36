/*
 * Per-round state for board mechanics. Start increments step, which is never reset after
 * construction, so it counts the rounds started. End clears every flag, zeroes both counters and
 * sets shuffleType back to Normal, so each guard can fire once more in the next round.
 */
using UnityEngine;
using QuabeRex;

public class RoundInfo {

	public int step;
    //特效三消
    public bool isHoneyJarCreate;
    public bool isFlyMobActioned;
    public bool isBubbleMoved;
    public bool isClimberMoved;
    public bool isClimberGenerated;
    public bool isCottonSprawled;
    public bool isDyeRugsTakEffect;
    public bool isConveyorMoved;
    //魔法棒对应棋盘重排操作
    public bool isUsedPropThisRound;
    public bool isSwapDoneThisRound;//换完之后就是 对版
    public bool isTriggerJam;//是否被塞面条
    public bool isTriggerPopcorn;//是否爆米花
    public bool isTriggerBubble;//气泡触发
    public bool isTriggerOutBubble;//地图气泡触发
    public bool isCameraMoved;
    public bool isPirateAttack;//海盗攻击过了
    public bool isAlternaterChanged;
	public bool isLittleMushroomGrowuped;
	public bool isClockChecked;
    
    //三消特效
    public bool isCottonEliminated;//是否三消消除过棉花了，如果消除过棉花，特效三消就不再触发棉花,在下一个回合回收
    public bool isAnyBombExploded;//是否炸弹爆炸过了 ,在下一个回合回收
    public bool isCuckooClockCountDown;//倒计时闹钟是否倒计过了
    public bool isTelephoneRinged;//电话是否响过了
    public bool isCurtainSwitched;//幕布是否切换
    public bool isSnowBallTriggered;//雪球

    /// <summary>
    /// collapseTimes and jammingTimeAutoBombTimes count events within a round and go back to 0 in
    /// End.
    /// </summary>
    public int collapseTimes;

    //跳转次数
    public int jammingTimeAutoBombTimes;

    /// <summary>
    /// Set back to ShuffleType.Normal in End.
    /// </summary>
    public ShuffleType shuffleType;


	public RoundInfo() {
		step = 0;
	}

	public void Start() {
		step++;
	}

	/// <summary>
	/// Must run between rounds; if it is skipped, flags set in one round keep their guards active
	/// in the next.
	/// </summary>
	public void End() {
        isUsedPropThisRound = false;
        isSwapDoneThisRound = false;
		isFlyMobActioned = false;
	    isHoneyJarCreate = false;
		isBubbleMoved = false;
		isClimberMoved = false;
		isClimberGenerated = false;
		isCottonSprawled = false;
        isCottonEliminated = false;
        isDyeRugsTakEffect = false;
		isConveyorMoved = false;

		isCameraMoved = false;
		isTriggerJam = false;
        isTriggerPopcorn = false;
        isTriggerBubble = false;
        isTriggerOutBubble = false;
        isPirateAttack = false;
		isAlternaterChanged = false;
		isLittleMushroomGrowuped = false;

        //三消特效
        isAnyBombExploded = false;
        isClockChecked = false;//这个控制的是以下的关卡目标的数值，时钟是下一个关卡目标中数值回合前是否触发过检查

		isCuckooClockCountDown = false;
        isTelephoneRinged = false;
        isCurtainSwitched = false;
        isSnowBallTriggered = false;
        //每个回合都清除
        collapseTimes = 0;
        jammingTimeAutoBombTimes = 0;
        shuffleType = ShuffleType.Normal;
    }
}
