using System.Collections.Generic;
using QuabeRex;
using UnityEngine;

/// <summary>
/// Shows one tutorial step on its tutoBtn view: the mask with the step's objects cut out, the NPC
/// with its line, the arrow at the first object and the hand moving between the step's drag cells.
/// MinY and MaxY are the vertical bounds of the highlighted objects, used to keep the text panel
/// clear of them. Taps count only after the step's touch delay.
/// </summary>
public class TutorLayer : MonoBehaviour
{
    public const string PREFAB_PATH = "Tutor/TutorLayer";

    public tutoBtn btn;

    private TutorManager.TutoStep _step;
    private float _minY = float.MaxValue;
    private float _maxY = float.MinValue;
    private float _touchDelay;

    public float MinY
    {
        get { return _minY; }
    }

    public float MaxY
    {
        get { return _maxY; }
    }

    public void Show(TutorManager.TutoStep step, List<string> names, List<GameObject> targets, List<Vector3> handCells)
    {
        _step = step;
        _touchDelay = step.touchDelay;

        _minY = float.MaxValue;
        _maxY = float.MinValue;
        for (int i = 0; i < targets.Count; i++)
        {
            float y = targets[i].transform.position.y;
            _minY = Mathf.Min(_minY, y);
            _maxY = Mathf.Max(_maxY, y);
        }

        btn.InitLayer(this);
        btn.touchDown = OnTouchDown;
        btn.onBottomPanelClick = OnContinue;

        btn.SetMakeVis(step.isMask);
        TutorMaskHelper mask = btn.MaskLayer.GetComponent<TutorMaskHelper>();
        if (mask != null)
        {
            for (int i = 0; i < targets.Count; i++)
            {
                mask.AddMaskHolder(names[i], targets[i]);
            }
        }
        btn.SetMaskSize(step.tutoType);

        btn.SetNpcWithId(step.npc);
        btn.SetContent(step.desc);
        btn.SetTitle(step.title);
        btn.SetBottomPanelPos(step.introPos, step.introOffest);
        btn.ShowCenterPanel(step.showCenterBox);
        btn.SetContinueVis(step.showContinue);
        if (step.continuePos != Vector2.zero)
        {
            btn.SetContinuePos((int)step.continuePos.x, (int)step.continuePos.y);
        }
        if (!string.IsNullOrEmpty(step.img))
        {
            btn.SetTutorImage(step.img);
        }

        btn.SetArrowDir(targets.Count > 0 ? step.arrowDir : 0);
        if (targets.Count > 0)
        {
            btn.Arrow.transform.position = targets[0].transform.position;
        }

        bool showHand = handCells.Count >= 2;
        btn.SetHandVis(showHand);
        if (showHand)
        {
            btn.StartHandMove(handCells[0], handCells[1]);
        }
    }

    /// <summary>
    /// Called by the view when its text panel has slid in; the touch delay counts from then.
    /// </summary>
    public void OnButoBtnShow()
    {
        if (_step != null)
        {
            _touchDelay = _step.touchDelay;
        }
    }

    private void Update()
    {
        if (_touchDelay > 0f)
        {
            _touchDelay -= Time.deltaTime;
        }
    }

    /// <summary>
    /// A step with trigger 0 ends on any tap; other steps wait for the guided action.
    /// </summary>
    private void OnTouchDown()
    {
        if (_step == null || _touchDelay > 0f || _step.trigger != 0 || _step.tiggermove)
        {
            return;
        }
        Singleton<TutorManager>.Instance.TutoDone();
    }

    private void OnContinue()
    {
        if (_step == null || _touchDelay > 0f)
        {
            return;
        }
        Singleton<TutorManager>.Instance.TutoDone();
    }
}
