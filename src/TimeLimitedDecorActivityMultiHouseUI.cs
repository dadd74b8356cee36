/*
 * A map screen listing every decoration house the user holds a key for, followed by one trailing
 * "coming soon" cell. The cells live in a LoopList that asks this class for item prefab names and
 * data. Show binds the list, focused on a chosen house, and slides the first child in from the
 * right while fading in. Hide fades and slides it out, and clears the list when that animation
 * ends. Running curve animations are tracked so that a new show or hide can stop the previous one
 * first.
 */
using System.Collections.Generic;
using UnityEngine;
using QuabeRex;

public class TimeLimitedDecorActivityMultiHouseUI : MapUIBase, ILoopListHelper
{
    [SerializeField]
    private LoopList _houseItemUILoopList;

    private TimeLimitedDecorActivityController _controller;

    private TimeLimitedDecorHouseUserDataModel _houseDataModel;

    private TimeLimitedDecorHouseUserDataModel houseDataModel
    {
        get
        {
            if (_houseDataModel == null)
            {
                _houseDataModel = QuabeRex.Singleton<GameManager>.Instance.User.GetDataModel<TimeLimitedDecorHouseUserDataModel>();
            }
            return _houseDataModel;
        }
    }

    private Dictionary<CurveTemplate, Transform> _currCurveTemplates = new Dictionary<CurveTemplate, Transform>();

    private List<TimeLimitedDecorHouseInfo> _houseInfoList = new List<TimeLimitedDecorHouseInfo>();

    private int totalItemCount
    {
        // The extra slot is the trailing coming-soon cell, so 3 houses give 4 items.
        get { return _houseInfoList.Count + 1; } //多一个comesoon
    }

    public override void Show()
    {
        Tracker.Instance.TrackMedonMultiHouseUI(0, string.Empty, 0, (int)QuabeRex.Singleton<ActivityManager>.Instance.GetTimeLeft(ActivityType.TimeLimitedDecor));

        base.Show();
        BindData();
        ClearCurveTemplates();
        CreateCurveTemplateIn(gameObject.transform.GetChild(0), 0, 2000f);
    }

    public override void Hide(float delay, HopEnvStatus status, string cutscene, CutsceneStartType type)
    {
        Tracker.Instance.TrackMedonMultiHouseUI(2, string.Empty, 0, (int)QuabeRex.Singleton<ActivityManager>.Instance.GetTimeLeft(ActivityType.TimeLimitedDecor));

        base.Hide(delay, status, cutscene, type);
        ClearCurveTemplates();
        var curveT = CreateCurveTemplateOut(gameObject.transform.GetChild(0), 0, 2000f);
        // Clears the list only after the slide-out ends, then detaches itself so it fires once.
        curveT.endCallBack = delegate() {
            Clear();
            curveT.endCallBack = null;
        };
    }

    private CurveTemplate CreateCurveTemplateOut(Transform target, float delayTime, float distanceX)
    {
        GetComponent<CanvasGroupFade>().FadeOutAnim();
        var result = AssetUtility.CreateCurveTemplate("window2_out");
        result.target = target;
        result.info.delay = delayTime;
        result.info.duration = 0.3f;
        result.info.distanceX = -distanceX;
        result.isExecute = true;
        _currCurveTemplates.Add(result, result.target);
        return result;
    }

    private CurveTemplate CreateCurveTemplateIn(Transform target, float delayTime, float distanceX)
    {
        GetComponent<CanvasGroupFade>().FadeInAnim();
        var result = AssetUtility.CreateCurveTemplate("window2_in");
        result.target = target;
        result.info.delay = delayTime;
        result.info.duration = 1;
        result.info.distanceX = -distanceX;
        // Places the target distanceX to the right; the curve's distance of -distanceX then moves
        // it back by that amount.
        result.target.GetComponent<RectTransform>().anchoredPosition  = Vector3.right * distanceX;
        result.isExecute = true;
        _currCurveTemplates.Add(result, result.target);
        return result;
    }

    private void ClearCurveTemplates()
    {
        var enumerator = _currCurveTemplates.GetEnumerator();
        while (enumerator.MoveNext())
        {
            // Stops only templates still aimed at the transform recorded when they were created,
            // then forgets all of them.
            if (enumerator.Current.Key.target == enumerator.Current.Value)
            {
                enumerator.Current.Key.isExecute = false;
            }
        }
        _currCurveTemplates.Clear();
    }

    private void BindData()
    {
        _controller = QuabeRex.Singleton<ActivityManager>.Instance.GetController<TimeLimitedDecorActivityController>(ActivityType.TimeLimitedDecor, false);
        _houseInfoList.Clear();
        for (int i = 0; i < houseDataModel.houseInfoList.Count; i++)
        {
            TimeLimitedDecorHouseInfo info = houseDataModel.houseInfoList[i];

            if (info.gotHouseKey)
            {
                _houseInfoList.Add(info);
            }
        }
        // Item index i is _houseInfoList[i] for every i below the list count; the last index is
        // the coming-soon cell.
        _houseItemUILoopList.Init(this, totalItemCount, GetDefaultFocusOnItemIndex(), AlignType.AlignCenter);
    }

    private int GetDefaultFocusOnItemIndex()
    {
        int index = -1;
        // Prefers the running activity's default house, then the last visited house. If neither is
        // listed, focus falls on the coming-soon cell; for example, 3 listed houses and no match
        // give index 3.
        if (_controller != null && !_controller.GetUserModel().isClosed && _controller.GetDefaultHouseInfo() != null)
        {
            index = GetHouseInfoIndex(_controller.GetDefaultHouseInfo());
        }

        if (index < 0)
        {
            index = GetHouseInfoIndex(houseDataModel.GetLastVisitedHouseInfo());
        }

        if (index >= 0 && index < totalItemCount)
        {
            return index;
        } 

        return totalItemCount - 1; //comesoon
    }

    private int GetHouseInfoIndex(TimeLimitedDecorHouseInfo houseInfo)
    {
        for (int i = 0, length = _houseInfoList.Count; i < length; ++i)
        {
            // Compares references. A null argument returns -1, since every listed entry was
            // dereferenced when it was added.
            if (houseInfo == _houseInfoList[i])
            {
                return i;
            }
        }
        return -1;
    }

    private void Clear()
    {
        _houseItemUILoopList.Clear();
    }

    #region ILoopListHelper impl

    public string GetItemName(int itemIndex)
    {
        // Indices past the houses map to the coming-soon prefab name.
        if (itemIndex < _houseInfoList.Count)
        {
            return "SceneItem";
        }
        return "Commingsoon";
    }

    public void OnItemIndexChanged(LoopListItemBase item, int itemIndex)
    {
        var houseItem = item as TimeLimitedDecorActivityHouseItemUI;
        // The coming-soon cell gets no data; only house cells within range are bound.
        if (houseItem != null && itemIndex < _houseInfoList.Count)
        {
            houseItem.BindData(_houseInfoList[itemIndex]);
        }
    }

    #endregion
}
