using System;
using Spine;
using Spine.Unity;
using UnityEngine;

/// <summary>
/// The curtain of a loading screen: a spine that plays its "in" animation to cover the screen and
/// its "out" animation to uncover it, telling the loading screen when each has ended. The skin picks
/// the picture shown; MidPic are the small pictures shown on top.
/// </summary>
public class LoadingAnimBase : MonoBehaviour
{
    /// <summary>
    /// Kinds of curtain; each is the prefab of the same name.
    /// </summary>
    public enum LoadingAnimType
    {
        LoadingAnim,
        MapSwitchAnim,
        HalloweenAnim,
    }

    public SkeletonGraphic anim;
    public string showAnimName = "in";
    public string hideAnimName = "out";
    public SkeletonGraphic[] MidPic = new SkeletonGraphic[0];

    private Action<TrackEntry> _showFinish;
    private Action<TrackEntry> _hideFinish;
    private bool _playingShow;
    private bool _playing;

    public void SetCallback(Action<TrackEntry> showFinish, Action<TrackEntry> hideFinish)
    {
        _showFinish = showFinish;
        _hideFinish = hideFinish;
    }

    public int GetSkinCount()
    {
        if (anim == null || anim.Skeleton == null)
        {
            return 0;
        }
        return anim.Skeleton.Data.Skins.Count;
    }

    /// <summary>
    /// An index outside the skeleton's skins keeps the skin it has.
    /// </summary>
    public void SetSkin(int index)
    {
        if (index < 0 || index >= GetSkinCount())
        {
            return;
        }
        anim.Skeleton.SetSkin(anim.Skeleton.Data.Skins.Items[index]);
    }

    /// <summary>
    /// Covers the screen (show) or uncovers it; the matching callback runs when the animation ends.
    /// </summary>
    public void Play(bool show = true)
    {
        _playingShow = show;
        if (anim == null || anim.AnimationState == null)
        {
            Finish(null);
            return;
        }
        if (!_playing)
        {
            anim.AnimationState.Complete += Finish;
            _playing = true;
        }
        anim.AnimationState.SetAnimation(0, show ? showAnimName : hideAnimName, false);
    }

    private void Finish(TrackEntry trackEntry)
    {
        if (_playing)
        {
            anim.AnimationState.Complete -= Finish;
            _playing = false;
        }
        Action<TrackEntry> callback = _playingShow ? _showFinish : _hideFinish;
        if (callback != null)
        {
            callback(trackEntry);
        }
    }
}
