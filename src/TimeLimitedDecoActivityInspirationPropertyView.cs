/*
 * Shows the player's activity inspiration, read from the house data model, minus any amounts still
 * pending in delay entries, and never below zero. PlayAddInspirationAnim adds a 2.5-second delay
 * entry for the gain, so the counter holds back the new amount while a "+delta" animation plays.
 * Clicking the view stops a running tutorial if there is one; otherwise it opens the
 * add-inspiration prompt.
 */
using QuabeRex;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public sealed class TimeLimitedDecoActivityInspirationPropertyView : CommonPropertyView<int>
{
    [SerializeField]
    Text _textInpirationCount;
    [SerializeField]
    Text _textAddInpirationCount;
    [SerializeField]
    Animator _animAddInpiration;
    private TimeLimitedDecorHouseUserDataModel _houseDataModel;
    private WaitForSeconds _playAddInspirationAnimWaitTime;

    private TimeLimitedDecorHouseUserDataModel houseDataModel
    {
        get
        {
            if (_houseDataModel == null)
            {
                _houseDataModel = Singleton<GameManager>.Instance.User.GetDataModel<TimeLimitedDecorHouseUserDataModel>();
            }
            return _houseDataModel;
        }
    }

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    /// <summary>
    /// The add-inspiration animation object is hidden each time the view is enabled, so it starts
    /// out hidden.
    /// </summary>
    private void OnEnable()
    {
        _animAddInpiration.gameObject.SetActive(false);
    }

    // 播放获得灵感的动画
    public void PlayAddInspirationAnim(int delta)
    {
        StartCoroutine(PlayAddInspirationAnimCoroutine(delta));
    }

    IEnumerator PlayAddInspirationAnimCoroutine(int delta)
    {
        float animDuration = 2.5f;
        // The delay entry is added first, so UpdateView subtracts delta until the entry reports
        // done.
        AddDelayInfo(animDuration, delta, false);
        _textAddInpirationCount.text = "+" + delta;
        // Turning the object off and then on restarts the Animator, even if a previous "+n" is
        // still showing.
        _animAddInpiration.gameObject.SetActive(false);
        _animAddInpiration.gameObject.SetActive(true);
        // The WaitForSeconds is created once and reused, since the wait is always the same 2.5
        // seconds.
        if (_playAddInspirationAnimWaitTime == null)
        {
            _playAddInspirationAnimWaitTime = new WaitForSeconds(animDuration);
        }
        yield return _playAddInspirationAnimWaitTime;
        _animAddInpiration.gameObject.SetActive(false);
    }

    // 刷新属性
    public override void UpdateView()
    {
        if (houseDataModel == null)
        {
            return;
        }
        int userDataValue = houseDataModel.inspiration;
        foreach (PropertyViewDelayInfo<int> data in DelayInfo)
        {
            if (!data.Check())
            {
                userDataValue -= data.Value;
            }
        }
        // Worked example: inspiration 3 with 5 still pending gives -2, which is shown as 0.
        userDataValue = Mathf.Max(0, userDataValue);
        _textInpirationCount.text = userDataValue.ToString();
    }

    public override string GetPropertyKey()
    {
        return "TLDActivity.Inspiration";
    }

    public override CommonPropertyViewType GetPropertyViewType()
    {
        return CommonPropertyViewType.TimeLimitedDecorActivityInspiration;
    }

    public void OnClickPropertyView()
    {
        // While a tutorial is active, a click only stops it and returns; the prompt opens on a
        // later click.
        if (TutorialManager.Current != null && TutorialManager.Current.Tutorial != null)
        {
            TutorialManager.Current.Tutorial.Stop();
            return;
        }

        TimeLimitedDecorActivityAddInspirationPromptUI.OpenView();
    }
}
