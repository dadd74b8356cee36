/*
 * Runs the dialogue close-up: each line from CloseupConfig chooses left and right characters,
 * swaps their Spine skeletons and plays entry or skin-change animations, then a speech bubble,
 * typed-out text and a continue prompt. Clicks reach OnClick through a modal overlay and call
 * Hide, which chains to nextId, holds the line, or plays hide animations and raises Hided.
 * Snapshots of the previous line decide which transition plays, and _block ignores clicks until
 * the prompt shows.
 */
using UnityEngine;
using System.Collections;
using Spine.Unity;
using CinemaDirector;
using System;
using System.Collections.Generic;
using System.Text;

public class Closeup : MonoBehaviour
{
    #region outlet
    public event System.EventHandler Hided;
    public GameObject content;
    /// <summary>
    /// Two slots each, indexed like the bubbles: slot 0 uses the _l bubble animations and slot 1
    /// uses the _r ones.
    /// </summary>
    public UITextLanguage[] nameText;
    public UITextLanguage[] dialogText;

    public SkeletonGraphic[] dialogSpine;

    public SkeletonGraphic[] continueSpine;

    /// <summary>
    /// UpdateCharaterList fills one spine per holder: slot 0 gets the current character and slot 1
    /// the previous one, which the skin-change animations use.
    /// </summary>
    public Transform[] charactorLSpineHolder;
    public Transform[] charactorRSpineHolder;
    #endregion

    #region property
    CloseupItem _lastItem;
    CloseupItem _item;

    /// <summary>
    /// Set once the hide animations start, so further Hide calls return early; the next ShowById
    /// clears it.
    /// </summary>
    bool _isHiding = false;
    
    /// <summary>
    /// Only the two-argument ShowById sets this, so lines chained through nextId keep the value of
    /// the line that started the chain.
    /// </summary>
    bool needHold = false;

    Cutscene closeUpCutscene;

    List<SkeletonGraphic> charactorLSpine = new List<SkeletonGraphic>(2);
    List<SkeletonGraphic> charactorRSpine = new List<SkeletonGraphic>(2);

    /// <summary>
    /// Characters of the previous line. Unlike the _curr ids, these survive HideFinished, so the
    /// next line can keep each character on its side; only ClearCacheCharactorIds empties them.
    /// </summary>
    string _cacheLCharactorId = string.Empty;
    string _cacheRCharactorId = string.Empty;

    int _lastSpeakerIndex = -1;
    string _lastLCharactorId = string.Empty;
    string _lastRCharactorId = string.Empty;

    int _currSpeakerIndex = -1;
    string _currLCharactorId = string.Empty;
    string _currRCharactorId = string.Empty;

    /// <summary>
    /// True while a line is animating; ShowContinue clears it, and OnClick ignores clicks while it
    /// is set.
    /// </summary>
    bool _block = true;
    #endregion

    #region static method

    public static Closeup Current
    {
        get
        {
            return QuabeRex.SingleObject.Get<Closeup>();
        }
    }

    #endregion

    #region publick method

    /// <summary>
    /// Outside a tutorial act this acts like a click (still ignored while _block is set) and
    /// reports the escape as handled; during a tutorial act it does nothing and returns false.
    /// </summary>
    public virtual bool CanEscape()
    {
        if (!TutorManager.isTutorAct())
        {
            OnClick();
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// 清除两个角色以缓存的Id，目前在结尾演出需要使用
    /// </summary>
    public void ClearCacheCharactorIds()
    {
        _cacheLCharactorId = string.Empty;
        _cacheRCharactorId = string.Empty;
    }

    public void ShowById(string id, bool _needHold)
    {
        needHold = _needHold;
        ShowById(id);
    }
    /// <summary>
    /// The previous state must be copied before HideFinished runs, because HideFinished clears
    /// _item and the _curr values and unsubscribes the old speaker's handlers.
    /// </summary>
    public void ShowById(string id)
    {
        _lastItem = _item;
        _lastSpeakerIndex = _currSpeakerIndex;
        _lastLCharactorId = _currLCharactorId;
        _lastRCharactorId = _currRCharactorId;

        HideFinished();

        _item = CloseupConfig.Current.GetItem(id);
        _isHiding = false;
        _block = true;

        // Side choice: a "C1" speaker goes left; otherwise a cached left character stays left,
        // otherwise a cached right one stays right, otherwise objectId order applies. Example:
        // cached left "A" with objectId ["B","A"] puts "A" left and objectId[0] "B" right.
        int speakerIndex = _item.HasCharactor("C1");
        if (speakerIndex < 0)
        {
            int curLIndex = _item.HasCharactor(_cacheLCharactorId);
            if (curLIndex < 0)
            {
                int curRIndex = _item.HasCharactor(_cacheRCharactorId);
                if (curRIndex < 0)
                {
                    _currLCharactorId = _item.objectId[0];
                    _currRCharactorId = _item.objectId[1];
                }
                else
                {
                    _currLCharactorId = _item.objectId[(curRIndex + 1) % 2];
                    _currRCharactorId = _cacheRCharactorId;
                }
            }
            else
            {
                _currLCharactorId = _cacheLCharactorId;
                _currRCharactorId = _item.objectId[(curLIndex + 1) % 2];
            }
        }
        else
        {
            _currLCharactorId = _item.objectId[speakerIndex];
            _currRCharactorId = _item.objectId[(speakerIndex + 1) % 2];
        }


        // Passes the current and previous id for each side, so holder 0 shows the current
        // character and holder 1 the outgoing one; empty ids fall back to "C1" or "C3".
        UpdateCharaterList(charactorLSpineHolder, charactorLSpine, "C1", _currLCharactorId, _lastLCharactorId);
        UpdateCharaterList(charactorRSpineHolder, charactorRSpine, "C3", _currRCharactorId, _lastRCharactorId);

        // Resets both slots before any animation: bubbles, prompts and character spines are hidden
        // with their tracks cleared, and texts are emptied.
        for (int i = 0; i < 2; ++i)
        {
            dialogSpine[i].gameObject.SetActive(false);
            dialogSpine[i].AnimationState.ClearTracks();
            continueSpine[i].gameObject.SetActive(false);
            continueSpine[i].AnimationState.ClearTracks();
            charactorLSpine[i].gameObject.SetActive(false);
            charactorLSpine[i].AnimationState.ClearTracks();
            charactorRSpine[i].gameObject.SetActive(false);
            charactorRSpine[i].AnimationState.ClearTracks();

            dialogText[i].textStr = string.Empty;
            nameText[i].textStr = string.Empty;
        }
        content.SetActive(true);

        // Position of the left character in objectId. The name shown is objectId[0], so the left
        // side is the speaker when this is 0; with left "A" and objectId ["B","A"] it is 1, and
        // the right side speaks.
        _currSpeakerIndex = _item.HasCharactor(_currLCharactorId);
        int noSpeakerIndex = (_currSpeakerIndex + 1) % 2;
        int lastNoSpeaekerIndex = -1;
        if (_lastSpeakerIndex > -1)
        {
            lastNoSpeaekerIndex = (_lastSpeakerIndex + 1) % 2;
        }

        CharactorShowAnim(_currSpeakerIndex == 0, charactorLSpine, _currSpeakerIndex, _lastSpeakerIndex);
        CharactorShowAnim(_currSpeakerIndex != 0, charactorRSpine, noSpeakerIndex, lastNoSpeaekerIndex);


        // Text starts when the bubble's show animation completes; HideFinished removes this
        // handler.
        dialogSpine[_currSpeakerIndex].AnimationState.Complete += OnDialogAnimComplete;

        // With no previous item, the bubble starts from CharactorShowAnim after the entry
        // animation. Otherwise, a change of slot or speaking character hides the old bubble and
        // shows the new one after the hide's duration, and an unchanged bubble only retypes its
        // text.
        if (_lastItem != null)
        {
            if (_currSpeakerIndex != _lastSpeakerIndex || _lastItem.objectId[_lastSpeakerIndex] != _item.objectId[_currSpeakerIndex])
            {
                float delay = HideDialog(_lastSpeakerIndex);
                ShowDialog(_currSpeakerIndex, delay);
            }
            else
            {
                ShowText(_currSpeakerIndex);
            }
        }


        if (string.IsNullOrEmpty(_item.cutsceneName) == false)
        {
            closeUpCutscene = CutsceneManager.Current.Play(_item.cutsceneName, CutsceneStartType.Feedback, true);
        }


        Tracker.Instance.Track("dialogue", id);
        _cacheLCharactorId = _currLCharactorId;
        _cacheRCharactorId = _currRCharactorId;
    }

    public void Hide(bool playNext = true)
    {
        // Nothing to hide when the content is off, no line is loaded, or the hide animations are
        // already running.
        if (content.activeSelf == false || _item == null || _isHiding == true)
        {
            return;
        }
        _block = true;
        // The line's own cutscene, taken before a chained line can start its own.
        Cutscene lineCutscene = closeUpCutscene;

        // Chained line: ShowById loads the next line in place and Hided is not raised, so
        // listeners keep waiting. DialogueEvent.OnEnd passes playNext false to stop the chain.
        if (_item.nextId != string.Empty && playNext)
        {
            ShowById(_item.nextId);
        }
        else if (needHold)
        {
            if (Hided != null)
            {
                Hided(this, EventArgs.Empty);
            }
        }
        else
        {
            // Final hide: the outgoing-skin spines are turned off and both main spines play
            // "hide"; the speaker's completion handler then calls HideFinished. Hided is raised
            // here, before those animations end.
            _isHiding = true;
            HideDialog(_currSpeakerIndex);
            charactorLSpine[1].gameObject.SetActive(false);
            charactorRSpine[1].gameObject.SetActive(false);
            PlayAnim(charactorLSpine[0], "hide", false, 0);
            PlayAnim(charactorRSpine[0], "hide", false, 0);

            if (Hided != null)
            {
                Hided(this, EventArgs.Empty);
            }
        }
        if (lineCutscene != null)
        {
            lineCutscene.Skip();
        }
    }
    #endregion

    #region private method
    
    /// <summary>
    /// Only show animations start the text; hide animations complete on the same state and are
    /// ignored.
    /// </summary>
    public void OnDialogAnimComplete(Spine.TrackEntry trackEntry)
    {
        if (trackEntry.animation.Name.StartsWith("show"))
        {
            ShowText(_currSpeakerIndex);
        }
    }

    /// <summary>
    /// Subscribed only on the speaking side's main spine, so a single hide completion finishes the
    /// line.
    /// </summary>
    public void OnCharactorAnimComplete(Spine.TrackEntry trackEntry)
    {
        if (trackEntry.animation.Name.Contains("hide"))
        {
            HideFinished();
        }
    }

    /// <summary>
    /// For each holder i, a spine whose GameObject name equals the wanted id is kept; otherwise it
    /// is destroyed and a new one is created at i. Example: left ids ["A", ""] fill slot 0 with "A"
    /// and slot 1 with "C1".
    /// </summary>
    void UpdateCharaterList(Transform[] spineHolder, List<SkeletonGraphic> spines, string defaultCharacterId, params string[] characterIds)
    {
        SkeletonGraphic spine = null;
		for (int i = 0; i < spineHolder.Length; i++)
        {
            string characterId = characterIds[i];
			if (string.IsNullOrEmpty(characterId))
			{
				characterId = defaultCharacterId;
			}
            if (spines.Count > i)
            {
                if (spines[i].name == characterId)
                {
                    continue;
                }
                spine = spines[i];
                spines.RemoveAt(i);
                GameObject.Destroy(spine.gameObject);
            }
            spine = AssetUtility.CreateCharacterSkeletonGraphic(characterId);
			spines.Insert(i, spine);
			spine.transform.SetParent(spineHolder[i], false);
		}
    }

    /// <summary>
    /// Returns when no line is loaded, so a second call does nothing.
    /// </summary>
    void HideFinished()
    {
        if (_item == null)
        {
            return;
        }
        _item = null;

        content.SetActive(false);

        // Handlers are removed using the old _currSpeakerIndex, which matches the side
        // CharactorShowAnim subscribed, so the index must be reset only after this.
        if (_currSpeakerIndex == 0)
        {
            charactorLSpine[0].AnimationState.Complete -= OnCharactorAnimComplete;
        }
        else
        {
            charactorRSpine[0].AnimationState.Complete -= OnCharactorAnimComplete;
        }

        dialogSpine[_currSpeakerIndex].AnimationState.Complete -= OnDialogAnimComplete;

        _currSpeakerIndex = -1;
        _currLCharactorId = string.Empty;
        _currRCharactorId = string.Empty;
    }

    void ShowDialog(int index, float delay)
    {
        dialogText[index].textStr = string.Empty;
        nameText[index].textStr = string.Empty;
        continueSpine[index].gameObject.SetActive(false);
        dialogSpine[index].gameObject.SetActive(true);
        PlayAnim(dialogSpine[index], string.Format("show_{0}", index == 0 ? "l" : "r"), false, delay);

    }

    /// <summary>
    /// Returns the hide animation's length so ShowById can delay the next bubble by that amount.
    /// </summary>
    float HideDialog(int index)
    {
        dialogText[index].textStr = string.Empty;
        nameText[index].textStr = string.Empty;
        continueSpine[index].gameObject.SetActive(false);
        dialogSpine[index].gameObject.SetActive(true);
        return PlayAnim(dialogSpine[index], string.Format("hide_{0}", index == 0 ? "l" : "r"), false, 0);
    }

    void ShowContinue(int index)
    {
        continueSpine[index].gameObject.SetActive(true);
        PlayAnim(continueSpine[index], "show", false, 0);
        AddAnim(continueSpine[index], "idle", true, 0);
        _block = false;
    }

    void ShowText(int index)
    {
		dialogSpine[index].gameObject.SetActive (true);
		continueSpine[index].gameObject.SetActive (false);

        dialogText[index].textStr = string.Empty;
        string objectName = string.Empty;
		// The name comes from objectId[0]: a localized "cu.objName." key when one exists,
		// otherwise the user's object name; "Ghost" uses a fixed language entry.
		if(_item.objectId[0] == "Ghost")
		{
			objectName = LangConfig.Current.GetLangByKey("objName.default.C-66");
		}else
        {
            if (LangConfig.Current.HasLangByKey("cu.objName." + _item.objectId[0]))
            {
                objectName = "cu.objName." + _item.objectId[0];
            }
            else
            {
                objectName = GameManager.Instance.User.GetObjectName(_item.objectId[0]);
            }
        }
		nameText[index].langKey = objectName;
        nameText[index].Refresh();
        StartCoroutine(UpdateText(index));
    }

    /// <summary>
    /// Reveals the line two characters every 0.02 seconds, then shows the continue prompt.
    /// </summary>
    IEnumerator UpdateText(int index)
    {
        int textCharLength = 0;
        dialogText[index].langKeyTail = _item.id;
        string viewText = null;

        // Arabic: the text is right-aligned and each line is revealed from its end. Example: a
        // 7-character line shows its last 2, 4 and 6 characters, then joins the finished lines in
        // viewText.
        if (LangConfig.Current.IsArabic())
        {
            var textView = dialogText[index].text;
            textView.alignment = TextAnchor.UpperRight;
            string[] textLines = textView.text.Split('\n');
            textView.text = string.Empty;
            viewText = string.Empty;
            for (int i = 0; i < textLines.Length; i++)
            {
                string textLine = textLines[i];
                textCharLength = 0;
                while (true)
                {
                    if (textCharLength + 2 < textLine.Length)
                    {
                        textCharLength += 2;
                        textView.text = viewText + textLine.Substring(textLine.Length - textCharLength);
                        yield return new WaitForSeconds(0.02f);
                    }
                    else
                    {
                        viewText += textLine;
                        if (i < textLines.Length - 1)
                        {
                            viewText += "\n";
                        }
                        textView.text = viewText;
                        break;
                    }
                }
            }
        }
        else
        {
            StringBuilder sb = new StringBuilder();
            sb.Capacity = dialogText[index].textStr.Length + 20;
            // Newlines are inserted at the layout's line starts so the wrapping stays fixed while
            // the text grows; going from the last line backwards keeps the earlier start indices
            // valid.
            var lines = dialogText[index].text.cachedTextGeneratorForLayout.GetLinesArray();
            sb.Append(dialogText[index].textStr);

            for (int i = lines.Length - 1; i > 0; i--)
            {
                sb.Insert(lines[i].startCharIdx, "\n");
            }

            dialogText[index].textStr = string.Empty;

            viewText = sb.ToString();

            // Example: a 5-character text shows 2 and then 4 characters; at 6 the loop stops and
            // the full text is set.
            while (true)
            {
                textCharLength += 2;
                if (textCharLength < viewText.Length)
                {
                    dialogText[index].textStr = viewText.Substring(0, textCharLength);
                    yield return new WaitForSeconds(0.02f);
                }
                else
                {
                    break;
                }
            }

            dialogText[index].textStr = viewText;
        }


        textCharLength = -1;
        ShowContinue(index);
    }


	/// <summary>
	/// Returns without changes when the item has no skin for this index. Slot 0 carries the current
	/// skin, and slot 1 carries the previous skin when it differs.
	/// </summary>
	void CharactorShowAnim(bool isSpeaker, List<SkeletonGraphic> charactor, int index, int lastIndex)
	{
        var skinName = _item.SkinName(index);
        if (string.IsNullOrEmpty(skinName))
		{
            return;
		}

		charactor[0].gameObject.SetActive (true);
        charactor[0].Skeleton.SetSkin(skinName);
		// After a full hide, HideFinished has reset the speaker index to -1, so entry animations
		// play; only chained or held lines reach the transitions. The speaker's bubble waits
		// s_show plus l_s, for example 0.5 + 0.3 = 0.8 seconds.
		if (lastIndex < 0) {
			float delay = PlayAnim (charactor[0], "s_show", false, 0);
            if (isSpeaker)
            {
                delay += AddAnim(charactor[0], "l_s", false, 0);
                ShowDialog(_currSpeakerIndex, delay);
            }
        } else {
            string lastSkinName = _lastItem.SkinName(lastIndex);
            // Same skin: only a move between positions plays, and only when the index changed.
            if (lastSkinName.CompareTo(skinName) == 0)
            {
                if (lastIndex != index)
                {
                    if (index == 1)
                    {
                        PlayAnim(charactor[0], "s_l", false, 0);
                    }
                    else
                    {
                        PlayAnim(charactor[0], "l_s", false, 0);
                    }
                }
            }
            else
            {
                // Different skin: slot 1 shows the previous skin, and change animations run on
                // both slots.
                if (string.IsNullOrEmpty(lastSkinName) == false)
                {
                    charactor[1].gameObject.SetActive(true);
                    charactor[1].Skeleton.SetSkin(lastSkinName);
                }
                if (lastIndex != index)
                {
                    if (index == 1)
                    {
                        PlayAnim(charactor[0], "s_l", false, 0);
                        PlayAnim(charactor[1], "s_change_in", false, 0);
                    }
                    else
                    {
                        PlayAnim(charactor[0], "l_s", false, 0);
                        PlayAnim(charactor[1], "l_change_in", false, 0);
                    }
                }
                else
                {
                    if (index == 1)
                    {
                        PlayAnim(charactor[0], "l_change_out", false, 0);
                        PlayAnim(charactor[1], "l_change_in", false, 0);
                    }
                    else
                    {
                        PlayAnim(charactor[0], "s_change_out", false, 0);
                        PlayAnim(charactor[1], "s_change_in", false, 0);
                    }
                }
            }
        }

        if (isSpeaker)
        {
            charactor[0].AnimationState.Complete += OnCharactorAnimComplete;
        }
	}
    #endregion
    /// <summary>
    /// A transparent modal overlay on the content routes every click to OnClick.
    /// </summary>
    void Awake()
    {
        QuabeRex.UI.ModalOverlay overlay = content.AddComponent<QuabeRex.UI.ModalOverlay>();
        overlay.color = new Color(0, 0, 0, 0);
        overlay.clickHandler = OnClick;
    }

    void Start()
    {
        content.SetActive(false);
        foreach (var text in dialogText)
        {
            text.textStr = string.Empty;
        }
        foreach (var name in nameText)
        {
            name.textStr = string.Empty;
        }
    }

    void OnClick()
    {
        if(_block)
        {
            return;
        }
        Hide();
    }



    #region spine method
    /// <summary>
    /// Replaces track 0 and applies the delay, then poses the skeleton at the animation's first
    /// frame at once, so the old pose does not show during the delay. The returned duration lets
    /// callers chain timings.
    /// </summary>
    float PlayAnim(SkeletonGraphic sg, string anim, bool loop, float delay)
    {
        var animation = sg.SkeletonData.FindAnimation(anim);
        var entry = sg.AnimationState.SetAnimation(0, animation, loop);
        entry.Delay = delay;
        sg.Skeleton.PoseWithAnimation(animation, 0, false);
        return animation.Duration;
    }

    /// <summary>
    /// Queues the animation after the current entry on track 0 and returns its duration for delay
    /// sums such as the speaker's bubble delay.
    /// </summary>
    float AddAnim(SkeletonGraphic sg, string anim, bool loop, float delay)
    {
        var animation = sg.SkeletonData.FindAnimation(anim);
        sg.AnimationState.AddAnimation(0, animation, loop, delay);
        return animation.Duration;
    }
    #endregion
}
