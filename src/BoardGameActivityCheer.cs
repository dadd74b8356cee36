/*
 * Drives the cheering piece on the board by playing each animation on two Spine objects at once
 * and showing the player's head icon. Init must run first, because it sets the icon and turns off
 * crossfading on both skeletons. Move and MoveFinished return the length of the clip they start,
 * so a caller can wait that long before the next step.
 */
using UnityEngine;
using QuabeRex;
using Spine.Unity;

/// <summary>
/// 応援コマ。
/// </summary>
public class BoardGameActivityCheer : MonoBehaviour
{
    [Tooltip("棋子Spine")]
    [SerializeField]
    private SkeletonGraphic _spine;

    [SerializeField]
    [Tooltip("有骨骼Spine对象")]    
    private SkeletonAnimation _boneSpine;

    [SerializeField]
    [Tooltip("棋子头像")]
    private HeadIcon _headIcon = null;

    /// <summary>
    /// 初始化。
    /// </summary>
    public void Init(string fbId, int avataId)
    {
        _headIcon.SetFaceBookId(fbId, Tracker.GetFacebookPicLocation.BoardGameActivity, avataId);
        // A default mix of zero makes each clip switch at once, with no blend from the one before,
        // on both skeletons.
        _boneSpine.AnimationState.Data.defaultMix = 0f;
        _spine.AnimationState.Data.defaultMix = 0f;

        _boneSpine.CloseAutoCheck();
    }

    /// <summary>
    /// メインUIに登場アニメーション。
    /// </summary>
    public void ShowAnim()
    {
        PlayAnim("open", false, 0f);
    }
    
    /// <summary>
    /// メインUI非表示へ行くアニメーション。
    /// </summary>
    public void HideAnim()
    {
        PlayAnim("close", false, 0f);
    }

    /// <summary>
    /// 移動開始。
    /// </summary>
    /// <returns>runTime</returns>
    public float Move(BoardGameActivitySideType fromType, BoardGameActivitySideType toType)
    {
        // The prefix is move1_ when the piece stays on the same side and move2_ when it changes
        // side. The suffix comes from fromType alone: RightUp gives lu, LeftUp ru, RightBottom ld,
        // and any other side rd.
        string animName = fromType == toType ? "move1_" : "move2_";
        if (fromType == BoardGameActivitySideType.RightUp)
        {
            animName += "lu";
        }
        else if (fromType == BoardGameActivitySideType.LeftUp)
        {
            animName += "ru";
        }
        else if (fromType == BoardGameActivitySideType.RightBottom)
        {
            animName += "ld";
        } 
        else
        {
            animName += "rd";
        }
        
        return PlayAnim(animName, false, 0f);
    }
    
    /// <summary>
    /// 移動完了。
    /// </summary>
    public float MoveFinished()
    {
        // The returned time covers only "arrived"; "still" is queued after it and is not counted.
        float runTime = PlayAnim("arrived", false, 0f);
        AddAnim("still", false, 0f);
        return runTime;
    }

    /// <summary>
    /// アニメーションを再生。
    /// </summary>
    /// <returns>アニメ時間</returns>
    private float PlayAnim(string animName, bool loop, float delay)
    {
        // Both skeletons get the same clip, but only the SkeletonGraphic's duration is returned.
        SpineUtil.PlayAnim(_boneSpine, animName, loop, delay);
        return SpineUtil.PlayAnim(_spine, animName, loop, delay);
    }
    
    /// <summary>
    /// アニメーションを追加。
    /// </summary>
    /// <returns>アニメ時間</returns>
    private float AddAnim(string animName, bool loop, float delay)
    {
        SpineUtil.AddAnim(_boneSpine, animName, loop, delay);
        return SpineUtil.AddAnim(_spine, animName, loop, delay);
    }
}
