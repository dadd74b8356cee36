/*
 * Runs a single persistent loading screen. Show picks an animation type, lazily instantiates its
 * prefab through Anim, chooses a background skin from the user's level progress, plays the show
 * animation and sets up the middle picture; the animation's callbacks then drive ShowFinish and
 * HideFinish. Hide plays the hide animation on the middle pictures and starts the main hide only
 * when the first one completes. The single _animFinish callback is consumed by whichever finish
 * comes next, and HideFinish destroys the animation instance so the next Show builds a fresh one.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;
using QuabeRex.Utils;

public class LoadingTips : MonoBehaviour
{
    public string PicShowAnimName = "in";
    public string PicHideAnimName = "out";
    public int MaxBigPic = 1;
    private int _lastPicIndex = -1;
    public int MaxSmallPic = 1;

    private static LoadingTips _instance;
    [SerializeField]
    private Canvas _uiCanvas;
    [SerializeField]
    private ProgressBar _progressBar;

    private Dictionary<LoadingAnimBase.LoadingAnimType, LoadingAnimBase> _anims;
    private LoadingAnimBase.LoadingAnimType _currLoadingAnimType;
    public bool sendLangChangeEvent;

    [HideInInspector]
    public SkeletonGraphic[] MidPic { get { return Anim.MidPic; } }
    /// <summary>
    /// Flags for which middle pictures take part; Show fills them only when this array's length
    /// matches MidPic's.
    /// </summary>
    private bool[] showMidPic = new bool[3];

    /// <summary>
    /// One pending callback shared by show and hide; each new Show or Hide replaces it.
    /// </summary>
    private Action _animFinish;
    private bool _showProgress;
    private bool _isLoading;

    public static LoadingTips Instance
    {
        get { return _instance; }
    }

    public bool isLoading
    {
        get { return _isLoading; }
    }

    public LoadingAnimBase Anim
    {
        get
        {
            if (_anims == null)
            {
                _anims = new Dictionary<LoadingAnimBase.LoadingAnimType, LoadingAnimBase>();
            }

            // Entries start null and go back to null after HideFinish, so a missing or null entry
            // triggers instantiation.
            if (!_anims.ContainsKey(_currLoadingAnimType))
            {
                _anims.Add(_currLoadingAnimType, null);
            }

            if (_anims[_currLoadingAnimType] == null)
            {
                // The prefab is looked up by the enum value's name.
                _anims[_currLoadingAnimType] = AssetUtility.InstantiatePrefab(_currLoadingAnimType.ToString()).GetComponent<LoadingAnimBase>();
                _anims[_currLoadingAnimType].transform.SetParent(transform);
                _anims[_currLoadingAnimType].transform.localPosition = Vector3.zero;
                _anims[_currLoadingAnimType].transform.localScale = Vector3.one;
                _anims[_currLoadingAnimType].transform.localRotation = Quaternion.identity;
                // First sibling so the animation draws behind the loading screen's other children.
                _anims[_currLoadingAnimType].transform.SetAsFirstSibling();

                _anims[_currLoadingAnimType].SetCallback((_) => { ShowFinish(); }, (_) => { HideFinish(); });
            }

            return _anims[_currLoadingAnimType];
        }
    }

    private void Awake()
    {
        if (_instance != null && _instance != this)
        {
            Destroy(gameObject);
            return;
        }

        _instance = this;
        DontDestroyOnLoad(gameObject);
        // Starts hidden; Show activates it.
        gameObject.SetActive(false);
    }

    private void OnLevelWasLoaded()
    {
        // Each scene brings its own main camera, so the canvas is re-bound after every load.
        UpdateCamera();
    }

    private void UpdateCamera()
    {
        _uiCanvas.worldCamera = Camera.main;
        _uiCanvas.planeDistance = 0.5f;
    }

    private int GetRandomSkinIndex(int oldIndex)
    {
        int skinCount = Anim.GetSkinCount();
        // Integer Range excludes its upper bound and starts at 1, so skin 0 is never picked: with
        // 4 skins the roll is 1..3.
        int index = UnityEngine.Random.Range(1, skinCount);
        if (index == oldIndex)
        {
            // Steps past a repeat and wraps to 1: old 3 of 4 skins rolled as 3 gives 4, which
            // wraps to 1; with 2 skins the result is always 1.
            index++;
            if (index >= skinCount)
            {
                index = 1;
            }
        }
        return index;
    }

    private void SetLoadingScreenSkin()
    {
        UserModel user = GameManager.Instance.User;

        int skinIndex = -1;
        if (user != null)
        {
            SceneType lastSceneType = GameManager.Instance.LastSceneType;
            SceneType sceneType = GameManager.Instance.CurrSceneType;
            LevelStatus levelStatus = GameManager.Instance.CurrLevelStatus;
            // Skins are only tracked for a level scene or a return from one to the map; elsewhere
            // -1 is passed to SetSkin.
            if (sceneType == SceneType.LevelScene ||
                sceneType == SceneType.MapScene && lastSceneType == SceneType.LevelScene)
            {
                skinIndex = user.loadingTipsStatus.SkinIndex;
                int skinChangedTimes = user.loadingTipsStatus.SkinChangedTimes;
                // 72000 seconds, or 20 hours of play time per skin change.
                int packageSeconds = 60 * 60 * 20;

                // The first play of a level always gets a fresh skin and restarts the change
                // counter.
                if (sceneType == SceneType.LevelScene && levelStatus.PlayCount == 0)
                {
                    skinIndex = GetRandomSkinIndex(skinIndex);
                    user.loadingTipsStatus.SkinIndex = skinIndex;
                    user.loadingTipsStatus.SkinChangedTimes = 1;
                }
                else if (sceneType == SceneType.LevelScene && levelStatus.PlayTime > skinChangedTimes * packageSeconds)
                {
                    skinIndex = GetRandomSkinIndex(skinIndex);
                    user.loadingTipsStatus.SkinIndex = skinIndex;

                    int count = 100;
                    // Raises the counter until it covers the play time: counter 1 and 150000 s
                    // gives 2 (144000 < 150000), then 3 (216000), stopping with count at 97.
                    while (count-- > 0 && skinChangedTimes * packageSeconds < levelStatus.PlayTime)
                    {
                        skinChangedTimes++;
                    }

                    // When the step budget is used up, the play time is zeroed and the counter
                    // restarts at 1.
                    if (count <= 0)
                    {
                        levelStatus.PlayTime = 0;
                        skinChangedTimes = 1;
                    }

                    user.loadingTipsStatus.SkinChangedTimes = skinChangedTimes;
                }
                else if (skinIndex < 0)
                {
                    // A stored -1 means no skin was chosen yet, so one is picked even when the
                    // play-time rules don't fire.
                    skinIndex = GetRandomSkinIndex(skinIndex);
                    user.loadingTipsStatus.SkinIndex = skinIndex;
                    user.loadingTipsStatus.SkinChangedTimes = 1;
                }
            }
        }

        Anim.SetSkin(skinIndex);
    }

    public void Show(bool showProgress, Action animFinish, LoadingAnimBase.LoadingAnimType animType = LoadingAnimBase.LoadingAnimType.LoadingAnim)
    {
        // 把Halloween动画统一替换为LoadingAnim
        if(animType == LoadingAnimBase.LoadingAnimType.HalloweenAnim)
        {
            animType = LoadingAnimBase.LoadingAnimType.LoadingAnim;
        }

        // Must be set before any Anim access, since Anim picks its instance by this type.
        _currLoadingAnimType = animType;
        _isLoading = true;
	    UpdateCamera();
        _showProgress = showProgress;
        _animFinish = animFinish;
        Singleton<UIManager>.Instance.ShowUILoadingOverlay();
        gameObject.SetActive(true);

        // The progress bar stays hidden until ShowFinish, which shows it at 0 when requested.
        _progressBar.gameObject.SetActive(false);
        SetLoadingScreenSkin();
        Anim.Play();

        SoundManager.Instance.WallPaperTransition();
        if (showMidPic.Length == MidPic.Length)
        {
            // Only picture 0 is flagged because showSmallPic is 0; all pictures stay hidden until
            // ShowFinish plays their show animation.
            int showSmallPic = 0;
            for (int index = 0; index < showMidPic.Length; index++)
            {
                if (index <= showSmallPic)
                {
                    showMidPic[index] = true;
                }
                else
                {
                    showMidPic[index] = false;
                }

                MidPic[index].gameObject.SetActive(false);
            }

            string skinName = string.Empty;
            if (showSmallPic == 0)
            {
                // Avoids repeating the last big picture: MaxBigPic 3, last 2 and a roll of 2 give
                // 3, which wraps to 0, so the skin is big_1.
                int picIndex = UnityEngine.Random.Range(0, MaxBigPic);
                if (picIndex == _lastPicIndex)
                {
                    picIndex++;
                    if (picIndex >= MaxBigPic)
                    {
                        picIndex = 0;
                    }
                }
                _lastPicIndex = picIndex;

                // Skin names are 1-based while picIndex is 0-based.
                skinName = "big_" + (picIndex + 1);
                SkeletonGraphic sg = MidPic[0].GetComponent<SkeletonGraphic>();
                if (sg != null)
                {
                    sg.Skeleton.SetSkin(skinName);
                    sg.Skeleton.SetToSetupPose();
                }
                MidPic[0].rectTransform.localPosition = new Vector3(0, 0);
            }
            else
            {
                int[] totalNum = new int[MaxSmallPic];
                int[] showNum = new int[showSmallPic + 1];
                for (int i = 0; i < totalNum.Length; i++)
                {
                    totalNum[i] = i + 1;
                }
                MathUtil.RandomGetMFromN(totalNum, ref showNum);

                skinName = "small_" + showNum[0];
                SkeletonGraphic sg = MidPic[0].GetComponent<SkeletonGraphic>();
                if (sg != null)
                {
                    sg.Skeleton.SetSkin(skinName);
                    sg.Skeleton.SetToSetupPose();
                }

                skinName = "small_" + showNum[1];
                sg = MidPic[1].GetComponent<SkeletonGraphic>();
                if (sg != null)
                {
                    sg.Skeleton.SetSkin(skinName);
                    sg.Skeleton.SetToSetupPose();
                }

                if (showSmallPic > 1)
                {
                    skinName = "small_" + showNum[2];
                    sg = MidPic[2].GetComponent<SkeletonGraphic>();
                    if (sg != null)
                    {
                        sg.Skeleton.SetSkin(skinName);
                        sg.Skeleton.SetToSetupPose();
                    }
                }

                if (showSmallPic == 1)
                {
                    MidPic[0].rectTransform.localPosition = new Vector3(-360, 0);
                    MidPic[1].rectTransform.localPosition = new Vector3(360, 0);
                }
                else if (showSmallPic == 2)
                {
                    MidPic[0].rectTransform.localPosition = new Vector3(-400, 50);
                    MidPic[1].rectTransform.localPosition = new Vector3(0, -100);
                    MidPic[2].rectTransform.localPosition = new Vector3(400, 80);
                }
            }
        }
    }

    public void Hide(Action animFinish)
    {
        // Cleared before the early return, so a Hide on an already hidden screen still ends the
        // loading state.
        _isLoading = false;
        if (gameObject.activeSelf == false)
        {
            return;
        }

	    UpdateCamera();
        this._animFinish = animFinish;
        _progressBar.gameObject.SetActive(false);

        if (MidPic.Length > 0)
        {
            // The main hide waits for the first picture's animation to complete; with no pictures
            // it starts at once.
            MidPic[0].AnimationState.Complete += PicHideAnimCallback;
        }
        else
        {
            PicHideAnimCallback(null);
        }

        for (int index = 0, count = Mathf.Min(showMidPic.Length, MidPic.Length); index < count; index++)
        {
            if (showMidPic[index])
            {
                MidPic[index].AnimationState.SetAnimation(0, PicHideAnimName, false);
            }
        }
    }

    private void InvokeAnimFinish()
    {
        // Cleared before invoking, so a callback that calls Show or Hide can set a new callback
        // without it being wiped.
        Action temp = _animFinish;
        _animFinish = null;
        if (temp != null)
        {
            temp();
        }
    }

    private void ShowFinish()
    {
        if (sendLangChangeEvent)
        {
            // One-shot: the language event fires on the first show after the flag is set.
            sendLangChangeEvent = false;
            EventManager.ExecuteEvent("UITextLanguage_CHANGE_UI_LANG_CONTENT_EVENT");
        }

        if (_showProgress)
        {
            _progressBar.gameObject.SetActive(true);
            _progressBar.SetValueImmedia(0);
        }

        for (int index = 0, count = Mathf.Min(showMidPic.Length, MidPic.Length); index < count; index++)
        {
            if (showMidPic[index])
            {
                // Posed at the show animation's start before being activated, so the picture's
                // first visible frame matches it.
                MidPic[index].Skeleton.PoseWithAnimation(PicShowAnimName, 0, false);
                MidPic[index].gameObject.SetActive(true);
                MidPic[index].AnimationState.SetAnimation(0, PicShowAnimName, false);
            }
        }

        InvokeAnimFinish();
    }

    private void HideFinish()
    {
        gameObject.SetActive(false);
        Singleton<UIManager>.Instance.HideUILoadingOverlay();

        // 释放这个tips的物体
        Destroy(_anims[_currLoadingAnimType].gameObject);
        // Nulled so the next Anim access instantiates the prefab again.
        _anims[_currLoadingAnimType] = null;
        Resources.UnloadUnusedAssets();
        // Last, so that a loading screen the callback shows makes and keeps an animation of its own.
        InvokeAnimFinish();
    }

    public void SetProgress(float value)
    {
        // Tweens toward the value; ShowFinish is the only place here that jumps it to 0.
        _progressBar.SetValueTween(value);
    }

    public void SetProgressFinished(Action progressFinished)
    {
        _progressBar.finishedCallback = progressFinished;
    }

    private void PicHideAnimCallback(TrackEntry e)
    {
        if (MidPic.Length > 0)
        {
            // Unsubscribes itself so one Hide triggers the main hide animation only once.
            MidPic[0].AnimationState.Complete -= PicHideAnimCallback;
        }

        Anim.Play(false);
    }
}
