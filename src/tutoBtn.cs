/*
 * Drives the tutorial overlay. The TutorLayer passes itself to InitLayer, then calls setters that
 * choose the NPC and its text, place the bottom panel, arrow, continue text and mask, and loop a
 * hand between two points. Offsets are hundredths of the CameraAdapter design height or width.
 * Taps on the overlay go to touchDown, and a tap on the bottom panel goes once to
 * onBottomPanelClick. Both panels report the end of their show animation back to the layer.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using QuabeRex.Actions;
using QuabeRex;
public class tutoBtn : MonoBehaviour
{
    public UITextLanguage TitleObject;
    public NPCView[] npcViews;
    public GameObject BottomPanel;
    public GameObject CenterPanel;
    public GameObject MaskLayer;
    public GameObject Arrow;
    public GameObject ActiveLayer;
    public GameObject Hand;
    public GameObject SourceImge;
    public GameObject OverBox;
    public Text _continueText;

    public Text _debugCurrentMaxLv;

    /// <summary>
    /// Anchored y used when the bottom panel is pinned to the top edge (pushed 100 down) or to the
    /// bottom edge (raised 10).
    /// </summary>
    public const float UP_OFFSET_Y = -100f;
    public const float DOWN_OFFSET_Y = 10f;

    /// <summary>
    /// Set by SetNpcWithId. SetContent writes only to this view, so it has no effect until a valid
    /// NPC is chosen.
    /// </summary>
    private NPCView _currActiveNPCView;
    private TutorLayer _layer;
    /// <summary>
    /// Must run before SetBottomPanelPos or OnButoBtnShow, which both read _layer.
    /// </summary>
    public void InitLayer(TutorLayer layer)
    {
        _layer = layer;
        EventTriggerListener.Get(gameObject).onClick += OnPressDown;
        EventTriggerListener.Get(BottomPanel).onClick += OnBottomPanelClick;

        var mainCamera = Camera.main.GetComponent<CameraAdapter>();
        // The mask is shifted by the gap between the design height and the camera height in
        // pixels. Design 1280 with a 10-unit camera at 100 pixels per unit gives diff 280, so the
        // mask y becomes -625 + 280 = -345.
        float diff = mainCamera.designHeight - mainCamera.cameraSize.height * mainCamera.pixelsPerUnit;
        _maskPosY = MASK_POS_Y + diff;
    }
    public void DebugSetCurrentMaxLv()
    {
        _debugCurrentMaxLv.gameObject.SetActive(true);
        _debugCurrentMaxLv.text = (Singleton<GameManager>.Instance.User.CurrMaxLevel + 1).ToString();
    }
    public void OnPress()
    {
        Singleton<TutorManager>.Instance.TutoDone();
    }
    public void OnClose()
    {
        Singleton<TutorManager>.Instance.TutoDone();
    }
    public void SetMakeVis(bool isMask)
    {
        // The mask is always activated and its holder cleared. isMask only chooses the dimming
        // alpha: 0.6156 when dimmed, 0.01 when nearly clear.
        var mask = MaskLayer.GetComponent<TutorMaskHelper>();
        if (mask != null)
        {
            mask.SetMaskedMainAlpha(isMask ? 0.6156f : 0.01f);
        }
        MaskLayer.SetActive(true);
        MaskLayer.GetComponent<TutorMaskHelper>().ClearMaskHolder();
    }
    const float MASK_POS_Y = -625f;
    /// <summary>
    /// Starts at the constant; InitLayer replaces it with the camera-adjusted value.
    /// </summary>
    float _maskPosY = MASK_POS_Y;

    /// <summary>
    /// 设置遮罩区域
    /// </summary>
    public void SetMaskSize(int type)
    {
        // Only type 2 moves the mask, to the adjusted y; any other type leaves it where it is.
        switch (type)
        {
            case 2:
                MaskLayer.GetComponent<RectTransform>().localPosition = new Vector3(0f, _maskPosY, 0f);
                break;
        }
    }

    public void SetContent(string str)
    {
        if (_currActiveNPCView != null)
        {
            // str is a language key; Refresh shows its text.
            _currActiveNPCView.text.langKey = str;
            _currActiveNPCView.text.Refresh();
        }
    }
    public void SetTitle(string str)
    {
        // Titles are not supported here. A non-empty title is only logged as an error, and nothing
        // is displayed.
        if (!string.IsNullOrEmpty(str))
        {
            MTDebug.LogError("[TutorDev] 关内新手设置title不可用！ " + str);
        }
    }
    public void SetContinueVis(bool isVis)
    {
        _continueText.gameObject.SetActive(isVis);
        // Showing restarts the fade: running actions stop, opacity drops to 0, then after 0.8 s
        // the text fades in over 0.4 s.
        if (isVis)
        {
            _continueText.StopAllActions();
            _continueText.setTextOpacity(0f);
            _continueText.RunActions(new MTDelayTime(0.8f), new MTFontFadeTo(SHOW_HAND_TIME, 1f));
        }
    }
    /// <summary>
    /// The x from the first placement is kept as the base, so repeated calls offset from the same x
    /// instead of adding up.
    /// </summary>
    private bool _continueBaseXSet;
    private float _continueBaseX;
    public void SetContinuePos(int posX, int posY)
    {
        var rt = this._continueText.rectTransform;
        if (!_continueBaseXSet)
        {
            _continueBaseX = rt.localPosition.x;
            _continueBaseXSet = true;
        }
        float height = Camera.main.GetComponent<CameraAdapter>().designHeight;
        // Positions are hundredths of the design size: posY 20 at a design height of 1280 gives
        // 256. The y is measured from the bottom panel's local y, so place that panel first.
        float posYOffset = height * (posY / BIGGER_SCALE);

        float width = Camera.main.GetComponent<CameraAdapter>().designWidth;
        float posXOffset = width * (posX / BIGGER_SCALE);

        rt.localPosition = new Vector3(_continueBaseX + posXOffset, BottomPanel.gameObject.transform.localPosition.y + posYOffset, rt.localPosition.z);
    }

    /// <summary>
    /// posId 0 hides the panel but still lays it out. 1 pins it to the top, 2 to the bottom, and 3
    /// or any other value centres it. 10 chooses the side from the sign of posOffset and uses the
    /// layer's target bounds. Any non-zero posOffset then also shifts the panel.
    /// </summary>
    public void SetBottomPanelPos(int posId, float posOffset = 0f)
    {
        PopupPanel panel = BottomPanel.GetComponent<PopupPanel>();
        if (panel != null)
        {
            panel.StopAnim();
        }

        RectTransform rt = (RectTransform)this.BottomPanel.transform;

        Vector2 originPos = rt.anchoredPosition;

        if (posId == 0)
        {
            this.BottomPanel.SetActive(false);
        }
        else
        {
            this.BottomPanel.SetActive(true);
        }
        float height = Camera.main.GetComponent<CameraAdapter>().designHeight;
        int yPos = 0;
        bool _hasNewPosY = false;
        float _newPosY = 0f;
        if (posId == 1)
        {
            yPos = 1;
        }
        else if (posId == 2)
        {
            yPos = -1;
        }
        else if (posId == 3)
        {
        }
        else if (posId == 10)//bumps aware
        {
            if (posOffset > 0f) //will be on bottom
            {
                yPos = -1;

                // A MaxY still at float.MinValue means no bound, and the panel keeps its bottom
                // anchoring. Otherwise its world y becomes MaxY * 1.14 + 0.5: a MaxY of 2 gives
                // 2.78.
                float newY = _layer.MaxY;
                if (newY > float.MinValue) //has correct value from target
                {
                    _hasNewPosY = true;
                    _newPosY = newY * 1.14f + 0.5f;
                }
            }
            else if (posOffset < 0f) // will be on top
            {
                yPos = 1;

                // Mirror case: a MinY of -2 gives -2.78, and float.MaxValue means no bound.
                float newY = _layer.MinY;
                if (newY < float.MaxValue) //has correct value from target
                {
                    _hasNewPosY = true;
                    _newPosY = newY * 1.14f - 0.5f;
                }
            }
        }

        // With a top pivot the rect hangs below its anchor, so the collider offset of -height/2
        // keeps the collider centred on it.
        if (yPos > 0)
        {
            rt.anchorMin = new Vector2(0f, 1f);
            rt.anchorMax = new Vector2(1f, 1f);
            rt.pivot = new Vector2(0.5f, 1f);

            rt.anchoredPosition = new Vector2(originPos.x, UP_OFFSET_Y);

            BoxCollider2D collider = rt.gameObject.GetComponent<BoxCollider2D>();
            if (collider != null)
            {
                collider.offset = new Vector2(0, -rt.sizeDelta.y / 2);
            }
        }
        else if (yPos < 0)
        {
            // With a bottom pivot the rect rises above its anchor, so the collider is moved up by
            // half the height.
            rt.anchorMin = new Vector2(0f, 0f);
            rt.anchorMax = new Vector2(1f, 0f);
            rt.pivot = new Vector2(0.5f, 0f);

            rt.anchoredPosition = new Vector2(originPos.x, DOWN_OFFSET_Y);

            BoxCollider2D collider = rt.gameObject.GetComponent<BoxCollider2D>();
            if (collider != null)
            {
                collider.offset = new Vector2(0, rt.sizeDelta.y / 2);
            }
        }
        else
        {
            rt.anchorMin = new Vector2(0f, 0.5f);
            rt.anchorMax = new Vector2(1f, 0.5f);
            rt.pivot = new Vector2(0.5f, 0.5f);

            rt.anchoredPosition = new Vector2(originPos.x, 0);

            BoxCollider2D collider = rt.gameObject.GetComponent<BoxCollider2D>();
            if (collider != null)
            {
                collider.offset = new Vector2(0, 0);
            }
        }


        // The bounds-based world y runs after the anchor setup so that it overrides the anchored y
        // set there. The posOffset shift is then added on top.
        if (_hasNewPosY)
        {
            Vector3 worldPos = rt.position;
            rt.position = new Vector3(worldPos.x, _newPosY, worldPos.z);
        }

        if (posOffset != 0f)
        {
            Vector2 anchoredPos = rt.anchoredPosition;
            // posOffset 10 at a design height of 1280 adds 128 to the anchored y.
            rt.anchoredPosition = new Vector2(anchoredPos.x, anchoredPos.y + height * (posOffset / BIGGER_SCALE));
        }

        // A visible panel takes its new spot as its original position and plays a slide-left show
        // from there. Removing the handler before adding it leaves one subscription across
        // repeated calls.
        if (BottomPanel.activeSelf && panel != null)
        {
            panel.UpdateOriginalPos();
            PopupPanelAnimInfo popupPanelAnimInfo = new PopupPanelAnimInfo();
            popupPanelAnimInfo.trackV1 = PopupPanelType.TutoBtn_Bottom_Panel;
            popupPanelAnimInfo.wayType = PopupPanelWayType.SLIDE_LEFT;
            panel.ShowPopupPanel(popupPanelAnimInfo);
            panel.OnShowDone -= OnButoBtnShow;
            panel.OnShowDone += OnButoBtnShow;
        }
    }



    /// <summary>
    /// dirID 0 hides the arrow and stops its bob. Values 1 to 4 rotate it to 0, -90, 180 and 90
    /// degrees, and any other non-zero value keeps the current rotation. The child sits at y 110,
    /// or at 250 for Targets and 120 for Moves.
    /// </summary>
    public void SetArrowDir(int dirID, int type = 0)
    {
        if (dirID == 0)
        {
            Arrow.SetActive(false);
            var arrow = Arrow.transform.GetChild(0);
            arrow.gameObject.StopAllActions();
        }
        else
        {
            Arrow.SetActive(true);
            var arrow = Arrow.transform.GetChild(0);
            var arrowRect = arrow.GetComponent<RectTransform>();
            arrowRect.localPosition = new Vector3(0f, 110, 0f);
            var mask = MaskLayer.GetComponent<TutorMaskHelper>();
            if (mask != null)
            {
                switch (mask.unmaskedObj)
                {
                    case TOTUR_UNMASKED_OBJECT.Targets:
                        arrowRect.localPosition = new Vector3(0f, 250, 0f);
                        break;
                    case TOTUR_UNMASKED_OBJECT.Moves:
                        arrowRect.localPosition = new Vector3(0f, 120, 0f);
                        break;
                }
            }
            // Running actions stop first, then the child bobs forever: up 20 over 0.4 s, then back
            // down over 0.6 s, a 1 s cycle.
            arrow.gameObject.StopAllActions();
            MTMoveBy m1 = new MTMoveBy(SHOW_HAND_TIME, new Vector3(0f, 20f, 0f));
            MTMoveBy m2 = new MTMoveBy(HIDE_HAND_TIME, new Vector3(0f, -20f, 0f));
            MTSequence seq = new MTSequence(m1, m2);
            MTRepeatForever r1 = new MTRepeatForever(seq);
            arrow.gameObject.RunAction(r1);
            // Direction 1 resets the arrow to no rotation.
            if (dirID == 1)
            {
                Arrow.transform.eulerAngles = new Vector3(0f, 0f, 0f);
            }
            else if (dirID == 2)
            {
                Arrow.transform.eulerAngles = new Vector3(0f, 0f, -90);
            }
            else if (dirID == 3)
            {
                Arrow.transform.eulerAngles = new Vector3(0f, 0f, 180);
            }
            else if (dirID == 4)
            {
                Arrow.transform.eulerAngles = new Vector3(0f, 0f, 90);
            }
        }
    }

    private int _npcId = -1;


    public void SetNpcWithId(int id)
    {
        // Example: id 1 shows npcViews[0] and hides the rest. An id outside 1..Length hides every
        // view and leaves none active.
        id--;
        _npcId = id;//原先的id从1开始，所以这里调整
        _currActiveNPCView = null;
        for (int i = 0; i < npcViews.Length; i++)
        {
            if (id == i)
            {
                _currActiveNPCView = npcViews[i];
                npcViews[i].SetActive(true);
            }
            else
            {
                npcViews[i].SetActive(false);
            }
        }
    }
    public void ShowCenterPanel(bool isShow)
    {
        // Showing plays a slide-down show that reports completion to the layer through
        // OnButoBtnShow. Hiding only deactivates the object.
        CenterPanel.SetActive(isShow);
        if (isShow)
        {
            PopupPanel panel = CenterPanel.GetComponent<PopupPanel>();
            if (panel != null)
            {
                PopupPanelAnimInfo popupPanelAnimInfo = new PopupPanelAnimInfo();
                popupPanelAnimInfo.trackV1 = PopupPanelType.TutoBtn_Center_Panel;
                popupPanelAnimInfo.wayType = PopupPanelWayType.SLIDE_DOWN;
                panel.OnShowDone -= OnButoBtnShow;
                panel.OnShowDone += OnButoBtnShow;
                panel.ShowPopupPanel(popupPanelAnimInfo);
            }
        }
    }
    public void ShowBottomPanel(bool isShow)
    {
        // Only toggles the panel, with no layout or show animation, unlike SetBottomPanelPos.
        BottomPanel.SetActive(isShow);
    }
    public void OnButoBtnShow()
    {
        _layer.OnButoBtnShow();
    }


    private void OnMouseDown()
    {
    }

    private void OnPressDown(GameObject go)
    {
        // Only clicks on this object itself reach touchDown.
        if (go == gameObject)
        {
            if (touchDown != null)
            {
                touchDown();
            }
        }
    }

    private void OnBottomPanelClick(GameObject go)
    {
        // The callback is cleared after it fires, so each assignment handles one click on the
        // bottom panel.
        if (go == BottomPanel)
        {
            if (onBottomPanelClick != null)
            {
                onBottomPanelClick();
                onBottomPanelClick = null;
            }
        }
    }

    public System.Action touchDown;

    public System.Action onBottomPanelClick;

    public void SetTutorImage(string tutorName)
    {
        // The image stays unchanged when no sprite is found or SourceImge is unset.
        Sprite sprite = AssetUtility.CreateTutorImage(tutorName);
        if (sprite != null)
            if (this.SourceImge != null)
                this.SourceImge.GetComponent<Image>().sprite = sprite;
    }

    public void SetHandVis(bool isVis)
    {
        this.Hand.SetActive(isVis);
        // Hiding also stops the looping hand motion started by StartHandMove.
        if (!isVis)
        {
            this.Hand.StopAllActions();
        }
    }

    const float SHOW_HAND_TIME = 0.4f;

    const float MOVE_TIME = 0.7f;

    const float HIDE_HAND_TIME = 0.6f;

    /// <summary>
    /// Used both as the divisor that turns offsets into fractions of the design size and as the
    /// enlarged hand scale.
    /// </summary>
    const float BIGGER_SCALE = 100f;

    const float BACK_SCALE = 72f;

    const float STAY_TIME = 0.2f;

    const float STAY_2_TIME = 0.05f;

    /// <summary>
    /// Loops a drag hint forever. The hand starts transparent and jumps to scale 100, then fades in
    /// while scaling to 72 over 0.4 s and waits 0.2 s. It eases to the end point over 0.7 s and
    /// waits 0.05 s. It then fades out while scaling to 100 and drifting 50 right and 50 down over
    /// 0.6 s. Finally it jumps back to the start and waits 0.4 s, so one loop lasts 2.35 s.
    /// </summary>
    public void StartHandMove(Vector3 startPos, Vector3 endPos)
    {
        // Both points keep the hand's current z, so only x and y come from the arguments.
        Vector3 startPos2 = new Vector3(startPos.x, startPos.y, this.Hand.transform.position.z);
        Vector3 endPos2 = new Vector3(endPos.x, endPos.y, this.Hand.transform.position.z);
        this.Hand.transform.position = startPos2;
        this.Hand.setOpacity(0f);
        MTScaleTo phase1Shrink = new MTScaleTo(0f, BIGGER_SCALE);

        MTFadeTo phase2FadeIn = new MTFadeTo(SHOW_HAND_TIME, 1f);
        MTScaleTo phase2Scale = new MTScaleTo(SHOW_HAND_TIME, BACK_SCALE);
        MTSpawn phase2Spawn = new MTSpawn(phase2FadeIn, phase2Scale);

        MTMoveTo phase3Move = new MTMoveTo(MOVE_TIME, endPos2);
        MTEaseInOut phase3Seq = new MTEaseInOut(phase3Move, 3);

        MTFadeOut phase4FadeOut = new MTFadeOut(HIDE_HAND_TIME);
        MTScaleTo phase4Scale = new MTScaleTo(HIDE_HAND_TIME, BIGGER_SCALE);
        MTMoveBy phase4MoveBy = new MTMoveBy(HIDE_HAND_TIME, new Vector3(50f, - 50f, 0));
        MTSpawn phase4Spawn = new MTSpawn(phase4FadeOut, phase4Scale, phase4MoveBy);

        MTPlace phase5_1 = new MTPlace(startPos2);
        MTDelayTime phase5_2 = new MTDelayTime(SHOW_HAND_TIME);

        MTSequence seq = new MTSequence(phase1Shrink, phase2Spawn,
                                        new MTDelayTime(STAY_TIME),
                                        phase3Seq,
                                        new MTDelayTime(STAY_2_TIME),
                                        phase4Spawn,
                                        phase5_1,
                                        phase5_2);

        MTRepeatForever r = new MTRepeatForever(seq);

        // Stopping the previous loop first means a new call replaces the running hint instead of
        // running alongside it.
        this.Hand.StopAllActions();
        this.Hand.RunAction(r);
    }
}
