/*
 * Drives a Spine-animated balloon on the map that idles, celebrates and now and then says a random
 * line in a speech bubble. Update pauses the skeleton while an overlay box is open, loading is
 * shown or the scene is not the map, and resumes it when all three clear, acting only on a change.
 * Animations chain through the Complete event: victory goes to ready, ready and leisure return to
 * a looping still, and still may branch to leisure. A repeating action sequence built in Start
 * shows and hides the bubble, and OnDestroy stops it.
 */
using QuabeRex;
using QuabeRex.Actions;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class FireBalloon : ActivityMapBaseController
{
    public static FireBalloon instance;
    public SkeletonAnimation spine;
    public GameObject speakPoint;
    bool Playing;
    SpeechBubble _bubble;
    public string[] sBubbleContex;

    [Space]
    public string SpineName_StillSpineName = "still";
    public string SpineName_LeisureName = "leisure";
    public string SpineName_VictoryName = "victory";
    public string SpineName_ReadyName = "ready";

    /// <summary>
    /// -1 means no line has been spoken yet, which forces a first pick in RandomSpeak.
    /// </summary>
    int _lastBundleIndex = -1;

    void AnimationState_OnComplete(Spine.TrackEntry obj)
    { }

    private SpeechBubble bubble
    {
        get
        {
            if (_bubble == null)
            {
                // Created on first use at speakPoint and cached.
                _bubble = speakPoint.Bubble<SpeechBubble>();
            }
            return _bubble;
        }
    }

    override protected void Awake()
    {
        base.Awake();
        // instance points to the latest balloon, and OnDestroy clears it.
        instance = this;
        spine.CheckEnable(false);
    }

    // Use this for initialization
    void Start()
    {

        spine.AnimationState.Complete += OnSpineAnimComplete;

        // The 5 to 10 second delay is drawn once, when the sequence is built, so every cycle waits
        // the same time. The bubble is hidden 2 s after each attempt even when nothing was spoken.
        gameObject.RepeatForever(new MTDelayTime(MTRandom.GetRandomInt(5, 10)),
                           new MTCallFunc(() =>
                           {
                               if (!GameManager.Instance.IsActiveMapScene())
                               {
                                   // not in map scene
                                   return;
                               }
                               if (!Playing)
                               {
                                   // paused
                                   return;
                               }
                               if (!gameObject.activeSelf)
                               {
                                   // Disabled
                                   return;
                               }
                               if (CutsceneManager.Current == null || CutsceneManager.Current.Has(CutsceneStartType.Block))
                               {
                                   // Cutscene block
                                   return;
                               }
                               RandomSpeak();
                           }),
                           new MTDelayTime(2f),
                           new MTCallFunc(() =>
                           {
                               HideSpeak();
                           }));
    }

    void Update()
    {
        bool isPlaying = true;
        // Playing starts false, so the first frame with no overlay, no loading and the map scene
        // calls Resume.
        if (UIBoxOverlay.HasBox())
        {
            isPlaying = false;
        }
        else if (LoadingTips.Instance != null && LoadingTips.Instance.isLoading)
        {
            isPlaying = false;
        }
        else if (GameManager.Instance.CurrSceneType != SceneType.MapScene)
        {
            isPlaying = false;
        }

        if (isPlaying != Playing)
        {
            Playing = isPlaying;
            if (Playing)
            {
                Resume();
            }
            else
            {
                Pause();
            }
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Stops the repeating speech sequence started in Start.
        gameObject.StopAllActions();
        instance = null;
    }

    public bool IsCanClick()
    {
        return !MapManager.Current.IsPause();
    }

    void Pause()
    {
        Playing = false;
        // A disabled SkeletonAnimation no longer updates, so the pose stays frozen until Resume.
        spine.enabled = false;
    }


    public void PlayVictoryAnim()
    {
        if (null == spine)
        {
            MTDebug.LogError("The spine is null!");
            return;
        }

        spine.loop = false;
        // Clearing the name first makes the next assignment count as a change, so the animation
        // restarts even if it is already the current one.
        spine.AnimationName = null;
        spine.AnimationName = SpineName_VictoryName;
    }

    public void SetSpineSkin(string skinName)
    {
        if (null == spine)
        {
            MTDebug.LogError("The spine is null!");

            return;
        }

        spine.Skeleton.SetSkin(skinName);
    }

    private void OnSpineAnimComplete(Spine.TrackEntry trackEntry)
    {
        if (trackEntry.animation.Name == SpineName_VictoryName)
        {
            spine.loop = false;
            spine.AnimationName = null;
            spine.AnimationName = SpineName_ReadyName;
        }
        else if (trackEntry.animation.Name == SpineName_StillSpineName)
        {
            // The looping still raises Complete at the end of each pass, so each pass gets a new
            // random chance to switch to leisure.
            int isPlayLeisure = MTRandom.GetRandomInt(0, 1);
            if (isPlayLeisure == 1)
            {
                spine.loop = false;
                spine.AnimationName = null;
                spine.AnimationName = SpineName_LeisureName;
            }
        }
        else if (trackEntry.animation.Name == SpineName_ReadyName || trackEntry.animation.Name == SpineName_LeisureName)
        {
            spine.loop = true;
            spine.AnimationName = null;
            spine.AnimationName = SpineName_StillSpineName;
        }
    }

    void RandomSpeak()
    {
        // Picks a line other than the last one. With only one entry, that entry is repeated.
        int index = _lastBundleIndex;
        while (index < 0 || (index == _lastBundleIndex && sBubbleContex.Length > 1))
        {
            index = MTRandom.GetRandomInt(0, sBubbleContex.Length - 1);
        }
        _lastBundleIndex = index;
        this.bubble.Speak(0, sBubbleContex[_lastBundleIndex],false,false);
    }

    void HideSpeak()
    {
        if (this.bubble != null)
        {
            this.bubble.Stop();
        }
    }

    void Resume()
    {
        Playing = true;
        spine.enabled = true;
    }
}
